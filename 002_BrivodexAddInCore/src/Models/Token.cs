/*
 * Maps the claims of a decoded token payload. Token holds the subject and the Cognito group list,
 * which starts empty when the claim is absent, and IdToken adds the email, the verification flag
 * and the names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models
{
    public class Token
    {
        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("cognito:groups")]
        public List<string> CognitoGroups { get; set; } = new List<string>();
    }

    public class IdToken : Token
    {
        [JsonProperty("email_verified")]
        public bool EmailVerified { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
