/*
 * Serial port receiver that forwards every operation to native CPPLib routines, keyed by the port
 * number parsed from the port name. The constructor only stores the settings; Start opens the
 * port, Read and Write pin the managed array for the native call, ClearReceiveBuff empties the
 * receive buffer, and Stop closes the port.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    using ReceiveFunc = Func<IDataReceiver, byte[], int, Task>;

    /// <summary>
    /// 串口通讯
    /// </summary>
    public class WinAPICom : IDataReceiver
    {
        private readonly string Com;
        private readonly int Baudrate;
        private readonly int ComNum;
        private readonly int ComBufferSize;
        private readonly System.IO.Ports.StopBits Stopbit;
        private readonly System.IO.Ports.Parity Parity;
        private readonly int Databit;

        public WinAPICom(string com, int baudrate,System.IO.Ports.Parity parity,int databit,System.IO.Ports.StopBits stopbit,int comBufferSize = 1024)
        {
            this.Com = com;
            this.Baudrate = baudrate;
            this.Parity = parity;
            this.Databit = databit;
            this.Stopbit = stopbit;
            ComBufferSize = comBufferSize;
            // "COM3" becomes "com3", then "3", then 3. Any name whose remainder is not a number
            // throws FormatException during construction.
            ComNum = Convert.ToInt32(com.ToLower().Replace(("com"), string.Empty));
        }
        public bool Start()
        {
            // The System.IO.Ports enums are cast to the library's Parity and StopBits types by
            // numeric value.
            return CPPLib.InitialCom(ComNum, Baudrate, (Parity)Parity, Databit, (StopBits)Stopbit, ComBufferSize);
        }

        /// <summary>
        /// 从串口读取
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            unsafe
            {
                // The pointer is to the start of the array, and offset and count are passed
                // separately to the native read.
                fixed(byte* bPtr = buffer)
                    return CPPLib.readFromCom(ComNum,bPtr, offset, (ulong)count);
            }
        }


        public void Stop()
        {
            CPPLib.closeCom(ComNum);
        }

        public void ClearReceiveBuff()
        {
            CPPLib.clearComBuff(ComNum);
        }

        public int Write(byte[] bytes, int count)
        {
            unsafe
            {
                // The array is pinned only for the length of the native call.
                fixed(byte* bPtr = bytes)
                    return (int)CPPLib.writeCom(bPtr, count);
            }           
        }


        public string InterfaceInfo { get; set; }

        public ReceiveFunc NewBytesReceive { get; set; }

        private static QuariLor.CommonExecuteResult WriteFailExecuteResult = new QuariLor.CommonExecuteResult(new Exception("写串口失败")); 



        public QuariLor.CommonExecuteResult WriteBytes(byte[] content, int contentLenght)
        {
            int writeCount = Write(content, contentLenght);
            // Any positive count means success, even a partial write: writing 10 bytes and getting
            // 4 back still returns Success.
            if (writeCount > 0)
                return QuariLor.CommonExecuteResult.Success;
            else
                return WriteFailExecuteResult;
        }

        public QuariLor.CommonExecuteResult WriteLine(string Input)
        {
            // Encodes the whole string as UTF-8 and sends exactly those bytes.
            var data = Encoding.UTF8.GetBytes(Input);
            return WriteBytes(data, data.Length);
        }




    }
}
