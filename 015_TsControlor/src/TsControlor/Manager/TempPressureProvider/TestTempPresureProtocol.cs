/*
 * Reports fixed readings for any input. getValue ignores its buffer and always returns pressure
 * 102400 and temperature 23, and ReadCmd is the ASCII bytes of the class name.
 */
using AlveTix.GalrerenComunication;
using System.Text;
using TsControlor.Model;
using TsControlor.CMD;
using QuariLor;

namespace TsControlor.Manager.TempPressureProvider
{
	public class TestTempPresureProtocol : BaseSensorProtocol<TempPressure>, ITempPresureProtocol
    {
        public byte[] ReadCmd => _ReadCmd;
        readonly byte[] _ReadCmd = Encoding.ASCII.GetBytes("TestTempPresureProtocol");
        public TestTempPresureProtocol():base()
        {
            Alias = QuariLor.FormatHelper.GetWord("Test");
            Name = "TestTempPresureProtocol";
        }
        protected override TempPressure getValue(byte[] buffers, int bufferCount)
        {

            return new TempPressure() { Pressure = 102400, Temperature = 23 };
        }
    }
}
