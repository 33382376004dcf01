/*
 * Wraps a six-value coordinate array as a box with a minimum and a maximum corner, and derives its
 * center and its longest edge from those two corners.
 */
using System;

namespace SolidWorksAddIn.Domain.Geometry
{
    public class AxisAlignedBoundingBox
    {
        /// <summary>
        /// Expects min X, Y, Z then max X, Y, Z, and rejects any array whose length is not six. For
        /// example, [0,0,0,2,4,6] gives min (0,0,0) and max (2,4,6).
        /// </summary>
        public AxisAlignedBoundingBox(double[] rawCoordinates)
        {
            if (rawCoordinates == null || !ValidateInput(rawCoordinates))
            {
                throw new ArgumentException($"Invalid input: {rawCoordinates}");
            }

            this.CoordinateMin = new Point3D(rawCoordinates[0], rawCoordinates[1], rawCoordinates[2]);
            this.CoordinateMax = new Point3D(rawCoordinates[3], rawCoordinates[4], rawCoordinates[5]);
        }

        /// <summary>
        /// For that example the width is 2, the height 4 and the depth 6, so this returns 6.
        /// </summary>
        public double MaximumDimension => Math.Max(Width, Math.Max(Depth, Height));

        private double Width => CoordinateMax.X - CoordinateMin.X;
        private double Height => CoordinateMax.Y - CoordinateMin.Y;
        private double Depth => CoordinateMax.Z - CoordinateMin.Z;

        private Point3D CoordinateMax { get; set; }

        private Point3D CoordinateMin { get; set; }

        /// <summary>
        /// For that example the center is (1,2,3).
        /// </summary>
        public Point3D Center => new Point3D((CoordinateMin.X + CoordinateMax.X) / 2, (CoordinateMin.Y + CoordinateMax.Y) / 2,
            (CoordinateMin.Z + CoordinateMax.Z) / 2);

        private bool ValidateInput(double[] rawCoordinates)
        {
            return rawCoordinates.Length == 6;
        }
    }
}
