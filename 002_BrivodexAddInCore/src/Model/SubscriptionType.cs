namespace Brivodex.AddIn.Core.Model;

/// <summary>
/// Ranked by declaration order, so a higher subscription compares greater.
/// </summary>
public enum SubscriptionType
{
    None,
    Basic,
    Advanced,
    Beta,
    Enterprise,
    Admin
}
