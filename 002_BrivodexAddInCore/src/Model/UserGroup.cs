namespace Brivodex.AddIn.Core.Model;

/// <summary>
/// Cognito groups of a user; each one unlocks the results of its kind.
/// </summary>
public enum UserGroup
{
    Enterprise,
    Admin,
    Analysis,
    Optimization,
    CostCalculation
}
