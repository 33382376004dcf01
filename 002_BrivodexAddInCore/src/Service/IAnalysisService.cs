/*
 * Declares the analysis work per document, keyed by document id strings: an event for state
 * changes, asynchronous analysis and optimization whose results are a OneOf of Analysis or Error,
 * and calls to cancel, reset, delete or read the error of one.
 */
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Model.Material;
using OneOf;
using OneOf.Types;

namespace Brivodex.AddIn.Core.Service
{
    public interface IAnalysisService
    {
        event EventHandler<AnalysisStateChangedEventArgs> AnalyzingStateChanged;
        AnalysisState GetAnalysisState(string docId);
        Task<OneOf<Analysis, Error>> AnalyzeFileWithRetry(string tempFilePath, BrivodexMaterial material, int batchSize, string originalDocId, string analysisProfileId);
        Task<OneOf<Analysis, Error>> OptimizePartWithRetry(string originalDocId);
        void CancelAnalysis(string docId);
        void ResetAnalysis(string docId);
        void DeleteAnalysis(string docId);
        string GetAnalysisError(string originalDocId);
    }
}
