/*
 * JSON model for design advice: preview and file links as strings plus the addressed issues. The
 * issue list starts empty, so it is not null when the key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class DesignAdvice
    {
        [JsonProperty("preview_url")]
        public string PreviewUrl { get; set; }

        [JsonProperty("file_url")]
        public string FileUrl { get; set; }

        [JsonProperty("addressed_issues")]
        public List<string> AddressedIssues { get; set; } = new List<string>();
    }
}
