using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Model.Analysis;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class CostCalculationDto
    {
        /// <summary>
        /// Status is the one field the whole breakdown depends on, so it is required.
        /// </summary>
        [JsonConverter(typeof(SnakeCaseJsonStringEnumConverter))]
        [JsonRequired] public CostCalculationStatus Status { get; set; }
        public string Currency { get; set; } = "";
        public double TotalCosts { get; set; }

        /// <summary>
        /// Default instances mean an absent section maps to zero costs rather than null. When a
        /// section is present, its required fields must all be there.
        /// </summary>
        public MaterialCostsDto Material { get; set; } = new();

        public CostsDto Scrap { get; set; } = new();

        public CuttingCostsDto Cutting { get; set; } = new();

        public CostsDto Bending { get; set; } = new();

        public WeldingCostsDto Welding { get; set; } = new();

        /// <summary>
        /// For example, Status Tracked with TotalCosts 120 yields a SuccessfulCostCalculation with
        /// TotalCosts 120. Any other status discards all figures.
        /// </summary>
        public CostCalculation ToCostCalculation() => Status switch
        {
            CostCalculationStatus.Tracked =>
                new SuccessfulCostCalculation()
                    {
                        Currency = Currency,
                        TotalCosts = TotalCosts,
                        Material = Material.ToCosts(),
                        Scrap = Scrap.ToCosts(),
                        Cutting = Cutting.ToCosts(),
                        Bending = Bending.ToCosts(),
                        Welding = Welding.ToCosts()
                    },
            _ => new ObfuscatedCostCalculation()
        };
    }

    public class CostsDto
    {
        [JsonRequired] public double TotalCosts { get; set; }

        [JsonRequired] public double PreparationCosts { get; set; }

        [JsonRequired] public double ProcessingCosts { get; set; }

        /// <summary>
        /// Copies only the three shared totals, so subclass fields such as PricePerMetricTon and
        /// FeedRate are parsed but not carried into Costs.
        /// </summary>
        public Costs ToCosts() => new()
        {
            TotalCosts = TotalCosts,
            PreparationCosts = PreparationCosts,
            ProcessingCosts = ProcessingCosts
        };
    }

    public class MaterialCostsDto : CostsDto
    {
        [JsonRequired] public decimal PricePerMetricTon { get; set; }
    }

    public class CuttingCostsDto : CostsDto
    {
        [JsonRequired] public decimal FeedRate { get; set; }
    }

    public class WeldingCostsDto : CostsDto
    {
        [JsonRequired] public decimal FeedRate { get; set; }
    }
}
