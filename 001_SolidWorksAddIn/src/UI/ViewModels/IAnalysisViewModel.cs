/*
 * Declares the view model of an analysis panel: the analysis it shows, its loading and support
 * flags, child view models for part input, costs and optimization, and calls to refresh or clear
 * them.
 */
using Core = Brivodex.AddIn.Core;

namespace SolidWorksAddIn.UI.ViewModels
{
    public interface IAnalysisViewModel
    {
        Core.Model.Analysis.Analysis Analysis { get; }
        bool IsLoading { get; set; }
        bool IsDocumentAnalysisSupported { get; set; }
        bool ShowExportButton { get; }
        IPartInputViewModel PartInputViewModel { get; }
        CostCalculationViewModel CostCalculationViewModel { get; }
        IOptimizationViewModel OptimizationViewModel { get; }
        void UpdateAnalysis(Core.Model.Analysis.Analysis analysis);
        void OnAnalysisStateChanged();
        void ClearResults();
    }
}
