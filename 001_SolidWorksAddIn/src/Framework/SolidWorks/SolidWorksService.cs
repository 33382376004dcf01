using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xarial.XCad.SolidWorks;
using SolidWorksAddIn.Controller;
using System.IO;
using Brivodex.AddIn.Core.Framework.Logging;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Every call works on whichever document is active in SolidWorks at that moment. Per-document
    /// state comes from ContextManager, keyed by document title.
    /// </summary>
    public class SolidWorksService : ISolidWorksService
    {
        private readonly ISwApplication _application;
        private readonly ContextManager _contextManager;
        private readonly ILogger _logger;

        public SolidWorksService(ISwApplication application, ContextManager contextManager, ILogger logger)
        {
            _application = application;
            _contextManager = contextManager;
            _logger = logger;
        }

        public void ClearResults()
        {
            // Nothing is deleted when the active document has no Brivodex folder.
            var optiFeature = ActiveDoc.GetBrivodexFolder(GetFeatureOrganizer(ActiveDocId));
            if (optiFeature == null)
            {
                return;
            }

            // Select2 with append=true keeps adding to the selection, so the folder contents and
            // the folder are deleted in one call.
            foreach (var feature in ActiveDoc.GetFeaturesInFolder(""))
            {
                feature.Select2(true, -1);
            }

            optiFeature.Select2(true, -1);
            // swDelete_Children removes the folder's child features together with the folder.
            ActiveDoc.Extension.DeleteSelection2((int)swDeleteSelectionOptions_e.swDelete_Children);
            ActiveDoc.ViewZoomtofit2();
        }
        public SolidworksFeatureOrganizer GetFeatureOrganizer(string docId = null)
        {
            // A null docId falls back to the active document's title, the same key that
            // ActiveDocId returns.
            docId ??= ((ModelDoc2)_application.Sw.ActiveDoc).GetTitle();

            var context = _contextManager.GetContext(docId);
            return context.FeatureOrganizer;
        }

        public ModelDoc2 ActiveDoc => (ModelDoc2)_application.Sw.ActiveDoc;
        public string ActiveDocId => ActiveDoc.GetTitle();
        public void RegisterMainBody()
        {
            var partDoc = ActiveDoc.AsPartDoc();

            // Returns early when a body named MainBody_ID already exists, so the main body is
            // registered at most once.
            if (partDoc.GetBodyByName(ConstantResources.MainBody_ID, swBodyType_e.swAllBodies) != null)
            {
                return;
            }

            var docId = ((ModelDoc2)_application.Sw.ActiveDoc).GetTitle();
            var featureOrganizer = GetFeatureOrganizer(docId);
            try
            {
                // GetMainBody may throw InvalidOperationException, which is logged below as a
                // warning rather than rethrown.
                var body = partDoc.GetMainBody(featureOrganizer);
                if (body != null)
                {
                    featureOrganizer.TrackBody(body, ConstantResources.MainBody_ID);
                }
            }
            catch (System.InvalidOperationException e)
            {
                // If the main body is missing and we are currently operating no the root level configuration (no active configuration),
                // we can't read the main body.
                _logger.LogWarning(string.Format(ConstantResources.LogMessage_CouldNotIdentifyMainBody, e.Message),
                    MessageId.COULD_NOT_IDENTIFY_MAIN_BODY);
            }
        }

        /// <summary>
        /// Save the current document to a temporary directory as STEP file.
        /// </summary>
        /// <returns>
        /// Path of the saved STEP file containing the document's filename,
        /// with its extension replaced with ".stp" in the user's temporary directory.
        /// </returns>
        public string SaveModelToTempFile()
        {
            // If the document has not yet been saved to file, its path is an
            // empty string. In that case, use the title of the document
            // instead.
            var currentFilePath = ActiveDoc.GetPathName(); // e.g. "C:/Users/.../box_with_hole.SLDPRT"
            var outputFilename = currentFilePath.Length == 0
                ? ActiveDocId
                : Path.GetFileName(currentFilePath); // e.g. "box_with_hole.SLDPRT"

            // E.g. "box_with_hole.SLDPRT" becomes "box_with_hole.stp", and an unsaved document
            // titled "Part1" becomes "Part1.stp".
            outputFilename = Path.ChangeExtension(outputFilename, ".stp");
            var outputFilePath = Path.Combine(Path.GetTempPath(), outputFilename);
            // An earlier export with the same file name is removed before saving.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            // Matching to the constants in SolidWorks package:
            // - save as options: silent, copy, avoid rebuild on save = 11
            const int saveAsOptions = 11;

            int errors = 0;
            int warnings = 0;
            // The output format follows the ".stp" extension of outputFilePath. A STEP save takes
            // no export data; its options are the STEP export preferences.
            var saveStatus = ActiveDoc.Extension.SaveAs2(
                outputFilePath,
                (int)swSaveAsVersion_e.swSaveAsCurrentVersion,
                saveAsOptions,
                null,
                "",
                false,
                ref errors,
                ref warnings);

            // On failure the error and warning codes are logged and null is returned, so callers
            // must check for null.
            if (!saveStatus)
            {
                _logger.LogError(string.Format(ConstantResources.LogMessage_SavingModelError, errors, warnings),
                    MessageId.COULD_NOT_SAVE_MODEL);
                return null;
            }

            return outputFilePath;
        }
    }
}
