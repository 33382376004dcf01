/*
 * Top-level UI settings that return new property-manager and feature-colour configs on every
 * access.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdUiConfig : IUiConfig
    {
        public IBrivodexPropertyManagerConfig BrivodexPropertyManager => new ProdBrivodexPropertyManagerConfig();
        public IFeatureColorConfig FeatureColors => new ProdFeatureColorsConfig();
    }
}
