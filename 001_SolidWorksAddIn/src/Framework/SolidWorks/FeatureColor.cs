namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// The colours the Brivodex features are shown in.
    /// </summary>
    public enum FeatureColor
    {
        Invisible,
        IssueArea,
        RepairedBody,
        OptimizationSuggestion
    }
}
