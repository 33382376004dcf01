/*
 * Signs a user in to a Cognito user pool with SRP, puts the returned access token on the shared
 * HTTP service as the default Bearer header, and builds UserInfo from the email and group claims
 * of the ID token. TryLogin blocks on the async GetIdToken. Unconfirmed users, rejected
 * credentials and exceptions wrapping a WebException are logged and reported through an error
 * message; other exceptions propagate. The CognitoUser created at sign-in is kept, so RefreshToken
 * can renew the header until Logout clears it. GetSubscriptionType is a separate static helper
 * that ranks group names.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UserInfo = Brivodex.AddIn.Core.Model.UserInfo;
using Resources = Brivodex.AddIn.Core.Properties.Resources;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    public class AwsCognitoAuthService : IAuthService
    {
        /// <summary>
        /// Cognito app client id and pool id, read from settings once in the constructor and used
        /// to build the pool and user on each sign-in attempt.
        /// </summary>
        private readonly string _clientId;
        private readonly string _poolId;

        /// <summary>
        /// Scheme of the Authorization header set after both sign-in and refresh.
        /// </summary>
        private const string AUTH_HEADER = "Bearer";
        /// <summary>
        /// These group names also serve as keys in GetSubscriptionType's lookup.
        /// </summary>
        private const string GROUP_ADVANCED = "advanced";
        private const string GROUP_BETA_CUSTOMER = "beta-customer";

        private readonly IHttpService _httpService;
        private readonly IJsonConverter _jsonConverter;
        private readonly ILogger _logger;

        /// <summary>
        /// Replaced on every GetIdToken call before the request is sent, whether or not the sign-in
        /// succeeds, and cleared on logout.
        /// </summary>
        private CognitoUser _user;
        /// <summary>
        /// Only GetIdToken's catch blocks assign this; TryLogin passes it out through its
        /// errorMessage parameter.
        /// </summary>
        private string _errorMessage = string.Empty;

        public AwsCognitoAuthService(
            IHttpService httpService,
            IJsonConverter jsonConverter,
            IAppSettings appSettings,
            ILogger logger)
        {
            _httpService = httpService;
            _jsonConverter = jsonConverter;
            _logger = logger;
            _clientId = appSettings.Cognito.ClientId;
            _poolId = appSettings.Cognito.PoolId;
            // Starts from an empty UserInfo, so the property is non-null before the first login.
            UserInfo = new UserInfo();
        }

        public UserInfo UserInfo { get; private set; }

        public bool TryLogin(string username, System.Security.SecureString password, out string errorMessage)
        {
            // .Result blocks the caller until sign-in finishes. GetIdToken awaits with
            // ConfigureAwait(false), so its continuation does not need the blocked caller's
            // context. Exceptions it rethrows arrive wrapped in an AggregateException.
            var cognitoToken = GetIdToken(username, password.ToUnsecureString()).Result;
            errorMessage = _errorMessage;

            // Null means one of the failures handled in GetIdToken, which has already logged it.
            if (cognitoToken == null)
            {
                return false;
            }

            // UserInfo is replaced as a whole. A missing email claim becomes an empty string, and
            // groups that MapCognitoGroups does not know are dropped.
            UserInfo = new UserInfo
            {
                Email = cognitoToken.Email ?? string.Empty,
                IsUserLoggedIn = true,
                Groups = MapCognitoGroups(cognitoToken.CognitoGroups),
            };

            return true;
        }

        /// <summary>
        /// Keeps the input order and any duplicates, and skips names it does not know. For example,
        /// ["admin", "basic", "admin"] yields [Admin, Admin], because "basic" has no UserGroup case
        /// here.
        /// </summary>
        private List<UserGroup> MapCognitoGroups(List<string> cognitoGroups)
        {
            var userGroups = new List<UserGroup>();
            foreach (string? cognitoGroup in cognitoGroups)
            {
                switch (cognitoGroup)
                {
                case "enterprise":
                    userGroups.Add(UserGroup.Enterprise);
                    break;
                case "admin":
                    userGroups.Add(UserGroup.Admin);
                    break;
                case "analysis":
                    userGroups.Add(UserGroup.Analysis);
                    break;
                case "optimization":
                    userGroups.Add(UserGroup.Optimization);
                    break;
                case "cost-calculation":
                    userGroups.Add(UserGroup.CostCalculation);
                    break;
                }
            }

            return userGroups;
        }

        /// <summary>
        /// Resets only local state, the shared header and the user a refresh would sign in again. No
        /// sign-out request is sent to Cognito.
        /// </summary>
        public void Logout()
        {
            UserInfo = new UserInfo();
            _httpService.DefaultAuthorizationHeader = null;
            _user = null;
        }

        /// <summary>
        /// Returns false only when no sign-in was attempted since the last logout. A rejected refresh
        /// throws from .Result instead of returning false.
        /// </summary>
        public bool RefreshToken()
        {
            if (_user == null)
            {
                return false;
            }

            // Refreshes through the CognitoUser from the last sign-in attempt, using the session
            // tokens the SDK keeps on that user after a successful SRP exchange.
            var authFlowResponse = _user.StartWithRefreshTokenAuthAsync(
                    new InitiateRefreshTokenAuthRequest
                    {
                        AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH,
                    })
                .Result;

            // Only the header changes. UserInfo keeps the claims read at the original login.
            _httpService.DefaultAuthorizationHeader = new AuthenticationHeaderValue(AUTH_HEADER, authFlowResponse.AuthenticationResult.AccessToken);

            return true;
        }

        /// <summary>
        /// Maps each group to a SubscriptionType and returns the largest by the enum's underlying
        /// value, with unknown names counting as None. Input for which IsNullOrEmpty holds returns
        /// None before the lookup. For example, ["basic", "admin"] maps to [Basic, Admin], and Max
        /// picks whichever of the two has the greater value.
        /// </summary>
        internal static SubscriptionType GetSubscriptionType(IList<string> cognitoGroups)
        {
            if (cognitoGroups.IsNullOrEmpty()) 
                return SubscriptionType.None;
                
            // The dictionary is built again on every call and uses the default case-sensitive
            // string comparer, so "Admin" counts as None.
            var subscriptionLookup = new Dictionary<string, SubscriptionType>
            {
                ["basic"] = SubscriptionType.Basic,
                [GROUP_ADVANCED] = SubscriptionType.Advanced,
                [GROUP_BETA_CUSTOMER] = SubscriptionType.Beta,
                ["enterprise"] = SubscriptionType.Enterprise,
                ["admin"] = SubscriptionType.Admin,
            };

            return cognitoGroups
                .Select(cognitoGroup => subscriptionLookup.GetOrDefault(cognitoGroup, SubscriptionType.None))
                .Max();
        }

        private async Task<CognitoIdTokenDto?> GetIdToken(string username, string password)
        {
            // Each attempt creates a new client for eu-central-1 with anonymous AWS credentials.
            // The user proves identity through the SRP exchange with the password, not with AWS
            // keys.
            var provider = new AmazonCognitoIdentityProviderClient(
                new AnonymousAWSCredentials(),
                RegionEndpoint.EUCentral1);
            var userPool = new CognitoUserPool(_poolId, _clientId, provider);
            _user = new CognitoUser(
                username,
                _clientId,
                userPool,
                provider);
            var authRequest = new InitiateSrpAuthRequest
            {
                Password = password,
            };

            try
            {
                AuthFlowResponse authResponse =
                    await _user.StartWithSrpAuthAsync(authRequest).ConfigureAwait(false);
                // Only decodes the ID token to read its claims. The payload is reserialized to
                // JSON and mapped onto CognitoIdTokenDto, where the cognito:groups claim reaches
                // CognitoGroups through its JsonPropertyName.
                var token = new JwtSecurityToken(authResponse.AuthenticationResult.IdToken);
                // The access token, not the ID token, becomes the Bearer header for every later
                // request made through the shared HTTP service.
                _httpService.DefaultAuthorizationHeader =
                    new AuthenticationHeaderValue(AUTH_HEADER, authResponse.AuthenticationResult.AccessToken);
                var cognitoIdTokenDto = _jsonConverter.DeserializeUnsafe<CognitoIdTokenDto>(token.Payload.SerializeToJson());
                return cognitoIdTokenDto;
            }
            catch (UserNotConfirmedException e)
            {
                // Each handled failure formats the same outer message with a specific reason after
                // a line break. It logs that message together with the exception messages, then
                // falls through to return null.
                _errorMessage = string.Format(
                   Resources.Login_RequestError,
                   $"{Environment.NewLine}{Resources.Login_UnconfirmedUserError}");
                _logger.LogWarning(
                    _errorMessage + Environment.NewLine + e.GetAllExceptionMessages(),
                    MessageId.LoginError);
            }
            catch (NotAuthorizedException e)
            {
                _errorMessage = string.Format(Resources.Login_RequestError,
                    $"{Environment.NewLine}{Resources.Login_CredentialError}");
                _logger.LogWarning(
                    _errorMessage + Environment.NewLine + e.GetAllExceptionMessages(),
                    MessageId.LoginError);
            }
            catch (Exception e)
            {
                // Only exceptions whose inner exception is a WebException count as connection
                // errors. Any other exception leaves GetIdToken and surfaces through .Result in
                // TryLogin.
                if (!(e.InnerException is WebException))
                {
                    throw;
                }

                _errorMessage = string.Format(Resources.Login_RequestError,
                    $"{Environment.NewLine}{Resources.Login_ConnectionError}");
                _logger.LogWarning(
                    _errorMessage + Environment.NewLine + e.GetAllExceptionMessages(),
                    MessageId.LoginError);
            }

            return null;
        }
    }
}
