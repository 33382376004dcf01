/*
 * Holds the result of an update check: the installed and offered plugin versions, the running
 * assembly version, whether a newer version exists, and whether the versions passed validation.
 * Equality compares all five properties and requires both objects to have the same runtime type.
 */
using Semver;

namespace Brivodex.AddIn.Core.Model;

public class UpdateInfo
{
    public required SemVersion CurrentPluginVersion { get; init; }
    public required SemVersion NewPluginVersion { get; init; }
    public required SemVersion CurrentAssemblyVersion { get; init; }
    public required bool HasNewerVersion { get; init; }
    public required bool IsValid { get; init; }

    /// <summary>
    /// Compares versions with object Equals, so two null versions count as equal.
    /// </summary>
    protected bool Equals(UpdateInfo other)
    {
        return Equals(CurrentPluginVersion, other.CurrentPluginVersion) && Equals(NewPluginVersion, other.NewPluginVersion) && Equals(CurrentAssemblyVersion, other.CurrentAssemblyVersion) && HasNewerVersion == other.HasNewerVersion && IsValid == other.IsValid;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((UpdateInfo)obj);
    }
}
