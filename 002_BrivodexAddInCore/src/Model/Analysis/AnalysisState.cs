/*
 * States of one document's analysis; None, at zero, is the default.
 */
namespace Brivodex.AddIn.Core.Model.Analysis
{
    public enum AnalysisState
    {
        None,
        Running,
        Finished,
        Cancelled,
        Error
    }
}
