/*
 * Exercises LoginService over AwsCognitoAuthService, built from the local settings. The tests
 * check what a sign-in, a refused sign-in, a logout and an automatic sign-in leave in UserInfo, in
 * the HttpService's default authorization header, in the in-memory credential store and through
 * the login event. Group membership is granted up front through GrantGroup, which AnalysisTests
 * also calls. alice is granted no group anywhere in these tests, and ListedUserSignsInUnpaid
 * expects her group list to be empty.
 */
using System.Net;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;
using Brivodex.AddIn.Core.Api;
using Brivodex.AddIn.Core.Framework.Auth;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Service;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Brivodex.AddIn.Core.Tests;

public class LoginTests
{
    private readonly HttpService _httpService = new();
    private readonly InMemoryCredentialsRepository _credentials = new();
    private readonly AuthenticationEvent _authenticationEvent = new();
    private readonly LoginService _loginService;

    public LoginTests()
    {
        var settings = new AppSettingsAccessor("local").GetAppSettings();
        var jsonConverter = new JsonConverter(new JsonSerializerOptionsProvider().SnakeCase(), new EmptyTracker());
        var authService = new AwsCognitoAuthService(_httpService, jsonConverter, settings, NullLogger.Instance);
        _loginService = new LoginService(authService, new ErrorContext(), NullLogger.Instance, _credentials, _authenticationEvent);
    }

    /// <summary>
    /// Adds the user to the group through an admin call made with anonymous credentials in EU
    /// Central 1, and blocks until the call completes.
    /// </summary>
    internal static void GrantGroup(string username, string group) =>
        new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), RegionEndpoint.EUCentral1)
            .AdminAddUserToGroupAsync(new AdminAddUserToGroupRequest { Username = username, GroupName = group }).Wait();

    /// <summary>
    /// NetworkCredential with an empty user name is used only to turn the text into a SecureString.
    /// </summary>
    private static System.Security.SecureString Secure(string text) => new NetworkCredential("", text).SecurePassword;

    [Fact]
    public void ListedUserSignsInUnpaid()
    {
        var loginRaised = false;
        // The handler only records that the login event was raised.
        _authenticationEvent.LoginEventHandler += () => { loginRaised = true; return Task.CompletedTask; };

        _loginService.Login("alice@example.com", Secure("alice-password"));

        Assert.True(_loginService.UserInfo.IsUserLoggedIn);
        Assert.Equal("alice@example.com", _loginService.UserInfo.Email);
        Assert.Empty(_loginService.UserInfo.Groups);
        Assert.False(_loginService.UserInfo.HasAnalysisPermission);
        Assert.Equal("Bearer", _httpService.DefaultAuthorizationHeader.Scheme);
        // A successful sign-in saves the credentials, and the stored user name is the address.
        Assert.Equal("alice@example.com", _credentials.GetCredential().UserName);
        Assert.True(loginRaised);
    }

    [Fact]
    public void GrantedGroupsGivePermissions()
    {
        GrantGroup("carol@example.com", "optimization");

        _loginService.Login("carol@example.com", Secure("carol-password"));

        // Exactly one group is expected, the one granted just above.
        Assert.Equal([UserGroup.Optimization], _loginService.UserInfo.Groups);
        Assert.True(_loginService.UserInfo.HasOptimizationPermission);
        Assert.False(_loginService.UserInfo.HasCostCalculationPermission);
        Assert.Equal("Professional", _loginService.UserInfo.SubscriptionName);
    }

    [Fact]
    public void RefusedSignInsLeaveTheUserLoggedOut()
    {
        _loginService.Login("alice@example.com", Secure("wrong"));
        Assert.False(_loginService.UserInfo.IsUserLoggedIn);
        // A wrong password gives the request error wrapping the credential error, and nothing is
        // saved, so the stored user name stays empty.
        Assert.Equal(string.Format(Resources.Login_RequestError, Environment.NewLine + Resources.Login_CredentialError), _loginService.ErrorMessage);
        Assert.Equal("", _credentials.GetCredential().UserName);

        _loginService.Login("dave@example.com", Secure("dave-password"));
        Assert.False(_loginService.UserInfo.IsUserLoggedIn);
        // dave uses the usual password pattern yet is refused as unconfirmed.
        Assert.Equal(string.Format(Resources.Login_RequestError, Environment.NewLine + Resources.Login_UnconfirmedUserError), _loginService.ErrorMessage);

        _loginService.Login("", Secure("alice-password"));
        // An empty user name gives the need-credentials message on its own, without the
        // request-error wrapper.
        Assert.Equal(Resources.Login_NeedCredentialsError, _loginService.ErrorMessage);
    }

    [Fact]
    public void LogoutClearsSavedCredentialsAndAutoLoginUsesThem()
    {
        _loginService.Login("alice@example.com", Secure("alice-password"));
        _loginService.Logout();
        Assert.False(_loginService.UserInfo.IsUserLoggedIn);
        Assert.Null(_httpService.DefaultAuthorizationHeader);
        Assert.Equal("", _credentials.GetCredential().UserName);
        // A token refresh after the logout does not sign the user in again.
        Assert.False(_loginService.TryRefreshToken());
        Assert.Null(_httpService.DefaultAuthorizationHeader);

        // Credentials saved by hand play the part of an earlier session, and TryAutoLogin signs in
        // from them.
        _credentials.SaveCredential("alice@example.com", Secure("alice-password"));
        _loginService.TryAutoLogin();
        Assert.True(_loginService.UserInfo.IsUserLoggedIn);
    }
}
