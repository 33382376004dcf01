/*
 * Exposes the active document and its id, clears results, registers the main body, saves to a temp
 * file and gives feature organizers.
 */
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public interface ISolidWorksService
    {
        ModelDoc2 ActiveDoc { get; }
        string ActiveDocId { get; }
        void ClearResults();
        SolidworksFeatureOrganizer GetFeatureOrganizer(string docId = null);
        void RegisterMainBody();
        string SaveModelToTempFile();
    }
}
