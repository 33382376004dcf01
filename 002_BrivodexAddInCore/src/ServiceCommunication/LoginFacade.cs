/*
 * Puts a login service and a credential store behind one bindable object. Login checks the input,
 * asks the service, keeps any failure text in ErrorMessage and then signals a UserInfo change.
 * Logout ends the session, marks the user logged out and clears stored credentials. Saving
 * credentials is a separate call, so callers decide when to persist them.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using System.Runtime;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Services;
using Brivodex.AddIn.Core.Extensions;
using Brivodex.AddIn.Core.Logging;

namespace Brivodex.AddIn.Core.ServiceCommunication
{
    public class LoginFacade : INotifyPropertyChanged
    {
        private readonly ICredentialsRepository _credentialsRepository;

        private readonly ILoginService _loginService;

        public string ErrorMessage { get; set; } = string.Empty;

        public LoginFacade(IHttpService httpService, string clientId, string poolId)
        {
            _loginService = new AwsCognitoLoginService(httpService, clientId, poolId);

            // Credentials go to a Windows credential repository under a fixed target name on
            // Windows and to an in-memory repository on every other platform.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                _credentialsRepository = new WindowsCredentialsRepository("APIUserAuthentication");
            }
            else
            {
                _credentialsRepository = new InMemoryCredentialsRepository();
            }
        }

        public UserInfo UserInfo => _loginService.UserInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        public NetworkCredential GetSavedCredentials()
        {
            return _credentialsRepository.GetCredential();
        }

        public void Login(string username, SecureString password)
        {
            // Cleared first so a message from an earlier attempt never survives a later successful
            // login.
            ErrorMessage = string.Empty;

            if (!SanityCheckCredentials(username, password))
            {
                return;
            }

            if (!_loginService.TryLogin(username, password, out var errorMessage))
            {
                ErrorMessage = errorMessage;
            }

            // Raised on success and failure alike, so listeners re-read UserInfo after every
            // attempt that passed the input check.
            RaisePropertyChanged(nameof(UserInfo));
        }

        public void Logout()
        {
            _loginService.Logout();
            UserInfo.IsUserLoggedIn = false;

            _credentialsRepository.ClearCredentials();
            RaisePropertyChanged(nameof(UserInfo));
        }

        public void SaveCredentials(string username, SecureString password)
        {
            _credentialsRepository.SaveCredential(username, password);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool SanityCheckCredentials(string username, SecureString password)
        {
            // A null or empty username or a zero-length password fails before any service call,
            // and the user is marked logged out.
            if (string.IsNullOrEmpty(username) || password.Length == 0)
            {
                ErrorMessage = Resources.Login_NeedCredentialsError;
                UserInfo.IsUserLoggedIn = false;
                RaisePropertyChanged(nameof(UserInfo));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception from the refresh is logged and turned into false, so callers only ever see
        /// a success flag.
        /// </summary>
        public bool TryRefreshToken()
        {
            var success = false;
            try
            {
                success = _loginService.RefreshToken();
            }
            catch (Exception ex)
            {
                CoreLogger.Log.Error(string.Format(Properties.ConstantResources.LogMessage_UserAccessTokenRefreshError, ex.Message), MessageId.LoginAccessTokenRefreshError);
            }

            return success;
        }
    }
}
