/*
 * Holds the installed package version and, when one was parsed, a newer one. Equality compares
 * both and lets NewVersion be null.
 */
using Brivodex.AddIn.Core.Framework.Updater;
using Semver;

namespace SolidWorksAddIn.Framework.Winget
{
    public class WingetVersions
    {
        public WingetVersions(SemVersion currentVersion)
        {
            this.CurrentVersion = currentVersion;
            // A null NewVersion marks that only one version number was found on the line.
            this.NewVersion = null;
        }

        public WingetVersions(SemVersion currentVersion, SemVersion newVersion)
        {
            this.CurrentVersion = currentVersion;
            this.NewVersion = newVersion;
        }

        public SemVersion CurrentVersion { get; }
        public SemVersion NewVersion { get; }

        protected bool Equals(WingetVersions other)
        {
            return CurrentVersion.Equals(other.CurrentVersion) && Equals(NewVersion, other.NewVersion);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WingetVersions)obj);
        }
    }
}
