using System.Collections.Generic;
using QuariLor.TraverseNet.Model;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>The round's target list and the check of its rounds, as the measuring job uses them.</summary>
    public class RoundTests
    {
        static BaseTMOSMeasurePoint Point(string name, double har) =>
            new BaseTMOSMeasurePoint { POINT_NAME = name, ExpectedLHar = har, ExpectedLVar = 90, ExpectedRHar = har + 180, ExpectedRVar = 270 };

        [Fact]
        public void Skip_InTheRoundMethod_GoesOnWithTheOtherPoints()
        {
            var list = new BaseMsPointList<BaseTMOSMeasurePoint> { Method = MsMethod.CH };
            list.Initial(new List<BaseTMOSMeasurePoint> { Point("A", 0), Point("B", 90), Point("C", 180) });
            // A face left fails and is skipped; B and C are measured before A is tried again
            Assert.True(list.Skip());
            var measured = new List<string> { list.CurrentTarget.PointName };
            while (list.Next())
                measured.Add(list.CurrentTarget.PointName);
            Assert.Equal(new[] { "B", "B", "C", "C", "A", "A", "A", "A" }, measured);
        }

        [Fact]
        public void MulChQuality_RecordsTheZeroAngleSpreadWhicheverRoundIsLarger()
        {
            // the second round reads 3.6" more than the first
            var chs = new List<BaseCh>
            {
                new BaseCh { POINT_NAME = "P", CH = 1, Azimuth = 30, dAvgSD = 50, dAvgVar = 90 },
                new BaseCh { POINT_NAME = "P", CH = 2, Azimuth = 30.001, dAvgSD = 50, dAvgVar = 90 },
            };
            var q = OverFlowChecker.OneStMulChQuailtyCheck(chs);
            Assert.Equal(3.6, q.MaxZeroAngleDiff, 6);
            Assert.Equal("P", q.MaxZeroAngleDiffPoint);
        }
    }
}
