/*
 * Imports analysis results into an open part document as features and arranges them. Design-advice
 * and issue files share one path that renames the imported feature and its body after the file,
 * colors it and files it in the tracked folder. Optimized models instead get a numbered suggestion
 * name, are placed in the tree after the previous suggestion and are moved beside the main body.
 * Each step uses the organizer of the context the add-in returns for the document's title.
 */
using Brivodex.AddIn.Core.Logging;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksAddIn.Domain.Extensions;
using SolidWorksAddIn.Domain.Geometry;
using SolidWorksAddIn.Properties;
using System;
using System.IO;
using System.Linq;
using Microsoft.IdentityModel.Tokens;

namespace SolidWorksAddIn.Domain
{
    public class LegacyModelLoader : IModelLoader
    {
        private readonly SwAddin _addIn;
        private readonly PartLoader _partLoader;
        private readonly ILog _log;

        /// <summary>
        /// Maps a feature name to the name of the body that feature created, so the body can be
        /// found and renamed along with it.
        /// </summary>
        private Func<string, string> _featureNameFormat;

        public LegacyModelLoader(SwAddin addIn, PartLoader partLoader, ILog log, Func<string, string> featureNameFormat)
        {
            this._addIn = addIn;
            this._partLoader = partLoader;
            this._log = log;
            this._featureNameFormat = featureNameFormat;
        }

        private SolidworksFeatureOrganizer GetFeatureOrganizer(ModelDoc2 modelDoc)
        {
            var modelDocTitle = modelDoc.GetTitle();
            return _addIn.GetContext(modelDocTitle).FeatureOrganizer;
        }

        public IFeature LoadDesignAdviceModel(string filePath, ModelDoc2 modelDoc)
        {
            var partDoc = modelDoc.AsIPartDoc();
            var repairedFeature = _partLoader.LoadFeatureFromStep(partDoc, filePath);
            return ProcessAnalysisFeature(repairedFeature, modelDoc, FeatureColor.RepairedBody, Path.GetFileNameWithoutExtension(filePath));
        }
        public IFeature LoadIssueModel(string filePath, ModelDoc2 modelDoc)
        {
            var partDoc = modelDoc.AsIPartDoc();
            var issueFeature = _partLoader.LoadFeatureFromNonStep(partDoc, filePath);
            return ProcessAnalysisFeature(issueFeature, modelDoc, FeatureColor.IssueArea, Path.GetFileNameWithoutExtension(filePath));
        }
        /// <summary>
        /// Returns null when the loader produced no feature. An empty new name keeps the feature's
        /// own name; for a path ending in issue.stl, the feature and its body both become issue.
        /// </summary>
        private IFeature ProcessAnalysisFeature(IFeature feature, ModelDoc2 targetDoc, FeatureColor featureColor, string newFeatureName = "")
        {
            if (feature == null) return null;
            string featureName = newFeatureName.IsNullOrEmpty() ? feature.Name : newFeatureName;

            // A mesh import produces a folder feature; its MeshFeatureContainer, the last one in
            // the tree, is renamed and organized in its place.
            if (feature.GetTypeName2() == "MeshBodyFeatureFolder")
            {
                feature = targetDoc.GetFeaturesByTypeName("MeshFeatureContainer").Last();
            }
            // The body is looked up under the formatted old feature name, so this must run before
            // the feature is renamed below; a missing body is tolerated and only the feature is
            // renamed.
            Body2 meshBody = ((PartDoc)targetDoc).GetBodyByName(_featureNameFormat(feature.Name), swBodyType_e.swAllBodies);
            if (meshBody is not null)
            {
                meshBody.Name = featureName;
            }
            feature.Name = featureName;
            // Coloring and folder tracking look the feature up by its new name, so they come after
            // renaming.
            var organizer = GetFeatureOrganizer(targetDoc);
            organizer.SetFeatureColor(targetDoc, feature, featureColor);
            organizer.TrackAndMoveToFolder(targetDoc, feature.Name);
            return feature;
        }

        /// <summary>
        /// Returns null if the step import yields nothing. A failed move is only logged: the
        /// feature is still returned, named, colored and visible, just left where the import put
        /// it.
        /// </summary>
        public IFeature LoadOptimizedModel(string filePath, ModelDoc2 modelDoc2, int modelIndex)
        {
            var importedBody = _partLoader.LoadFeatureFromStep(modelDoc2.AsIPartDoc(), filePath);
            if (importedBody == null) return null;
            var newBody = ProcessOptimizedFeature(importedBody, modelDoc2, modelIndex);
            var organizer = GetFeatureOrganizer(modelDoc2);
            organizer.SetBodyVisibility(modelDoc2, newBody.GetID(), true);
            var importedMeshBody = newBody.GetBodies().FirstOrDefault();
            if (!MoveOptimizedModel(modelDoc2, modelIndex, importedMeshBody))
            {
                _log.Warn("Failed to move optimization body.");
            }
            return importedBody;
        }
        /// <summary>
        /// Breaks the link to the imported file, then names the feature and its body with the
        /// one-based index. Index 2 becomes name 3 and is placed right after the feature named with
        /// 2, the previous suggestion; without such a feature it goes into the optimization
        /// subfolder.
        /// </summary>
        private IFeature ProcessOptimizedFeature(IFeature optimizedFeature, ModelDoc2 targetDoc, int index)
        {
            optimizedFeature.BreakLink(true, true);
            string newName = String.Format(Resources.Optimization_SuggestionBodyName, index + 1);
            ((PartDoc)targetDoc).GetBodyByName(_featureNameFormat(optimizedFeature.Name), swBodyType_e.swAllBodies).Name = newName;
            optimizedFeature.Name = newName;

            var organizer = GetFeatureOrganizer(targetDoc);
            organizer.SetFeatureColor(targetDoc, optimizedFeature, FeatureColor.OptimizationSuggestion);

            var origin = targetDoc.GetFeatureByName(string.Format(Resources.Optimization_SuggestionBodyName, index));
            if (origin == null)
            {
                organizer.TrackAndMoveToSubfolder(targetDoc, optimizedFeature.Name, Resources.Optimization_SwOptimizationFolderName);
            }
            else
            {
                organizer.TrackAndMoveToFeature(targetDoc, optimizedFeature.Name, origin.Name, swMoveLocation_e.swMoveAfter);
            }
            return optimizedFeature;
        }

        /// <summary>
        /// Shifts the optimized body along X by one and a half main-body maximum dimensions per
        /// suggestion. With the main box centered at X 0 and maximum dimension 100, index 0 targets
        /// X 150 and index 1 targets X 300, both at the main body's Y and Z.
        /// </summary>
        private bool MoveOptimizedModel(ModelDoc2 doc, int index, IBody2 optimizedFeatureBody)
        {
            const int useSelectFace = 1;

            IPartDoc partDoc = doc.AsIPartDoc();
            var organizer = GetFeatureOrganizer(doc);
            try
            {
                var mainBodyBoundingBox = new AxisAlignedBoundingBox(partDoc.GetMainBody(organizer).GetBodyBox() as double[]);
                var mainBodyCenterX = mainBodyBoundingBox.Center.X;
                double horizontalSpacing = mainBodyBoundingBox.MaximumDimension * 1.5 * (index + 1);
                var targetPosition = new Point3D(mainBodyCenterX + horizontalSpacing, mainBodyBoundingBox.Center.Y, mainBodyBoundingBox.Center.Z);

                var optimizedBodyBoundingBox = new AxisAlignedBoundingBox(optimizedFeatureBody.GetBodyBox() as double[]);
                var optimizedBodyCenter = optimizedBodyBoundingBox.Center;

                // Target minus current center, so the optimized body's box center ends on the
                // target point.
                var vectorToTarget = targetPosition.AsVector() - optimizedBodyCenter.AsVector();

                // The body must be selected before the move-copy feature is inserted, because that
                // feature acts on the current selection.
                var data = ((SelectionMgr)doc.SelectionManager).CreateSelectData();
                data.Mark = useSelectFace;

                optimizedFeatureBody.Select2(true, data);
                doc.FeatureManager.InsertMoveCopyBody2(vectorToTarget.X, vectorToTarget.Y, vectorToTarget.Z, 0, 0, 0, 0, 0, 0, 0, false, 1);
                return true;
            }
            catch (InvalidOperationException e)
            {
                _log.Error(string.Format(ConstantResources.LogMessage_CouldNotIdentifyMainBody, e.Message), MessageId.LON31300);
            }
            catch (Exception e)
            {
                _log.Error(string.Format(ConstantResources.LogMessage_InternalProcessingError, e.Message), MessageId.LON10200);
            }
            return false;
        }
    }
}
