namespace Brivodex.AddIn.Core.Config
{
    /// <summary>
    /// Same blue as repaired bodies, but with Transparency 1 instead of 0.5.
    /// </summary>
    public class ProdSuggestionBodyConfig : IColorConfig
    {
        /// <summary>
        /// hex-color
        ///  Color code taken from the the offical repair body
        /// </summary>
        public string Color => "#0073FF";
        public double Transparency => 1;
    }
}
