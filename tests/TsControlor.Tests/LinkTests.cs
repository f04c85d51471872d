/*
 * Checks that serial and Bluetooth links fail at Start, leave IsConnected false and can still be
 * stopped when the port, the device or the radio is missing. BluetoothTs exists only to reach the
 * TSComunicationManager constructor that takes a BluetoothDeviceInfo.
 */
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using TsControl.Model;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>Serial and Bluetooth links fail as they do on a machine without the device.</summary>
    public class LinkTests
    {
        [Fact]
        public void SerialPortThatDoesNotExist_FailsToStart()
        {
            // COM97 is a port name the test expects not to exist; Start must return a failed
            // result rather than throw.
            var ts = new TestTs(new BaseInstrument { InstrumentType = InstrumentType.LeicaTSTM50, Connect_METHOD = ConnectMethod.COM, COM = "COM97" });
            var res = ts.Start();
            Assert.False(res.IsSuccess);
            Assert.False(ts.IsConnected);
            ts.Stop();
        }

        [Fact]
        public void Bluetooth_WithoutADevice_IsRefused_AndWithoutARadio_FailsToConnect()
        {
            // An instrument set to Bluetooth but given no device info is refused at Start.
            var none = new TestTs(new BaseInstrument { InstrumentType = InstrumentType.LeicaTSTM50, Connect_METHOD = ConnectMethod.Bluetooth });
            Assert.False(none.Start().IsSuccess);
            none.Stop();

            // Here a device is built from a fixed address with no radio behind it, so the connect
            // itself must fail.
            var device = new BluetoothDeviceInfo(new BluetoothAddress(0x001122334455L)) { DeviceName = "TS" };
            var ts = new BluetoothTs(new BaseInstrument { InstrumentType = InstrumentType.LeicaTSTM50, Connect_METHOD = ConnectMethod.Bluetooth }, device);
            var res = ts.Start();
            Assert.False(res.IsSuccess);
            Assert.False(ts.IsConnected);
            ts.Stop();
        }

        class BluetoothTs : TsControlor.Manager.TSComunicationManager
        {
            public BluetoothTs(BaseInstrument instrument, BluetoothDeviceInfo device) : base(instrument, device)
            {
            }
        }
    }
}
