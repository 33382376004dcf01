using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Input;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Service;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.Commands;

namespace SolidWorksAddIn.UI.ViewModels
{
    /// <summary>
    /// Holds the credentials typed into the login group and shows the session of the login
    /// service: the signed-in user, the button caption and the last login message.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        private readonly ILoginService _loginService;
        private readonly ConstantResourceService _constantResourceService;
        private string _username = string.Empty;
        private SecureString _password = new SecureString();
        private string _message = string.Empty;

        public LoginViewModel(IErrorTracker errorTracker, ILogger logger, ILoginService loginService, ConstantResourceService constantResourceService)
        {
            _loginService = loginService;
            _constantResourceService = constantResourceService;
            OpenLinkCommand = new RelayCommand(uri => Process.Start(((Uri)uri).AbsoluteUri), errorTracker, logger, _ => true, nameof(OpenLinkCommand));
        }

        /// <summary>
        /// Set by the add-in; it logs in or out depending on the session.
        /// </summary>
        public ICommand LoginButtonClick { get; set; }

        /// <summary>
        /// Opens the Uri given as parameter in the browser.
        /// </summary>
        public ICommand OpenLinkCommand { get; }

        public string Username
        {
            get => _username;
            set => SetField(ref _username, value);
        }

        /// <summary>
        /// Set from the password box; it is never held as a plain string.
        /// </summary>
        public SecureString Password
        {
            get => _password;
            set => SetField(ref _password, value);
        }

        public string Message
        {
            get => _message;
            set => SetField(ref _message, value);
        }

        public UserInfo UserInfo => _loginService.UserInfo;
        public bool IsLoggedIn => UserInfo.IsUserLoggedIn;
        public bool CanEditCredentials => !IsLoggedIn;
        public string LoginButtonCaption => IsLoggedIn ? Resources.Login_LogoutButtonCaption : Resources.Login_LoginButtonCaption;
        public Uri RegistrationUri => _constantResourceService.UserRegistrationUri;
        public Uri ManufacturingProfileUri => _constantResourceService.ManufacturingProfileUri;

        /// <summary>
        /// Refreshes everything derived from the login service's session.
        /// </summary>
        public void OnLoginStateChanged()
        {
            RaisePropertyChanged(nameof(UserInfo));
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(CanEditCredentials));
            RaisePropertyChanged(nameof(LoginButtonCaption));
        }

        #region INotify Boilerplate
        public event PropertyChangedEventHandler? PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            field = value;
            RaisePropertyChanged(propertyName);
        }
        #endregion
    }
}
