/*
 * JSON model for an optimization run: a snake_case status enum, the suggested variants, and the
 * original design. When keys are absent, the status stays Undefined ("undefined" in JSON), the
 * suggestions list stays empty and the original stays an empty Suggestion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class OptimizationResult
    {
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
        public OptimizationResultState Status { get; set; } = OptimizationResultState.Undefined;

        [JsonProperty("suggestions")]
        public List<Suggestion> Suggestions { get; set; } = new List<Suggestion>();

        [JsonProperty("original")]
        public Suggestion Original { get; set; } = new Suggestion();
    }
}
