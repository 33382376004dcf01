/*
 * Declares login and logout; TryLogin reports failure through its bool result and an out error
 * message.
 */
using System.Security;
using Brivodex.AddIn.Core.Model;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    public interface IAuthService
    {
        UserInfo UserInfo { get; }
        bool TryLogin(string username, SecureString password, out string errorMessage);
        void Logout();
        bool RefreshToken();
    }
}
