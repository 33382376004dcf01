/*
 * Lists the selectable materials: three names read from resources plus the constant Auto entry.
 */
using Brivodex.AddIn.Core.Properties;
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Models
{
    public static class BrivodexMaterials
    {
        public static string Steel => ConstantResources.Material_Steel;

        public static string StainlessSteel => ConstantResources.Material_StainlessSteel;

        public static string Aluminium => ConstantResources.Material_Aluminium;

        /// <summary>
        /// A new list is built on each access, with Auto first, so callers may change it freely.
        /// </summary>
        public static List<string> All => new List<string>
        {
            Automapped,
            Steel,
            StainlessSteel,
            Aluminium,
        };

        public const string Automapped = "Auto";
    }
}
