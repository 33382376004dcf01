/*
 * JSON model for a transformation: preview and file links as strings plus the addressed aspect
 * strings. AddressedAspects stays null when its key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class Transformation
    {
        [JsonProperty("preview_url")]
        public string PreviewUrl { get; set; }

        [JsonProperty("file_url")]
        public string FileUrl { get; set; }

        [JsonProperty("addressed_aspects")]
        public List<string> AddressedAspects { get; set; }
    }
}
