/*
 * Creates AnalysisViewModel instances that all share the one AnalysisController given to the
 * factory, while the caller supplies the cost, optimization and part-input view models and the
 * services for each.
 */
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Service;
using SolidWorksAddIn.Controller;

namespace SolidWorksAddIn.UI.ViewModels
{
    /// <summary>
    /// Builds the analysis view model of a document around the add-in's analysis controller.
    /// </summary>
    public class AnalysisViewModelFactory
    {
        private readonly AnalysisController _analysisController;

        public AnalysisViewModelFactory(AnalysisController analysisController)
        {
            _analysisController = analysisController;
        }

        /// <summary>
        /// Every call returns a new view model; nothing is cached.
        /// </summary>
        public IAnalysisViewModel Build(CostCalculationViewModel costCalculationViewModel, IOptimizationViewModel optimizationViewModel,
            IPartInputViewModel partInputViewModel, IDynamicResourceService dynamicResourceService, ILoginService loginService)
        {
            return new AnalysisViewModel(_analysisController, costCalculationViewModel, optimizationViewModel,
                partInputViewModel, dynamicResourceService, loginService);
        }
    }
}
