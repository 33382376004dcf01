/*
 * Version helpers built on the Semver library, reducing the executing assembly's four-part version
 * to a strictly parsed major.minor.patch value.
 */
using System.Reflection;
using Semver;

namespace Brivodex.AddIn.Core.Services.Updater
{
    public class VersionUtils
    {
        public const string PACKAGE_ID = "Brivodex.BrivodexSOLIDWORKSPlugin";

        public bool HasNewerVersion(SemVersion newVersion, SemVersion currentVersion)
        {
            // Precedence comparison ignores build metadata, so 1.2.0+a is not newer than 1.2.0+b.
            return newVersion.ComparePrecedenceTo(currentVersion) > 0;
        }

        public virtual SemVersion? GetAssemblyVersion()
        {
            var vers = Assembly.GetExecutingAssembly().GetName().Version;
            if (vers == null)
            {
                return null;
            }

            return ParseSemVersion($"{vers.Major}.{vers.Minor}.{vers.Build}");
        }

        public string GetCurrentVersion()
        {
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (currentVersion == null)
            {
                // Without a version, the string 0.0.0 is returned instead of null.
                return "0.0.0";
            }

            return ParseSemVersion($"{currentVersion.Major}.{currentVersion.Minor}.{currentVersion.Build}").ToString();
        }

        public SemVersion ParseSemVersion(string version)
        {
            return SemVersion.Parse(version, SemVersionStyles.Strict);
        }
    }
}
