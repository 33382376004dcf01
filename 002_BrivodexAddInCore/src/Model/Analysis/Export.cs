/*
 * File name and content of an analysis export; the content defaults to an empty JSON object.
 */
namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class Export
    {
        public string FileName { get; set; }
        public string Content { get; set; } = "{}";
    }
}
