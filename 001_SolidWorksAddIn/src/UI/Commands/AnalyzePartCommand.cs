/*
 * Connects the analyze button to AnalysisController. The enabled state comes from CanAnalyze,
 * which also refreshes the page's supported flag. Running it awaits AnalyzeDocument, which cancels
 * instead when an analysis is already loading.
 */
using System;
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.UI.CommandBases;
using SolidWorksAddIn.Controller;

namespace SolidWorksAddIn.UI.Commands
{
    public class AnalyzePartCommand : AsyncCommandBase
    {
        private readonly AnalysisController _analysisController;

        public AnalyzePartCommand(AnalysisController analysisController, IErrorTracker errorTracker, ILogger logger)
       : base(errorTracker, logger, nameof(AnalyzePartCommand))
        {
            _analysisController = analysisController;
        }

        public override bool CanExecute(object parameter)
        {
            return _analysisController.CanAnalyze();
        }

        /// <summary>
        /// The controller does its own checks for no document, assemblies and non-parts.
        /// </summary>
        protected override async Task ExecuteCommand()
        {
            await _analysisController.AnalyzeDocument();
        }
    }
}
