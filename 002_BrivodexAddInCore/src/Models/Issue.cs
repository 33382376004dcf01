/*
 * Binds one issue's id, name, type, repairable flag and preview URL to snake_case JSON keys; the
 * strings default to empty rather than null.
 */
using Newtonsoft.Json;
using System;

namespace Brivodex.AddIn.Core.Models
{
    public class Issue
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = "";

        [JsonProperty("type")]
        public string Type { get; set; } = "";

        [JsonProperty("is_repairable")]
        public bool IsRepairable { get; set; }

        [JsonProperty("preview_url")]
        public string PreviewUrl { get; set; } = "";
    }
}
