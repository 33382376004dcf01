// Stand-in for AWS Cognito (AWSSDK.CognitoIdentityProvider), a sign-in service that can't be had
// here. The user pool is the users file cognito-users.json beside this assembly (user name,
// password, confirmed flag). Users have no groups, so they sign in unpaid; only
// AdminAddUserToGroupAsync, called by a test, adds a group for the rest of the process.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderClient
    {
        private static readonly Lazy<Dictionary<string, PoolUser>> Users = new Lazy<Dictionary<string, PoolUser>>(ReadUsers);

        /// <summary>
        /// The credentials and region are ignored here. The SDK client uses them to sign its
        /// requests and choose the regional endpoint, while this one reads only the local users
        /// file.
        /// </summary>
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<AdminAddUserToGroupResponse> AdminAddUserToGroupAsync(AdminAddUserToGroupRequest request)
        {
            // An unknown user name throws KeyNotFoundException here, not Cognito's
            // UserNotFoundException. Any group name is accepted without the group having to exist.
            var user = Users.Value[request.Username];
            lock (user.Groups)
            {
                user.Groups.Add(request.GroupName);
            }
            return Task.FromResult(new AdminAddUserToGroupResponse());
        }

        internal AuthenticationResultType SignIn(string username, string password)
        {
            if (!Users.Value.TryGetValue(username, out var user) || user.Password != password)
            {
                throw new NotAuthorizedException("Incorrect username or password.");
            }
            if (!user.Confirmed)
            {
                throw new UserNotConfirmedException("User is not confirmed.");
            }
            return new AuthenticationResultType
            {
                IdToken = Token(user, ("email", user.Username)),
                AccessToken = Token(user, ("username", user.Username)),
                RefreshToken = Guid.NewGuid().ToString()
            };
        }

        internal string NewAccessToken(string username)
        {
            var user = Users.Value[username];
            return Token(user, ("username", user.Username));
        }

        private static string Token(PoolUser user, (string Name, string Value) claim)
        {
            var payload = new JwtPayload { ["sub"] = user.Username, [claim.Name] = claim.Value };
            lock (user.Groups)
            {
                if (user.Groups.Count > 0)
                {
                    payload["cognito:groups"] = user.Groups.ToArray();
                }
            }
            // The token carries no signature, since the JwtHeader has no signing credentials,
            // whereas Cognito signs its tokens.
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(), payload));
        }

        private static Dictionary<string, PoolUser> ReadUsers()
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(AmazonCognitoIdentityProviderClient).Assembly.Location)!, "cognito-users.json");
            var users = JsonSerializer.Deserialize<List<PoolUser>>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            return users.ToDictionary(u => u.Username);
        }

        private class PoolUser
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public bool Confirmed { get; set; }
            public List<string> Groups { get; } = new List<string>();
        }
    }

    public class AuthFlowType
    {
        public static readonly AuthFlowType REFRESH_TOKEN_AUTH = new AuthFlowType("REFRESH_TOKEN_AUTH");

        public AuthFlowType(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class AuthenticationResultType
    {
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }

    public class AdminAddUserToGroupRequest
    {
        public string Username { get; set; }
        public string GroupName { get; set; }
    }

    public class AdminAddUserToGroupResponse
    {
    }

    public class NotAuthorizedException : AmazonServiceException
    {
        public NotAuthorizedException(string message) : base(message)
        {
        }
    }

    public class UserNotConfirmedException : AmazonServiceException
    {
        public UserNotConfirmedException(string message) : base(message)
        {
        }
    }
}
