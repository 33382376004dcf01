/*
 * A mutable three-coordinate point that can be turned into a WPF Media3D vector for vector math.
 */
using System.Windows.Media.Media3D;

namespace SolidWorksAddIn.Domain.Geometry
{
    public class Point3D
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public Point3D(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// Vector3D is a struct, so later changes to this point do not affect the returned vector.
        /// </summary>
        public Vector3D AsVector()
        {
            return new Vector3D(X, Y, Z);
        }
    }
}
