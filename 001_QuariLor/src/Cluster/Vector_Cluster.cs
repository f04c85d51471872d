/*
 * Clusters line segments that lie along a common line and returns each cluster as its distinct
 * endpoints. The distance between two segments is the sum of their angles to the line joining
 * their midpoints, and DBSCAN.Execute chains together segments whose distance is at most 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace QuariLor.Cluster
{
    public class Vector<T>
        where T : class, ICoordinate
    {
        public T Point1 { get; set; }
        public T Point2 { get; set; }


        /// <summary>
        /// Direction from Point1 to Point2 in the N/E plane.
        /// </summary>
        public Coordinate vector
        {
            get => new Coordinate() { E = Point2.E - Point1.E, N = Point2.N - Point1.N };
        }

        /// <summary>
        /// Slope and intercept of the line through both points in N = A·E + B form. When both
        /// points share E, the double division gives an infinite or NaN slope.
        /// </summary>
        public double A { get => (Point1.N - Point2.N) / (Point1.E - Point2.E); }
        public double B { get => Point1.N - A * Point1.E; }
    }
    public class VectorCluster
    {
        public List<Group<T>> Cluste<T>(List<Vector<T>> vectors)
            where T : class, ICoordinate
        {
            // With minPts 1 no group can be relabelled as noise. Segments are chained when the
            // summed angle is at most 10.
            var dbGroup = DBSCAN.Execute(vectors, 1, 10, distance);
            var group = new List<Group<T>>();
            foreach (var item in dbGroup)
            {
                var subGroup = new Group<T>();
                // Points are deduplicated with Contains, so shared endpoints of adjacent segments
                // appear once.
                foreach (var point in item.List)
                {
                    if (!subGroup.List.Contains(point.Point1))
                    {
                        subGroup.List.Add(point.Point1);
                    }
                    if (!subGroup.List.Contains(point.Point2))
                    {
                        subGroup.List.Add(point.Point2);
                    }
                }
                group.Add(subGroup);
            }
            return group;
        }
        /// <summary>
        /// Two collinear segments give a midpoint line along the same direction, so both angles are
        /// 0 or 180, fold to 0, and the distance is 0. Each folded angle is at most 90, so the sum
        /// is at most 180.
        /// </summary>
        double distance<T>(Vector<T> vector1, Vector<T> vector2)
            where T : class, ICoordinate
        {
            var v1middle = new Coordinate()
            {
                E = (vector1.Point1.E + vector1.Point2.E) / 2,
                N = (vector1.Point1.N + vector1.Point2.N) / 2
            };
            var v2middle = new Coordinate()
            {
                E = (vector2.Point1.E + vector2.Point2.E) / 2,
                N = (vector2.Point1.N + vector2.Point2.N) / 2
            };
            var vector_Middle = v2middle - v1middle;
            double angle1 = MathTool.GetAngle(vector1.vector, vector_Middle);
            double angle2 = MathTool.GetAngle(vector2.vector, vector_Middle);
            // Folding to the acute angle makes the measure ignore which way each segment points.
            if(angle1>90)
            {
                angle1 = 180 - angle1;
            }
            if (angle2 > 90)
            {
                angle2 = 180 - angle2;
            }
            return angle1 + angle2;
        }
    }
}
