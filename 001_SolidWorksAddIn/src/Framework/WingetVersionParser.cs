using Brivodex.AddIn.Core.Services.Updater;
using Semver;
using System.Text.RegularExpressions;

namespace SolidWorksAddIn.Framework
{
    /// <summary>
    /// The winget source show command returns a list of the available versions.
    /// </summary>
    /// <remarks>
    /// Example:
    /// - No stable version is available. Both, beta and alpha versions are in the source repository
    /// => winget source show SolidWorks(Alpha|Beta) | findstr SolidWorksAddIn 
    ///    - "Versions   2.2.2 2.3.0"
    /// - Both versions are available. Only alpha version is in the source repository
    /// =>  winget source show SolidWorksAlpha | findstr SolidWorksAddIn       || winget source show SolidWorksBeta | findstr SolidWorksAddIn
    ///    - "Application Identifier   Brivodex.SolidWorks.Addin"
    ///    - "Application Name         SolidWorks Add-In"
    ///    - "Application Languages    en"
    ///    - "Versions                 2.3.0 2.4.0"
    /// </remarks>
    public class WingetVersionParser
    {
        private readonly VersionUtils _versionUtils;

        public WingetVersionParser(VersionUtils versionUtils)
        {
            _versionUtils = versionUtils;
        }

        /// <summary>
        /// Returns the versions of the first line that contains any.
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        public WingetVersions ParseLines(string lines)
        {
            WingetVersions wingetVersions = null;
            // Splitting on '\n' leaves '\r' from CRLF output; Trim removes it.
            string[] lineArray = lines.Split('\n');

            foreach (string line in lineArray)
            {
                wingetVersions = ParseSingleLine(line.Trim());
                if (wingetVersions != null)
                    break; // Exit the loop as soon as we have a result
            }


            return wingetVersions;
        }
        private WingetVersions ParseSingleLine(string line)
        {
            // Plain major.minor.patch only, so a suffix such as "-beta" is not part of the match.
            const string VERSION_REG_EX = @"\d+\.\d+\.\d+";

            // Lines holding three or more versions are skipped as well as lines holding none.
            MatchCollection versionMatches = Regex.Matches(line, VERSION_REG_EX);
            int versionMatchCount = versionMatches.Count;
            switch (versionMatchCount)
            {
                case 1:
                    return new WingetVersions(_versionUtils.ParseSemVersion(versionMatches[0].Value));
                case 2:
                    // Order follows the output, so "Versions 2.3.0 2.4.0" gives old 2.3.0 and new
                    // 2.4.0.
                    var oldVersion = _versionUtils.ParseSemVersion(versionMatches[0].Value);
                    var newVersion = _versionUtils.ParseSemVersion(versionMatches[1].Value);
                    return new WingetVersions(oldVersion, newVersion);
                default:
                    return null;
            }
        }
    }
}
