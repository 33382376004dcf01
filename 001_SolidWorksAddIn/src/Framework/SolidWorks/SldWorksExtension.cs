using SolidWorks.Interop.sldworks;
using System.Linq;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Extensions for the SolidWorks API
    /// </summary>
    public static class SldWorksExtension
    {
        /// <summary>
        /// Retrieves the <see cref="ModelDoc2"/> for a SolidWorks document Id
        /// </summary>
        /// <param name="docId">SolidWorks document ID</param>
        public static ModelDoc2 GetModelDoc(this ISldWorks sw, string docId)
        {
            // Matches by document title, not path. Returns null when no open document has that
            // title, and the first match when several do.
            return ((object[])sw.GetDocuments()).Cast<ModelDoc2>().FirstOrDefault(opendoc => opendoc.GetTitle() == docId);
        }
    }
}
