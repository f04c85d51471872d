/*
 * Clusters coordinates by plain distance in the N/E plane. Each center is the mean N, E and Z of
 * its members, and clustering converges when every center moves less than 0.5 horizontally. Z is
 * averaged into the center but plays no part in distance or convergence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Cluster
{
    public class PointDistanceCluster<T> : Cluster<T, T>
        where T : class, ICoordinate, new()
    {
        /// <summary>
        /// Keeps the base choice of evenly spaced elements as starting centers.
        /// </summary>
        protected override List<T> InitialCenters(int k, List<T> Sps)
        {
            return base.InitialCenters(k, Sps);
        }
        protected override double GetDistanceToCenter(T center, T element)
        {

            double dN = center.N - element.N;
            double dE = center.E - element.E;
            return Math.Sqrt(dN * dN + dE * dE);
        }

        protected override T findNewCenter(List<T> Sps)
        {
            // An empty cluster yields a center at the origin instead of null, so Cluste keeps
            // iterating rather than stopping with IsAvailable false.
            if (Sps.Count == 0)
            {
                return new T()
                {
                    N = 0,
                    E = 0,
                    Z = 0
                };
            }

            var an = Sps.Select(m => m.N).Average();
            var ae = Sps.Select(m => m.E).Average();
            var az = Sps.Select(m => m.Z).Average();
            return new T()
            {
                N = an,
                E = ae,
                Z = az
            };
        }

        protected override bool IsCenterEqual(T c1, T c2)
        {
            double dN = c1.N - c2.N;
            double dE = c1.E - c2.E;
            return Math.Sqrt(dN * dN + dE * dE) < .5;
        }
    }

}
