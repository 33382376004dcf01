/*
 * Coordinates login and logout. It checks the input, delegates authentication and token refresh to
 * IAuthService, stores or clears credentials through the repository, tags the error context with
 * the user's email and fires authentication events. UserInfo is read through from the auth
 * service, and PropertyChanged is raised for it after each login attempt or logout so that
 * bindings refresh. TryAutoLogin replays saved credentials through the same Login path.
 */
using System;
using System.ComponentModel;
using System.Net;
using Brivodex.AddIn.Core.Framework.Auth;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Model;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Properties;
using System.Runtime.CompilerServices;

namespace Brivodex.AddIn.Core.Service;

public class LoginService : ILoginService, INotifyPropertyChanged
{
    public string ErrorMessage { get; set; } = string.Empty;

    private readonly ICredentialsRepository _credentialsRepository;

    private readonly IAuthService _authService;
    private readonly ErrorContext _errorContext;
    private readonly ILogger _logger;
    private readonly AuthenticationEvent _authenticationEvent;

    public LoginService(IAuthService authService, ErrorContext errorContext, ILogger logger,
        ICredentialsRepository credentialsRepository, AuthenticationEvent authenticationEvent)
    {
        _authService = authService;
        _errorContext = errorContext;
        _logger = logger;
        _credentialsRepository = credentialsRepository;
        _authenticationEvent = authenticationEvent;
    }

    public UserInfo UserInfo => _authService.UserInfo;

    public event PropertyChangedEventHandler? PropertyChanged;

    public NetworkCredential GetSavedCredentials()
    {
        return _credentialsRepository.GetCredential();
    }

    /// <summary>
    /// Clears the previous error first. A failed TryLogin records its message, but the method keeps
    /// going, so the error context and notification reflect whatever state the auth service now
    /// holds. Credentials are saved and OnLogin fired only when the user ends up logged in.
    /// </summary>
    public void Login(string username, System.Security.SecureString password)
    {
        ErrorMessage = string.Empty;
        if (!SanityCheckCredentials(username, password))
        {
            return;
        }

        if (!_authService.TryLogin(username, password, out var errorResult))
        {
            ErrorMessage = errorResult;
        }

        _errorContext.User = UserInfo.Email;
        RaisePropertyChanged(nameof(UserInfo));

        if (UserInfo.IsUserLoggedIn)
        {
            SaveCredentials(username, password);
            _authenticationEvent.OnLogin();
        }
    }

    public void TryAutoLogin()
    {
        var savedCredentials = GetSavedCredentials();
        // Skips the attempt when no name or an empty password was saved, so a first start shows no
        // empty-credentials error.
        if (!string.IsNullOrEmpty(savedCredentials.UserName) && savedCredentials.SecurePassword.Length > 0)
        {
            Login(savedCredentials.UserName, savedCredentials.SecurePassword);
        }
    }

    /// <summary>
    /// Clears the local flag, stored credentials and error-context user before OnLogout fires, so
    /// listeners already see the logged-out state.
    /// </summary>
    public void Logout()
    {
        _authService.Logout();
        UserInfo.IsUserLoggedIn = false;
        _credentialsRepository.ClearCredentials();
        _errorContext.User = "";
        _authenticationEvent.OnLogout();
        RaisePropertyChanged(nameof(UserInfo));
    }

    public void SaveCredentials(string username, System.Security.SecureString password)
    {
        _credentialsRepository.SaveCredential(username, password);
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// On an empty name or password, sets the localized error and marks the user logged out without
    /// contacting the auth service.
    /// </summary>
    private bool SanityCheckCredentials(string username, System.Security.SecureString password)
    {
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
    /// Any exception from the refresh is logged and turned into a false result instead of
    /// propagating to the caller.
    /// </summary>
    public bool TryRefreshToken()
    {
        var success = false;
        try
        {
            success = _authService.RefreshToken();
        }
        catch (Exception e)
        {
            _logger.LogError(
                string.Format(ConstantResources.LogMessage_UserAccessTokenRefreshError, e.Message),
                MessageId.LoginAccessTokenRefreshError);
        }

        return success;
    }
}
