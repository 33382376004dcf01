using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Brivodex.AddIn.Core.Framework.Config;
using SolidWorksAddIn.Properties;

using System.Collections.Generic;
using System.Linq;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Organizes Filters features for visibility and movement functionality
    /// </summary>
    public partial class SolidworksFeatureOrganizer
    {
        private readonly SolidworksColorProvider _colorProvider;
        /// <summary>
        /// Maps the reference name given to TrackBody to the SolidWorks body name.
        /// </summary>
        private readonly Dictionary<string, string> _trackedBodies;
        /// <summary>
        /// Maps a SolidWorks feature ID to the name the feature was found by. Tracking the same ID
        /// again overwrites it.
        /// </summary>
        private readonly Dictionary<int, string> _trackedFeatures;

        /// <summary>
        /// Initializes the solidworks feature organizer class
        /// </summary>
        /// <param name="appSettings">Settings to retrieve the colors from.</param>
        public SolidworksFeatureOrganizer(IAppSettings appSettings, SolidworksColorProvider colorProvider)
        {
            _trackedFeatures = new Dictionary<int, string>();
            _trackedBodies = new Dictionary<string, string>();
            _colorProvider = colorProvider;
        }

        /// <summary>
        /// The id of the Brivodex folder
        /// </summary>
        public int BrivodexFolderId { get; set; }

        /// <summary>
        /// Retrieves a tracked feature name, given the Id.
        /// </summary>
        /// <param name="featureId">Feature Id.</param>
        public string GetTrackedFeatureName(int featureId)
        {
            // Throws KeyNotFoundException for an untracked ID, unlike GetTrackedBody, which
            // returns null.
            return _trackedFeatures[featureId];
        }

        /// <summary>
        /// Retrieves a body, given a SolidWorks body name.
        /// </summary>
        /// <param name="bodyName">Name of the body to retrieve</param>
        public string GetTrackedBody(string bodyName)
        {
            // name stays null when bodyName is not tracked.
            _trackedBodies.TryGetValue(bodyName, out string name);
            return name;
        }

        /// <summary>
        /// Mark the main body, which is the body that has not been loaded from
        /// an external file for replacement with Brivodex.
        /// </summary>
        /// <param name="body">Body to add to Brivodex feature tree</param>
        /// <param name="bodyName">Name under which to reference the body</param>
        public void TrackBody(IBody2 body, string bodyName)
        {
            // Stores the body's name as it is now. A later rename in SolidWorks is not followed,
            // and tracking the same bodyName again overwrites the entry.
            _trackedBodies[bodyName] = body.Name;
        }

        /// <summary>
        /// Tracks a feature by name in the current document
        /// </summary>
        public IFeature TrackFeature(ModelDoc2 doc, string featureName)
        {
            IFeature feature = doc.GetFeatureByName(featureName);

            // When no feature has this name, nothing is tracked and null is returned.
            if (feature != null)
            {
                _trackedFeatures[feature.GetID()] = featureName;
            }

            return feature;
        }

        /// <summary>
        /// Tracks a feature by name in the current document and moves it after
        /// a given feature.
        /// </summary>
        /// <param name="doc">SolidWorks part document to track the feature the document</param>
        /// <param name="featureName">Name of the feature to track</param>
        /// <param name="targetFeature">Target name to move the feature in relation to</param>
        /// <param name="location">Location relative to the target feature</param>
        public void TrackAndMoveToFeature(ModelDoc2 doc, string featureName, string targetFeature, swMoveLocation_e location)
        {
            var feature = TrackFeature(doc, featureName);
            if (feature == null) return;

            // Reordering is by name, so the feature's current name is passed rather than the
            // requested one.
            doc.Extension.ReorderFeature(feature.Name, targetFeature, (int)location);
        }

        /// <summary>
        /// Tracks a feature by name in the current document and moves it to a subfolder
        /// of the brivodex folder
        /// </summary>
        /// <param name="doc">SolidWorks part document to track the feature the document</param>
        /// <param name="featureName">Name of the feature to track</param>
        /// <param name="subfolderName">Name of the subfolder to move the feature to</param>
        public void TrackAndMoveToSubfolder(ModelDoc2 doc, string featureName, string subfolderName)
        {
            var feature = TrackFeature(doc, featureName);
            if (feature == null) return;
            // The subfolder must exist before the reorder, which addresses it by its name.
            var subfolder = doc.GetOrCreateSubfolder(this, feature, subfolderName);

            doc.Extension.ReorderFeature(feature.Name, subfolder.Name, (int)swMoveLocation_e.swMoveFirstInside);
        }

        /// <summary>
        /// Tracks a feature by name in the current document and moves it to the Brivodex folder
        /// </summary>
        /// <param name="doc">SolidWorks part document to track the feature the document</param>
        /// <param name="featureName">Name of the feature to track</param>
        public void TrackAndMoveToFolder(ModelDoc2 doc, string featureName)
        {
            var feature = TrackFeature(doc, featureName);
            if (feature == null) return;
            // The folder must exist first, because the reorder targets it by the resource folder
            // name rather than by the returned feature.
            doc.GetOrCreateBrivodexFolder(this, feature);
            doc.Extension.ReorderFeature(feature.Name,
                Resources.Analysis_SwBrivodexFolderName,
                (int)swMoveLocation_e.swMoveFirstInside);
        }

        /// <summary>
        /// Sets the visibility of a warning area feature
        /// </summary>
        /// <param name="doc">SolidWorks part document to set the feature's visiblility in</param>
        /// <param name="featureId">Id of the feature</param>
        /// <param name="isVisible">True to set the feature as visible.</param>
        public void SetWarningAreaVisibility(ModelDoc2 doc, int featureId, bool isVisible)
        {
            // IDs that were never tracked are ignored without error.
            if (!_trackedFeatures.TryGetValue(featureId, out var featureName))
            {
                return;
            }

            var feature = doc.GetFeatureById(featureId);
            // Hiding is done by switching to the Invisible colour, which has transparency 1. The
            // feature is not suppressed.
            SetFeatureColor(doc, feature, isVisible ? FeatureColor.IssueArea : FeatureColor.Invisible);
        }

        /// <summary>
        /// Sets the visibility of a body feature
        /// </summary>
        /// <param name="doc">SolidWorks part document to set the feature's visiblility in</param>
        /// <param name="featureId">Id of the feature</param>
        /// <param name="isVisible">True to set the feature as visible.</param>
        public void SetBodyVisibility(ModelDoc2 doc, int featureId, bool isVisible)
        {
            if (!_trackedFeatures.TryGetValue(featureId, out var featureName))
            {
                return;
            }

            var feature = doc.GetFeatureById(featureId);

            if (feature == null) return;

            // Changing visibility for imported bodies isn't sufficient,
            // the imported feature must also be hidden. This workaround
            // doesn't work for other bodies, because setting the feature
            // visibility of other, non-imported features is rarely desired.
            if (feature.GetTypeName2() == "MBimport")
            {
                // For imported features each body of the feature is hidden as well, as the comment
                // above requires.
                foreach (Body2 importedBody in feature.GetBodies())
                {
                    importedBody.HideBody(!isVisible);
                }
            }

            // The body is looked up under the feature's name; a body carrying another name, as
            // an imported one may, is left to the loop above.
            var body = doc.AsPartDoc()
                .GetBodyByName(feature.Name, swBodyType_e.swAllBodies);
            body?.HideBody(!isVisible);
        }
    }
}
