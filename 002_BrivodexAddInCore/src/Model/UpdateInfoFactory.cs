/*
 * Builds UpdateInfo values from a current and a new plugin version, checking them against the
 * assembly version supplied by VersionUtils. Build validates first and asks VersionUtils whether
 * the new version is newer only when validation passed, so an invalid result always has
 * HasNewerVersion false. Validation problems are logged as critical with the auto-update message
 * id and are not thrown.
 */
using System;
using System.Collections.Generic;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Updater;
using Microsoft.Extensions.Logging;
using Semver;

namespace Brivodex.AddIn.Core.Model;

public class UpdateInfoFactory
{
    private readonly ILogger _logger;
    private readonly VersionUtils _versionUtils;

    public UpdateInfoFactory(ILogger logger, VersionUtils versionUtils)
    {
        _logger = logger;
        _versionUtils = versionUtils;
    }

    /// <summary>
    /// Uses 0.0.0 for both plugin versions, so validation fails whenever the assembly version has a
    /// non-zero major, minor or patch.
    /// </summary>
    public UpdateInfo BuildDefault()
    {
        var maybeCurrentVersion = _versionUtils.ParseSemVersion("0.0.0");
        var maybeNewVersion = _versionUtils.ParseSemVersion("0.0.0");
        return Build(maybeCurrentVersion, maybeNewVersion);
    }

    public UpdateInfo Build(SemVersion currentPluginVersion, SemVersion newPluginVersion)
    {
        var maybeAssemblyVersion = _versionUtils.GetAssemblyVersion();
        var isValid = ValidateVersions(currentPluginVersion, newPluginVersion, maybeAssemblyVersion);

        // The && short-circuits, so VersionUtils is never asked to compare versions that failed
        // validation.
        var hasNewerVersion = isValid && _versionUtils.HasNewerVersion(newPluginVersion, currentPluginVersion);

        return new UpdateInfo()
        {
            CurrentPluginVersion = currentPluginVersion,
            NewPluginVersion = newPluginVersion,
            CurrentAssemblyVersion = maybeAssemblyVersion,
            IsValid = isValid,
            HasNewerVersion = hasNewerVersion
        };
    }
    
    /// <summary>
    /// Gathers every missing value before logging, so one message names all absent versions. The
    /// new version is only checked for presence and is never compared to the assembly.
    /// </summary>
    private bool ValidateVersions(SemVersion? maybeCurrentVersion, SemVersion? maybeNewVersion, SemVersion? maybeAssemblyVersion)
    {
        var errorList = new List<string>();
        if (maybeAssemblyVersion == null)
        {
            errorList.Add("Missing Assembly Version");
        }
        if (maybeCurrentVersion == null)
        {
            errorList.Add("Missing Current Version");
        }
        if (maybeNewVersion == null)
        {
            errorList.Add("Missing New Version");
        }

        if (errorList.Count > 0)
        {
            _logger.LogCritical(string.Join(Environment.NewLine, errorList), MessageId.AutoUpdateError);
            return false;
        }

        var assemblyVersion = maybeAssemblyVersion;
        var currentVersion = maybeCurrentVersion;

        // Only major, minor and patch must match; prerelease and metadata are ignored. For
        // example, current 1.2.3-beta against assembly 1.2.3 passes, while 1.2.4 against 1.2.3
        // fails.
        if (currentVersion.Major != assemblyVersion.Major
            || currentVersion.Minor != assemblyVersion.Minor
            || currentVersion.Patch != assemblyVersion.Patch)
        {
            errorList.Add(
                $"Error while validating versions, currentPackageVersion ({currentVersion}) must equal CurrentAssemblyVersion ({assemblyVersion})");
        }
        
        if (errorList.Count == 0)
        {
            return true;
        }

        _logger.LogCritical(string.Join(Environment.NewLine, errorList), MessageId.AutoUpdateError);
        return false;
    }
}
