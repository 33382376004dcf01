/*
 * One labelled value in AnalysisData. Constructor arguments come as title, value, then
 * description, and the description stays null when omitted.
 */
namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class AnalysisDataValue
    {
        public AnalysisDataValue(string title, string value, string description = null)
        {
            Title = title;
            Description = description;
            Value = value;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
