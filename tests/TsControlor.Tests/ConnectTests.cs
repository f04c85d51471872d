using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using QuariLor;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    public class ConnectTests : StandInTest
    {
        [Fact(Timeout = 30000)]
        public async Task StartAndInitialTs_ReadsIdAndSetsUpTheInstrument()
        {
            // The connection must exist before InitialTs, which sends its queries over it.
            await ConnectAsync();
            var res = await Ts.InitialTs();
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.Equal("654321", Ts.InstrumentID);
            // The received commands are copied with ToList so traffic arriving later cannot change
            // the list during the asserts.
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

        /// <summary>The program's connection BLL is abstract (008 derives its own); this one makes a manager per connect.</summary>
        class TestConnectionBLL : BaseConnectionBLL
        {
            /// <summary>
            /// Created keeps every manager CreateTs built, including the one from the failed
            /// attempt, so finally can stop each of them.
            /// </summary>
            public readonly List<TSComunicationManager> Created = new List<TSComunicationManager>();
            protected override void GetInstrumentsList() { }
            protected override void SetNewTsConnectCallBack(TSComunicationManager newTs) { }
            protected override Task TestConnection(TSComunicationManager Ts) => Task.CompletedTask;
            public override CommonExecuteResult<TSComunicationManager> GetConnectedTs(BaseInstrument baseInstrument) => new CommonExecuteResult<TSComunicationManager>();
            protected override CommonExecuteResult<TSComunicationManager> CreateTs(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo)
            {
                // The manager is a TestTs for the given instrument, so the BLL works with the
                // test's station setup.
                var ts = new TestTs(instrument);
                Created.Add(ts);
                return new CommonExecuteResult<TSComunicationManager>(ts);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task CreateOrActiveTs_ConnectsAgainAfterAConnectCallbackThrew()
        {
            var bll = new TestConnectionBLL();
            try
            {
                bll.TsConnnectEvent = ts => throw new InvalidOperationException("connect callback");
                // The first attempt must let the callback's InvalidOperationException escape to
                // the caller.
                await Assert.ThrowsAsync<InvalidOperationException>(() => bll.CreateOrActiveTsAsync(Ts.Instrument, null));

                bll.TsConnnectEvent = null;
                // With the callback cleared, a second attempt on the same instrument must succeed,
                // so the failed attempt must not block a later one.
                var res = await bll.CreateOrActiveTsAsync(Ts.Instrument, null);
                Assert.True(res.IsSuccess, res.ErrorMessage);
            }
            finally
            {
                bll.Created.ForEach(t => t.Stop());
            }
        }
    }
}
