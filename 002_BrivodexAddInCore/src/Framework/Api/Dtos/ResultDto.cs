/*
 * Parses the result section of an analysis. An absent optimization section becomes a default
 * object, and ToString emits snake-case JSON.
 */
using System.Text.Json.Serialization;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Json;

namespace Brivodex.AddIn.Core.Framework.Api.Dtos;

public class ResultDto
{
    /// <summary>
    /// Defaulted so AnalysisApi can read OptimizationResult.Status without a null check when the
    /// key is missing.
    /// </summary>
    public OptimizationResultDto OptimizationResult { get; set; } = new();

    [JsonRequired]
    [JsonConverter(typeof(SnakeCaseJsonStringEnumConverter))]
    public ResultType Type { get; set; }

    public List<IssueDto>? Issues { get; set; }
    public DesignAdviceDto? DesignAdvice { get; set; }

    public CostCalculationDto? CostCalculation { get; set; }

    public override string ToString() =>
        new Framework.Json.JsonConverter(new JsonSerializerOptionsProvider().SnakeCase(), new EmptyTracker())
            .SerializeUnsafe(this);
}
