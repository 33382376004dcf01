/*
 * Declares the login session as INotifyPropertyChanged so views can observe it: login, automatic
 * login, logout, saved credentials, token refresh and a settable ErrorMessage.
 */
using System.ComponentModel;
using System.Net;
using System.Security;
using Brivodex.AddIn.Core.Model;

namespace Brivodex.AddIn.Core.Service;

public interface ILoginService : INotifyPropertyChanged
{
    string ErrorMessage { get; set; }
    UserInfo UserInfo { get; }
    NetworkCredential GetSavedCredentials();
    void Login(string username, SecureString password);
    void TryAutoLogin();
    void Logout();
    void SaveCredentials(string username, SecureString password);
    bool TryRefreshToken();
}
