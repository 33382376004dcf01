/*
 * String helpers: one appends the current call stack to a message, one checks a name against a
 * fixed list of materials, and one tests for null or empty. Because the last is an extension
 * method, it can be called on a null reference.
 */
namespace Brivodex.AddIn.Core.Framework.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brivodex.AddIn.Core.Properties;

    public static class StringExtensions
    {
        private static readonly List<string> ValidMaterials =
            [ConstantResources.Material_Steel, ConstantResources.Material_SteelGalvanized, ConstantResources.Material_Aluminium, ConstantResources.Material_StainlessSteel];

        /// <summary>
        /// Environment.StackTrace is captured at call time, so the trace includes this helper's own
        /// frame.
        /// </summary>
        public static string WithStackTrace(this string message) =>
            $"{message}\nStack Trace:\n{Environment.StackTrace}";

        public static bool IsValidMaterial(this string str)
        {
            try
            {
                // Comparison ignores case under the invariant culture, so lowercase input matches
                // a list entry with the same letters.
                return ValidMaterials.Contains(str, StringComparer.InvariantCultureIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
    }
}
