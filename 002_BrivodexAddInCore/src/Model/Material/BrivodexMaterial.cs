/*
 * Defines a fixed set of materials as a string-backed enumeration. Each member except Automapped
 * takes its string from a resource key. Two properties expose the members: one maps every member
 * to a localized label, and one lists only the concrete materials.
 */
using System.Collections.Generic;
using Brivodex.AddIn.Core.Properties;
using StringEnum;

namespace Brivodex.AddIn.Core.Model.Material
{
    public class BrivodexMaterial : StringEnum<BrivodexMaterial>
    {
        /// <summary>
        /// Uses the literal "Auto" rather than a resource key, unlike every other member.
        /// </summary>
        public static readonly BrivodexMaterial Automapped = Create("Auto");
        public static readonly BrivodexMaterial Steel = Create(ConstantResources.Material_Steel);
        public static readonly BrivodexMaterial SteelGalvanized = Create(ConstantResources.Material_SteelGalvanized);
        public static readonly BrivodexMaterial StainlessSteel = Create(ConstantResources.Material_StainlessSteel);
        public static readonly BrivodexMaterial Aluminium = Create(ConstantResources.Material_Aluminium);

        /// <summary>
        /// Builds a new dictionary on each access. Automapped is mapped to itself, which relies on
        /// an implicit conversion of the value to string, so its label is the untranslated "Auto".
        /// </summary>
        public static Dictionary<BrivodexMaterial, string> AllMaterialsTranslated => new()
        {
            {Automapped, Automapped},
            {Steel, Resources.Material_Steel},
            {SteelGalvanized, Resources.Material_SteelGalvanized},
            {StainlessSteel, Resources.Material_StainlessSteel},
            {Aluminium, Resources.Material_Aluminium}
        };

        /// <summary>
        /// Leaves out Automapped and allocates a fresh list on every access, so a caller that
        /// modifies it does not affect other callers.
        /// </summary>
        public static List<BrivodexMaterial> AllMaterials => new()
        {
            Steel,
            SteelGalvanized,
            StainlessSteel,
            Aluminium
        };
    }
}
