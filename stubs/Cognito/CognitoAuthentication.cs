// Stand-in for Amazon.Extensions.CognitoAuthentication, the sign-in flows of AWS Cognito that
// can't be had here. Signs a user of the stand-in pool in with the password in place of SRP and
// refreshes the access token of a user who signed in.
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        public CognitoUserPool(string poolId, string clientId, AmazonCognitoIdentityProviderClient provider)
        {
        }
    }

    public class CognitoUser
    {
        private readonly AmazonCognitoIdentityProviderClient _provider;
        private string _refreshToken;

        public CognitoUser(string userId, string clientId, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider)
        {
            UserId = userId;
            _provider = provider;
        }

        public string UserId { get; }

        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest request)
        {
            var result = _provider.SignIn(UserId, request.Password);
            _refreshToken = result.RefreshToken;
            return Task.FromResult(new AuthFlowResponse { AuthenticationResult = result });
        }

        public Task<AuthFlowResponse> StartWithRefreshTokenAuthAsync(InitiateRefreshTokenAuthRequest request)
        {
            if (_refreshToken == null)
            {
                throw new NotAuthorizedException("Refresh token is missing.");
            }
            var result = new AuthenticationResultType { AccessToken = _provider.NewAccessToken(UserId) };
            return Task.FromResult(new AuthFlowResponse { AuthenticationResult = result });
        }
    }

    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class InitiateRefreshTokenAuthRequest
    {
        public AuthFlowType AuthFlowType { get; set; }
    }

    public class AuthFlowResponse
    {
        public AuthenticationResultType AuthenticationResult { get; set; }
    }
}
