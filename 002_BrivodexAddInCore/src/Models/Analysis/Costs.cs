/*
 * Maps the JSON "total" number onto Total; this type is distinct from Feedback.Costs.
 */
using Newtonsoft.Json;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class Costs
    {
        [JsonProperty("total")]
        public double Total { get; set; }
    }
}
