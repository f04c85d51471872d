/*
 * Checks ComInfo's port list against the system's, and how ComManager behaves for a port name that
 * does not exist: it reports the port as missing, fails to start with the expected message, stays
 * in its waiting state, and refuses writes.
 */
using System.IO.Ports;
using System.Linq;
using AlveTix.GalrerenComunication;
using Xunit;

namespace AlveTix.Tests
{
    public class SerialTests
    {
        [Fact]
        public void PortsAreListedAndAMissingPortDoesNotOpen()
        {
            var listed = ComInfo.ListLocalComInfo(false).Select(t => t.Com).ToList();
            // The two lists are sorted first, so only their contents are compared, not their
            // order.
            Assert.Equal(SerialPort.GetPortNames().OrderBy(t => t), listed.OrderBy(t => t));

            var com = new ComManager(new ComParam { COM = "COM_NOT_THERE_77", BaudRate = 115200 });
            Assert.False(com.IsComExist);
            var res = com.Start();
            Assert.False(res.IsSuccess);
            Assert.Equal("串口不存在", res.ErrorMessage);
            Assert.Equal(ReceiverState.WaittingForComDevice, com.StateCode);
            Assert.False(com.WriteBytes(new byte[] { 1 }, 1).IsSuccess);
            com.Stop();
        }

        [Fact]
        public void AStoppedPortFailsToStartAgainWithoutAnException()
        {
            var com = new ComManager(new ComParam { COM = "COM_NOT_THERE_78", BaudRate = 9600 });
            // Stop before any Start must not throw, and a later Start still reports failure.
            com.Stop();
            Assert.False(com.Start().IsSuccess);
        }
    }
}
