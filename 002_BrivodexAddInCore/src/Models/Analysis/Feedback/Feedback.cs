using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class Feedback
    {
        public string DocumentTitle { get; set; } = "";

        public string Title { get; set; } = "";

        /// <summary>
        /// Blank or whitespace-only GeneralError counts as no error.
        /// </summary>
        public bool HasError => !string.IsNullOrWhiteSpace(GeneralError);

        public string GeneralError { get; set; } = "";

        public bool IsFreemiumResult { get; set; }

        /// <summary>
        /// Material settings styles used by the backend.
        /// </summary>
        public List<string> Styles { get; set; } = new List<string>();

        /// <summary>
        /// Data about the document
        /// </summary>
        public AnalysisData AnalysisData { get; set; } = new AnalysisData();

        /// <summary>
        /// Analysis results about the part manufacturability.
        /// </summary>
        public Feasibility Feasibility { get; set; } = new Feasibility();

        /// <summary>
        /// Analysis results about the part cost optimization.
        /// </summary>
        public Optimization Optimization { get; set; } = new Optimization();

        /// <summary>
        /// Analysis results about the part cost optimization.
        /// </summary>
        public CostCalculation CostCalculation { get; set; } = new CostCalculation();

        /// <summary>
        /// List of the aspects parsed from the remote server response.
        /// </summary>
        public List<Warning> Aspects { get; set; } = new List<Warning>();

        /// <summary>
        /// Some parts (e.g. assemblies) will be analyzed per body.
        /// In such cases, the batch size equals the amount of bodies in the part.
        /// </summary>
        public int BatchSize { get; set; }
    }
}
