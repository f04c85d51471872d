/*
 * Describes an ordered path through stations together with its two-way measured edges. The path
 * length is the sum of those edge lengths, worked out on each read.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class OppositeObs
    {
        public string P1 { get; set; }
        public string P2 { get; set; }
        public double Lenght { get; set; }
    }

    public class Station : Coordinate
    {
        public string Name { get; set; }
    }

    public class OrderPath
    {
        public List<Station> OrderStations { get; set; } = new List<Station>(20);
        public List<OppositeObs> OppositeObs { get; set; } = new List<OppositeObs>(20);
        /// <summary>
        /// Only edges in OppositeObs count toward the length; the station coordinates are not used.
        /// </summary>
        public double Lenght { get { return OppositeObs.Sum((t) => t.Lenght); } }
        public bool IsClose { get; set; }
        /// <summary>
        /// The new lists hold the same Station and OppositeObs objects, so the two paths share
        /// their elements. IsClose is left at its default, false.
        /// </summary>
        public OrderPath Clone()
        {
            var t = new OrderPath();
            t.OrderStations.AddRange(OrderStations);
            t.OppositeObs.AddRange(this.OppositeObs);
            return t;
        }
    }
}
