/*
 * Imports analysis and optimization results into an open part document and files them in the
 * feature tree. Design-advice results are loaded from STEP and issue results through the non-STEP
 * path. Both pass through ProcessAnalysisFeature, which renames the feature and its body, colours
 * the feature and hands it to the organizer's folder tracking. Optimization results are loaded
 * from STEP, renamed by index and placed after the previous suggestion. They are then made visible
 * and shifted beside the main body by a move/copy-body feature. Colour, visibility and folder
 * state live in a per-document organizer, fetched from the context manager by document title.
 */
using System;
using System.IO;
using System.Linq;
using SolidWorksAddIn.Controller;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksAddIn.Domain.Geometry;
using SolidWorksAddIn.Properties;
using Brivodex.AddIn.Core.Framework.Logging;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public class LegacyModelLoader : IModelLoader
    {
        private readonly PartLoader _partLoader;

        private readonly ILogger _logger;

        /// <summary>
        /// Maps a feature name to the name of the body that feature produced, so the body can be
        /// found and renamed together with the feature.
        /// </summary>
        private Func<string, string> _featureNameFormat;

        private readonly ContextManager _contextManager;

        public LegacyModelLoader(PartLoader partLoader, ILogger logger,
            Func<string, string> featureNameFormat, ContextManager contextManager)
        {
            _partLoader = partLoader;
            _logger = logger;
            _featureNameFormat = featureNameFormat;
            _contextManager = contextManager;
        }

        private SolidworksFeatureOrganizer GetFeatureOrganizer(ModelDoc2 modelDoc)
        {
            // The organizer is looked up again on every call from the context registered under the
            // document's title.
            var modelName = modelDoc.GetTitle();
            return _contextManager.GetContext(modelName).FeatureOrganizer;
        }

        public IFeature LoadDesignAdviceModel(string filePath, ModelDoc2 modelDoc)
        {
            var modelData = _partLoader.LoadFeatureFromStep(modelDoc.AsIPartDoc(), filePath);
            // The result is named after the file without its extension, so "holes.step" gives
            // "holes".
            return ProcessAnalysisFeature(modelData, modelDoc, FeatureColor.RepairedBody, Path.GetFileNameWithoutExtension(filePath));
        }

        public IFeature LoadIssueModel(string filePath, ModelDoc2 modelDoc)
        {
            var modelData = _partLoader.LoadFeatureFromNonStep(modelDoc.AsIPartDoc(), filePath);
            return ProcessAnalysisFeature(modelData, modelDoc, FeatureColor.IssueArea, Path.GetFileNameWithoutExtension(filePath));
        }

        private IFeature ProcessAnalysisFeature(IFeature feature, ModelDoc2 targetDoc, FeatureColor featureColor, string newFeatureName = "")
        {
            // An import that produced no feature ends here with null, and nothing is renamed or
            // filed.
            if (feature == null) return null;

            // An empty name keeps the feature's current name; otherwise the caller's name replaces
            // it for both the body and the feature.
            var sanitizedFeatureName = newFeatureName.IsNullOrEmpty() ? feature.Name : newFeatureName;

            // A mesh import yields a folder feature; its MeshFeatureContainer, the last one in the
            // tree, is renamed and filed instead.
            if (feature.GetTypeName2() == "MeshBodyFeatureFolder")
            {
                feature = targetDoc.GetFeaturesByTypeName("MeshFeatureContainer").Last();
            }

            // The body lookup must run before the feature is renamed below, because the body name
            // is derived from the current feature name. When no body matches, only the feature is
            // renamed.
            var body = targetDoc.AsPartDoc().GetBodyByName(_featureNameFormat.Invoke(feature.Name));
            if (body != null)
            {
                body.Name = sanitizedFeatureName;
            }
            feature.Name = sanitizedFeatureName;

            var featureTracker = GetFeatureOrganizer(targetDoc);
            // Colour is set first, then the feature is tracked and moved by its new name, so the
            // organizer records it under that name.
            featureTracker.SetFeatureColor(targetDoc, feature, featureColor);
            featureTracker.TrackAndMoveToFolder(targetDoc, feature.Name);

            return feature;
        }

        public IFeature LoadOptimizedModel(string filePath, ModelDoc2 modelDoc2, int modelIndex)
        {
            var modelData = _partLoader.LoadFeatureFromStep(modelDoc2.AsIPartDoc(), filePath);
            if (modelData == null) return null;

            var optimizeFeature = ProcessOptimizedFeature(modelData, modelDoc2, modelIndex);
            // The returned imported feature does not depend on the move: a failed move is only
            // logged as a warning.
            GetFeatureOrganizer(modelDoc2).SetBodyVisibility(modelDoc2, optimizeFeature.GetID(), true);

            // The first body of the feature is the one moved. A feature without bodies gives null,
            // which fails inside MoveOptimizedModel's try block and is logged there.
            var featureBody = optimizeFeature.GetBodies().FirstOrDefault();
            if (!MoveOptimizedModel(modelDoc2, modelIndex, featureBody))
            {
                _logger.LogWarning("Failed to move optimization body.");
            }
            return modelData;
        }

        /// <summary>
        /// Process the imported optimization feature
        /// </summary>
        /// <param name="optimizedFeature"></param>
        /// <param name="targetDoc"></param>
        /// <param name="index"></param>
        /// <returns>Return the Feature</returns>
        private IFeature ProcessOptimizedFeature(IFeature optimizedFeature, ModelDoc2 targetDoc, int index)
        {
            optimizedFeature.BreakLink(true, true);
            // Suggestion names are one-based. For index 2 the new name is formatted with 3, and
            // the lookup below searches for the name formatted with 2, which index 1 received.
            string newName = string.Format(Resources.Optimization_SuggestionBodyName, (index + 1));
            var body = (IBody2) targetDoc.AsPartDoc()
                .GetBodyByName(_featureNameFormat.Invoke(optimizedFeature.Name));
            body.Name = newName;
            
            optimizedFeature.Name = newName;

            var featureOrganizer = GetFeatureOrganizer(targetDoc);
            featureOrganizer.SetFeatureColor(targetDoc, optimizedFeature, FeatureColor.OptimizationSuggestion);
            
            var previousOptimizedFeature = targetDoc.GetFeatureByName(
                string.Format(Resources.Optimization_SuggestionBodyName, index));

            // The first suggestion is filed into the optimization subfolder. Later ones are placed
            // directly after their predecessor, so suggestions loaded in increasing index stay in
            // order.
            if (previousOptimizedFeature == null)
            {
                featureOrganizer.TrackAndMoveToSubfolder(targetDoc, optimizedFeature.Name, Resources.Optimization_SwOptimizationFolderName);
            }
            else
            {
                featureOrganizer.TrackAndMoveToFeature(targetDoc, optimizedFeature.Name, previousOptimizedFeature.Name, swMoveLocation_e.swMoveAfter);
            }

            return optimizedFeature;
        }

        private bool MoveOptimizedModel(ModelDoc2 doc,
            int index,
            IBody2 optimizedFeatureBody)
        {
            var part = doc.AsIPartDoc();
            var featureOrganizer = GetFeatureOrganizer(doc);

            try
            {
                var mainBody = part.GetMainBody(featureOrganizer);
                var aabb = new AxisAlignedBoundingBox((double[])mainBody.GetBodyBox());

                // X is offset from the main body's centre by 1.5 times its largest size per
                // suggestion, so a centre X of 0 and a largest size of 10 give X 15 for index 0
                // and X 30 for index 1. Y and Z stay at the main body's centre.
                var newPosition = new Point3D(aabb.Center.X + aabb.MaximumDimension * 1.5 * (index + 1), aabb.Center.Y, aabb.Center.Z);

                var optimizedAABB = new AxisAlignedBoundingBox((double[])optimizedFeatureBody.GetBodyBox());

                // The shift carries the suggestion's box centre onto that point: a target of
                // (15,0,0) and a body centre of (5,2,0) give (10,-2,0).
                var diff = newPosition.AsVector() - optimizedAABB.Center.AsVector();

                var select = (SelectData)((SelectionMgr)doc.SelectionManager).CreateSelectData();
                // The body is added to the selection with mark 1, the mark the move/copy-body
                // feature reads its bodies from.
                select.Mark = 1;
                optimizedFeatureBody.Select2(true, select);
                // Only the translation is set; rotation values are zero, false moves rather than
                // copies, and 1 is the instance count.
                doc.FeatureManager.InsertMoveCopyBody2(diff.X, diff.Y, diff.Z, 0,
                    0, 0, 0, 0, 0, 0, false, 1);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogError(String.Format(ConstantResources.LogMessage_CouldNotIdentifyMainBody, ex.Message),
                    MessageId.AnalysisProcessingError);
            }
            catch (Exception ex)
            {
                _logger.LogError(String.Format(ConstantResources.LogMessage_InternalProcessingError, ex.Message),
                    MessageId.Undefined);
            }
            return false;
        }
    }
}
