/*
 * Checks that HeatMapHelper.GetRgb blends linearly between neighbouring colour stops on both sides
 * of zero.
 */
using AlveTix.Image;
using Xunit;

namespace AlveTix.Tests
{
    public class HeatMapColourTests
    {
        [Fact]
        public void ColoursBlendAcrossTheBandAboveOneStep()
        {
            // four colours, one step 0.25: from 0.25 to 0.5 the base colour (39,255,114) turns into GreenYellow (173,255,47)
            var helper = new HeatMapHelper();
            var rgb = new double[3];
            // 0.375 is halfway from 0.25 to 0.5, so each channel is the mean: (39+173)/2 = 106 and
            // (114+47)/2 = 80.5.
            HeatMapHelper.GetRgb(0.375, helper.NegativeColors, helper.PositiveColors, ref rgb);
            Assert.Equal(new[] { 106.0, 255.0, 80.5 }, rgb);
            HeatMapHelper.GetRgb(-0.375, helper.NegativeColors, helper.PositiveColors, ref rgb);
            Assert.Equal(new[] { 40.5, 255.0, 143.0 }, rgb);
        }
    }
}
