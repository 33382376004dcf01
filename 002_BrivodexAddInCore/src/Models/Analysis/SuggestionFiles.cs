/*
 * JSON model of suggestion file links, read into Uri objects rather than the strings used by
 * DesignAdvice and Transformation.
 */
using Newtonsoft.Json;
using System;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class SuggestionFiles
    {
        [JsonProperty("file_url")]
        public Uri FileUrl { get; set; }

        [JsonProperty("preview_file_url")]
        public Uri PreviewFileUrl { get; set; }

        [JsonProperty("unfolded_file_url")]
        public Uri UnfoldedFileUrl { get; set; }
    }
}
