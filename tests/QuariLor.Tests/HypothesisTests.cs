using QuariLor.HypothesisTest;
using Xunit;

namespace QuariLor.Tests
{
    public class HypothesisTests
    {
        [Fact]
        public void StudentT_TwoSidedCriticalValueAndDecision()
        {
            // t(0.975, 10) = 2.228 from the table.
            Assert.Equal(2.228, StudentT_.GetTValue(10, 0.025), 3);
            // Mean 10.0 with spread 0.1 against 10.0: no significant difference; against 9.0: significant.
            var values = new[] { 9.9, 10.0, 10.1, 9.95, 10.05 };
            Assert.False(StudentT_.IsDifferenceObvious(0.05, 10.0, values));
            Assert.True(StudentT_.IsDifferenceObvious(0.05, 9.0, values));
        }
    }
}
