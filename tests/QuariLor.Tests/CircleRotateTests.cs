/*
 * Checks that rotating a circle, alone or inside a group, turns both its normal and origin, while
 * moving or converting it between parallel-axis systems leaves its normal unchanged.
 */
using System;
using QuariLor.Geometry;
using Xunit;

namespace QuariLor.Tests
{
    public class CircleRotateTests
    {
        [Fact]
        public void RotatedCircleTurnsItsNormal()
        {
            // normal (0,0,1) turned 90° about the X axis through (5,5,5), alone and inside a group
            var circle = new FmosCircle { Origin = new GeoPoint(1, 2, 3), Normal = new XYZ(0, 0, 1), Radius = 2 };
            var group = new FmosGeometryGroup();
            group.Circles.Add(circle);
            var axis = new XYZ(Math.PI / 2, 0, 0);
            // Each pass checks one path, the lone rotation or the group one; both must give the
            // same circle.
            foreach (var turned in new[] { circle.Rotate(new XYZ(5, 5, 5), axis), group.Rotate<FmosGeometryGroup>(new XYZ(5, 5, 5), axis).Circles[0] })
            {
                // A +90° turn about X maps (y,z) to (-z,y), so (0,0,1) becomes (0,-1,0).
                Assert.Equal(0, turned.Normal.X, 9);
                Assert.Equal(-1, turned.Normal.Y, 9);
                Assert.Equal(0, turned.Normal.Z, 9);
                // The origin sits at (-4,-3,-2) from the pivot; (y,z) = (-3,-2) turns to (2,-3),
                // giving Y = 5+2 = 7 and Z = 5-3 = 2.
                Assert.Equal(7, turned.Origin.Y, 9);
                Assert.Equal(2, turned.Origin.Z, 9);
            }
        }

        [Fact]
        public void MovedOrConvertedCircleKeepsItsNormal()
        {
            // normal (0,0,1), moved by (5,5,5) inside a group, and taken into a system whose origin
            // lies at (10,20,30) with the same axes
            var circle = new FmosCircle { Origin = new GeoPoint(1, 2, 3), Normal = new XYZ(0, 0, 1), Radius = 2 };
            var group = new FmosGeometryGroup();
            group.Circles.Add(circle);
            var world = new TMOSCoorsSys(new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));
            var shifted = new TMOSCoorsSys(new XYZ(10, 20, 30), new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));
            // The three results differ from the circle only by a shift of origin, so none may
            // change the normal.
            foreach (var moved in new[] { group.Move(new XYZ(5, 5, 5)).Circles[0], circle.Convert(world, shifted), circle.GetLocalCoord(shifted) })
            {
                Assert.Equal(0, moved.Normal.X, 9);
                Assert.Equal(0, moved.Normal.Y, 9);
                Assert.Equal(1, moved.Normal.Z, 9);
            }
        }
    }
}
