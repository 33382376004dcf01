/*
 * Binds one named, typed item with an integer id, a repairable flag and a preview URL to
 * snake_case JSON keys for Newtonsoft.
 */
using Newtonsoft.Json;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class Aspect
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string? Type { get; set; }

        [JsonProperty("is_repairable")]
        public bool IsRepairable { get; set; }

        [JsonProperty("preview_url")]
        public string? PreviewUrl { get; set; }
    }
}
