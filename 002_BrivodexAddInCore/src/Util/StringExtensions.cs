/*
 * String helpers that convert to camel or snake case using Newtonsoft.Json's naming strategies,
 * and that check a name against the three supported materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;
using Brivodex.AddIn.Core.Properties;

namespace Brivodex.AddIn.Core.Util
{
    public static class StringExtensions
    {
        private static readonly List<string> ValidMaterials = new List<string>()
        {
            ConstantResources.Material_Steel,
            ConstantResources.Material_Aluminium, 
            ConstantResources.Material_StainlessSteel
        };
        
        public static string ToCamelCase(this string str)
        {
            // Null passes through unchanged. For example, MaterialType becomes materialType here
            // and material_type with ToSnakeCase.
            return str == null ? null : new CamelCaseNamingStrategy().GetPropertyName(str, false);
        }

        public static string ToSnakeCase(this string str)
        {
            return str == null ? null : new SnakeCaseNamingStrategy().GetPropertyName(str, false);
        }

        public static bool IsValidMaterial(this string str)
        {
            try
            {
                // Matching ignores letter case under invariant-culture rules, so a name that
                // differs only in case from one of the three still counts as valid. Null gives
                // false.
                return ValidMaterials
                    .Contains(str, StringComparer.InvariantCultureIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
