/*
 * Implements the add-in's updater on top of winget. The constructor runs a blocking update check:
 * it lists the package, parses the current and newer versions, and stores an UpdateInfo built from
 * them, or a default one when anything fails. Applying an update is deferred: QueueUpdate only
 * sets a flag, and Dispose reads that flag at shutdown to run the upgrade and wait for it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Updater;
using Brivodex.AddIn.Core.Model;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Framework.Winget
{
    public sealed class WingetUpdater : Updater, IDisposable
    {
        private bool _applyUpdateOnClose;
        private readonly WingetCliWrapper _wingetCliWrapper;
        private readonly WingetVersionParser _wingetVersionParser;
        private readonly ILogger _logger;
        private readonly IErrorTracker _tracker;

        private readonly UpdateInfoFactory _updateInfoFactory;

        public WingetUpdater(WingetCliWrapper wingetCliWrapper, WingetVersionParser wingetVersionParser,
            UpdateInfoFactory updateInfoFactory,
            ILogger logger, IErrorTracker tracker)
        {
            _wingetCliWrapper = wingetCliWrapper;
            _wingetVersionParser = wingetVersionParser;
            _updateInfoFactory = updateInfoFactory;
            _logger = logger;
            _tracker = tracker;
            // The check runs synchronously here, so UpdateInfo is set as soon as construction
            // finishes. Errors inside the version lookup are caught within CheckForUpdate, so they
            // do not fail construction.
            CheckForUpdate().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Called when the add-in shuts down. An update runs, and is waited for, only if
        /// QueueUpdate was called.
        /// </summary>
        public void Dispose()
        {
            if (_applyUpdateOnClose)
            {
                // Running ApplyUpdate through Task.Run and blocking on it keeps shutdown waiting
                // until winget returns. Its true or false result is discarded.
                Task.Run(ApplyUpdate).GetAwaiter().GetResult();
            }
        }

        public override UpdateInfo UpdateInfo { get; protected set; }

        public override async Task CheckForUpdate()
        {
            _logger.LogInformation("Checking for plugin update...", MessageId.SolidWorksTaskPane);
            try
            {
                // Null covers both a failed winget call and output in which no line held a
                // version.
                var versions = await GetPackageVersions();
                if (versions == null)
                {
                    UpdateInfo = _updateInfoFactory.BuildDefault();
                }
                else
                {
                    // NewVersion is null when the matched line held only a single version number.
                    this.UpdateInfo = _updateInfoFactory.Build(versions.CurrentVersion, versions.NewVersion);
                    _logger.LogInformation(this.UpdateInfo.HasNewerVersion
                        ? $"Plugin update found: {this.UpdateInfo.CurrentPluginVersion} -> {this.UpdateInfo.NewPluginVersion}"
                        : "No plugin update found!",
                        MessageId.SolidWorksTaskPane);
                }
            }
            catch (Exception e)
            {
                _tracker.Track(e);
                _logger.LogError(e, "An error occurred while trying to check for plugin update");
                // A failure inside the try still leaves UpdateInfo set, using the same default as
                // the null case.
                this.UpdateInfo = this._updateInfoFactory.BuildDefault();
            }
        }

        public async Task<WingetVersions> GetPackageVersions()
        {
            var wingetResult = await _wingetCliWrapper.WingetList();
            if (wingetResult.Success)
            {
                // The parser can return null here too, if the successful output held no line with
                // one or two versions.
                var versions = _wingetVersionParser.ParseLines(wingetResult.StandardOutput);
                var msg = string.Format(ConstantResources.LogMessage_WingetUpdateStatus, nameof(GetPackageVersions), versions);
                _logger.LogInformation(msg, MessageId.SolidWorksAutoUpdate);
                return versions;
            }
            else
            {
                // The OS message for a missing executable is shortened to "winget not found" for
                // the log. Any other error text is logged as it is.
                var errorMsg = wingetResult.StandardError.Contains("The system cannot find the file specified") ? "winget not found" : wingetResult.StandardError;
                _logger.LogError(string.Format(ConstantResources.LogMessage_AutoUpdateReadWingetVersionsError, errorMsg), MessageId.SolidWorksUpdateUnexpected);
            }

            return null;
        }

        public override bool QueueUpdate()
        {
            // This only sets the flag, and the upgrade runs from Dispose at shutdown. It always
            // returns true.
            _applyUpdateOnClose = true;
            return _applyUpdateOnClose;
        }

        public override async Task<bool> ApplyUpdate()
        {
            var wingetResult = await _wingetCliWrapper.WingetUpdate();
            // Success only means winget wrote nothing to standard error.
            if (wingetResult.Success)
            {
                var msg = string.Format(ConstantResources.LogMessage_WingetUpdateStatus, nameof(ApplyUpdate), wingetResult.StandardOutput);
                _logger.LogInformation(msg);
                return true;
            }
            else
            {
                var msg = string.Format(ConstantResources.LogMessage_AutoUpdateApplyWingetUpdateError, wingetResult.StandardError);
                _logger.LogError(msg, MessageId.SolidWorksUpdateUnexpected);
                return false;
            }


        }
    }
}
