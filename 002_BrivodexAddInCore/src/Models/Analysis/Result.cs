/*
 * Top-level JSON model of an analysis response. Enum fields are read by StringEnumConverter with
 * snake_case names, so "non_sheet_metal" becomes NonSheetMetal and "highly_optimizable" becomes
 * HighlyOptimizable. The cost_calculation object goes through CostCalculationConverter, which
 * picks the concrete DTO from its status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class Result
    {
        public enum ResultType
        {
            SheetMetal,
            NonSheetMetal,
            Assembly,
            Error
        }

        public enum OptimizationPotential
        {
            HighlyOptimizable,
            Optimizable,
            NotOptimizable,
        }

        /// <summary>
        /// When "type" is absent, Type keeps the enum default, its first member SheetMetal.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
        public ResultType Type { get; set; }

        [JsonProperty("preview_url")]
        public string PreviewUrl { get; set; }

        /// <summary>
        /// No initializer, so this is null when the key is absent, unlike Issues and
        /// OptimizationResult.
        /// </summary>
        [JsonProperty("aspects")]
        public List<Aspect> Aspects { get; set; }

        [JsonProperty("transformation")]
        public Transformation Transformation { get; set; }

        [JsonProperty("design_advice")]
        public DesignAdvice DesignAdvice { get; set; }

        /// <summary>
        /// Declared as the base DTO type, and the converter fills it with the subclass chosen by
        /// status.
        /// </summary>
        [JsonProperty("cost_calculation")]
        [JsonConverter(typeof(CostCalculationConverter))]
        public CostCalculationDto CostCalculationDto { get; set; }

        [JsonProperty("is_assembly")]
        public bool IsAssembly { get; set; }

        [JsonProperty("unique_part_count")]
        public int UniquePartCount { get; set; }

        [JsonProperty("optimization_potential")]
        [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
        public OptimizationPotential Potential { get; set; }

        /// <summary>
        /// True for both optimizable levels. If optimization_potential is absent, Potential keeps
        /// its first member, HighlyOptimizable, so this reads true.
        /// </summary>
        public bool AutomaticallyOptimizable =>
            Potential is OptimizationPotential.Optimizable or OptimizationPotential.HighlyOptimizable;

        [JsonProperty("optimization_result")]
        public OptimizationResult OptimizationResult { get; set; } = new OptimizationResult();

        [JsonProperty("issues")]
        public List<Issue> Issues { get; set; } = new List<Issue>();
    }
}
