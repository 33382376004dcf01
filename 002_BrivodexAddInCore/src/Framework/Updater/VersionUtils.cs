/*
 * Reads the executing assembly's version and compares semantic versions. The assembly version is
 * cut to Major.Minor.Build before a strict parse, so its fourth component is dropped.
 */
using System;
using System.Reflection;
using Semver;

namespace Brivodex.AddIn.Core.Framework.Updater
{
    public class VersionUtils
    {
        public const string PACKAGE_ID = "Brivodex.BrivodexSOLIDWORKSPlugin";

        /// <summary>Checks if newVersion is newer than currentVersion</summary>
        public bool HasNewerVersion(SemVersion newVersion, SemVersion currentVersion)
        {
            // Precedence ignores build metadata, so 1.2.3+a is not newer than 1.2.3+b, while 1.3.0
            // against 1.2.9 gives a positive result.
            return newVersion.ComparePrecedenceTo(currentVersion) > 0;
        }

        public virtual SemVersion GetAssemblyVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return version == null ? null : ParseSemVersion($"{version.Major}.{version.Minor}.{version.Build}");
        }

        /// <summary>
        /// Gets our current version number
        /// </summary>
        public string GetCurrentVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // With no version available this returns "0.0.0", whereas GetAssemblyVersion returns
            // null in the same case.
            return version == null ? "0.0.0" : ParseSemVersion($"{version.Major}.{version.Minor}.{version.Build}").ToString();
        }

        public SemVersion ParseSemVersion(string version)
        {
            // Strict style accepts only the plain major.minor.patch form without leading zeros;
            // other input makes Parse throw.
            return SemVersion.Parse(version, SemVersionStyles.Strict);
        }
    }
}
