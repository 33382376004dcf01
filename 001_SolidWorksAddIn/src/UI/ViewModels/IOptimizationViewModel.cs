/*
 * Declares the view model of an optimization: a command to start it, the analysis it belongs to,
 * busy and error state, and the title, subtitle, colour and explanation to show. Suggestions is an
 * ObservableCollection, whose change notifications let a bound list follow additions and removals.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Core = Brivodex.AddIn.Core;
using Suggestion = Brivodex.AddIn.Core.Model.Analysis.Suggestion;

namespace SolidWorksAddIn.UI.ViewModels
{
    public interface IOptimizationViewModel
    {
        ICommand OptimizeCommand { get; }
        Core.Model.Analysis.Analysis Analysis { get; set; }
        Core.Model.Analysis.Optimization Optimization { get; }
        bool IsOptimizing { get; set; }
        bool HasError { get; }
        string ErrorMessage { get; }
        bool IsOptimizableResultAvailable { get; }
        bool ShowOptimizationButton { get; }
        string OptimizationTitle { get; }
        byte[] OptimizationIcon { get; }
        string OptimizationSubTitle { get; }
        string OptimizationSubTitleColor { get; }
        string OptimizationExplanation { get; }
        ObservableCollection<Suggestion> Suggestions { get; }
        bool OptimizationIsLoaded { get; }
        void OnOptimizationChanged();
    }
}
