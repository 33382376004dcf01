/*
 * Keeps one user name and SecureString password in fields for the instance's lifetime; before any
 * save or after clearing, GetCredential returns an empty user with a null password.
 */
using System.Net;
using System.Security;

namespace Brivodex.AddIn.Core.Services;

public class InMemoryCredentialsRepository : ICredentialsRepository
{
    private string _user = string.Empty;
    private SecureString? _password;

    public void SaveCredential(string user, SecureString password)
    {
        _user = user;
        _password = password;
    }

    public NetworkCredential GetCredential()
    {
        return new NetworkCredential(_user, _password);
    }

    public void ClearCredentials()
    {
        _user = string.Empty;
        _password = null;
    }
}
