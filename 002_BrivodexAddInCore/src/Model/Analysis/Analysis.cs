/*
 * Holds the client-side state of one analysis of a document: IDs, location, the data, feasibility,
 * optimization, cost and export sections, local file paths and a state value. Setting
 * AnalysisState raises AnalysisStateChanged with the original document ID. The event fires on
 * every assignment, even when the new value equals the old one.
 */
using System;
using System.Collections.Generic;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Framework.Api.Dtos;
using System.Runtime.CompilerServices;
using Brivodex.AddIn.Core.Models.Analysis;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    /**
     * Custom type that reflects the complete analysis result. This type is needed, since the API result is a polymorphic type that contains different entities even in normal cases.
     */
    public class Analysis
    {
        /// <summary>
        /// Fixed at construction and sent with every state-change event, so listeners can match the
        /// event to its document.
        /// </summary>
        public readonly string OriginalDocId;

        public string AnalysisId { get; set; }
        public Uri Location { get; set; }
        public AnalysisData AnalysisData { get; } = new AnalysisData();
        public Feasibility Feasibility { get; } = new Feasibility();
        public Optimization Optimization { get; } = new Optimization();
        /// <summary>
        /// The only section that can be replaced as a whole; AddCostCalculation swaps in a new
        /// object, while the other sections are filled in place.
        /// </summary>
        public CostCalculation CostCalculation { get; set; } = new CostCalculation();
        public Export Export { get; } = new Export();
        public List<string> IssueFilesLocalPaths { get; } = new List<string>();
        public List<string> SuggestionFilesLocalPaths { get; } = new List<string>();
        public bool IsObfuscatedAnalysis { get; set; }
        public int BatchSize { get; set; }
        public string ErrorMessage { get; set; }
        public string RepairedFileLocalPath { get; set; }
        /// <summary>
        /// Stays null until a part type is assigned.
        /// </summary>
        public ResultType? PartType { get; set; } = null;

        private AnalysisState _analysisState;
        public AnalysisState AnalysisState
        {
            get => _analysisState;
            set
            {
                _analysisState = value;
                // CallerMemberName fills in "AnalysisState" here, since the call comes from that
                // property's setter.
                RaiseAnalysisStateChanged(OriginalDocId);
            }
        }
        public event EventHandler<AnalysisStateChangedEventArgs> AnalysisStateChanged;
        private void RaiseAnalysisStateChanged(string docId, [CallerMemberName] string propertyName = null)
        {
            if (propertyName != null)
            {
                AnalysisStateChanged?.Invoke(this, new AnalysisStateChangedEventArgs(propertyName, docId));
            }
        }
        public Analysis(string originalDocId)
        {
            OriginalDocId = originalDocId;
        }
    }
}
