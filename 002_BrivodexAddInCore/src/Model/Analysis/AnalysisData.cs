/*
 * Data section of an analysis: a localized title and description plus a list of titled values,
 * such as the material entry added by AddAnalysisData.
 */
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class AnalysisData
    {
        public string Title { get; set; } = Properties.Resources.AnalysisData_Title;
        public string Description { get; set; } = Properties.Resources.AnalysisData_Description;
        public List<AnalysisDataValue> Values { get; set; } = new List<AnalysisDataValue>();
    }

    public class AnalysisDataValue
    {
        /// <summary>
        /// Arguments come in title, value, description order, unlike the order of the properties
        /// below.
        /// </summary>
        public AnalysisDataValue(string title, string value, string description)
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
