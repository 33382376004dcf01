/*
 * Wire model for three cost figures under snake_case JSON names. ToCosts copies the figures
 * one-to-one into the display model.
 */
using Newtonsoft.Json;
using Brivodex.AddIn.Core.Models.Analysis.Feedback;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class CostsDto
    {
        [JsonProperty("total_costs")]
        public double TotalCosts { get; set; }

        [JsonProperty("preparation_costs")]
        public double PreparationCosts { get; set; }

        [JsonProperty("processing_costs")]
        public double ProcessingCosts { get; set; }

        /// <summary>
        /// Qualified as Feedback.Costs because this namespace also has a Costs type, which holds
        /// only a Total.
        /// </summary>
        public Feedback.Costs ToCosts()
        {
            return new Feedback.Costs
            {
                TotalCosts = TotalCosts,
                PreparationCosts = PreparationCosts,
                ProcessingCosts = ProcessingCosts,
            };
        }
    }
}
