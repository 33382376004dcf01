/*
 * Discards a failed analysis for the active document. The command is enabled only while the active
 * analysis is in the Error state. Running it resets the service's state for the active document
 * id, clears results through the SolidWorks service and then clears the view model.
 */
using SolidWorksAddIn.UI.CommandBases;
using SolidWorksAddIn.Framework.SolidWorks;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.UI.ViewModels;
using Brivodex.AddIn.Core.Service;
using Brivodex.AddIn.Core.Model.Analysis;
using SolidWorksAddIn.Controller;

namespace SolidWorksAddIn.UI.Commands
{
    public class DiscardResultsCommand : CommandBase
    {
        private readonly IContextManager _contextManager;
        private readonly IAnalysisService _analysisService;
        private readonly ISolidWorksService _swService;

        public DiscardResultsCommand(IErrorTracker errorTracker, ILogger logger, IContextManager contextManager,
            IAnalysisService analysisService, ISolidWorksService swService) : base(
            errorTracker, logger, "ClearResultsCommand")
        {
            _contextManager = contextManager;
            _analysisService = analysisService;
            _swService = swService;
        }

        public override bool CanExecute(object parameter)
        {
            // With no active context or analysis the comparison is false, so the command stays
            // disabled.
            return ActiveAnalysis?.AnalysisState == AnalysisState.Error;
        }

        public Analysis? ActiveAnalysis => ActiveAnalysisViewModel?.Analysis;

        private IAnalysisViewModel ActiveAnalysisViewModel => _contextManager.ActiveContext()?.GetAnalysisViewModel();

        protected override void ExecuteCommand()
        {
            // All three steps use the active document at run time, so the results cleared are
            // those of whichever document is active when the command runs.
            _analysisService.ResetAnalysis(_swService.ActiveDocId);
            _swService.ClearResults();
            ActiveAnalysisViewModel?.ClearResults();
        }
    }
}
