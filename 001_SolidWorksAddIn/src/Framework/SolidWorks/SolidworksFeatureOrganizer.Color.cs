using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public partial class SolidworksFeatureOrganizer
    {
        /// <summary>
        /// Colours a feature with the SolidWorks colour of the given Brivodex colour, in the
        /// document's active configuration.
        /// </summary>
        /// <param name="doc">SolidWorks part document holding the feature</param>
        /// <param name="feature">Feature to colour</param>
        /// <param name="color">Brivodex colour to apply</param>
        public void SetFeatureColor(ModelDoc2 doc, IFeature feature, FeatureColor color)
        {
            feature.SetMaterialPropertyValues2(_colorProvider.GetSolidWorksColor(color),
                (int)swInConfigurationOpts_e.swThisConfiguration, null);
        }
    }
}
