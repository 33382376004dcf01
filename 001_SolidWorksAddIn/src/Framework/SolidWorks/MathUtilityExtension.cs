/*
 * Builds SolidWorks math objects: vectors along the three unit axes and a translation-only
 * transform composed from them.
 */
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public static class MathUtilityExtension
    {
        /// <summary>
        /// Composing the identity axes with the given vector gives a transform that shifts geometry
        /// without rotating it; the default scale of 1 leaves its size unchanged.
        /// </summary>
        public static MathTransform CreateTranslationTransform(this MathUtility util, MathVector translationVector, double scale = 1)
        {
            var xVec = util.CreateUnitVectorX();
            var yVec = util.CreateUnitVectorY();
            var zVec = util.CreateUnitVectorZ();
            return util.ComposeTransform(xVec, yVec, zVec, translationVector, scale);
        }

        public static MathVector CreateUnitVectorX(this MathUtility util)
        {
            return (MathVector)util.CreateVector(new double[] { 1, 0, 0 });
        }

        public static MathVector CreateUnitVectorY(this MathUtility util)
        {
            return (MathVector)util.CreateVector(new double[] { 0, 1, 0 });
        }

        public static MathVector CreateUnitVectorZ(this MathUtility util)
        {
            return (MathVector)util.CreateVector(new double[] { 0, 0, 1 });
        }
    }
}
