/*
 * Holds a user's email, group memberships and login flag, and derives a subscription label and
 * feature permissions from the groups.
 */
using System.Collections.Generic;
using Brivodex.AddIn.Core.Properties;

namespace Brivodex.AddIn.Core.Model;

public class UserInfo
{
    public string Email { get; set; } = string.Empty;
    public List<UserGroup> Groups { get; set; } = new List<UserGroup>();
    public string SubscriptionCaption => Resources.Login_UserSubscriptionCaption;
    /// <summary>
    /// Checks the groups in priority order and returns the first match. A user in both Enterprise
    /// and Analysis is reported as Enterprise, and a user whose only group is CostCalculation gets
    /// "None".
    /// </summary>
    public string SubscriptionName
    {
        get
        {
            if (Groups.Contains(UserGroup.Admin))
            {
                return "Admin";
            }

            if (Groups.Contains(UserGroup.Enterprise))
            {
                return "Enterprise";
            }
            
            if (Groups.Contains(UserGroup.Optimization))
            {
                return "Professional";
            }
            
            if (Groups.Contains(UserGroup.Analysis))
            {
                return "Essential";
            }

            return "None";
        }
    }
    
    
    public string WelcomeUserCaption => Resources.Login_UserWelcomeCaption;
    public bool IsUserLoggedIn { get; set; }

    /// <summary>
    /// Admin or Enterprise grants every permission. Otherwise each permission requires its own
    /// group, so Optimization alone does not grant analysis.
    /// </summary>
    public bool HasAnalysisPermission => Groups.Contains(UserGroup.Admin) || Groups.Contains(UserGroup.Enterprise) ||
                                         Groups.Contains(UserGroup.Analysis);

    public bool HasOptimizationPermission => Groups.Contains(UserGroup.Admin) || Groups.Contains(UserGroup.Enterprise) ||
                                             Groups.Contains(UserGroup.Optimization);
    
    public bool HasCostCalculationPermission => Groups.Contains(UserGroup.Admin) || Groups.Contains(UserGroup.Enterprise) ||
                                                Groups.Contains(UserGroup.CostCalculation);
}
