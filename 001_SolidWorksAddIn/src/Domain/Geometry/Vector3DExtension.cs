/*
 * Turns a WPF Media3D vector into a three-element array in X, Y, Z order.
 */
using System.Windows.Media.Media3D;

namespace SolidWorksAddIn.Domain.Geometry
{
    public static class Vector3DExtension
    {
        public static double[] ToArray(this Vector3D vector)
        {
            return new[] { vector.X, vector.Y, vector.Z };
        }
    }
}
