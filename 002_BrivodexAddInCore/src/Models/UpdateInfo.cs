/*
 * Describes the outcome of an update check as init-only version values and flags. Equality
 * compares all five properties, so results built separately with the same values count as equal.
 */
using Semver;

namespace Brivodex.AddIn.Core.Models
{
    public class UpdateInfo
    {
        public SemVersion CurrentPluginVersion { get; init; }
        public SemVersion NewPluginVersion { get; init; }
        public SemVersion CurrentAssemblyVersion { get; init; }
        public bool HasNewerVersion { get; init; }
        public bool IsValid { get; init; }

        /// <summary>
        /// Uses the static object Equals for versions, so two nulls match and a null never matches
        /// a set version.
        /// </summary>
        protected bool Equals(UpdateInfo other)
        {
            return Equals(CurrentPluginVersion, other.CurrentPluginVersion) &&
                   Equals(NewPluginVersion, other.NewPluginVersion) &&
                   Equals(CurrentAssemblyVersion, other.CurrentAssemblyVersion) &&
                   HasNewerVersion == other.HasNewerVersion &&
                   IsValid == other.IsValid;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) 
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a base
            // instance with identical values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((UpdateInfo)obj);
        }
    }
}
