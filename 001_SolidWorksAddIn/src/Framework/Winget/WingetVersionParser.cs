/*
 * Pulls semantic versions out of winget list output. The text is split into lines, and the first
 * line that contains one or two x.y.z numbers decides the result.
 */
using System.Text.RegularExpressions;
using Brivodex.AddIn.Core.Framework.Updater;

namespace SolidWorksAddIn.Framework.Winget
{
    public class WingetVersionParser
    {
        private readonly VersionUtils _versionUtils;

        public WingetVersionParser(VersionUtils versionUtils)
        {
            this._versionUtils = versionUtils;
        }

        public WingetVersions ParseLines(string lines)
        {
            WingetVersions result = null;
            // Trimming each line after splitting on '\n' also removes a trailing '\r' from Windows
            // line endings.
            var arrLines = lines.Split('\n');
            foreach (var line in arrLines)
            {
                result = ParseSingleLine(line.Trim());
                if (result != null) break;
            }
            // Null when no line matched.
            return result;
        }

        private WingetVersions ParseSingleLine(string line)
        {
            // For example, a line with 1.2.3 and 1.3.0 gives current 1.2.3 and new 1.3.0. A line
            // with three matches is skipped, like a line with none.
            var matches = Regex.Matches(line, @"\d+\.\d+\.\d+");

            switch (matches.Count)
            {
                case 1:
                    return new WingetVersions(this._versionUtils.ParseSemVersion(matches[0].Value));
                case 2:
                    var currentVersion = this._versionUtils.ParseSemVersion(matches[0].Value);
                    var newerVersion = this._versionUtils.ParseSemVersion(matches[1].Value);
                    return new WingetVersions(currentVersion, newerVersion);
                default:
                    return null;
            }
        }
    }
}
