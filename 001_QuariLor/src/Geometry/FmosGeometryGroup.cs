/*
 * A group holds six typed lists of geometry plus two optional axis lines. Every transform returns
 * a new group: it copies Name and colour, maps each axis only when it is set, and maps each member
 * with that member's own method, list by list. Feature points are gathered across all lists with
 * de-duplication by Name, and GetCenter averages them. GetCoordSysByAxis turns the two axis lines
 * into a coordinate frame.
 */
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 各种模型集群
    /// </summary>
    public class FmosGeometryGroup : BaseFmosGeometry
    {
        public List<FmosPolygon> Polygons { get; set; } = new List<FmosPolygon>();

        public List<FmosCircle> Circles { get; set; } = new List<FmosCircle>();

        public List<FmosCylinder> Cylinders { get; set; } = new List<FmosCylinder>();

        public List<FmosPipe> Pipes { get; set; } = new List<FmosPipe>();

        public List<FmosPoint> POIs { get; set; } = new List<FmosPoint>();

        public List<FmosArrow> Arrows { get; set; } = new List<FmosArrow>();

        /// <summary>
        /// Both axes default to null. Each transform checks for null before mapping an axis, and
        /// GetCoordSysByAxis returns null unless both are set.
        /// </summary>
        public FmosLine XAxis { get; set; } = null;

        public FmosLine YAxis { get; set; } = null;

        /// <summary>
        /// Only polygons, circles, cylinders and pipes are emptied. POIs, Arrows and the two axes
        /// keep their contents.
        /// </summary>
        public void ClearModules()
        {
            this.Polygons.Clear();
            this.Circles.Clear();
            this.Cylinders.Clear();
            this.Pipes.Clear();
        }

        /// <summary>
        /// 平移
        /// </summary>
        public FmosGeometryGroup Move(double dx, double dy, double dz)
        {
            // The operator below calls this overload with negated components.
            return this.Move(new XYZ(dx, dy, dz));
        }

        /// <summary>
        /// 几个工程的特征点
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            // 100 is only the starting capacity; the list grows past it as needed.
            List<GeoPoint> points = new List<GeoPoint>(100);

            foreach (var polygon in this.Polygons)
            {
                var psPoints = polygon.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    // The first point seen with a given Name wins, whatever its coordinates. The
                    // list order decides which point that is: polygons, circles, cylinders, pipes,
                    // POIs, then arrows. For example, if a circle centre and a cylinder's P1 are
                    // both named "A", only the circle centre is kept. Each check scans the whole
                    // list gathered so far.
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }
            foreach (var circle in this.Circles)
            {
                var psPoints = circle.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }
            foreach (var cylinder in this.Cylinders)
            {
                var psPoints = cylinder.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }
            foreach (var pipe in this.Pipes)
            {
                var psPoints = pipe.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }
            foreach (var poi in this.POIs)
            {
                var psPoints = poi.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }
            foreach (var poi in this.Arrows)
            {
                var psPoints = poi.GetFeaturePoints();
                foreach (var fp in psPoints)
                {
                    if (points.FirstOrDefault(t => t.Name == fp.Name) == null)
                    {
                        points.Add(fp);
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// 计算部件的中心
        /// </summary>
        /// <returns></returns>
        public XYZ GetCenter()
        {
            var fps = this.GetFeaturePoints();
            // The average runs over the de-duplicated points, so a point shared by name counts
            // once. GetFeaturePoints returns a List, so the three Average calls don't rebuild it.
            return new XYZ(fps.Average(t => t.X), fps.Average(t => t.Y), fps.Average(t => t.Z));
        }

        /// <summary>
        /// 获得所有的模型
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IFmosGeometry> GetFmosGeometries()
        {
            // The capacity is the total member count, so filling never reallocates. The returned
            // sequence follows the order of the AddRange calls.
            List<IFmosGeometry> draws = new List<IFmosGeometry>(this.Polygons.Count + this.Circles.Count + this.Cylinders.Count + this.Pipes.Count + this.POIs.Count + this.Arrows.Count);
            //顺序一定要注意
            draws.AddRange(this.Polygons);
            draws.AddRange(this.Circles);
            draws.AddRange(this.Cylinders);
            draws.AddRange(this.Pipes);
            draws.AddRange(this.POIs);
            draws.AddRange(this.Arrows);
            return draws;
        }

        public void AddGeometries(IEnumerable<BaseFmosGeometry> geometries)
        {
            // Each item goes into the list matching its runtime type, checked in the order shown.
            // A null item matches no is-test and is skipped. FmosPoint and any other unmatched
            // type are dropped too, so POIs cannot be added this way.
            foreach (BaseFmosGeometry geo in geometries)
            {
                if (geo is FmosPolygon)
                {
                    this.Polygons.Add(geo as FmosPolygon);
                }
                else if (geo is FmosCircle)
                {
                    this.Circles.Add(geo as FmosCircle);
                }
                else if (geo is FmosCylinder)
                {
                    this.Cylinders.Add(geo as FmosCylinder);
                }
                else if (geo is FmosPipe)
                {
                    this.Pipes.Add(geo as FmosPipe);
                }
                else if (geo is FmosArrow)
                {
                    this.Arrows.Add(geo as FmosArrow);
                }
            }
        }

        /// <summary>
        /// This is generic so a derived group type gets back a moved copy of its own type. The
        /// public Move(XYZ) instantiates it with FmosGeometryGroup.
        /// </summary>
        protected T Move<T>(XYZ vector) where T : FmosGeometryGroup, new()
        {
            T g = new T();

            g.XAxis = this.XAxis == null ? null : this.XAxis.Move(vector);
            g.YAxis = this.YAxis == null ? null : this.YAxis.Move(vector);

            g.Name = this.Name;

            // Clearing the fresh lists means the result holds only the moved copies, whatever T's
            // constructor put in them.
            g.Polygons.Clear();
            g.Circles.Clear();
            g.Cylinders.Clear();
            g.Pipes.Clear();
            g.POIs.Clear();
            g.Arrows.Clear();

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            foreach (var p in this.Polygons)
            {
                g.Polygons.Add(p.Move(vector));
            }
            foreach (var p in this.Circles)
            {
                g.Circles.Add(p.Move(vector));
            }
            foreach (var p in this.Cylinders)
            {
                g.Cylinders.Add(p.Move(vector));
            }
            foreach (var p in this.Pipes)
            {
                g.Pipes.Add(p.Move(vector));
            }
            foreach (var p in this.POIs)
            {
                g.POIs.Add(p.Move(vector));
            }
            foreach (var p in this.Arrows)
            {
                g.Arrows.Add(p.Move(vector));
            }
            return g;
        }

        public FmosGeometryGroup Move(XYZ vector)
        {
            return this.Move<FmosGeometryGroup>(vector);
        }

        public static FmosGeometryGroup operator -(FmosGeometryGroup geo, XYZ vector)
        {
            // Subtracting a vector translates by its negative. For example, group - (1,2,3) calls
            // Move(-1,-2,-3).
            return geo.Move(-1 * vector.X, -1 * vector.Y, -1 * vector.Z);
        }

        /// <summary>
        /// No non-generic overload takes a base point and vector, so callers must name T.
        /// </summary>
        public T Rotate<T>(XYZ basePoint, XYZ vector)
                    where T : FmosGeometryGroup, new()
        {
            T g = new T();
            g.XAxis = this.XAxis == null ? null : this.XAxis.Rotate(basePoint, vector);
            g.YAxis = this.YAxis == null ? null : this.YAxis.Rotate(basePoint, vector);
            g.Name = this.Name;

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            g.POIs.Clear();
            g.Polygons.Clear();
            g.Circles.Clear();
            g.Cylinders.Clear();
            g.Pipes.Clear();
            g.Arrows.Clear();

            foreach (FmosPolygon po in this.Polygons)
            {
                g.Polygons.Add(po.Rotate(basePoint, vector));
            }
            foreach (FmosCircle po in this.Circles)
            {
                g.Circles.Add(po.Rotate(basePoint, vector));
            }
            foreach (FmosCylinder po in this.Cylinders)
            {
                g.Cylinders.Add(po.Rotate(basePoint, vector));
            }
            foreach (FmosPipe po in this.Pipes)
            {
                g.Pipes.Add(po.Rotate(basePoint, vector));
            }
            foreach (FmosPoint po in this.POIs)
            {
                g.POIs.Add(po.Rotate(basePoint, vector));
            }
            foreach (FmosArrow po in this.Arrows)
            {
                g.Arrows.Add(po.Rotate(basePoint, vector));
            }
            return g;
        }

        public FmosGeometryGroup DeepClone()
        {
            return this.DeepClone<FmosGeometryGroup>();
        }

        /// <summary>
        /// Each axis and member is copied with its own DeepClone. The lists are cleared first for
        /// the same reason as in Move&lt;T&gt;.
        /// </summary>
        protected T DeepClone<T>()
                      where T : FmosGeometryGroup, new()
        {
            T r = new T()
            {
                XAxis = this.XAxis == null ? null : this.XAxis.DeepClone(),
                YAxis = this.YAxis == null ? null : this.YAxis.DeepClone(),
                Name = this.Name,
            };

            //克隆颜色信息
            r.SetARGB(this.ARGB);

            r.Polygons.Clear();
            r.Circles.Clear();
            r.Cylinders.Clear();
            r.Pipes.Clear();
            r.POIs.Clear();
            r.Arrows.Clear();
            foreach (var poly in this.Polygons)
            {
                r.Polygons.Add(poly.DeepClone());
            }
            foreach (var poly in this.Circles)
            {
                r.Circles.Add(poly.DeepClone());
            }
            foreach (var poly in this.Cylinders)
            {
                r.Cylinders.Add(poly.DeepClone());
            }
            foreach (var poly in this.Pipes)
            {
                r.Pipes.Add(poly.DeepClone());
            }
            foreach (var poly in this.POIs)
            {
                r.POIs.Add(poly.DeepClone());
            }
            foreach (var poly in this.Arrows)
            {
                r.Arrows.Add(poly.DeepClone());
            }
            return r;
        }

        /// <summary>
        /// The result is always a plain FmosGeometryGroup, even for a derived type. Polygons go
        /// through ConvertToLocalCoord; every other member uses GetLocalCoord.
        /// </summary>
        public FmosGeometryGroup GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            FmosGeometryGroup g = new FmosGeometryGroup()
            {
                XAxis = this.XAxis == null ? null : this.XAxis.GetLocalCoord(coorsSys),
                YAxis = this.YAxis == null ? null : this.YAxis.GetLocalCoord(coorsSys),
                Name = this.Name,
            };

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            foreach (var p in this.Polygons)
            {
                g.Polygons.Add(p.ConvertToLocalCoord(coorsSys));
            }

            foreach (var p in this.Circles)
            {
                g.Circles.Add(p.GetLocalCoord(coorsSys));
            }

            foreach (var p in this.Cylinders)
            {
                g.Cylinders.Add(p.GetLocalCoord(coorsSys));
            }

            foreach (var p in this.Pipes)
            {
                g.Pipes.Add(p.GetLocalCoord(coorsSys));
            }

            foreach (var p in this.POIs)
            {
                g.POIs.Add(p.GetLocalCoord(coorsSys));
            }
            foreach (var p in this.Arrows)
            {
                g.Arrows.Add(p.GetLocalCoord(coorsSys));
            }
            return g;
        }

        /// <summary>
        /// Circles go through LinearCombination. All other members and the axes use Project with
        /// the same basis.
        /// </summary>
        public FmosGeometryGroup Project(CoordSysBasic coordSysBasic)
        {
            FmosGeometryGroup g = new FmosGeometryGroup()
            {
                XAxis = this.XAxis == null ? null : this.XAxis.Project(coordSysBasic),
                YAxis = this.YAxis == null ? null : this.YAxis.Project(coordSysBasic),
                Name = this.Name,
            };

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            foreach (var p in this.Polygons)
            {
                g.Polygons.Add(p.Project(coordSysBasic));
            }

            foreach (var p in this.Circles)
            {
                g.Circles.Add(p.LinearCombination(coordSysBasic));
            }

            foreach (var p in this.Cylinders)
            {
                g.Cylinders.Add(p.Project(coordSysBasic));
            }

            foreach (var p in this.Pipes)
            {
                g.Pipes.Add(p.Project(coordSysBasic));
            }

            foreach (var p in this.POIs)
            {
                g.POIs.Add(p.Project(coordSysBasic));
            }
            foreach (var p in this.Arrows)
            {
                g.Arrows.Add(p.Project(coordSysBasic));
            }
            return g;
        }

        /// <summary>
        /// Every member and set axis is rotated by the same matrix. The result is a new plain
        /// FmosGeometryGroup.
        /// </summary>
        public FmosGeometryGroup Rotate(Matrix<double> R)
        {
            FmosGeometryGroup g = new FmosGeometryGroup()
            {
                XAxis = this.XAxis == null ? null : this.XAxis.Rotate(R),
                YAxis = this.YAxis == null ? null : this.YAxis.Rotate(R),
                Name = this.Name,
            };

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            foreach (var p in this.Polygons)
            {
                g.Polygons.Add(p.Rotate(R));
            }

            foreach (var p in this.Circles)
            {
                g.Circles.Add(p.Rotate(R));
            }

            foreach (var p in this.Cylinders)
            {
                g.Cylinders.Add(p.Rotate(R));
            }

            foreach (var p in this.Pipes)
            {
                g.Pipes.Add(p.Rotate(R));
            }

            foreach (var p in this.POIs)
            {
                g.POIs.Add(p.Rotate(R));
            }
            foreach (var p in this.Arrows)
            {
                g.Arrows.Add(p.Rotate(R));
            }
            return g;
        }

        /// <summary>
        /// Every member and set axis is converted from source to target. Like the other non-generic
        /// transforms, it builds a plain FmosGeometryGroup.
        /// </summary>
        public FmosGeometryGroup Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            FmosGeometryGroup g = new FmosGeometryGroup()
            {
                XAxis = this.XAxis == null ? null : this.XAxis.Convert(source, target),
                YAxis = this.YAxis == null ? null : this.YAxis.Convert(source, target),
                Name = this.Name,
            };

            //克隆颜色信息
            g.SetARGB(this.ARGB);

            foreach (var p in this.Polygons)
            {
                g.Polygons.Add(p.Convert(source, target));
            }

            foreach (var p in this.Circles)
            {
                g.Circles.Add(p.Convert(source, target));
            }

            foreach (var p in this.Cylinders)
            {
                g.Cylinders.Add(p.Convert(source, target));
            }

            foreach (var p in this.Pipes)
            {
                g.Pipes.Add(p.Convert(source, target));
            }

            foreach (var p in this.POIs)
            {
                g.POIs.Add(p.Convert(source, target));
            }
            foreach (var p in this.Arrows)
            {
                g.Arrows.Add(p.Convert(source, target));
            }
            return g;
        }

        public TMOSCoorsSys GetCoordSysByAxis()
        {
            if (this.XAxis == null || this.YAxis == null)
                return null;
            // As in FmosAxis.GetCoorsSys, YAxis.P1 serves as both the origin and the Y axis start.
            return new TMOSCoorsSys(this.YAxis.P1, this.YAxis.P1, this.YAxis.P2, this.XAxis.P1, this.XAxis.P2);
        }
    }
}
