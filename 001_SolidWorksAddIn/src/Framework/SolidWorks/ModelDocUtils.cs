/*
 * Exposes the IsSinglePart extension as an instance method behind IModelDocUtils.
 */
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public class ModelDocUtils : IModelDocUtils
    {
        public bool IsSinglePart(ModelDoc2 doc)
        {
            return doc.IsSinglePart();
        }
    }
}
