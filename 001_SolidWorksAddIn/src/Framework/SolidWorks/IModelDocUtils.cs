/*
 * Tells whether a SolidWorks document is a single part.
 */
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public interface IModelDocUtils
    {
        bool IsSinglePart(ModelDoc2 doc);
    }
}
