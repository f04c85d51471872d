/*
 * Checks that a resection reports a changed station when a target's new slope distance does not
 * match its stored reading. HistoryResectionBLL serves past readings from a dictionary keyed by
 * point name. The test fills that dictionary, registers two targets, measures the first entry of
 * SearchDates on the connected instrument, and then inspects the averaged distance and the error
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using QuariLor.TraverseNet;
using TsControlor.BLL;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>The program's resection BLL is abstract (008 derives its own with stored readings); this one keeps them in a dictionary.</summary>
    class HistoryResectionBLL : BaseResectionBLL<BaseCsPoint>
    {
        /// <summary>
        /// Keyed by POINT_NAME. Adding an entry for a name replaces any earlier reading for that
        /// name.
        /// </summary>
        public readonly Dictionary<string, SDdata> History = new Dictionary<string, SDdata>();

        protected override CommonExecuteResult<SDdata> GetTargetHistoryData(BaseCsPoint target)
        {
            // A name with no entry gives an empty CommonExecuteResult rather than throwing.
            return History.TryGetValue(target.POINT_NAME, out SDdata sd) ? new CommonExecuteResult<SDdata>(sd) : new CommonExecuteResult<SDdata>();
        }

        /// <summary>
        /// This always returns an empty result, so no target is ever offered a reference station.
        /// </summary>
        protected override CommonExecuteResult<ICoordinate> GetReferSt(BaseCsPoint target)
        {
            return new CommonExecuteResult<ICoordinate>();
        }
    }

    public class ResectionTests : StandInTest
    {
        [Fact(Timeout = 60000)]
        public async Task OneMeasuredTarget_DoesNotPredictTheNextWhenItsDistanceMovedByDecimetres()
        {
            await ConnectAsync();
            Assert.True((await Ts.InitialTs()).IsSuccess);
            PointNearTarget(0);

            var bll = new HistoryResectionBLL { SelectCss = Ts };
            var a = new BaseCsPoint { POINT_NAME = "A", E = 30, N = 30, Z = 3.5 };
            var b = new BaseCsPoint { POINT_NAME = "B", E = -40, N = 10, Z = 2 };
            // the station stood 0.3 m farther from A when A and B were last measured (SdMatchRange is 10 cm)
            bll.History["A"] = new SDdata { Har = TargetAzimuth, Var = TargetZenith, SD = TargetSd + 0.3 };
            // B's reading is never compared, because only the first entry of SearchDates is
            // measured below.
            bll.History["B"] = new SDdata { Har = 284, Var = 89, SD = 41.3 };
            Assert.True(bll.AddResectionTarget(a, ReflectorDefine.L_MINI_PRISM).IsSuccess);
            Assert.True(bll.AddResectionTarget(b, ReflectorDefine.L_MINI_PRISM).IsSuccess);

            // The first entry's new average must equal TargetSd, while its stored reading is
            // TargetSd + 0.3. That 0.3 m gap is three times the match range, so the call fails
            // with the message checked below.
            var res = await bll.MeasureResectionTarget(Ts, bll.SearchDates.First());
            Assert.Equal(TargetSd, bll.SearchDates.First().dAvgSD, 3);
            Assert.False(res.IsSuccess);
            Assert.Contains("测站位置有变化", res.ErrorMessage);
        }
    }
}
