/*
 * Clusters coordinates by direction. Each element joins the center whose direction, measured from
 * TotalCenter, makes the smallest absolute angle with the element's own direction. Centers then
 * move to the mean N/E of their members, and iteration stops once every center moves less than
 * 0.5.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Cluster
{
    public class AngleCluster<T> : Cluster<T, T> where T : class, ICoordinate, new()
    {
        /// <summary>
        /// Created once with T's default values and not changed in this class, so every direction
        /// vector is measured from that fixed point.
        /// </summary>
        private T TotalCenter = new T();
        protected override T findNewCenter(List<T> Sps)
        {

            // Returning null for an empty cluster makes Cluste stop early with IsAvailable still
            // false. Z is left at T's default because only N and E are averaged.
            if (Sps.Count == 0) return null;

            var newCenter = new T();
            newCenter.N = Sps.Select(s => s.N).Average();
            newCenter.E = Sps.Select(s => s.E).Average();
            return newCenter;

        }

        protected override double GetDistanceToCenter(T center, T element)
        {
            var vectorCenter = new Coordinate() { E = center.E - TotalCenter.E, N = center.N - TotalCenter.N };
            var vectorElement = new Coordinate() { E = element.E - TotalCenter.E, N = element.N - TotalCenter.N };
            double angle = Math.Abs(MathTool.GetAngle(vectorCenter, vectorElement));
            return angle;
        }

        protected override bool IsCenterEqual(T c1, T c2)
        {
            double dN = c1.N - c2.N;
            double dE = c1.E - c2.E;
            return Math.Sqrt(dN * dN + dE * dE) < 0.5;
        }

    }
}
