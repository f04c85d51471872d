/*
 * Assembles an instrument model from cylinders, pipes and four-sided polygons in the group's local
 * frame, stacking parts upward along z from the origin. The constructor tracks a running height z
 * through a pole, three thin discs, a tapered body, two uprights with horizontal cylinders, and an
 * upper box fitted with rings and discs. It finishes with two screen panels on the body's sloping
 * faces. Each box becomes six polygons through drawCube or AddCuboid, and DrawScreen places each
 * panel with Project and Center. Move and Rotate delegate to the group's generic helpers.
 */
using System.Linq;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    public class FmosTotalStation: FmosGeometryGroup
    {
        /// <summary>
        /// These static arrays are assigned by reference to many parts. Writing into an entry
        /// changes the color of every part built from that array, in every instance.
        /// </summary>
        static uint[] substrateColor = new uint[] { 0xFF, 0xFF, 0xFF, 0x00 };
        static uint[] assistColor = new uint[] { 0x00, 0x00, 0x00, 0x00 };
        static uint[] mainColor = new uint[] { 0xFF, 0xFF, 0xFF, 0x00 };
        static uint[] stoneColor = new uint[] { 0xFF, 0xC0, 0xC0, 0xC0 };
        const double substrateRadius = 00.050;
        const double substrateHeight = 00.015;
        const double verTrayHeight = 00.180;
        const double BodyLenght = 00.200;
        const double BodyWith = 00.150;
        const double screenHeight = 0.100;
        const double stoneHeight = 1.000;
        
        /// <summary>
        /// Equals the z value the constructor reaches just before the upper box: 1 + 3 × 0.015 +
        /// 0.180 = 1.225.
        /// </summary>
        public const double EyepieceHeight=1+substrateHeight+substrateHeight+substrateHeight+verTrayHeight;

        public FmosTotalStation()
        {
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint( 0, 0, 0), P2 = new GeoPoint(0, 0, 1), Radius = substrateRadius, ARGB = stoneColor });
            // AddCuboid takes the center of the bottom face, so this 0.250 by 0.250 plate occupies
            // z 0 to 0.010.
            AddCuboid(new XYZ(), 0.250, 0.250, 00.010, stoneColor);
            // From here z is the top of the last part added; each of the three discs adds
            // substrateHeight, reaching 1.045.
            var z = stoneHeight;
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, 0, z), P2 = new GeoPoint(0, 0, z + substrateHeight), Radius = substrateRadius, ARGB = substrateColor });
            z = z + substrateHeight;
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, 0,z ), P2 = new GeoPoint(0, 0, z + substrateHeight), Radius = 0.025, ARGB = assistColor });
            z = z + substrateHeight;
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, 0, z), P2 = new GeoPoint(0, 0,z + substrateHeight), Radius = substrateRadius, ARGB = substrateColor });
            z = z + substrateHeight;

            // Body frustum from z 1.045 to 1.145. The bottom spans x ±0.075 and y ±0.100; the top
            // keeps the x extent but narrows to y ±0.070, so the two faces toward ±y slope inward.
            GeoPoint p1 = new GeoPoint(BodyWith / 2, screenHeight, z),
                  p2 = new GeoPoint(BodyWith / 2, -screenHeight, z),
                  p3 = new GeoPoint(-BodyWith / 2, -screenHeight, z),
                  p4 = new GeoPoint(-BodyWith / 2, screenHeight, z),
                  tp1 = new GeoPoint(BodyWith / 2, screenHeight - 0.030, z + 0.100),
                  tp2 = new GeoPoint(BodyWith / 2, -screenHeight + 0.030, z + 0.100),
                  tp3 = new GeoPoint(-BodyWith / 2, -screenHeight + 0.030, z + 0.100),
                  tp4 = new GeoPoint(-BodyWith / 2, screenHeight - 0.030, z + 0.100);

            drawCube(p1, p2, p3, p4, tp1, tp2, tp3, tp4, substrateColor);
            // pointup is the middle of the -x bottom edge, (-0.075, 0, 1.045), and pointDown the
            // middle of the +x edge. Both stay at z 1.045 after z advances, so parts placed from
            // them are measured from the body's base.
            var pointup = Center(p3, p4);
            var pointDown = Center(p1, p2);
            var trayWidth = 0.040;
            var trayHeight = 0.250;
            // Each upright is two 0.250-high cuboids: a 0.020-wide strip centered 0.010 beyond the
            // body edge and a 0.040-wide strip centered 0.020 inside it. For the -x side these
            // span x -0.095 to -0.075 and -0.075 to -0.035.
            var trayBottom = pointup.Move(-trayWidth / 4, 0, 0);
            var trayTop = pointDown.Move(trayWidth / 4, 0, 0);
            AddCuboid(trayBottom, 0.060, trayWidth / 2, trayHeight, assistColor);
            AddCuboid(trayTop, 0.060, trayWidth / 2, trayHeight, assistColor);
            AddCuboid(pointup.Move(trayWidth / 2, 0, 0), 00.060, trayWidth, trayHeight, substrateColor);
            AddCuboid(pointDown.Move(-trayWidth / 2, 0, 0), 00.060, trayWidth, trayHeight, substrateColor);
            var verH = 0.060;

            // Caps on top of each upright, rising from 0.250 to 0.310 above the body base. They
            // are built from explicit corners so the top face is narrower than the bottom.
            drawCube(new GeoPoint(trayBottom.Move(-0.010, -0.030, trayHeight)), new GeoPoint(trayBottom.Move(0.025, -0.030, trayHeight)), new GeoPoint(trayBottom.Move(0.025, 0.030, trayHeight)), new GeoPoint(trayBottom.Move(-0.010, 0.030, trayHeight)),
                     new GeoPoint(trayBottom.Move(0.000, -0.015, trayHeight + verH)), new GeoPoint(trayBottom.Move(0.025, -0.015, trayHeight + verH)), new GeoPoint(trayBottom.Move(0.025, substrateHeight, trayHeight + verH)), new GeoPoint(trayBottom.Move(0.000, substrateHeight, trayHeight + verH)), assistColor);

            drawCube(new GeoPoint(trayTop.Move(-0.025, -0.030, trayHeight)), new GeoPoint(trayTop.Move(0.010, -0.030, trayHeight)), new GeoPoint(trayTop.Move(0.010, 0.030, trayHeight)), new GeoPoint(trayTop.Move(-0.025, 0.030, trayHeight)),
                     new GeoPoint(trayTop.Move(-0.025, -0.015, trayHeight + verH)), new GeoPoint(trayTop.Move(0.000, -0.015, trayHeight + verH)), new GeoPoint(trayTop.Move(0.000, substrateHeight, trayHeight + verH)), new GeoPoint(trayTop.Move(-0.025, substrateHeight, trayHeight + verH)), assistColor);

            // Crossbar along x, as wide as the 0.170 gap between the outer strips' centers,
            // starting at z 1.045 + 0.250 + 0.060 - 0.030 = 1.325.
            AddCuboid(new XYZ(0, 0, z + trayHeight + verH - 0.030), 0.030, (trayTop - trayBottom).Lenght(), 0.030, assistColor);

            // On each upright, two coaxial x-direction cylinders of radius 0.050 sit 0.180 above
            // the body base, at z 1.225, the center height of the upper box.
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(pointup).Move(-trayWidth / 2, 0, verTrayHeight), P2 = new GeoPoint(pointup).Move(0, 0, verTrayHeight), Radius = substrateRadius, ARGB = assistColor });
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(pointup).Move(0, 0, verTrayHeight), P2 = new GeoPoint(pointup).Move(trayWidth, 0, verTrayHeight), Radius = substrateRadius, ARGB = substrateColor });

            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(pointDown).Move(trayWidth / 2, 0, verTrayHeight), P2 = new GeoPoint(pointDown).Move(0, 0, verTrayHeight), Radius = substrateRadius, ARGB = assistColor });
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(pointDown).Move(0, 0, verTrayHeight), P2 = new GeoPoint(pointDown).Move(-trayWidth, 0, verTrayHeight), Radius = substrateRadius, ARGB = substrateColor });
            z = z + verTrayHeight;

            // ydr = 0.150 - 0.080 = 0.070 is the upper box's x width; the box spans y ±1/15 and z
            // ±1/30 around z = 1.225.
            var ydr = BodyWith - trayWidth * 2;
            GeoPoint top1 = new GeoPoint(ydr / 2, 1.0 / 15, z - 1.0 / 30),
                     top2 = new GeoPoint(ydr / 2, -1.0 / 15, z - 1.0 / 30),
                     top3 = new GeoPoint(-ydr / 2, -1.0 / 15, z - 1.0 / 30),
                     top4 = new GeoPoint(-ydr / 2, 1.0 / 15, z - 1.0 / 30),
                tp11 = new GeoPoint(ydr / 2, 1.0 / 15, z + 1.0 / 30),
                tp21 = new GeoPoint(ydr / 2, -1.0 / 15, z + 1.0 / 30),
                tp31 = new GeoPoint(-ydr / 2, -1.0 / 15, z + 1.0 / 30),
                tp41 = new GeoPoint(-ydr / 2, 1.0 / 15, z + 1.0 / 30);
            drawCube(top1, top2, top3, top4, tp11, tp21, tp31, tp41, substrateColor);

            // Slabs 0.020 thick laid on the box's top face and under its bottom face, reusing the
            // box's corner points (drawCube clones them).
            drawCube(tp11, tp21, tp31, tp41, tp11.Move(0, 0, 0.020), tp21.Move(0, 0, 0.020), tp31.Move(0, 0, 0.020), tp41.Move(0, 0, 0.020), assistColor);
            drawCube(top1.Move(0, 0, -0.020), top2.Move(0, 0, -0.020), top3.Move(0, 0, -0.020), top4.Move(0, 0, -0.020),top1,  top2, top3, top4,assistColor);

            // Along +y at the face y = 1/15: a ring of radius 0.035 with wall 0.002 and length
            // 0.008, filled by a disc of radius 0.033. Along -y come a ring of radius 0.0175 and
            // then one of 0.00875, each with a disc inside.
            Pipes.Add(new FmosPipe() { P1 = new GeoPoint(0, 1.0 / 15, z), P2 = new GeoPoint(0, 1.0 / 15 + 0.008, z), R = ydr / 2, InnerR = ydr / 2 - 0.002,ARGB= assistColor });
            this.Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(0, 1.0 / 15, z), P2 = new GeoPoint(0, 1.0 / 15 + 0.005, z), Radius = ydr / 2-0.002,ARGB=new uint[] { 0xFF,0xFF,0xFF,0xFF } });
            Pipes.Add(new FmosPipe() { P1 = new GeoPoint(0, -1.0 / 15, z), P2 = new GeoPoint(0, -(1.0 / 15 + 0.008), z), R = ydr / 4, InnerR = ydr / 4 - 0.002 , ARGB = assistColor });
            Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(0, -1.0 / 15, z), P2 = new GeoPoint(0, -(1.0 / 15 + 0.008), z), Radius = ydr / 4 - 0.002, ARGB = mainColor});
            Pipes.Add(new FmosPipe() { P1 = new GeoPoint(0, -(1.0 / 15 + 0.008), z), P2 = new GeoPoint(0, -(1.0 / 15 + 0.016), z), R = ydr / 8, InnerR = ydr / 8 - 0.002  , ARGB= assistColor });
            this.Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(0, -(1.0 / 15 + 0.008), z), P2 = new GeoPoint(0, -(1.0 / 15 + 0.016), z), Radius = ydr / 8 - 0.002, ARGB = new uint[] { 0xFF, 0xFF, 0xFF, 0xFF } });


            // Two short x-direction cylinders from x 0.095 to 0.105, at 0.060 and 0.120 above
            // pointDown, that is z 1.105 and 1.165.
            this.Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(pointDown).Move( 0.020,0, 0.060), P2 = new GeoPoint(pointDown).Move(0.030, 0, 0.060), Radius = 0.020, ARGB = mainColor });
            this.Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(pointDown).Move(0.020, 0, 0.060+0.060), P2 = new GeoPoint(pointDown).Move(0.030, 0, 0.060+0.060), Radius = 0.020, ARGB = mainColor });

            // (p2,p3,tp3) is the -y sloping face and (p4,p1,tp1) the +y face, with the middle
            // argument as origin.
            DrawScreen(p2, p3, tp3);
            DrawScreen(p4, p1, tp1);

        }

        /// <summary>
        /// Each numbered top corner must lie above the bottom corner with the same number, because
        /// the side faces pair them. Every point is cloned, so an in-place edit such as
        /// FmosPolygon.ToLocalCoord touches only one face. The color array is shared by all six
        /// faces.
        /// </summary>
        private void drawCube(GeoPoint bodyBottomP1, GeoPoint bodyBottomP2, GeoPoint bodyBottomP3, GeoPoint bodyBottomP4, GeoPoint bodyTopP1,
                     GeoPoint bodyTopP2, GeoPoint bodyTopP3, GeoPoint bodyTopP4, uint[] color)
        {
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyBottomP1.Clone(), bodyBottomP2.Clone(), bodyBottomP3.Clone(), bodyBottomP4.Clone() }, ARGB = color });
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyTopP1.Clone(), bodyTopP2.Clone(), bodyTopP3.Clone(), bodyTopP4.Clone() }, ARGB = color });
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyBottomP1.Clone(), bodyBottomP2.Clone(), bodyTopP2.Clone(), bodyTopP1.Clone() }, ARGB = color });
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyBottomP2.Clone(), bodyBottomP3.Clone(), bodyTopP3.Clone(), bodyTopP2.Clone() }, ARGB = color });
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyBottomP3.Clone(), bodyTopP3.Clone(), bodyTopP4.Clone(), bodyBottomP4.Clone() }, ARGB = color });
            Polygons.Add(new FmosPolygon { Points = new System.Collections.Generic.List<GeoPoint> { bodyBottomP1.Clone(), bodyTopP1.Clone(), bodyTopP4.Clone(), bodyBottomP4.Clone() }, ARGB = color });
        }
             
        private void DrawScreen(GeoPoint xDir,GeoPoint origin, GeoPoint ydir)
        {
            // XV and YV are unit vectors along the face edges from origin. The 0.120 by 0.240
            // rectangle is reduced to its components along them and moved to the midpoint of xDir
            // and ydir plus 0.005 along XV × YV. For the -y face XV is (1,0,0) and YV is mostly
            // vertical, so the y half-width 0.120 shrinks to about 0.034; the normal has a -y
            // component.
            GeoPoint XV =xDir- origin;
            GeoPoint YV = ydir-origin;
            XYZ center = Center(new XYZ[] {xDir,ydir });
            XV = XV / XV.Lenght();
            YV = YV / YV.Lenght();
            XYZ bp1 = new GeoPoint(0.060, 0.120, 0);
            XYZ bp2 = new GeoPoint(0.060, -0.120, 0);
            XYZ bp3 = new GeoPoint(-0.060, -0.120, 0);
            XYZ bp4 = new GeoPoint(-0.060, 0.120, 0);
            var norm = XV.CrossProduct(YV);
            norm = norm / norm.Lenght() * 0.005;
            bp1 = Project(bp1, XV, YV).Move(center + norm);
            bp2 = Project(bp2, XV, YV).Move(center+ norm) ;
            bp3 = Project(bp3, XV, YV).Move(center+ norm);
            bp4 = Project(bp4, XV, YV).Move(center+ norm);
            Polygons.Add(new FmosPolygon {   Points = new System.Collections.Generic.List<GeoPoint> {new GeoPoint(bp1), new GeoPoint(bp2), new GeoPoint(bp3), new GeoPoint(bp4) }
            , ARGB= new uint[] {0xFF,0x00,0xFF,0xFF } });
        }
        public new FmosTotalStation Move(double dx, double dy, double dz)
        {
            return this.Move<FmosTotalStation>(new XYZ(dx, dy, dz));
        }

        XYZ Center(params XYZ[] geoPoints)
        {
            // Component-wise mean; LINQ Average throws on an empty array.
            return new XYZ(geoPoints.Average(t=>t.X), geoPoints.Average(t=>t.Y),geoPoints.Average(t => t.Z));
        }

        public void AddCuboid(XYZ center, double lenght, double width, double height, uint[] color)
        {
            // lenght runs along y and width along x, both centered on center, while height rises
            // from center.Z, so center is the middle of the bottom face.
            var a = new GeoPoint(center.X + width / 2, center.Y + lenght / 2, center.Z);
            var b = new GeoPoint(center.X + width / 2, center.Y + -lenght / 2, center.Z);
            var c = new GeoPoint(center.X + -width / 2, center.Y + -lenght / 2, center.Z);
            var d = new GeoPoint(center.X + -width / 2, center.Y + lenght / 2, center.Z);
            var a1 = new GeoPoint(center.X + width / 2, center.Y + lenght / 2, center.Z + height);
            var b1 = new GeoPoint(center.X + width / 2, center.Y + -lenght / 2, center.Z + height);
            var c1 = new GeoPoint(center.X + -width / 2, center.Y + -lenght / 2, center.Z + height);
            var d1 = new GeoPoint(center.X + -width / 2, center.Y + lenght / 2, center.Z + height);

            drawCube(a, b, c, d, a1, b1, c1, d1, color);
        }
        public new FmosTotalStation Rotate(XYZ basePoint, XYZ vector)
        {
            return this.Rotate<FmosTotalStation>(basePoint, vector);
        }

        /// <summary>
        /// 向量的投影
        /// </summary>
        /// <param name="designPoint"></param>
        /// <param name="xVector"></param>
        /// <param name="yVector"></param>
        /// <returns></returns>
        private XYZ Project(XYZ designPoint, XYZ xVector, XYZ yVector)
        {
            // Keeps only the dot-product components along the two vectors. This is the orthogonal
            // projection onto their plane when they are orthogonal unit vectors, as in both
            // DrawScreen calls.
            double x = designPoint.DotProduct(xVector);
            double y = designPoint.DotProduct(yVector);
            return xVector * x + yVector * y;
        }
    }
}
