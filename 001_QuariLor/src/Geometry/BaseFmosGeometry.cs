/*
 * Builds display primitives for an instrument scene. GetCuboid returns the six polygon faces of a
 * box. GetPrism returns two cylinders and a pipe that together form a reflecting prism and its
 * holder. GetIMUDemarcateGeo puts a box, two axis arrows and four such prisms into one list and
 * also returns the four prism centres. Subclasses supply their own feature points and name, and
 * carry an ARGB array that SetARGB overwrites element by element.
 */
using System;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 基础几何图元
    /// </summary>
    public abstract class BaseFmosGeometry : IFmosGeometry
    {
        /// <summary>
        /// 仪器 反光棱镜直径
        /// </summary>
        public const double TotalPrismRadius = 0.045;

        /// <summary>
        /// 杠杆臂长
        /// </summary>
        public const double ImuLevelArmLenght = 0.5;

        #region 方法

        /// <summary>
        /// 获取拓扑特征点
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<GeoPoint> GetFeaturePoints();

        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ARGB颜色
        /// </summary>
        public uint[] ARGB { get; set; } = new uint[4] { 0, 0, 1, 2 };

        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="ARGB"></param>
        /// <returns></returns>
        protected BaseFmosGeometry SetARGB(uint[] ARGB)
        {
            // Copies the four values into the existing array rather than replacing it, so any
            // other geometry holding the same array object also sees the new colour. Both arrays
            // need at least four elements, or an IndexOutOfRangeException is thrown.
            this.ARGB[0] = ARGB[0];
            this.ARGB[1] = ARGB[1];
            this.ARGB[2] = ARGB[2];
            this.ARGB[3] = ARGB[3];
            return this;
        }

        #region 功能方法

        /// <summary>
        /// 构建长方体
        /// </summary>
        /// <param name="lenght">长</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        /// <returns></returns>
        public List<FmosPolygon> GetCuboid(double lenght, double width, double height, XYZ center)
        {
            // Width runs along X and length along Y, centred on the origin and half the height
            // below it, then everything is shifted to center. For example, l 0.3, w 0.1, h 0.05 at
            // the origin puts p1 at (-0.05, -0.15, -0.025).
            GeoPoint p1 = new GeoPoint(-width / 2, -lenght / 2, -height / 2).Move(center);
            GeoPoint p2 = new GeoPoint(-width / 2, lenght / 2, -height / 2).Move(center);
            GeoPoint p3 = new GeoPoint(width / 2, lenght / 2, -height / 2).Move(center);
            GeoPoint p4 = new GeoPoint(width / 2, -lenght / 2, -height / 2).Move(center);

            List<FmosPolygon> polygons = new List<FmosPolygon>(6);
            polygons.Add(new FmosPolygon(new List<GeoPoint>() { p1, p2, p3, p4 }));
            // The top face is the bottom corners raised by the full height, kept in the same
            // corner order.
            polygons.Add(new FmosPolygon(new List<GeoPoint>()
                    {p1.Move(0,0,height),p2.Move(0,0,height),p3.Move(0,0,height),p4.Move(0,0,height)}));
            // Each side face joins a bottom edge (p1-p2, p2-p3, p3-p4, p1-p4) to its raised copy,
            // giving six faces in all.
            polygons.Add(new FmosPolygon(new List<GeoPoint>()
                    {p1,p2,p2.Move(0,0,height),p1.Move(0,0,height)}));
            polygons.Add(new FmosPolygon(new List<GeoPoint>()
                    {p2,p3,p3.Move(0,0,height),p2.Move(0,0,height)}));
            polygons.Add(new FmosPolygon(new List<GeoPoint>()
                    {p3,p4,p4.Move(0,0,height),p3.Move(0,0,height)}));
            polygons.Add(new FmosPolygon(new List<GeoPoint>()
                    {p1,p4,p4.Move(0,0,height),p1.Move(0,0,height)}));
            return polygons;
        }

        /// <summary>
        /// 构建反光棱镜和杆件
        /// </summary>
        /// <param name="center"></param>
        /// <param name="azimuth"></param>
        /// <param name="metelColor"></param>
        /// <returns></returns>
        public List<BaseFmosGeometry> GetPrism(XYZ center, double azimuth, params uint[] metelColor)
        {
            // lenght1 is the step along the prism's local Y axis: the prism spans 0.01 to -0.01,
            // the spring 0.01 to 0.02 and the pole 0.02 to -0.03.
            double lenght1 = 0.01;
            // The spring and the pole are both given the metelColor array itself, so they share
            // one colour object. prismColor is a new array on each call.
            uint[] prismColor = new uint[4] { 255, 255, 0, 0 };

            List<BaseFmosGeometry> geos = new List<BaseFmosGeometry>(4);

            int height = 0;

            // r is the radius of the prism, of the spring and of the pipe's bore. The pipe's outer
            // radius is lenght1 + r = 0.045, the same value as TotalPrismRadius.
            var r = 0.035;
            // This is a rotation about Z by (180 - azimuth) degrees, converted to radians: azimuth
            // 0 gives π and azimuth 90 gives π/2. Every point is built on the local Y axis,
            // rotated about the origin and only then moved to center.
            var unitp = new XYZ(0, 0, (180d - azimuth) / 180d * Math.PI);
            var zero = new XYZ();
            //棱镜
            geos.Add(new FmosCylinder() { P1 = new GeoPoint(0, lenght1, height).Rotate(zero, unitp).Move(center), P2 = new GeoPoint(0, -lenght1, height).Rotate(zero, unitp).Move(center), Radius = r, ARGB = prismColor });
            //弹簧
            geos.Add(new FmosCylinder() { P1 = new GeoPoint(0, lenght1, height).Rotate(zero, unitp).Move(center), P2 = new GeoPoint(0, lenght1 + lenght1, height).Rotate(zero, unitp).Move(center), Radius = r, ARGB = metelColor });
            //反光棱镜杆
            geos.Add(new FmosPipe() { P1 = new GeoPoint(0, 2 * lenght1, height).Rotate(zero, unitp).Move(center), P2 = new GeoPoint(0, -lenght1 * 3, height).Rotate(zero, unitp).Move(center), ARGB = metelColor, R = lenght1 + r, InnerR = r });

            return geos;
        }

        /// <summary>
        /// 构建IMU示意图示
        /// </summary>
        /// <param name="center"></param>
        /// <param name="XOX1YOY1"></param>
        /// <returns></returns>
        public List<BaseFmosGeometry> GetIMUDemarcateGeo(XYZ center, out XYZ[] XOX1YOY1)
        {
            List<BaseFmosGeometry> geoList = new List<BaseFmosGeometry>(4);

            double l = 0.3, w = 0.1, h = 0.05;
            // The six cuboid faces come first in the result, then the two arrows, then three items
            // per prism: 20 entries in all. The arrows use half the body height, 0.025, as their
            // diameter.
            geoList.AddRange(GetCuboid(l, w, h, center));

            //添加 X1轴向 Y1轴向
            geoList.Add(new FmosArrow()
            {
                P1 = new GeoPoint(center.Move(-0.5, 0, 0)),
                P2 = new GeoPoint(center.Move(0.5, 0, 0)),
                ARGB = new uint[4] { 0, 65, 105, 225 },
                Diameter = h / 2
            });
            // The second arrow spans Y from -0.5 to 0.5 around center, matching the first arrow
            // along X.
            geoList.Add(new FmosArrow()
            {
                P1 = new GeoPoint(center.Move(0, -0.5, 0)),
                P2 = new GeoPoint(center.Move(0, 0.5, 0)),
                ARGB = new uint[4] { 0, 255, 97, 0 },
                Diameter = h / 2
            });

            //添加 棱镜
            XOX1YOY1 = new XYZ[4];
            // Prism centres sit 0.4 from the centre on -X, +X, -Y and +Y, in that order in the out
            // array. Each is raised by TotalPrismRadius (0.045), so the lowest point of its
            // 0.045-radius pipe is level with center.
            XOX1YOY1[0] = center.Move(-0.4, 0, TotalPrismRadius);
            XOX1YOY1[1] = center.Move(0.4, 0, TotalPrismRadius);
            XOX1YOY1[2] = center.Move(0, -0.4, TotalPrismRadius);
            XOX1YOY1[3] = center.Move(0, 0.4, TotalPrismRadius);
            // All four prisms use azimuth 0, so each is turned by π about Z. Each call gets its
            // own colour array, so the prisms don't share one.
            geoList.AddRange(GetPrism(XOX1YOY1[0], 0, new uint[] { 255, 255, 255, 255 }));
            geoList.AddRange(GetPrism(XOX1YOY1[1], 0, new uint[] { 255, 255, 255, 255 }));
            geoList.AddRange(GetPrism(XOX1YOY1[2], 0, new uint[] { 255, 255, 255, 255 }));
            geoList.AddRange(GetPrism(XOX1YOY1[3], 0, new uint[] { 255, 255, 255, 255 }));

            return geoList;
        }

        #endregion

        #endregion

    }

}
