/*
 * Turns the optimization part of an analysis, together with the signed-in user's permission, into
 * display values for the add-in's WPF views: title, icon bytes, subtitle, subtitle colour,
 * explanation, error flag and button visibility. Setting Analysis or IsOptimizing leads into
 * OnOptimizationChanged, which raises change notifications for every derived property and refills
 * the Suggestions collection. Derived values are not cached. They are computed on each read from
 * Analysis.Optimization and the login service's UserInfo. A second implementation of the same
 * interface returns fixed sample values and ignores writes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.IdentityModel.Tokens;
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Service;
using Core = Brivodex.AddIn.Core;
using Suggestion = Brivodex.AddIn.Core.Model.Analysis.Suggestion;

namespace SolidWorksAddIn.UI.ViewModels
{
    public class OptimizationViewModel : IOptimizationViewModel, INotifyPropertyChanged
    {
        public ICommand OptimizeCommand { get; }
        private readonly ILoginService _loginService;
        private readonly IDynamicResourceService _dynamicResourceService;
        private bool _isOptimizing;
        private ConstantResourceService _constantResourceService;
        /// <summary>
        /// Created once in the constructor and only cleared and refilled afterwards, so a view
        /// bound to Suggestions keeps the same collection instance.
        /// </summary>
        private ObservableCollection<Suggestion> _suggestions;
        private Core.Model.Analysis.Analysis _analysis;
        public Core.Model.Analysis.Analysis Analysis
        {
            get => _analysis;
            // Assigning the same reference is ignored. A different analysis refreshes every
            // Optimization-derived property and rebuilds Suggestions.
            set => SetField(ref _analysis, value);
        }
        public OptimizationViewModel(ICommand optimizeCommand, ILoginService loginService, IDynamicResourceService dynamicResourceService, ConstantResourceService constantResourceService)
        {
            OptimizeCommand = optimizeCommand;
            _loginService = loginService;
            _dynamicResourceService = dynamicResourceService;
            _constantResourceService = constantResourceService;
            _suggestions = new ObservableCollection<Suggestion>();
        }
        public bool IsOptimizing 
        { 
            get => _isOptimizing;
            set
            {
                // There is no equality check here, so every assignment, even of the current value,
                // triggers the full refresh.
                _isOptimizing = value;
                OnOptimizationChanged();
            }
        }

        /// <summary>
        /// This is null whenever Analysis is null, and every getter below handles that case.
        /// </summary>
        public Core.Model.Analysis.Optimization Optimization => Analysis?.Optimization;

        /// <summary>
        /// The view model has no way to learn when the current Optimization object's contents
        /// change. Such changes reach the view only after this is called. Suggestions is rebuilt
        /// before the flags that depend on it are announced.
        /// </summary>
        public void OnOptimizationChanged()
        {
            OnPropertyChanged(nameof(Optimization));
            OnPropertyChanged(nameof(OptimizationTitle));
            OnPropertyChanged(nameof(OptimizationIcon));
            OnPropertyChanged(nameof(OptimizationSubTitle));
            OnPropertyChanged(nameof(OptimizationSubTitleColor));
            OnPropertyChanged(nameof(OptimizationExplanation));
            UpdateSuggestions();
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(IsOptimizableResultAvailable));
            OnPropertyChanged(nameof(ShowOptimizationButton));
            OnPropertyChanged(nameof(IsOptimizing));
            OnPropertyChanged(nameof(OptimizationIsLoaded));
        }
        /// <summary>
        /// A present optimization with zero suggestions also counts as an error, as does one with a
        /// null list.
        /// </summary>
        public bool HasError => Optimization == null || Optimization.HasError ||
                                Optimization.Suggestions.IsNullOrEmpty();
        /// <summary>
        /// The message is the same fixed resource whichever of the HasError conditions applied.
        /// </summary>
        public string ErrorMessage => Properties.Resources.Optimization_PartNotOptimizable;
        public bool IsOptimizableResultAvailable => Optimization != null && Optimization.State != OptimizationResultState.NotOptimizable;
        /// <summary>
        /// The pattern match requires a non-null optimization that is not perfectly designed. The
        /// user must also hold optimization permission, and the result must be neither loaded nor
        /// NotOptimizable.
        /// </summary>
        public bool ShowOptimizationButton => Optimization is { IsPerfectlyDesigned: false } && !OptimizationIsLoaded && UserInfo.HasOptimizationPermission 
            && Optimization.State != OptimizationResultState.NotOptimizable;

        /// <summary>
        /// This is true when the user lacks optimization permission. The icon, subtitle, colour and
        /// explanation getters then take a restricted branch before looking at the optimization.
        /// </summary>
        private bool DisplayObfuscatedOptimization => !(UserInfo.HasOptimizationPermission);

        /// <summary>
        /// Permission is read live on each access. A permission change shows in the view only after
        /// a notification is raised.
        /// </summary>
        private UserInfo UserInfo => _loginService.UserInfo;

        public string OptimizationTitle => Optimization?.Title ?? string.Empty;
        public byte[] OptimizationIcon
        {
            get
            {
                // Check order decides the icon. A perfectly designed result is blue even if its
                // state is NotOptimizable, because IsPerfectlyDesigned is tested before that
                // state.
                if (DisplayObfuscatedOptimization) return _dynamicResourceService.GreyOptimizationIcon;
                if (Optimization == null || Optimization.State == OptimizationResultState.Pending) return _dynamicResourceService.GreyOptimizationIcon;
                if (Optimization.IsPerfectlyDesigned) return _dynamicResourceService.BlueOptimizationIcon;
                if (Optimization.State == OptimizationResultState.NotOptimizable) return _dynamicResourceService.GreyOptimizationIcon;
                return _dynamicResourceService.BlueOptimizationIcon;
            }
        }
        public string OptimizationSubTitle
        {
            get
            {
                if (DisplayObfuscatedOptimization) return Properties.Resources.TabSubHeaderObfuscated;
                if (Optimization == null) return string.Empty;
                // NotOptimizable is tested before Pending, and both are tested before the
                // perfectly-designed text.
                if (Optimization.State == OptimizationResultState.NotOptimizable) return _constantResourceService.Unavailable;
                if (Optimization.State == OptimizationResultState.Pending) return _constantResourceService.OptimizationPendingText;
                if (Optimization.IsPerfectlyDesigned) return _constantResourceService.NoOptimizationPotentialText;
                return _constantResourceService.OptimizationPotentialText;
            }
        }

        /// <summary>
        /// The result is a colour string: a service-supplied grey without permission, otherwise
        /// "Black".
        /// </summary>
        public string OptimizationSubTitleColor => DisplayObfuscatedOptimization ? _dynamicResourceService.SubtleGray : "Black";

        public string OptimizationExplanation
        {
            get
            {
                if (DisplayObfuscatedOptimization) return _constantResourceService.OptimizationUpgradeHint;
                // These three cases get no explanation text, unlike the subtitle, which has text
                // for NotOptimizable and Pending.
                if (Optimization == null || Optimization.State == OptimizationResultState.NotOptimizable || Optimization.State == OptimizationResultState.Pending) return string.Empty;
                if (Optimization.IsPerfectlyDesigned) return _constantResourceService.NoOptimizationPotentialExplanation;
                return _constantResourceService.OptimizationPotentialExplanation;
            }
        }
        public ObservableCollection<Suggestion> Suggestions => _suggestions;
        /// <summary>
        /// The collection is cleared first, so with no optimization the view shows an empty list
        /// rather than the previous suggestions.
        /// </summary>
        private void UpdateSuggestions()
        {
            _suggestions.Clear();
            if (Optimization == null) return;
            foreach(var suggestion in Optimization.Suggestions)
                _suggestions.Add(suggestion);
        }

        public bool OptimizationIsLoaded => Optimization?.OptimizationIsLoaded ?? false;
        #region INotify Boilerplate
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// When the value changes, this raises the full OnOptimizationChanged set rather than a
        /// notification for propertyName alone.
        /// </summary>
        public bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnOptimizationChanged();
            return true;
        }
        #endregion
    }
    public class DesignOptimizationViewModel : IOptimizationViewModel
    {
        public ICommand OptimizeCommand => new Controller.EmptyCommand();
        public Core.Model.Analysis.Analysis Analysis { get; set; }
        public bool DisplayObfuscatedCostCalculation => false;
        public string OptimizationTitle => "Part Optimization";

        public byte[] OptimizationIcon => ResourceReader.ReadFromBitmapResource(@"Brivodex.AddIn.Core.Properties.img.optimization_blue.png");

        public string OptimizationSubTitle => "Highly optimizable";

        public string OptimizationSubTitleColor => "Black";
        public string OptimizationExplanation => "Brivodex recognizes something or other and Brivodex recognizes something or other.";
        public ObservableCollection<Suggestion> Suggestions => new ObservableCollection<Suggestion>();

        public bool OptimizationIsLoaded => true;

        public bool HasError => true;
        public string ErrorMessage => "Oh No";
        /// <summary>
        /// A new Optimization holding one sample suggestion is built on every read.
        /// </summary>
        public Core.Model.Analysis.Optimization Optimization
        {
            get
            {
                var optimization = new Core.Model.Analysis.Optimization();
                var suggestion = new Suggestion
                {
                    Title = "Suggestion #1",
                    CostSaving = "23%",
                    ModelId = 3
                };
                optimization.Suggestions.Add(suggestion);
                return optimization;
            }
        }

        public bool IsOptimizing { get => false; set { } }

        public bool IsOptimizableResultAvailable => true;
        public bool ShowOptimizationButton => true;

        public void OnOptimizationChanged()
        {
        }
    }
}
