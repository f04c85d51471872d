/*
 * Computes the straight-line Euclidean distance between two planar points from their coordinate
 * differences.
 */
using System;

namespace QuariLor.TIN
{
    public class BallConcave
    {
        public static double GetDistance(Point2d p1, Point2d p2)
        {
            double dx = p1.x - p2.x;
            double dy = p1.y - p2.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
