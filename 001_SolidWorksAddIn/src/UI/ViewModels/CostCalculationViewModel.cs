using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Brivodex.AddIn.Core.Model.Analysis;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.UI.ViewModels
{
    /// <summary>
    /// One row of the cost table: the cost factor, its costs per unit and its share of the total.
    /// </summary>
    public record CostFactor(string Name, double PerUnit, double Percent);

    /// <summary>
    /// Shows the cost calculation of the analysis: the tracked costs broken down by cost factor,
    /// or for obfuscated costs the upgrade hint instead.
    /// </summary>
    public class CostCalculationViewModel : INotifyPropertyChanged
    {
        private readonly ILogger _logger;
        private CostCalculation _costCalculation;

        public CostCalculationViewModel(ILogger logger)
        {
            _logger = logger;
        }

        public CostCalculation CostCalculation
        {
            get => _costCalculation;
            set
            {
                _costCalculation = value;
                // Only the type name is logged; a null calculation logs an empty name.
                _logger.LogDebug($"Showing cost calculation '{value?.GetType().Name}'");
                OnCostCalculationChanged();
            }
        }

        public bool DisplayObfuscatedCostCalculation => CostCalculation is ObfuscatedCostCalculation;
        public bool DisplayCostCalculation => CostCalculation is SuccessfulCostCalculation;
        /// <summary>
        /// A fixed text, so OnCostCalculationChanged does not raise it.
        /// </summary>
        public string TabHeader => Resources.CostCalculation_TabHeader;
        public string TabSubHeader => DisplayObfuscatedCostCalculation ? Resources.TabSubHeaderObfuscated : Resources.CostCalculation_TabSubHeader;
        /// <summary>
        /// Two decimals then the currency, e.g. 12.5 in EUR gives 12.50 EUR; the decimal separator
        /// follows the current culture.
        /// </summary>
        public string TotalCosts => CostCalculation is SuccessfulCostCalculation costs ? $"{costs.TotalCosts:0.00} {costs.Currency}" : string.Empty;
        public byte[] Icon => (CostCalculation as SuccessfulCostCalculation)?.Icon;

        /// <summary>
        /// The rows of the cost table; empty unless the costs are tracked.
        /// </summary>
        public List<CostFactor> CostFactors
        {
            get
            {
                if (CostCalculation is not SuccessfulCostCalculation costs)
                {
                    return new List<CostFactor>();
                }

                // Rows keep this fixed order; a factor with no costs is left out.
                var factors = new List<(string Name, Costs Costs)>
                {
                    (Resources.CostCalculation_CostFactor_Material, costs.Material),
                    (Resources.CostCalculation_CostFactor_Scrap, costs.Scrap),
                    (Resources.CostCalculation_CostFactor_Cutting, costs.Cutting),
                    (Resources.CostCalculation_CostFactor_Bending, costs.Bending),
                    (Resources.CostCalculation_CostFactor_Welding, costs.Welding),
                };
                // Percent is the factor's share of the total, e.g. material 50 of a 200 total
                // gives 25; a total of zero gives 0 for every row instead of dividing by zero. A
                // new list is built on each read.
                return factors
                    .Where(factor => factor.Costs != null)
                    .Select(factor => new CostFactor(factor.Name, factor.Costs.TotalCosts,
                        costs.TotalCosts > 0 ? factor.Costs.TotalCosts / costs.TotalCosts * 100 : 0))
                    .ToList();
            }
        }

        public void OnCostCalculationChanged()
        {
            OnPropertyChanged(nameof(CostCalculation));
            OnPropertyChanged(nameof(DisplayObfuscatedCostCalculation));
            OnPropertyChanged(nameof(DisplayCostCalculation));
            OnPropertyChanged(nameof(TabSubHeader));
            OnPropertyChanged(nameof(TotalCosts));
            OnPropertyChanged(nameof(Icon));
            OnPropertyChanged(nameof(CostFactors));
        }

        #region INotify Boilerplate
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
