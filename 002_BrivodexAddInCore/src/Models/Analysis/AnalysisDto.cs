/*
 * Carries one analysis record between the service's JSON and the add-in, with each property bound
 * to a snake_case key through Newtonsoft attributes. ToString serializes the object back to
 * indented JSON, so logs show the same shape the service uses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class AnalysisDto
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        /// <summary>
        /// Read and written as a snake_case string through StringEnumConverter instead of as the
        /// enum's number.
        /// </summary>
        [JsonProperty("state")]
        [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
        public ResultState State { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("file_name")]
        public string? FileName { get; set; }

        [JsonProperty("material")]
        public string? Material { get; set; }

        [JsonProperty("tensile_strength")]
        public int TensileStrength { get; set; }

        [JsonProperty("sheet_positioning")]
        public string? SheetPositioning { get; set; }

        [JsonProperty("original_url")]
        public string? OriginalUrl { get; set; }

        [JsonProperty("preview_url")]
        public string? PreviewUrl { get; set; }

        /// <summary>
        /// Typed as object, so whatever JSON shape the service sends is kept without a fixed model.
        /// </summary>
        [JsonProperty("error")]
        public object? Error { get; set; }

        [JsonProperty("result")]
        public Result? Result { get; set; }

        [JsonProperty("batch_size")]
        public int BatchSize { get; set; }

        public override string ToString()
            => JsonConvert.SerializeObject(this, Formatting.Indented);
    }
}
