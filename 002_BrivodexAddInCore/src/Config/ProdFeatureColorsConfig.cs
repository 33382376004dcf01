/*
 * Groups the three feature colour settings, and each getter builds a new config object on every
 * read instead of caching one.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdFeatureColorsConfig : IFeatureColorConfig
    {
        public IColorConfig RepairedBody => new ProdRepairedBodyConfig();
        public IColorConfig WarningArea => new ProdWarningAreaConfig();
        public IColorConfig SuggestionBody => new ProdSuggestionBodyConfig();
    }
}
