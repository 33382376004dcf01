/*
 * Extension helpers over the SolidWorks feature interface. They walk a feature's sub-feature chain
 * into a list and filter it by type name, and they use that to reach the solid-body folder and its
 * bodies.
 */
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public static class FeatureExtension
    {
        public static List<IFeature> GetSubFeatures(this IFeature parentFeature)
        {
            var features = new List<IFeature>();

            // Sub-features form a chain: start at the first one and follow each next link until it
            // returns null.
            for (var feat = (IFeature)parentFeature.GetFirstSubFeature();
                feat != null;
                feat = (IFeature)feat.GetNextSubFeature())
            {
                features.Add(feat);
            }

            return features;
        }

        public static List<IFeature> GetSubFeaturesByType(this IFeature parentFeature, string featureType)
        {
            return parentFeature.GetSubFeatures().Where(f => f.GetTypeName2() == featureType).ToList();
        }

        public static IFeature GetSubFeatureByType(this IFeature parentFeature, string featureType)
        {
            // Returns null when no sub-feature has the type, and throws when more than one does.
            return parentFeature.GetSubFeatures().SingleOrDefault(f => f.GetTypeName2() == featureType);
        }

        public static IBodyFolder GetSolidBodySubfolder(this IFeature parentFeature)
        {
            // The null-conditional operators make a null feature, or a missing folder, yield null
            // instead of throwing.
            return (IBodyFolder)parentFeature?.GetSubFeatureByType("FeatSolidBodyFolder")?.GetSpecificFeature2();
        }

        public static double[] GetBoundingBox(this IFeature feature)
        {
            object box = null;
            // The box is filled through the ref argument, and a false return gives null.
            return feature.GetBox(ref box) ? box as double[] : null;
        }

        public static IEnumerable<Body2> GetBodies(this IFeature feature)
        {
            var solidBodyFolder = feature.GetSolidBodySubfolder();
            var result = new List<Body2>();
            if (solidBodyFolder != null)
            {
                // The bodies are read only when the count is positive, and entries that are not
                // Body2 are skipped, so the result may be empty but is not null.
                if (solidBodyFolder.GetBodyCount() > 0)
                {
                    foreach (var body in (object[])solidBodyFolder.GetBodies())
                    {
                        if (body is Body2 body2)
                        {
                            result.Add(body2);
                        }
                    }
                }
            }

            return result;
        }

        public static Body2 GetSingleBody(this IFeature feature)
        {
            // Returns null when there are no bodies, and throws when there is more than one.
            return feature.GetBodies().SingleOrDefault();
        }
    }
}
