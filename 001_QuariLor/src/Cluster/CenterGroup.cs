/*
 * Holds clustering output. Each CenterGroup pairs a center with the elements assigned to it, and
 * ClusterResult collects those groups plus IsAvailable, which Cluste sets to true only after the
 * centers stop moving.
 */
using System.Collections.Generic;

namespace QuariLor.Cluster
{
    public class CenterGroup<C, E>
        where C : class
        where E : class
    {
        public C Center { get; set; } = null;
        public List<E> Elements { get; } = new List<E>();
    }

    public class ClusterResult<C, E>
        where C : class
        where E : class
    {
        public bool IsAvailable { get; set; } = false;
        public List<CenterGroup<C, E>> CenterGroups { get; } = new List<CenterGroup<C, E>>();
    }
}
