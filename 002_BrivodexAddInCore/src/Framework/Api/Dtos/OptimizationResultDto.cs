/*
 * Parses the optimization part of a result: its status, the original part and the suggested
 * variants. Suggestions convert to a model with only cost, saving, title and model id.
 */
using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Framework.Json;
using Brivodex.AddIn.Core.Model.Analysis;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos
{
    public class OptimizationResultDto
    {
        [JsonConverter(typeof(SnakeCaseJsonStringEnumConverter))]
        public OptimizationResultState Status { get; set; } = OptimizationResultState.Undefined;

        public SuggestionDto Original { get; set; } = new();
        public List<SuggestionDto> Suggestions { get; set; } = [];
    }

    public class SuggestionDto
    {
        public SuggestionFilesDto Files { get; set; } = new();
        public SuggestionCostCalculationDto CostCalculation { get; set; } = new();
        public string CostSaving { get; set; } = "";
        public string Title { get; set; } = "";
        public int ModelId { get; set; }

        /// <summary>
        /// Takes TotalCosts from the nested cost calculation and drops Files.
        /// </summary>
        public Suggestion ToModel() => new()
        {
            TotalCosts = CostCalculation.TotalCosts,
            CostSaving = CostSaving,
            Title = Title,
            ModelId = ModelId
        };
    }

    public class SuggestionCostCalculationDto
    {
        public double TotalCosts { get; set; }
    }

    public class SuggestionFilesDto
    {
        public Uri? FileUrl { get; set; }
    }
}
