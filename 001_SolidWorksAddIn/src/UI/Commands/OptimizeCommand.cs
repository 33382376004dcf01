/*
 * Binds the optimize button to OptimizationController: whether it is enabled and what a click does
 * are both decided there.
 */
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.UI.CommandBases;
using SolidWorksAddIn.Controller;

namespace SolidWorksAddIn.UI.Commands
{
    /// <summary>
    /// Loads the optimization suggestions of the active part's analysis into the part.
    /// </summary>
    public class OptimizeCommand : CommandBase
    {
        private readonly OptimizationController _optimizationController;

        public OptimizeCommand(OptimizationController optimizationController, IErrorTracker errorTracker, ILogger logger)
            : base(errorTracker, logger, nameof(OptimizeCommand))
        {
            _optimizationController = optimizationController;
        }

        /// <summary>
        /// Evaluated on each query, so enabling follows the controller's current answer.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return _optimizationController.CanOptimize();
        }

        protected override void ExecuteCommand()
        {
            _optimizationController.OptimizePart();
        }
    }
}
