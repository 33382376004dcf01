/*
 * Holds document analysis values, with title and description defaulting to resource strings and an
 * initially empty value list.
 */
using Brivodex.AddIn.Core.Properties;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class AnalysisData
    {
        public string Title { get; set; } = Resources.AnalysisData_Title;
        public string Description { get; set; } = Resources.AnalysisData_Description;
        public List<AnalysisDataValue> Values { get; set; } = new List<AnalysisDataValue>();
    }
}
