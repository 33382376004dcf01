/*
 * Declares saving, reading back and clearing stored credentials; the password goes in as a
 * SecureString.
 */
using System.Net;
using System.Security;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    public interface ICredentialsRepository
    {
        void SaveCredential(string user, SecureString password);
        NetworkCredential GetCredential();
        void ClearCredentials();
    }
}
