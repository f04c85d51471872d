using QuariLor.CoorConvert;
using Xunit;

namespace QuariLor.Tests
{
    /// <summary>The Gauss projection off the central meridian.</summary>
    public class GaussEccentricityTests
    {
        [Fact]
        public void Gauss_projection_3_degrees_off_the_central_meridian_matches_a_transverse_mercator()
        {
            // (120°, 40°) on WGS84, central meridian 117°: pyproj tmerc gives E 756202.1288, N 4433842.5939
            var g = GaussConvert.GaussCal(120, 40, 117);
            Assert.Equal(756202.1288, g[0], 3);
            Assert.Equal(4433842.5939, g[1], 3);
        }

        [Fact]
        public void Central_meridian_of_the_zone_holding_a_longitude()
        {
            // 6° zone 21 spans 120°-126°; the 3° zone around 120° spans 118.5°-121.5°.
            Assert.Equal(123, GaussConvert.Getlongitude0(121, 6));
            Assert.Equal(120, GaussConvert.Getlongitude0(119, 3));
        }
    }
}
