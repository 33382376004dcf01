/*
 * Feeds the About window read-only values: the version texts from the updater's UpdateInfo, the
 * link URIs from ConstantResourceService and a command that hands a link to Process.Start. It
 * raises no change notifications, so values are read when the view binds them.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Updater;
using Brivodex.AddIn.Core.Service;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.Commands;

namespace SolidWorksAddIn.UI.ViewModels
{
    /// <summary>
    /// The About window: the installed and the newest version found by the updater, and the links
    /// to the changelog, licence agreement, help and feedback.
    /// </summary>
    public class AboutViewModel
    {
        private readonly Updater _updater;
        private readonly ConstantResourceService _constantResourceService;

        public AboutViewModel(IAnalysisService analysisService, IErrorTracker errorTracker, Updater updater, ILogger logger, ConstantResourceService constantResourceService)
        {
            _updater = updater;
            _constantResourceService = constantResourceService;
            // Always executable; the parameter must be a Uri, whose absolute form is passed to
            // Process.Start.
            OpenLinkCommand = new RelayCommand(uri => Process.Start(((Uri)uri).AbsoluteUri), errorTracker, logger, _ => true, nameof(OpenLinkCommand));
        }

        public ICommand OpenLinkCommand { get; }
        /// <summary>
        /// Formatted on each read from the updater's UpdateInfo, so it shows whatever that holds at
        /// binding time.
        /// </summary>
        public string CurrentVersion => string.Format(Resources.About_CurrentVersion, _updater.UpdateInfo.CurrentPluginVersion);
        public string NewVersion => string.Format(Resources.About_NewVersion, _updater.UpdateInfo.NewPluginVersion);
        public bool HasNewerVersion => _updater.UpdateInfo.HasNewerVersion;
        public Uri ChangelogUri => _constantResourceService.ChangelogUri;
        public Uri EulaUri => _constantResourceService.EulaUri;
        public Uri HelpUri => _constantResourceService.HelpUri;
        public Uri FeedbackUri => _constantResourceService.FeedbackMailToUri;
    }
}
