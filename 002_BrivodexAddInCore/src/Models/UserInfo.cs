/*
 * Holds the signed-in user's email, login flag and subscription type for display. The captions are
 * read from resources on every access, and SubscriptionName is the enum member's name.
 */
using Brivodex.AddIn.Core.Properties;

namespace Brivodex.AddIn.Core.Models
{
    /// <summary>
    /// For specifying the user info
    /// </summary>
    public class UserInfo
    {
        public string Email { get; set; } = string.Empty;
        public string SubscriptionCaption { get => Resources.Login_UserSubscriptionCaption; }
        public string SubscriptionName { get => SubscriptionType.ToString(); }

        public SubscriptionType SubscriptionType { get; set; }

        public string WelcomeUserCaption { get => Resources.Login_UserWelcomeCaption; }

        public bool IsUserLoggedIn { get; set; }
    }
}
