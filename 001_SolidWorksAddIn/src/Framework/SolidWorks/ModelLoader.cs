/*
 * Imports analysis and optimization results into an open part and files them in the feature tree,
 * loading every format through the non-STEP path. Design-advice and issue results share
 * LoadAnalyzedModel, which picks a name and colour from the imported feature's type. It then hands
 * the feature to the per-document organizer for colouring and folder tracking. For optimization
 * imports, BreakLink is called, and the feature it leaves behind is found by comparing the tree
 * before and after. That feature is renamed by index and placed after the previous suggestion,
 * then shown and translated beside the main body. The organizer comes from the context manager,
 * looked up by document title on each call.
 */
using System;
using System.IO;
using System.Linq;
using SolidWorksAddIn.Controller;
using Microsoft.Extensions.Logging;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksAddIn.Domain.Geometry;
using SolidWorksAddIn.Properties;
using Brivodex.AddIn.Core.Framework.Logging;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public class ModelLoader : IModelLoader
    {
        private PartLoader _partLoader;
        private MathUtility _mathUtils;

        private readonly ILogger _logger;

        private readonly ContextManager _contextManager;

        public ModelLoader(PartLoader partLoader,
            MathUtility mathUtils, ILogger logger,
            ContextManager contextManager)
        {
            _partLoader = partLoader;
            _mathUtils = mathUtils;
            _logger = logger;
            _contextManager = contextManager;
        }

        private SolidworksFeatureOrganizer GetFeatureOrganizer(ModelDoc2 modelDoc)
        {
            var modelName = modelDoc.GetTitle();
            return _contextManager.GetContext(modelName).FeatureOrganizer;
        }

        public IFeature LoadDesignAdviceModel(string filePath, ModelDoc2 modelDoc)
        {
            return LoadAnalyzedModel(filePath, modelDoc);
        }

        public IFeature LoadIssueModel(string filePath, ModelDoc2 modelDoc)
        {
            return LoadAnalyzedModel(filePath, modelDoc);
        }

        private IFeature LoadAnalyzedModel(string filePath, ModelDoc2 modelDoc)
        {
            var modelData = _partLoader.LoadFeatureFromNonStep(modelDoc.AsIPartDoc(), filePath);

            if (modelData == null) return null;

            var modelName = Path.GetFileNameWithoutExtension(filePath);

            // The file name and the IssueArea colour are the defaults for every type other than
            // the two handled below.
            FeatureColor featureColor = FeatureColor.IssueArea;

            switch (modelData.GetTypeName2())
            {
                case "MBimport":
                    // A multibody import takes the repaired-body resource name and colour whatever
                    // the file was called.
                    modelName = Resources.Analysis_SwRepairedBodyName;
                    featureColor = FeatureColor.RepairedBody;
                    break;
                case "MeshBodyFeatureFolder":
                    // The import's mesh container is the last one in the tree; earlier imports
                    // left theirs before it.
                    modelData = modelDoc.GetFeaturesByTypeName("MeshFeatureContainer").Last();
                    break;
            }

            // For a mesh import the name is set on the container found above, not on the folder
            // feature.
            modelData.Name = modelName;

            var organizer = GetFeatureOrganizer(modelDoc);
            organizer.SetFeatureColor(modelDoc, modelData, featureColor);
            organizer.TrackAndMoveToFolder(modelDoc, modelData.Name);

            return modelData;
        }

        public IFeature LoadOptimizedModel(string filePath, ModelDoc2 modelDoc2, int modelIndex)
        {
            var modelData = _partLoader.LoadFeatureFromNonStep(modelDoc2.AsIPartDoc(), filePath);

            // A null import passes through ProcessOptimizationFeature, which returns null, so
            // nothing else runs.
            var optimizeFeature = ProcessOptimizationFeature(modelData, modelDoc2, modelIndex);
            if (optimizeFeature == null) return null;

            var featureTracker = GetFeatureOrganizer(modelDoc2);
            featureTracker.SetBodyVisibility(modelDoc2, optimizeFeature.GetID(), true);
            
            if (!MoveOptimizedModel(modelDoc2, modelIndex, optimizeFeature.GetID()))
            {
                // A failed move is only logged with the feature id; the feature is still returned.
                _logger.LogWarning(string.Format(ConstantResources.LogMessage_MoveBodyError, optimizeFeature.GetID()),
                    MessageId.FailedMovingOptimizedModel);
            }

            // The feature is fetched again by id and cycled through suppress and unsuppress, which
            // leaves it unsuppressed.
            var newFeature = modelDoc2.GetFeatureById(optimizeFeature.GetID());
            newFeature.SetSuppression((int)swFeatureSuppressionAction_e.swSuppressFeature);
            newFeature.SetSuppression((int)swFeatureSuppressionAction_e.swUnSuppressFeature);

            return optimizeFeature;
        }

        /// <summary>
        /// Process the imported optimization feature
        /// </summary>
        /// <param name="feature">Imported optimization feature</param>
        /// <returns>Return the Feature</returns>
        private IFeature ProcessOptimizationFeature(IFeature feature, ModelDoc2 targetDoc, int index)
        {
            if (feature == null) return null;

            // This snapshot of the tree is taken before BreakLink. The feature that appears
            // afterwards is the last one missing from the snapshot, and that feature, not the
            // imported one, is renamed, coloured and filed.
            var partFeatures = targetDoc.GetAllFeatures();

            feature.BreakLink(true, true);
            var optimizedFeature = targetDoc.GetAllFeatures().Except(partFeatures).LastOrDefault();

            // Names are one-based: index 0 is formatted with 1, so the predecessor lookup for
            // index 2 searches for the name index 1 received.
            var newName = string.Format(Resources.Optimization_SuggestionBodyName, (index + 1));

            optimizedFeature.Name = newName;

            var featureTracker = GetFeatureOrganizer(targetDoc);
            featureTracker.SetFeatureColor(targetDoc, optimizedFeature, FeatureColor.OptimizationSuggestion);

            var previousOptimizedFeature = targetDoc.GetFeatureByName(
                string.Format(Resources.Optimization_SuggestionBodyName, index));

            // The first suggestion goes into the optimization subfolder; later ones follow their
            // predecessor, so suggestions loaded in increasing index stay in order.
            if (previousOptimizedFeature == null)
            {
                featureTracker.TrackAndMoveToSubfolder(targetDoc, optimizedFeature.Name, Resources.Optimization_SwOptimizationFolderName);
            }
            else
            {
                featureTracker.TrackAndMoveToFeature(targetDoc, optimizedFeature.Name, previousOptimizedFeature.Name,
                    swMoveLocation_e.swMoveAfter);
            }

            return optimizedFeature;
        }

        private bool MoveOptimizedModel(ModelDoc2 doc, int index, int featureId)
        {
            var part = doc.AsIPartDoc();
            var featureOrganizer = GetFeatureOrganizer(doc);

            try
            {
                var optimizedFeature = doc.GetFeatureById(featureId);

                var mainBody = part.GetMainBody(featureOrganizer);
                var aabb = new AxisAlignedBoundingBox((double[])mainBody.GetBodyBox());

                // X is measured from the main body's centre, so the suggestion sits beside it:
                // centre X 10, largest size 4 and index 1 give X 22.
                var newPosition = new Point3D(aabb.Center.X + aabb.MaximumDimension * 1.5 * (index + 1), aabb.Center.Y, aabb.Center.Z);

                // The body is expected to carry the feature's name; when none does, the move
                // reports false without logging.
                var optimizedFeatureBody = part.GetBodyByName(optimizedFeature.Name);

                if (optimizedFeatureBody == null)
                {
                    return false;
                }

                var optimizedAABB = new AxisAlignedBoundingBox((double[])optimizedFeatureBody.GetBodyBox());

                var diff = newPosition.AsVector() - optimizedAABB.Center.AsVector();

                // The offset becomes a translation-only transform: a target X of 22 and a body
                // centre X of 7 give a shift of 15 along X.
                var transform = _mathUtils.CreateTranslationTransform((MathVector)_mathUtils.CreateVector(diff.ToArray()));

                // The result of ApplyTransform is passed straight back as the success flag.
                return optimizedFeatureBody.ApplyTransform(transform);
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException comes from GetMainBody finding more than one
                // candidate body. Other exceptions are logged as internal errors, and both paths
                // return false.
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
