using Newtonsoft.Json;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public abstract class CostCalculationDto
    {
        [JsonProperty("status")]
        public string? Status { get; set; }

        /// <summary>
        /// Transforms the DTO to its respective CostCalculation
        /// </summary>
        /// <returns>The cost calculation corresponding to the DTO</returns>
        public abstract Feedback.CostCalculation ToCostCalculation();
    }

    public class SuccessfulCostCalculationDto : CostCalculationDto
    {
        [JsonProperty("total_costs")]
        public double TotalCosts { get; set; }

        /// <summary>
        /// Currency and the five categories start non-null, so ToCostCalculation can call ToCosts
        /// even when the JSON omits those keys.
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; } = "";

        [JsonProperty("material")]
        public CostsDto Material { get; set; } = new CostsDto();

        [JsonProperty("scrap")]
        public CostsDto Scrap { get; set; } = new CostsDto();

        [JsonProperty("cutting")]
        public CostsDto Cutting { get; set; } = new CostsDto();

        [JsonProperty("bending")]
        public CostsDto Bending { get; set; } = new CostsDto();

        [JsonProperty("welding")]
        public CostsDto Welding { get; set; } = new CostsDto();

        public override Feedback.CostCalculation ToCostCalculation()
        {
            return new Feedback.CostCalculation
            {
                CostCalculationState = Feedback.CostCalculationState.Successful,
                Currency = this.Currency,
                TotalCosts = this.TotalCosts,
                Material = Material.ToCosts(),
                Scrap = Scrap.ToCosts(),
                Cutting = Cutting.ToCosts(),
                Bending = Bending.ToCosts(),
                Welding = Welding.ToCosts(),
            };
        }
    }

    public class ObfuscatedCostCalculationDto : CostCalculationDto
    {
        public override Feedback.CostCalculation ToCostCalculation()
        {
            // Only the state is set; totals, currency and categories keep whatever defaults
            // CostCalculation gives them.
            return new Feedback.CostCalculation
            {
                CostCalculationState = Feedback.CostCalculationState.Obfuscated,
            };
        }
    }
}
