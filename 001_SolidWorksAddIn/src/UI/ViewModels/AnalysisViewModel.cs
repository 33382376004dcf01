/*
 * Holds the current analysis of a part and turns it into what the analysis group shows.
 * UpdateAnalysis stores the analysis, passes it to the part-input, optimization and cost view
 * models, then raises every derived property; ClearResults does the same with null. Most displayed
 * values are computed on read from the analysis, the login's permission and the controller's user
 * message, so they refresh only when a change event is raised for them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Service;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Properties;
using Core = Brivodex.AddIn.Core;

namespace SolidWorksAddIn.UI.ViewModels
{
    /// <summary>
    /// The analysis group of the page: the part inputs, the state of the analysis, its
    /// feasibility, costs and optimization, and the reason an analysis is not possible.
    /// </summary>
    public class AnalysisViewModel : IAnalysisViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of UserMessage; the view model keeps no message of its own.
        /// </summary>
        private readonly AnalysisController _analysisController;
        private readonly IDynamicResourceService _dynamicResourceService;
        private readonly ILoginService _loginService;
        private bool _isLoading;
        private bool _isDocumentAnalysisSupported = true;

        public AnalysisViewModel(AnalysisController analysisController, CostCalculationViewModel costCalculationViewModel,
            IOptimizationViewModel optimizationViewModel, IPartInputViewModel partInputViewModel,
            IDynamicResourceService dynamicResourceService, ILoginService loginService)
        {
            _analysisController = analysisController;
            CostCalculationViewModel = costCalculationViewModel;
            OptimizationViewModel = optimizationViewModel;
            PartInputViewModel = partInputViewModel;
            _dynamicResourceService = dynamicResourceService;
            _loginService = loginService;
        }

        /// <summary>
        /// Set only through UpdateAnalysis; null means no analysis yet or cleared results.
        /// </summary>
        public Core.Model.Analysis.Analysis Analysis { get; private set; }
        public IPartInputViewModel PartInputViewModel { get; }
        public CostCalculationViewModel CostCalculationViewModel { get; }
        public IOptimizationViewModel OptimizationViewModel { get; }

        public bool IsLoading
        {
            get => _isLoading;
            // Raised on every set, changed or not, together with the caption that switches between
            // send and cancel.
            set
            {
                _isLoading = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AnalysisButtonCaption));
            }
        }

        public bool IsDocumentAnalysisSupported
        {
            get => _isDocumentAnalysisSupported;
            set
            {
                // Set on every command requery, so only a change is raised.
                if (_isDocumentAnalysisSupported == value) return;
                _isDocumentAnalysisSupported = value;
                OnPropertyChanged();
                // UserMessage is raised too, as the reason shown may differ with support.
                OnPropertyChanged(nameof(UserMessage));
            }
        }

        public string AnalysisButtonCaption => IsLoading ? Resources.Analysis_SendFileButtonCancel_Caption : Resources.Analysis_SendFileButton_Caption;

        /// <summary>
        /// Why the part can't be analysed, or the error of the last analysis; empty otherwise.
        /// </summary>
        public string UserMessage => _analysisController.GetUserMessage();

        public bool HasAnalysis => Analysis != null;
        /// <summary>
        /// False both without an analysis and for any state other than Finished.
        /// </summary>
        public bool ShowExportButton => Analysis?.AnalysisState == AnalysisState.Finished;
        public Feasibility Feasibility => Analysis?.Feasibility;

        /// <summary>
        /// Users without the analysis permission see the feasibility greyed and without details.
        /// </summary>
        public bool DisplayObfuscatedFeasibility => !_loginService.UserInfo.HasAnalysisPermission;
        public string FeasibilityDescription => DisplayObfuscatedFeasibility ? Feasibility?.ObfuscatedDescription : Feasibility?.Description;

        public byte[] FeasibilityIcon
        {
            get
            {
                // Checks run in order: no analysis or no permission gives grey, an Error gives
                // red, any other unfinished state grey, and a finished analysis orange when its
                // feasibility has warnings, otherwise green; for example an Error state without
                // permission still shows grey.
                if (Analysis == null || DisplayObfuscatedFeasibility) return _dynamicResourceService.GreyFeasibilityIcon;
                if (Analysis.AnalysisState == AnalysisState.Error) return _dynamicResourceService.RedFeasibilityIcon;
                if (Analysis.AnalysisState != AnalysisState.Finished) return _dynamicResourceService.GreyFeasibilityIcon;
                // A finished analysis is expected to carry a feasibility here.
                return Analysis.Feasibility.HasWarnings ? _dynamicResourceService.OrangeFeasibilityIcon : _dynamicResourceService.GreenFeasibilityIcon;
            }
        }

        /// <summary>
        /// Children get the analysis before the events are raised, so their own refresh in
        /// OnAnalysisStateChanged reads the new value.
        /// </summary>
        public void UpdateAnalysis(Core.Model.Analysis.Analysis analysis)
        {
            Analysis = analysis;
            PartInputViewModel.Analysis = analysis;
            OptimizationViewModel.Analysis = analysis;
            // A null analysis clears the costs too.
            CostCalculationViewModel.CostCalculation = analysis?.CostCalculation;
            OnAnalysisStateChanged();
        }

        /// <summary>
        /// Null resets everything shown to the empty state.
        /// </summary>
        public void ClearResults() => UpdateAnalysis(null);

        /// <summary>
        /// Everything shown is derived from the analysis and the login, so all of it is raised
        /// together, including the parts' view models.
        /// </summary>
        public void OnAnalysisStateChanged()
        {
            OnPropertyChanged(nameof(Analysis));
            OnPropertyChanged(nameof(HasAnalysis));
            OnPropertyChanged(nameof(ShowExportButton));
            OnPropertyChanged(nameof(Feasibility));
            OnPropertyChanged(nameof(DisplayObfuscatedFeasibility));
            OnPropertyChanged(nameof(FeasibilityDescription));
            OnPropertyChanged(nameof(FeasibilityIcon));
            OnPropertyChanged(nameof(UserMessage));
            OnPropertyChanged(nameof(AnalysisButtonCaption));
            PartInputViewModel.OnPartInputChanged();
            CostCalculationViewModel.OnCostCalculationChanged();
            OptimizationViewModel.OnOptimizationChanged();
        }

        #region INotify Boilerplate
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
