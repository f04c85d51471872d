/*
 * Rotates a circle by a rotation vector about a centre point, both on its own and as part of a
 * geometry group, and expects the same result from both paths.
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
            // The rotation vector (π/2, 0, 0) turns 90° about X. The origin's offset from (5,5,5)
            // is (-4,-3,-2), which becomes (-4,2,-3), so the origin lands at Y 7 and Z 2. The
            // normal (0,0,1) becomes (0,-1,0).
            var axis = new XYZ(Math.PI / 2, 0, 0);
            foreach (var turned in new[] { circle.Rotate(new XYZ(5, 5, 5), axis), group.Rotate<FmosGeometryGroup>(new XYZ(5, 5, 5), axis).Circles[0] })
            {
                Assert.Equal(0, turned.Normal.X, 9);
                Assert.Equal(-1, turned.Normal.Y, 9);
                Assert.Equal(0, turned.Normal.Z, 9);
                Assert.Equal(7, turned.Origin.Y, 9);
                Assert.Equal(2, turned.Origin.Z, 9);
            }
        }
    }
}
