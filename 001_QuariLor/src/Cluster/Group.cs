/*
 * Holds a list of items with an integer Type label, as produced by the DBSCAN methods and
 * VectorCluster.
 */
using System.Collections.Generic;


namespace QuariLor.Cluster
{
    public class Group<T>
    {
        public Group()
        {
            List = new List<T>(0);
        }
        public Group(IEnumerable<T> list)
        {
            List = new List<T>(list);
        }
        public List<T> List { get; }
        public int Type { get; set; }
        /// <summary>
        /// Returns the same group so a new group can be built and filled in one expression.
        /// </summary>
        public Group<T> ListAddRange(IEnumerable<T> list)
        {
            List.AddRange(list);
            return this;
        }

        public int Count => List.Count;
    }
}
