/*
 * Imports analysis and optimization result files into an open part document as features, then
 * names, colors and places each one in the feature tree. Both analysis entry points share one
 * path: import the file, choose a name and color from the imported feature's type, then pass the
 * feature to the document's feature organizer. The optimized-model path imports the file, breaks
 * the link to get a standalone feature, and numbers that feature from the index. It places the
 * feature after the previous suggestion or in the optimization folder, then shifts its body along
 * X beside the main body. The organizer is fetched for each call from the add-in context, keyed by
 * the document title.
 */
using Brivodex.AddIn.Core.Logging;
using SolidWorksAddIn.Domain.Extensions;
using SolidWorksAddIn.Domain.Geometry;
using SolidWorksAddIn.Properties;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.IO;
using System.Linq;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace SolidWorksAddIn.Domain
{
    public class ModelLoader : IModelLoader
    {
        private PartLoader _partLoader;
        private readonly SwAddin _addIn;
        private MathUtility _mathUtils;
        private readonly ILog _log;

        public ModelLoader(
            SwAddin addIn,
            PartLoader partLoader,
            MathUtility mathUtils,
            ILog log)
        {
            _partLoader = partLoader;
            _addIn = addIn;
            _mathUtils = mathUtils;
            _log = log;
        }

        /// <summary>
        /// The context lookup uses the document title as its key, so documents with different
        /// titles get their own organizer.
        /// </summary>
        private SolidworksFeatureOrganizer GetFeatureOrganizer(ModelDoc2 modelDoc)
        {
            string docId = modelDoc.GetTitle();
            return _addIn.GetContext(docId).FeatureOrganizer;
        }

        public IFeature LoadDesignAdviceModel(string filePath, ModelDoc2 modelDoc) => LoadAnalyzedModel(filePath, modelDoc);

        public IFeature LoadIssueModel(string filePath, ModelDoc2 modelDoc) => LoadAnalyzedModel(filePath, modelDoc);

        /// <summary>
        /// A failed import returns null before any renaming, coloring or folder moves happen.
        /// </summary>
        private IFeature LoadAnalyzedModel(string filePath, ModelDoc2 modelDoc)
        {
            IFeature dAModel = _partLoader.LoadFeatureFromNonStep(modelDoc.AsIPartDoc(), filePath);

            if (dAModel == null)
            {
                return null;
            }

            string dAModelName = Path.GetFileNameWithoutExtension(filePath);
            // By default the feature is named after the file and colored as an issue area; only
            // the cases below change this.
            var color = FeatureColor.IssueArea;

            switch (dAModel.GetTypeName2())
            {
                case "MBimport":
                    dAModelName = Resources.Analysis_SwRepairedBodyName;
                    color = FeatureColor.RepairedBody;
                    break;
                case "MeshBodyFeatureFolder":
                    // The import's mesh container is the last one in the tree; earlier mesh
                    // imports left theirs before it.
                    dAModel = modelDoc.GetFeaturesByTypeName("MeshFeatureContainer").Last();
                    break;
            }
            // The chosen feature, which may be the mesh container, is renamed before the folder
            // move because TrackAndMoveToFolder finds the feature by this name.
            dAModel.Name = dAModelName;

            SolidworksFeatureOrganizer featureOrganizer = GetFeatureOrganizer(modelDoc);
            featureOrganizer.SetFeatureColor(modelDoc, dAModel, color);
            featureOrganizer.TrackAndMoveToFolder(modelDoc, dAModel.Name);

            return dAModel;
        }

        /// <summary>
        /// Runs in this order: import, break link and place, show the body, move it, then toggle
        /// suppression. modelIndex is zero-based and sets both the suggestion number and the offset
        /// along X.
        /// </summary>
        public IFeature LoadOptimizedModel(string filePath, ModelDoc2 modelDoc2, int modelIndex)
        {
            // A failed import gives null, which ProcessOptimizationFeature passes through and this
            // method returns.
            IFeature insertedItem = _partLoader.LoadFeatureFromNonStep(modelDoc2.AsIPartDoc(), filePath);

            IFeature handledItem = ProcessOptimizationFeature(insertedItem, modelDoc2, modelIndex);

            if (handledItem == null)
            {
                return null;
            }

            var featureOrganizer = GetFeatureOrganizer(modelDoc2);
            featureOrganizer.SetBodyVisibility(modelDoc2, handledItem.GetID(), true);

            bool hasMoved = MoveOptimizedModel(modelDoc2, modelIndex, handledItem.GetID());

            // A failed move only logs a warning, and the feature is still returned in its unmoved
            // place.
            if (!hasMoved)
            {
                _log.Warn(string.Format(ConstantResources.LogMessage_MoveBodyError, handledItem.GetID()), LogMessages.MOVE_BODY_FAILED);
            }

            IFeature optimizedModel = modelDoc2.GetFeatureById(handledItem.GetID());

            // Suppressing and then unsuppressing leaves the feature unsuppressed, and this runs
            // after the body has been moved.
            optimizedModel.SetSuppression((int)swFeatureSuppressionAction_e.swSuppressFeature);
            optimizedModel.SetSuppression((int)swFeatureSuppressionAction_e.swUnSuppressFeature);

            return handledItem;
        }

        private IFeature ProcessOptimizationFeature(IFeature feature, ModelDoc2 targetDoc, int index)
        {
            if (feature == null)
            {
                return null;
            }
            // Taking feature lists before and after BreakLink lets the set difference find the
            // features that BreakLink created, and LastOrDefault keeps the last of them.
            var AllOldFeatures = targetDoc.GetAllFeatures();

            feature.BreakLink(true, true);

            var AllNewFeatures = targetDoc.GetAllFeatures();

            IFeature breakLinkCreatedFeature = AllNewFeatures.Except(AllOldFeatures).LastOrDefault();

            // The shown number is index + 1, so index 0 gives suggestion 1.
            string name = string.Format(Resources.Optimization_SuggestionBodyName, index + 1);

            breakLinkCreatedFeature.Name = name;

            SolidworksFeatureOrganizer featureOrganizer = GetFeatureOrganizer(targetDoc);
            featureOrganizer.SetFeatureColor(targetDoc, breakLinkCreatedFeature, FeatureColor.OptimizationSuggestion);

            //Get feature above existing optimization body
            IFeature lastImportedModelFeature = targetDoc.GetFeatureByName(string.Format(Resources.Optimization_SuggestionBodyName, index));

            // The previous suggestion carries the number index. For index 2 this finds suggestion
            // 2, which was loaded with index 1. For index 0 the lookup is for number 0, and when
            // no such feature exists, the new feature goes into the optimization subfolder.
            if (lastImportedModelFeature == null)
            {
                featureOrganizer.TrackAndMoveToSubfolder(targetDoc, breakLinkCreatedFeature.Name, Resources.Optimization_SwOptimizationFolderName);
            }
            else
            {
                featureOrganizer.TrackAndMoveToFeature(targetDoc, breakLinkCreatedFeature.Name, lastImportedModelFeature.Name, swMoveLocation_e.swMoveAfter);
            }

            return breakLinkCreatedFeature;
        }

        /// <summary>
        /// Returns true only when the transform is applied, and false when the body is missing or
        /// an exception is caught.
        /// </summary>
        private bool MoveOptimizedModel(ModelDoc2 doc, int index, int featureId)
        {
            IPartDoc partDoc = doc.AsIPartDoc();
            SolidworksFeatureOrganizer featureOrganizer = GetFeatureOrganizer(doc);
            try
            {
                Body2 mainBody = partDoc.GetMainBody(featureOrganizer);
                var mainBodyBox = new AxisAlignedBoundingBox(mainBody.GetBodyBox() as double[]);

                // The target centre is 1.5 times the main body's largest extent per step along X
                // from the main body's centre, in line with it on Y and Z. Example: centre X 0 and
                // extent 0.1 give X = 0.15 for index 0 and 0.30 for index 1.
                var targetPosition = new Point3D(
                   x: mainBodyBox.Center.X + mainBodyBox.MaximumDimension * 1.5 * (index + 1),
                   y: mainBodyBox.Center.Y,
                   z: mainBodyBox.Center.Z
                );

                IFeature optimizationFeature = doc.GetFeatureById(featureId);
                // The body is found by the feature name that ProcessOptimizationFeature set.
                var bodyToMove = partDoc.GetBodyByName(optimizationFeature.Name);
                if (bodyToMove == null)
                {
                    return false;
                }
                var bodyBox = new AxisAlignedBoundingBox(bodyToMove.GetBodyBox() as double[]);
                // The delta is the target minus the body's current box centre, so the translation
                // puts that centre on the target. For example, centre X 0.02 and target 0.15 give
                // a move of 0.13 along X.
                Vector3D deltaVector = targetPosition.AsVector() - bodyBox.Center.AsVector();
                MathVector mv = (MathVector)_mathUtils.CreateVector(deltaVector.ToArray());
                MathTransform mt = _mathUtils.CreateTranslationTransform(mv, 1);
                return bodyToMove.ApplyTransform(mt);
            }
            catch (InvalidOperationException e)
            {
                _log.Error(string.Format(ConstantResources.LogMessage_CouldNotIdentifyMainBody, e.Message), LogMessages.ERROR_IDENTYFIYING_MAIN);
                return false;
            }
            catch (Exception e)
            {
                _log.Error(string.Format(ConstantResources.LogMessage_InternalProcessingError, e.Message), LogMessages.INTERNAL_ERROR);
                return false;
            }
        }
    }
}
