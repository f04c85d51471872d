/*
 * Holds one polygon face as an ordered vertex list, with its source insert, block name, color and
 * an Index that tells faces apart. AddPoint grows the vertex chain from line segments at either
 * end and reports when a segment closes it. CalNormal derives a plane frame from the first
 * non-straight corner, which IsPointOnFace and the converter's triangulation then read. Point
 * comparisons use a 1e-5 distance tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariLor;
using netDxf;
using netDxf.Entities;

namespace NetDxfExtend
{
    public class Polyline
    {
        public Insert Insert { get; set; }
        public List<Vector3> Points { get; set; }=new List<Vector3>(3);

        public AciColor Color { get; set; }

        public string BlockName { get; set; }

        /// <summary>
        /// Position in the face list when added from lines or a 3D face; used to tell faces
        /// apart while chaining.
        /// </summary>
        public int Index { get; set; }

        public double[] Normal { get; set; }

        public double[] XAxis { get; set; }

        public double[] YAxis { get; set; }

        public double[] Origin { get; set; }

        /// <summary>
        /// Normal, Origin, XAxis and YAxis stay null until a corner passes the test. Corners are
        /// checked from the second vertex on, and the last corner wraps to the first vertex as its
        /// next point.
        /// </summary>
        public void CalNormal()
        {
            if (this.Points.Count < 3)
            {
                return;
            }
            double[] lastVec = new double[3];
            double[] nextVec = new double[3];
            for (int i = 1; i < this.Points.Count; i++)
            {
                var lastPt = this.Points[i - 1];
                var MidPt = this.Points[i];
                var nextPt = this.Points[(i + 1) % this.Points.Count];
                lastVec[0] = lastPt.X - MidPt.X;
                lastVec[1] = lastPt.Y - MidPt.Y;
                lastVec[2] = lastPt.Z - MidPt.Z;
                nextVec[0] = nextPt.X - MidPt.X;
                nextVec[1] = nextPt.Y - MidPt.Y;
                nextVec[2] = nextPt.Z - MidPt.Z;
                // A straight corner, its neighbors collinear either way, has a cross product of
                // about zero length and is skipped (GetAngle is in degrees and in the XY plane only).
                var cross = VectorTool.CrossProduct(lastVec, nextVec);
                // The test compares the sine of the corner angle with 1e-5, so it does not depend
                // on edge lengths.
                if (VectorTool.GetLenght(cross[0], cross[1], cross[2]) <= 1e-5 * VectorTool.GetLenght(lastVec[0], lastVec[1], lastVec[2]) * VectorTool.GetLenght(nextVec[0], nextVec[1], nextVec[2])) continue;
                // Example: for (0,0,0), (1,0,0), (1,1,0), the corner is (1,0,0), Normal is
                // (0,0,-1), YAxis is (0,1,0) and XAxis is (-1,0,0), a right-handed unit frame.
                Normal = VectorTool.GetUnit(cross);
                Origin = new double[3] { MidPt.X, MidPt.Y, MidPt.Z };
                YAxis = VectorTool.GetUnit(nextVec);
                XAxis = VectorTool.CrossProduct(YAxis, Normal);
                return;
            }
        }

        /// <summary>
        /// Tests whether the distance from the plane is within 1e-5.
        /// </summary>
        public bool IsPointOnFace(Vector3 point)
        {
            // Origin and Normal must already be set by CalNormal; with a unit normal, the dot
            // product is the signed distance.
            double[] vec = VectorTool.Reduce(new double[] { point.X, point.Y, point.Z }, Origin);
            var dot= VectorTool.DotProduct(vec, Normal);
            return Math.Abs(dot) < 1e-5;
        }

        /// <summary>
        /// Appends the converted points and returns this, so calls can be chained.
        /// </summary>
        public Polyline SetPoints(IEnumerable<XYZ> points)
        {
            Points.AddRange(points.Select(t => new Vector3(t.X,t.Y,t.Z)));
            return this;
        }

        /// <summary>
        /// True once both ends match some vertices within 1e-5, even if those vertices are not
        /// adjacent. Example: for the square (0,0),(1,0),(1,1),(0,1), the diagonal (0,0)-(1,1)
        /// returns true.
        /// </summary>
        public bool IsLineExist(Vector3 point1, Vector3 point2)
        {
            double dis = 0;
            Vector3 point;
            var existPoint1 = false;
            var existPoint2 = false;
            for (int i = 0; i < Points.Count; i++)
            {
                point = Points[i];
                dis = VectorTool.GetDistance(new double[] { point1.X, point1.Y, point1.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis < 1e-5) existPoint1 = true;
                dis = VectorTool.GetDistance(new double[] { point2.X, point2.Y, point2.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis < 1e-5) existPoint2 = true; 
                if (existPoint1 && existPoint2) return true;
            }
            return false;
        }

        /// <summary>
        /// Attaches a segment to the tail first, then to the head, trying each orientation. The
        /// free end is appended at the tail or inserted before the head, unless it meets the
        /// opposite end, in which case isLineClose is set and no point is added. Example: for
        /// A,B,C, the segment C-A closes the outline and the count stays 3.
        /// </summary>
        public bool AddPoint(Vector3 point1,Vector3 point2,out double lineDis,out bool isLineClose)
        {
            isLineClose = false;
            lineDis = VectorTool.GetDistance(new double[] {point1.X,point1.Y,point1.Z},new double[] {point2.X,point2.Y,point2.Z});
            // lineDis is still reported, so callers can tell a degenerate segment from one that
            // does not connect.
            if (lineDis<1e-5) return false;
            if (Points.Count == 0)
            {
                Points.Add(point1);
                Points.Add(point2);
                return true;
            }
            double dis = 0;
            Vector3 point;

            point = Points[Points.Count - 1];
            dis = VectorTool.GetDistance(new double[] { point1.X, point1.Y,point1.Z }, new double[] { point.X, point.Y, point.Z });
            if (dis < 1e-5)
            {
                point = Points[0];
                dis = VectorTool.GetDistance(new double[] { point2.X, point2.Y, point2.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis > 1e-5)
                {
                    Points.Add(point2);
                }
                else
                {
                    isLineClose = true;
                }
                return true;
            }
            dis = VectorTool.GetDistance(new double[] { point2.X, point2.Y, point2.Z }, new double[] { point.X, point.Y, point.Z });
            if (dis < 1e-5)
            {
                point = Points[0];
                dis = VectorTool.GetDistance(new double[] { point1.X, point1.Y,point1.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis > 1e-5)
                {
                    Points.Add(point1);
                }
                else
                {
                    isLineClose = true;
                }
                return true;
            }

            // Matching the head prepends the other end, so the vertex order still follows the
            // chain.
            point = Points[0];
            dis = VectorTool.GetDistance(new double[] { point1.X, point1.Y, point1.Z }, new double[] { point.X, point.Y, point.Z });
            if (dis < 1e-5)
            {
                point = Points[Points.Count - 1];
                dis = VectorTool.GetDistance(new double[] { point2.X, point2.Y, point2.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis > 1e-5)
                {
                    Points.Insert(0, point2);
                }
                else
                {
                    isLineClose = true;
                }
                return true;
            }
            dis = VectorTool.GetDistance(new double[] { point2.X, point2.Y, point2.Z }, new double[] { point.X, point.Y, point.Z });
            if (dis < 1e-5)
            {
                point = Points[Points.Count - 1];
                dis = VectorTool.GetDistance(new double[] { point1.X, point1.Y, point1.Z }, new double[] { point.X, point.Y, point.Z });
                if (dis > 1e-5)
                {
                    Points.Insert(0, point1);
                }
                else
                {
                    isLineClose = true;
                }
                return true;
            }
            return false;
        }
    }
}
