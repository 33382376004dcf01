/*
 * Builds UpdateInfo records that say whether an update can be offered. Build reads the running
 * assembly's version and checks that all three versions are present. It also checks that the
 * current plugin version matches the assembly in major, minor and patch, and only then asks
 * VersionUtils whether the new version is newer. Each failed check is written as one critical log
 * entry under the auto-update message id, and IsValid is then false.
 */
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Services.Updater;
using Semver;
using System;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models
{
    public class UpdateInfoFactory
    {
        private readonly ILog _log;
        private readonly VersionUtils _versionUtils;

        public UpdateInfoFactory(ILog log, VersionUtils versionUtils)
        {
            _log = log;
            _versionUtils = versionUtils;
        }

        /// <summary>
        /// Parses 0.0.0 for both versions, so the result is valid only if the assembly version is
        /// also 0.0.0 in major, minor and patch.
        /// </summary>
        public UpdateInfo BuildDefault()
        {
            var maybeCurrentVersion = _versionUtils.ParseSemVersion("0.0.0");
            var maybeNewVersion = _versionUtils.ParseSemVersion("0.0.0");

            return Build(maybeCurrentVersion, maybeNewVersion);
        }

        public UpdateInfo Build(SemVersion? currentPluginVersion, SemVersion? newPluginVersion)
        {
            var maybeAssemblyVersion = _versionUtils.GetAssemblyVersion();

            var isValid = ValidateVersions(currentPluginVersion, newPluginVersion, maybeAssemblyVersion);

            // The && short-circuit means HasNewerVersion runs only after validation, when neither
            // version is null; an invalid set always reports no newer version.
            var hasNewerVersion = isValid && _versionUtils.HasNewerVersion(newPluginVersion, currentPluginVersion);
            var info = new UpdateInfo
            {
                CurrentPluginVersion = currentPluginVersion,
                NewPluginVersion = newPluginVersion,
                CurrentAssemblyVersion = maybeAssemblyVersion,
                IsValid = isValid,
                HasNewerVersion = hasNewerVersion,
            };

            return info;
        }


        /// <summary>
        /// Validates the versions.
        /// For our purpose we need all of them filled and currentPackageVersion must equal the currentAssemblyVersion in major, minor and patch.
        /// </summary>
        /// <param name="maybeCurrentVersion">The current package version.</param>
        /// <param name="maybeNewVersion">The new package version.</param>
        /// <param name="maybeAssemblyVersion">The current assembly version.</param>
        /// <returns><c>true</c> if all versions meet our needs, <c>false</c> otherwise.</returns>
        private bool ValidateVersions(
            SemVersion? maybeCurrentVersion,
            SemVersion? maybeNewVersion,
            SemVersion? maybeAssemblyVersion)
        {
            // Missing versions are gathered first, so all of them appear in one log entry rather
            // than only the first.
            var logMessages = new List<string>();

            if (maybeAssemblyVersion is null)
            {
                logMessages.Add("Missing Assembly Version");
            }

            if (maybeCurrentVersion is null)
            {
                logMessages.Add("Missing Current Version");
            }

            if (maybeNewVersion is null)
            {
                logMessages.Add("Missing New Version");
            }

            // Immediately return if any version is missing.
            if (logMessages.Count > 0)
            {
                _log.Critical(string.Join(Environment.NewLine, logMessages), MessageId.AutoUpdateError);
                return false;
            }

            // Both are known to be non-null here, since any missing version returned above.
            var currentAssemblyVersion = maybeAssemblyVersion!;
            var currentPackageVersion = maybeCurrentVersion!;
 
            // Prerelease and build parts are ignored: current 1.4.2-beta against assembly 1.4.2
            // passes, while 1.4.2 against 1.4.3 fails. The new version is not compared with the
            // assembly.
            if (!(currentPackageVersion.Major == currentAssemblyVersion.Major
                && currentPackageVersion.Minor == currentAssemblyVersion.Minor
                && currentPackageVersion.Patch == currentAssemblyVersion.Patch))
            {
                logMessages.Add($"Error while validating versions, currentPackageVersion ({currentPackageVersion}) must equal CurrentAssemblyVersion ({currentAssemblyVersion})");
            }

            if (logMessages.Count == 0)
            {
                return true;
            }
            else
            {
                _log.Critical(string.Join(Environment.NewLine, logMessages), MessageId.AutoUpdateError);
                return false;
            }
        }
    }
}
