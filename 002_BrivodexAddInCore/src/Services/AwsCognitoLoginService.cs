/*
 * Signs users in to an Amazon Cognito user pool using SRP and keeps the resulting access token as
 * the bearer header on the shared HTTP service. TryLogin blocks on GetIdToken, which
 * authenticates, sets the header and decodes the id token's payload. The email and group claims
 * from that payload become a new UserInfo. The CognitoUser created during login is kept so that
 * RefreshToken can later fetch a fresh access token. Logout clears the user, the header and
 * UserInfo.
 */
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http.Headers;
using System.Security;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Brivodex.AddIn.Core.Extensions;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.ServiceCommunication;
using Brivodex.AddIn.Core.Util;

namespace Brivodex.AddIn.Core.Services
{
    public class AwsCognitoLoginService : ILoginService
    {
        private readonly string _clientId;
        private readonly string _poolId;

        private const string AUTH_HEADER = "Bearer";
        private const string GROUP_ADVANCED = "advanced";
        private const string GROUP_BETA_CUSTOMER = "beta-customer";
        

        private readonly IHttpService _httpService;
        private CognitoUser _user;
        /// <summary>
        /// Only GetIdToken's catch blocks write this field and nothing clears it, so after a
        /// successful login TryLogin still reports the text of the most recent failed attempt, or
        /// an empty string if none has failed.
        /// </summary>
        private string _errorMessage = string.Empty;

        public AwsCognitoLoginService(IHttpService httpService, string clientId, string poolId)
        {
            _httpService = httpService;
            _clientId = clientId;
            _poolId = poolId;
            UserInfo = new UserInfo();
        }

        public UserInfo UserInfo { get; private set; }
        
        public bool TryLogin(string username, SecureString password, out string errorMessage)
        {
            // Blocking on Result depends on GetIdToken using ConfigureAwait(false). Exceptions
            // that GetIdToken does not catch reach this line wrapped in an AggregateException.
            var idToken = GetIdToken(username, password.ToUnsecureString()).Result;
            errorMessage = _errorMessage;

            if (idToken == null)
                return false;

            // A new UserInfo is assigned rather than the old one being changed. A token with no
            // email claim gives an empty Email.
            UserInfo = new UserInfo()
            {
                Email = idToken.Email ?? string.Empty,
                SubscriptionType = GetSubscriptionType(idToken.CognitoGroups),
                IsUserLoggedIn = true
            };

            return true;
        }

        public void Logout()
        {
            UserInfo = new UserInfo();
            _httpService.DefaultAuthorizationHeader = null;
            _user = null;
        }

        public bool RefreshToken()
        {
            // Refreshing needs the user from a login attempt since the last logout; without one it
            // reports failure.
            if (_user == null)
                return false;

            // Uses the refresh token held by the CognitoUser from the last login and replaces the
            // bearer header with the new access token. Failures of this call are not caught here.
            var authResponse = _user.StartWithRefreshTokenAuthAsync(new InitiateRefreshTokenAuthRequest
            {
                AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH,
            }).Result;

            _httpService.DefaultAuthorizationHeader =
                new AuthenticationHeaderValue(AUTH_HEADER, authResponse.AuthenticationResult.AccessToken);

            return true;
        }

        internal static SubscriptionType GetSubscriptionType(IList<string> cognitoGroups)
        {
            if (cognitoGroups.IsNullOrEmpty())
                return SubscriptionType.None;
            
            var subscriptionLookup = new Dictionary<string, SubscriptionType>
            {
                ["basic"] = SubscriptionType.Basic,
                [GROUP_ADVANCED] = SubscriptionType.Advanced,
                [GROUP_BETA_CUSTOMER] = SubscriptionType.Beta,
                ["enterprise"] = SubscriptionType.Enterprise,
                ["admin"] = SubscriptionType.Admin
            };
            
            // Each group is looked up in the table, and unknown groups count as None. The greatest
            // enum value wins. Keys match case-sensitively, so a group named Basic gives None,
            // while basic gives SubscriptionType.Basic.
            return cognitoGroups.Select(cognitoGroup => subscriptionLookup.GetOrDefault(cognitoGroup, SubscriptionType.None)).Max();
        }
        
        private async Task<IdToken> GetIdToken(string username, string password)
        {
            IdToken idToken;
            // A new client, pool and user are created on every call, in the EU Central 1 region.
            // _user is replaced even when authentication then fails.
            var provider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), Amazon.RegionEndpoint.EUCentral1);
            var userPool = new CognitoUserPool(_poolId, _clientId, provider);
            _user = new CognitoUser(username, _clientId, userPool, provider);

            var authReq = new InitiateSrpAuthRequest
            {
                Password = password
            };

            try
            {
                // ConfigureAwait(false) keeps the continuation off the caller's context. Without
                // it, TryLogin's blocking Result would deadlock on a UI thread.
                var authResponse = await _user.StartWithSrpAuthAsync(authReq).ConfigureAwait(false);
                var token = new JwtSecurityToken(authResponse.AuthenticationResult.IdToken);

                // The access token, not the id token, becomes the bearer header for later
                // requests.
                _httpService.DefaultAuthorizationHeader =
                    new AuthenticationHeaderValue(AUTH_HEADER, authResponse.AuthenticationResult.AccessToken);

                // The id token payload is serialized to JSON and read back to fill IdToken's email
                // and group fields.
                idToken = JsonConvert.DeserializeObject<IdToken>(token.Payload.SerializeToJson());
            }
            catch (UserNotConfirmedException e)
            {

                _errorMessage = string.Format(Resources.Login_RequestError, $"{System.Environment.NewLine}{Resources.Login_UnconfirmedUserError}");

                CoreLogger.Log.Warn($"{_errorMessage}{System.Environment.NewLine}{e.GetAllExceptionMessages()}", MessageId.LoginError);

                idToken = null;
            }
            catch (NotAuthorizedException e)
            {
                _errorMessage = string.Format(Resources.Login_RequestError, $"{System.Environment.NewLine}{Resources.Login_CredentialError}");

                CoreLogger.Log.Warn($"{_errorMessage}{System.Environment.NewLine}{e.GetAllExceptionMessages()}", MessageId.LoginError);

                idToken = null;
            }
            catch (System.Exception e) when (e.InnerException is System.Net.WebException)
            {
                // Any exception whose inner exception is a WebException is reported as a
                // connection failure. This includes service exceptions, because this filter is
                // checked before the AmazonServiceException clause.
                _errorMessage = string.Format(Resources.Login_RequestError, $"{System.Environment.NewLine}{Resources.Login_ConnectionError}");

                CoreLogger.Log.Error($"{_errorMessage}{System.Environment.NewLine}{e.GetAllExceptionMessages()}", MessageId.LoginError);

                idToken = null;
            }
            catch (AmazonServiceException e)
            {
                // Remaining service errors are reported as server errors. Exceptions that match
                // none of these clauses propagate out of GetIdToken.
                _errorMessage = string.Format(Resources.Login_RequestError, $"{System.Environment.NewLine}{Resources.Login_ServerError}");

                CoreLogger.Log.Error($"{_errorMessage}{System.Environment.NewLine}{e.GetAllExceptionMessages()}", MessageId.LoginError);

                idToken = null;
            }

            return idToken;
        }
    }
}
