namespace SolidWorksAddIn
{
    /// <summary>
    /// Return codes of the SolidWorks event handlers.
    /// </summary>
    internal static class HResult
    {
        public const int S_OK = 0;
    }
}
