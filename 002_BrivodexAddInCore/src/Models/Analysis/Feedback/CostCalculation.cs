/*
 * Display model for calculated costs. State, currency and total are public fields, while the icon
 * and the per-process breakdowns are properties. The breakdowns are null until set.
 */
namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class CostCalculation
    {
        public CostCalculationState CostCalculationState;

        public string Currency;

        public byte[] Icon { get; set; }
        public Costs Material { get; set; }
        public Costs Scrap { get; set; }
        public Costs Cutting { get; set; }
        public Costs Bending { get; set; }
        public Costs Welding { get; set; }
        public double TotalCosts;
    }
}
