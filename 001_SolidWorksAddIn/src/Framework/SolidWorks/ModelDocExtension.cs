/*
 * Extension methods that query a part's feature tree and file features into the add-in's Brivodex
 * folder. Each feature lookup walks the whole tree through GetAllFeatures, so every call costs a
 * full pass and matches follow tree order. GetOrCreateSubfolder builds on
 * GetOrCreateBrivodexFolder, which builds on GetBrivodexFolder. Each of these keeps the
 * organizer's BrivodexFolderId in step with the folder it finds or creates. The remaining helpers
 * cast the document to part interfaces, test its document type and switch to the isometric view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public static class ModelDocExtension
    {
        public static List<IFeature> GetAllFeatures(this ModelDoc2 doc)
        {
            var features = new List<IFeature>();

            // Follows next-feature links from the first feature to the end of the tree; a document
            // without features gives an empty list.
            var feature = (Feature)doc.IFirstFeature();

            while (feature != null)
            {
                features.Add((IFeature)feature);
                feature = (Feature)feature.IGetNextFeature();
            }

            return features;
        }

        public static IFeature GetFeatureByName(this ModelDoc2 doc, string name)
        {
            // Names are compared exactly and case-sensitively; when names repeat, the earliest
            // feature in the tree wins, and null means no match.
            return doc.GetAllFeatures().FirstOrDefault(f => f.Name == name);
        }

        public static IFeature GetFeatureById(this ModelDoc2 doc, int id)
        {
            return doc.GetAllFeatures().FirstOrDefault(f => f.GetID() == id);
        }

        public static List<IFeature> GetFeatureByNameRegex(this ModelDoc2 doc, Regex regex)
        {
            return doc.GetAllFeatures()
                .Where(f => regex.IsMatch(f.Name)).ToList();
        }

        public static List<IFeature> GetFeaturesByTypeName(this ModelDoc2 doc, String typeName)
        {
            // Results keep tree order, which the loaders rely on when they take the last mesh
            // container as the newest import.
            return doc.GetAllFeatures()
                .Where(f => f.GetTypeName2() == typeName).ToList();
        }

        public static IFeature GetBrivodexFolder(this ModelDoc2 doc, SolidworksFeatureOrganizer featureTracker)
        {
            // fetch brivodex folder
            IFeature featureFolder = doc.GetFeatureByName(Resources.Analysis_SwBrivodexFolderName);

            // update brivodex folder if necessary
            if (featureFolder != null)
            {
                // When no feature carries the folder's resource name, null is returned and
                // BrivodexFolderId keeps its previous value.
                featureTracker.BrivodexFolderId = featureFolder.GetID();
            }

            return featureFolder;
        }

        /// <summary>
        /// Identify the subfolder otherwise create one next to the brivodex folder
        /// </summary>
        /// <param name="doc">current document</param>
        /// <param name="featureTracker">feature tracker</param>
        /// <param name="feature">current feature that the folder is to be added before</param>
        /// <param name="newFolderName">new subfolder name</param>
        /// <returns></returns>        
        public static IFeature GetOrCreateSubfolder(this ModelDoc2 doc, SolidworksFeatureOrganizer featureTracker, IFeature feature, string newFolderName)
        {
            // get the brivodex folder
            var brivodexFolder = doc.GetOrCreateBrivodexFolder(featureTracker, feature);

            // check if subfolder is already there
            var subfolder = doc.GetFeatureByName(newFolderName);

            //if not create subfolder
            if (subfolder == null)
            {
                // The subfolder is searched by name anywhere in the tree, not only inside the
                // Brivodex folder. When none exists, the Brivodex folder is selected alone and a
                // folder is created from that selection. The new folder is then renamed and
                // reordered to the end of the Brivodex folder.
                brivodexFolder.Select2(false, -1);                
                subfolder = doc.FeatureManager.InsertFeatureTreeFolder2((int)swFeatureTreeFolderType_e.swFeatureTreeFolder_Containing);
                subfolder.Name = newFolderName;
                doc.Extension.ReorderFeature(subfolder.Name, brivodexFolder.Name, (int)swMoveLocation_e.swMoveToEnd);
            }
            return subfolder;
        }

        /// <summary>
        /// Identify the brivodex folder otherwise create one
        /// </summary>
        /// <param name="doc">current document</param>
        /// <param name="featureTracker">feature tracker</param>
        /// <param name="feature">current feature</param>
        /// <returns></returns>        
        public static IFeature GetOrCreateBrivodexFolder(this ModelDoc2 doc, SolidworksFeatureOrganizer featureTracker, IFeature feature)
        {
            var brivodexFolder = doc.GetBrivodexFolder(featureTracker);
            // An existing folder is returned as found. Creation happens only when none exists,
            // with the given feature selected alone so the empty folder is inserted just before
            // it.
            if (brivodexFolder != null) return brivodexFolder;

            // clear selection
            feature.Select2(false, -1);

            brivodexFolder = doc.FeatureManager.InsertFeatureTreeFolder2((int)swFeatureTreeFolderType_e.swFeatureTreeFolder_EmptyBefore);

            // If insertion returns null, null is passed back and the tracker's folder id is left
            // unchanged.
            if (brivodexFolder != null)
            {
                brivodexFolder.Name = Resources.Analysis_SwBrivodexFolderName;
                featureTracker.BrivodexFolderId = brivodexFolder.GetID();
            }

            return brivodexFolder;
        }

        /// <summary>
        /// Collects the features that follow the specified folder. Defaults to the Brivodex results folder.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public static List<IFeature> GetFeaturesInFolder(this ModelDoc2 doc, string foldername = "")
        {
            // Null or empty both fall back to the Brivodex folder's resource name.
            if (string.IsNullOrEmpty(foldername))
            {
                foldername = Resources.Analysis_SwBrivodexFolderName;
            }

            List<IFeature> featureInFolder = new List<IFeature>();

            var foundFeature = doc.GetFeatureByName(foldername);
            if (foundFeature != null)
            {
                // Every feature after the folder, up to the end of the tree, is collected,
                // including features outside the folder; a missing folder gives an empty list.
                var subFeature = foundFeature.GetNextFeature();

                while (subFeature != null)
                {
                    featureInFolder.Add((IFeature)subFeature);
                    subFeature = ((IFeature)subFeature).GetNextFeature();
                }
            }

            return featureInFolder;
        }

        public static IPartDoc AsIPartDoc(this ModelDoc2 doc)
        {
            return (IPartDoc)doc;
        }

        public static PartDoc AsPartDoc(this ModelDoc2 doc)
        {
            return (PartDoc)doc;
        }

        public static bool IsSinglePart(this ModelDoc2 doc)
        {
            // GetType here is the SolidWorks document-type method returning an int, not
            // Object.GetType, and is compared with the part and assembly constants.
            return doc.GetType() == (int)swDocumentTypes_e.swDocPART;
        }

        public static bool IsAssembly(this ModelDoc2 doc)
        {
            return doc.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY;
        }

        public static void ShowIsometricView(this ModelDoc2 doc)
        {
            // An empty view name together with the standard isometric view id selects that
            // orientation.
            doc.ShowNamedView2("", (int)swStandardViews_e.swIsometricView);
        }
    }
}
