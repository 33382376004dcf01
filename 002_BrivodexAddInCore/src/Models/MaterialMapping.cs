using Newtonsoft.Json;
using Brivodex.AddIn.Core.Properties;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models
{
    /// <summary>
    /// Defines the default material and the material mapping rules.
    /// </summary>
    public class MaterialMapping
    {
        /// <summary>
        /// Fallback material if no rule applies.
        /// </summary>
        [JsonProperty("defaultMaterial")]
        public string DefaultMaterial { get; set; } = ConstantResources.Material_Steel;

        /// <summary>
        /// List of mapping rules in descending order. Only one rule is applied to a part.
        /// The first matched rule is used to resolve the material.
        /// </summary>
        [JsonProperty("materialsMappingRules")]
        public List<MappingRule> MappingRules { get; set; } = new List<MappingRule>();
    }

    /// <summary>
    /// Defines a single mapping rule.
    /// </summary>
    public class MappingRule
    {
        /// <summary>
        /// Defines when the rule applies.
        /// </summary>
        [JsonProperty("source")]
        public MappingSource Source { get; set; }

        /// <summary>
        /// Defines what is used when the rule applies.
        /// </summary>
        [JsonProperty("target")]
        public MappingTarget Target { get; set; }
    }

    /// <summary>
    /// Defines rule conditions.
    /// </summary>
    public class MappingSource
    {
        /// <summary>
        /// Name of a property.
        /// </summary>
        [JsonProperty("propertyName")]
        public string PropertyName { get; set; } = "";

        /// <summary>
        /// Matches if the property value is in this list.
        /// </summary>
        [JsonProperty("values")]
        public List<string> Values { get; set; } = new List<string>();
    }

    /// <summary>
    /// Defines a rule's result, i.e. the mapped material.
    /// </summary>
    public class MappingTarget
    {
        /// <summary>
        /// Name of the property containing the material to analyze.
        /// </summary>
        [JsonProperty("propertyName")]
        public string PropertyName { get; set; } = "";

        /// <summary>
        /// The material to analyze.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = "";
    }
}
