using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace TsControlor.Tests
{
    public class ConnectTests : StandInTest
    {
        [Fact(Timeout = 30000)]
        public async Task StartAndInitialTs_ReadsIdAndSetsUpTheInstrument()
        {
            await ConnectAsync();
            var res = await Ts.InitialTs();
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.Equal("654321", Ts.InstrumentID);
            var sent = Station.Received.ToList();
            Assert.Contains("%R1Q,9030:", sent);
            Assert.Contains("%R1Q,1004:0", sent);
            Assert.Contains("%R1Q,18005:1", sent);
            Assert.Contains("%R1Q,2006:1", sent);
            Assert.Contains("%R1Q,2020:2", sent);
            Assert.True(Station.AtrOn);

            // the name is everything after the last comma of the answer, quotes included
            var name = await Ts.GetInstrumentNameAsync().Start();
            Assert.Equal("\"TM50 0.5\"", name.Content);
        }
    }
}
