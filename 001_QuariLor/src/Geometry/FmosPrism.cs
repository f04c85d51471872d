/*
 * Builds a fixed group of cylinders and one pipe in the group's local frame. At height PrismHeight
 * sits a colored disc with a metal backing and a ring around it, set on a stepped vertical pole
 * that reaches down to z = 0. DeepClone and Move delegate to the group's generic helpers and then
 * give the result its own copy of prismColor.
 */
using System;
namespace QuariLor.Geometry
{
    public class FmosPrism : FmosGeometryGroup
    {
        /// <summary>
        /// Thickness step: the disc spans y from h to -h, and the backing and ring extend in
        /// multiples of h.
        /// </summary>
        const double h = 0.010d;
        public const double PrismRadius = 0.035;
        const double levelR = 0.010;
        const double levelLenght = 0.200;
        public const double PrismHeight = 0.255;
        public const double PrismTotalHeight=0.455+0.090;

        public static void SetMetelColor(uint[] color)
        {
            // Replaces the shared static reference, so only prisms constructed afterwards pick up
            // the new color; existing prisms keep the old array.
            metelColor = color;
        }
        /// <summary>
        /// A single array shared by reference by the metal parts of every prism built while it is
        /// current. Writing into one of its entries recolors all of those parts at once.
        /// </summary>
        static uint[] metelColor = new uint[] { 0xFF, 0xC0, 0xC0, 0xC0 };
        uint[] prismColor= new uint[] { 0xFF, 0xFF, 0x00, 0x00 };
        System.Collections.Generic.List<FmosCylinder> metals = new System.Collections.Generic.List<FmosCylinder>();
        public FmosPrism()
        {
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, h, PrismHeight), P2 = new GeoPoint(0, -h, PrismHeight), Radius = PrismRadius, ARGB = prismColor });

            Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, h, PrismHeight), P2 = new GeoPoint(0, h*2, PrismHeight), Radius = PrismRadius,  ARGB = metelColor });

            // Hollow ring from y = 2h to y = -3h, with outer radius 0.045 and inner radius 0.035,
            // so it wraps both the disc and its backing.
            Pipes.Add(new FmosPipe { P1 = new GeoPoint(0, h * 2, PrismHeight), P2 = new GeoPoint(0, -h * 3, PrismHeight)  , ARGB = metelColor, R= PrismRadius + h, InnerR= PrismRadius });

            // Pole segments from top to bottom: z 0.220 to 0.020 at radius 0.010, then 0.020 to
            // 0.010 at radius 0.030, then 0.010 to 0 at radius 0.060.
            this.Cylinders.Add(new FmosCylinder { P1 = new GeoPoint(0, 0, 0.220), P2 = new GeoPoint(0,0, 0.220 - levelLenght), Radius = levelR,  ARGB = metelColor });
            Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(0, 0, 0.220 - levelLenght), P2 = new GeoPoint(0, 0, 0.220 - levelLenght - h), Radius = 0.030, ARGB = metelColor });
            Cylinders.Add(new FmosCylinder() { P1 = new GeoPoint(0, 0, 0.220 - levelLenght - h), P2 = new GeoPoint(0, 0, 0.000), Radius = 0.060, ARGB = metelColor });
        }
        new public FmosPrism DeepClone()
        {
            var model = this.DeepClone<FmosPrism>();
            setCloneProperties(model);
            return model;
        }

        private void setCloneProperties(FmosPrism clone)
        {
            // Only prismColor is re-created here, as a new four-entry array filled from this
            // instance.
            clone.prismColor = new uint[4];
            Array.Copy(this.prismColor, clone.prismColor, 4);
        }

        new public FmosPrism Move(double dx, double dy, double dz)
        {
            var model = this.Move<FmosPrism>(new XYZ(dx, dy, dz));
            setCloneProperties(model);
            return model;
        }
        public new FmosPrism Move(XYZ dxyz)
        {
            var model = this.Move<FmosPrism>(dxyz);
            setCloneProperties(model);
            return model;
        }
        public new FmosPrism Rotate(XYZ basePoint, XYZ vector)
        {
            return this.Rotate<FmosPrism>(basePoint, vector);
        }
    }
}
