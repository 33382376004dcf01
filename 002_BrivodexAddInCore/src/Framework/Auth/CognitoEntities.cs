/*
 * Shapes for a Cognito token's claims once its payload is serialized as JSON; the ID token type
 * adds profile claims such as email and names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    // Field names taken from https://docs.aws.amazon.com/cognito/latest/developerguide/amazon-cognito-user-pools-using-tokens-with-identity-providers.html
    public class CognitoTokenDto
    {
        public string? Sub { get; set; }
        
        /// <summary>
        /// Binds the colon-named claim. It defaults to an empty list, so a token without this claim
        /// still yields a list to iterate.
        /// </summary>
        [JsonPropertyName("cognito:groups")]
        public List<string> CognitoGroups { get; set; } = new();
    }

    public class CognitoIdTokenDto : CognitoTokenDto
    {
        public bool EmailVerified { get; set; }
        public string? GivenName { get; set; }
        public string? FamilyName { get; set; }
        public string? Email { get; set; }
    }
}
