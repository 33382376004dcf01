/*
 * Body lookups on a part document, built on GetAllBodies, which turns the COM array from
 * GetBodies2 into a list. GetBodyByName filters that list by exact name. GetMainBody uses it to
 * resolve the organizer's tracked main body, or falls back to the only candidate body.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.IdentityModel.Tokens;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public static class PartExtension
    {
        public static List<Body2> GetAllBodies(this IPartDoc part, swBodyType_e bodyType = swBodyType_e.swAllBodies)
        {
            var bodies = new List<Body2>();
            // Passing false requests hidden bodies as well as visible ones, and a null array is
            // returned as an empty list.
            var bodyComObj = (object[])part.GetBodies2((int)bodyType, false);

            if (bodyComObj == null)
            {
                return bodies;
            }

            for (int i = 0; i <= bodyComObj.Length - 1; i++)
            {
                var body = (Body2)bodyComObj[i];
                bodies.Add(body);
            }

            return bodies;
        }

        public static Body2 GetBodyByName(this IPartDoc part, string name, swBodyType_e bodyType = swBodyType_e.swAllBodies)
        {
            return part.GetAllBodies(bodyType).FirstOrDefault(b => b.Name == name);
        }

        public static Body2 GetMainBody(this IPartDoc partDoc, SolidworksFeatureOrganizer solidworksFeatureOrganizer)
        {
            var mainBodyName = solidworksFeatureOrganizer.GetTrackedBody(ConstantResources.MainBody_ID);

            // If the tracked name matches no body, sheet bodies are tried before solid bodies.
            // SingleOrDefault then gives null when there are none and throws
            // InvalidOperationException for two or more, which both loaders catch.
            var mainBody = partDoc.GetBodyByName(mainBodyName);

            if (mainBody == null)
            {
                var bodies = partDoc.GetAllBodies(swBodyType_e.swSheetBody);
                if (bodies.IsNullOrEmpty())
                {
                    bodies = partDoc.GetAllBodies(swBodyType_e.swSolidBody);
                }
                return bodies.SingleOrDefault();
            }
            else
            {
                return mainBody;
            }
        }
    }
}
