/*
 * Saves the active analysis's export content as a JSON file through a prompting file saver,
 * enabled only while the active view model shows its export button.
 */
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Framework.Windows;
using SolidWorksAddIn.UI.CommandBases;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.UI.ViewModels;
using Brivodex.AddIn.Core.Model.Analysis;

namespace SolidWorksAddIn.UI.Commands
{
    public class ExportCommand : CommandBase
    {
        private PromptingFileSaver _fileSaver;
        private IContextManager _contextManager;

        public ExportCommand(IErrorTracker errorTracker, ILogger logger, PromptingFileSaver fileSaver, IContextManager contextManager) : base(errorTracker, logger, nameof(ExportCommand))
        {
            _fileSaver = fileSaver;
            _contextManager = contextManager;
        }

        public override bool CanExecute(object parameter)
        {
            return CanExport;
        }

        private IAnalysisViewModel ActiveAnalysisViewModel => _contextManager.ActiveContext()?.GetAnalysisViewModel();

        /// <summary>
        /// False when there is no active context.
        /// </summary>
        public bool CanExport => ActiveAnalysisViewModel?.ShowExportButton ?? false;

        public Analysis? ActiveAnalysis => ActiveAnalysisViewModel?.Analysis;

        protected override void ExecuteCommand()
        {
            if(ActiveAnalysis is not null)
            {
                // The name is the export's file name plus a suffix, e.g. Bracket becomes
                // Bracket_export.json; the content is passed on unchanged, with json as the third
                // argument.
                _fileSaver.Save(ActiveAnalysis.Export.FileName + "_export.json", ActiveAnalysis.Export.Content, "json");
            }
        }
    }
}
