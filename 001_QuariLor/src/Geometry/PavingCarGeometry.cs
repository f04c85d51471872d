/*
 * Builds a 3D model of the survey car in the constructor from cuboids, cylinders and prisms. Each
 * part is placed relative to the body by offsets computed from the part sizes. Cuboid polygons get
 * their colour before being added to Polygons, and the wheels and the prism mast go into
 * Cylinders. Named points at the prism positions go into POIs, including the four calibration
 * positions that GetIMUDemarcateGeo hands back through its out array.
 */
using QuariLor.CoorConvert;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Geometry
{
    public class PavingCarGeometry : FmosGeometryGroup
    {
        public PavingCarGeometry()
        {
            //摄影车的主体
            const double bodyLenght = 2;
            const double bodyWidth = 1.5;
            const double bodyHeight = 1;
            var body = GetCuboid(bodyLenght, bodyWidth, bodyHeight, new XYZ());
            // ToArray gives each polygon its own copy of the colour values, so changing one
            // polygon's ARGB leaves the others and metelColor unchanged.
            body.ForEach(t => t.ARGB = metelColor.ToArray());
            Polygons.AddRange(body);

            //摄影车的头部
            const double headLenght = 0.5;
            const double headWidth = 1.5;
            const double headHeight = 0.5;
            // The head offset is Y = 1 + 0.25 = 1.25, the sum of the body and head half-lengths,
            // and Z = −(0.5 − 0.25) = −0.25, the half-height difference downward.
            var head = GetCuboid(headLenght, headWidth, headHeight, new XYZ(0, bodyLenght / 2 + headLenght / 2, -(bodyHeight / 2 - headHeight / 2)));
            head.ForEach(t => t.ARGB = metelColor.ToArray());
            Polygons.AddRange(head);

            //摄影车车上安装的基座
            const double pavingLenght = 2 / 12.0;
            const double pavingWidth = 9 / 4.0;
            const double pavingHeight = 1 / 8.0;
            // The base offset is Y = 1 + 0.5 + 1/12 ≈ 1.583, just past the head, and Z = −0.25 −
            // 0.25 + 0.0625 = −0.4375.
            var paving = GetCuboid(pavingLenght, pavingWidth, pavingHeight,
                new XYZ(0, bodyLenght / 2 + headLenght + pavingLenght / 2, (-(bodyHeight / 2 - headHeight / 2)) - headHeight / 2 + pavingHeight / 2));
            paving.ForEach(t => t.ARGB = metelColor.ToArray());
            Polygons.AddRange(paving);

            //摄影车的四个车轮
            const double wheelWidth = 0.2;
            // The wheel radius is a sixth of the body length (≈0.333), with axles at Z = −0.5.
            // Each cylinder runs 0.2 outward from a side at X = ±0.75, with the rear pair at Y =
            // −0.5 and the front pair at Y = 1.
            double wheelR = bodyLenght / 6;
            double wheelZ = -bodyHeight / 2;
            Cylinders.Add(new FmosCylinder()
            {
                P1 = new GeoPoint(-bodyWidth / 2, -bodyLenght / 4, wheelZ),
                P2 = new GeoPoint(-bodyWidth / 2 - wheelWidth, -bodyLenght / 4, wheelZ),
                Radius = wheelR
            });
            Cylinders.Add(new FmosCylinder()
            {
                P1 = new GeoPoint(-bodyWidth / 2, bodyLenght / 2, wheelZ),
                P2 = new GeoPoint(-bodyWidth / 2 - wheelWidth, bodyLenght / 2, wheelZ),
                Radius = wheelR
            });
            Cylinders.Add(new FmosCylinder()
            {
                P1 = new GeoPoint(bodyWidth / 2, -bodyLenght / 4, wheelZ),
                P2 = new GeoPoint(bodyWidth / 2 + wheelWidth, -bodyLenght / 4, wheelZ),
                Radius = wheelR
            });
            Cylinders.Add(new FmosCylinder()
            {
                P1 = new GeoPoint(bodyWidth / 2, bodyLenght / 2, wheelZ),
                P2 = new GeoPoint(bodyWidth / 2 + wheelWidth, bodyLenght / 2, wheelZ),
                Radius = wheelR
            });

            //摄影车的棱镜
            var postionB = new XYZ() { X = -pavingWidth / 2, Y = bodyLenght / 2 + headLenght + pavingLenght / 2, Z = -0.33 };
            var postionC = new XYZ() { X = +pavingWidth / 2, Y = bodyLenght / 2 + headLenght + pavingLenght / 2, Z = -0.33 };

            AddGeometries(GetPrism(postionB, 0, 255, 255, 255, 255));
            AddGeometries(GetPrism(postionC, 0, 255, 255, 255, 255));
            POIs.Add(new FmosPoint(postionB.Move(0, 0, 0.09)) { Name = "B点" });
            POIs.Add(new FmosPoint(postionC.Move(0, 0, 0.09)) { Name = "C点" });

            //IMU的标定棱镜组
            XYZ[] imuDemarcatePostions;
            // GetIMUDemarcateGeo must fill at least four positions, since indices 0 to 3 are read.
            AddGeometries(GetIMUDemarcateGeo(new XYZ(0, 0, 1), out imuDemarcatePostions));

            POIs.Add(new FmosPoint(imuDemarcatePostions[0].Move(0, 0, 0.09)) { Name = "X1" });
            POIs.Add(new FmosPoint(imuDemarcatePostions[1].Move(0, 0, 0.09)) { Name = "X2" });
            POIs.Add(new FmosPoint(imuDemarcatePostions[2].Move(0, 0, 0.09)) { Name = "Y1" });
            POIs.Add(new FmosPoint(imuDemarcatePostions[3].Move(0, 0, 0.09)) { Name = "Y2" });

            //车顶中心的棱镜
            double prismEFromCartopHight = 1.295;
            var prismE = new XYZ(0, 0, prismEFromCartopHight);
            AddGeometries(GetPrism(prismE, 0, 255, 255, 255, 255));
            POIs.Add(new FmosPoint(prismE.Move(0, 0, 0.09)) { Name = "A" });

            const double cylinderR = 0.015;
            // A mast of radius 0.015 runs from the origin up to TotalPrismRadius below prism A,
            // which sits at height 1.295.
            Cylinders.Add(new FmosCylinder()
            {
                P1 = new GeoPoint(),
                P2 = new GeoPoint(0, 0, prismEFromCartopHight - TotalPrismRadius),
                Radius = cylinderR
            });
        }

        /// <summary>
        /// These hold the same values as the constructor's local constants, which hide these names
        /// inside the constructor.
        /// </summary>
        private const double bodyLenght = 2;
        private const double bodyWidth = 1.5;
        private const double bodyHeight = 1;
        private const double headLenght = 0.5;
        private const double headWidth = 1.5;
        private const double headHeight = 0.5;
        private const double pavingLenght = 2 / 12.0;
        private const double pavingWidth = 9 / 4.0;
        private const double pavingHeight = 1 / 8.0;
        private const double wheelWidth = 0.2;

        /// <summary>
        /// Four channel values, copied into each cuboid polygon's ARGB.
        /// </summary>
        static uint[] metelColor = new uint[] { 255, 255, 215, 000 };
    }
}
