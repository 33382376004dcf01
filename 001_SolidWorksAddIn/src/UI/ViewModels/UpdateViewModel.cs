/*
 * Drives the popup that offers a newer add-in version found by the Updater. The version texts are
 * built on each read by formatting resource strings with the updater's UpdateInfo, and the
 * downloads link comes from ConstantResourceService. The two update commands call UpdateNow and
 * UpdateOnClose, and each ends by setting StatusMessage, whose change notification lets the popup
 * show the outcome.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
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
    /// The popup shown when the updater found a newer version: update now, update when SolidWorks
    /// closes, or download it by hand.
    /// </summary>
    public class UpdateViewModel : INotifyPropertyChanged
    {
        private readonly Updater _updater;
        private readonly ConstantResourceService _constantResourceService;
        private string _statusMessage = string.Empty;

        public UpdateViewModel(Updater updater, IAnalysisService analysisService, IErrorTracker errorTracker, ILogger logger, ConstantResourceService constantResourceService)
        {
            _updater = updater;
            _constantResourceService = constantResourceService;
            UpdateNowCommand = new RelayCommand(async _ => await UpdateNow(), errorTracker, logger, _ => true, nameof(UpdateNowCommand));
            UpdateOnCloseCommand = new RelayCommand(_ => UpdateOnClose(), errorTracker, logger, _ => true, nameof(UpdateOnCloseCommand));
            // The parameter must be a Uri: another type throws InvalidCastException at the cast,
            // and null throws NullReferenceException at AbsoluteUri.
            OpenLinkCommand = new RelayCommand(uri => Process.Start(((Uri)uri).AbsoluteUri), errorTracker, logger, _ => true, nameof(OpenLinkCommand));
        }

        public ICommand UpdateNowCommand { get; }
        public ICommand UpdateOnCloseCommand { get; }
        public ICommand OpenLinkCommand { get; }
        /// <summary>
        /// Computed on every read from UpdateInfo; the version is passed as the first format
        /// argument of the resource string.
        /// </summary>
        public string CurrentVersion => string.Format(Resources.Update_CurrentVersion, _updater.UpdateInfo.CurrentPluginVersion);
        public string NewVersion => string.Format(Resources.Update_NewVersion, _updater.UpdateInfo.NewPluginVersion);
        public Uri DownloadsUri => _constantResourceService.DownloadsUri;

        /// <summary>
        /// What became of the update; empty until the user chose.
        /// </summary>
        public string StatusMessage
        {
            get => _statusMessage;
            // Only UpdateNow and UpdateOnClose set this, and CallerMemberName makes the
            // notification carry the name StatusMessage.
            private set
            {
                _statusMessage = value;
                OnPropertyChanged();
            }
        }

        public async Task UpdateNow()
        {
            // True gives the success text, a space and the follow-up message; false gives only the
            // failure text.
            var updated = await _updater.ApplyUpdate();
            StatusMessage = updated ? $"{Resources.Update_Successful} {Resources.Update_Message}" : Resources.Update_Failed;
        }

        public void UpdateOnClose()
        {
            // The update is only queued here, so the status set next is the restart text rather
            // than a result.
            _updater.QueueUpdate();
            StatusMessage = Resources.Update_Restart;
        }

        #region INotify Boilerplate
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
