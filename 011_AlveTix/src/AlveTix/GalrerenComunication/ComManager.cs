/*
 * Wraps a SerialPort as a PortStatusManager. It configures the port when constructed and opens it
 * in Start. When IsUseIOThread is set, the DataReceived event pushes incoming bytes to
 * risNewBytesReceive; otherwise callers pull them through Read. WriteBytes writes in chunks no
 * larger than the port's write buffer. A non-timeout I/O failure goes through disposeSp, which
 * detaches the handler, closes the port and sets SP to null, and then through risOnIOError, which
 * reports only the first failure. Most members check SP for null, and that is how they learn the
 * port is gone; Stop reaches the same state on purpose.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 串口都有关掉才提示
    /// </summary>
    public class ComManager : PortStatusManager, IComManager
    {
        /// <summary>
        /// Set only by Stop; disposeSp on an I/O error leaves it false.
        /// </summary>
        private bool haveDisposed;
        private bool haveRisWriteError = false;
        public event Action<IComManager, Exception> OnIOError;
        /// <summary>
        /// Raises OnIOError only for the first error of this instance, because the shown code never
        /// resets haveRisWriteError.
        /// </summary>
        private void risOnIOError(Exception ex)
        {
            if (haveRisWriteError)
                return;
            haveRisWriteError = true;
            if (OnIOError != null)
            {
                OnIOError(this, ex);
            }
        }


        /// <summary>
        /// Parity and StopBits are carried over by enum name, from the IComParam types to the
        /// System.IO.Ports types, through ToString and Enum.TryParse.
        /// </summary>
        public ComManager(IComParam ConnArgs)
        {

            System.IO.Ports.Parity parity = System.IO.Ports.Parity.Even;
            Enum.TryParse(ConnArgs.Parity.ToString(), out parity);
            System.IO.Ports.StopBits stopBits = System.IO.Ports.StopBits.One;
            Enum.TryParse(ConnArgs.StopBits.ToString(), out stopBits);
            initial(ConnArgs.COM, ConnArgs.BaudRate, parity, ConnArgs.DataBits, stopBits);
        }
        public ComManager(string COM, int BaudRate=9600, System.IO.Ports.Parity Parity= System.IO.Ports.Parity.None, int DataBits = 8, System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One)
        {
            initial(COM,  BaudRate,  Parity,  DataBits,StopBits);
        }

        private  void initial(string COM, int BaudRate, System.IO.Ports.Parity Parity, int DataBits, System.IO.Ports.StopBits StopBits)
        {
            SP = new SerialPort();
            SP.PortName = COM;
            SP.BaudRate = BaudRate;
            SP.Parity = Parity;
            SP.DataBits = DataBits;
            SP.StopBits = StopBits;

            // A write blocked for 2000 ms throws TimeoutException, which WriteBytes reports
            // without closing the port.
            SP.WriteTimeout = 2000;

            InterfaceInfo = COM;


            SP.DataReceived += new SerialDataReceivedEventHandler(SP_DataReceived);

            //高速设备
            if (BaudRate == 921600|| BaudRate == 460800)
            {
                SP.ReadBufferSize = 1048576;
             }
            State = "等待串口响应...";
            StateCode = ReceiverState.WaittingForComDevice;
        }

        private SerialPort SP { get; set; }
        /// <summary>
        /// 读取缓冲区
        /// </summary>  
        private readonly byte[] buffer = new byte[10240];
        /// <summary>
        /// Runs on the port's event thread. It returns when the port is closed or disposed, or when
        /// callers read through Read instead.
        /// </summary>
        private void SP_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!IsUseIOThread)
            {
                return;
            }
            SerialPort sp = SP;
            if (sp != null && !sp.IsOpen)
            {
                return ;
            }
            if(haveDisposed)
            {
                return ;
            }
            int readCount = 0;
            try
            {
                // Reads at most 10240 bytes, the size of the shared buffer; any excess stays in
                // the port's input buffer.
                int bufferLength = Math.Min(sp.BytesToRead, buffer.Length);
                readCount = sp.Read(buffer, 0, bufferLength);
            }
            catch (Exception ex)
            {
                disposeSp();
                risOnIOError(ex);
                if (!haveDisposed)
                {
                    risMsgBroadCast("读取串口数据失败", false);
                    risMsgBroadCast(ex.Message + "，WriteBytes()", true);
                }

                return;
            }
            if (readCount == 0)//无数据
            {
                return;
            }
            // The handler is awaited synchronously, so this call returns only after the bytes in
            // the shared buffer have been handed off.
            risNewBytesReceive(this.buffer, readCount).Wait();
        }

        /// <summary>
        /// Splits the write into WriteBufferSize chunks. With a 2048-byte buffer and count 5000,
        /// the loop writes 0–2047 and 2048–4095, then the rest writes the last 904 bytes. With
        /// count 4096, the loop writes one chunk and the rest writes 2048.
        /// </summary>
        public override CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            SerialPort sp = SP;
            if (sp == null)
            {
                return new CommonExecuteResult( new Exception("串口未打开"));
            }
            try
            {
                int offset = 0;
                while (offset + sp.WriteBufferSize < count)
                {
                    sp.Write(Content, offset, sp.WriteBufferSize);
                    offset = offset + sp.WriteBufferSize;
                }
                int rest = count - offset;
                if (rest > 0)
                {
                    sp.Write(Content, offset, rest);
                }
               
                return CommonExecuteResult.Success;

            }
            catch (TimeoutException ex)
            {
                risMsgBroadCast(string.Format("串口发送超时", ex.Message), false);
                return new CommonExecuteResult(ex);
            }
            catch(Exception ex)
            {
                // Any other failure closes the port for good and reports it through OnIOError.
                disposeSp();
                risOnIOError(ex);
                risMsgBroadCast(string.Format("{0}，WriteBytes()", ex.Message), true);
                return new CommonExecuteResult(ex);
            }
        }


        /// <summary>
        /// Idempotent through haveStarted. It fails without opening when SP is null or its name is
        /// not among the system's port names, which is always the case after Stop because disposeSp
        /// nulls SP.
        /// </summary>
        public override CommonExecuteResult Start()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (haveStarted)
            {
                res.IsSuccess = true;
                return res;
            }
            if (!IsComExist)
            {
                res.InnerException = new Exception("串口不存在");
                return res;
            }
            SerialPort sp = SP;
            if (sp == null)
            {
                res.InnerException = new Exception("串口未打开");
                return res;
            }
            try
            {
                sp.Open();
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                res.InnerException = ex;
                // A failed Open closes and disposes the port, and the error is also kept in
                // LastError.
                try
                {
                    sp.Close();
                    sp.Dispose();
                }
                catch { }
                return res;
            }
            haveStarted = true;
          
            

            if (sp != null && sp.IsOpen)
            {
                InterfaceInfo = sp.PortName;
                // Stale bytes already waiting in the driver are discarded before listening starts,
                // and the ready event is awaited synchronously before Start returns.
                sp.ReadExisting();
                sp.DataReceived += new SerialDataReceivedEventHandler(SP_DataReceived);
                risMsgBroadCast("开始监听" + sp.PortName, false);
                risReadyForConnetInstrEvent(this).Wait();
            }
            res.IsSuccess = true;
            return res;

        }
        /// <summary>
        /// One-shot: later calls return at once, and Start cannot reopen the port because SP is
        /// null afterwards.
        /// </summary>
        public override void Stop()
        {
            if (haveDisposed)
                return;
            haveStarted = false;
            haveDisposed = true;
            risMsgBroadCast("关闭串口：" +InterfaceInfo, false);
            disposeSp();
        }
        
        /// <summary>
        /// Detaches the handler before closing so no event arrives for a port being torn down, and
        /// nulls SP so every member that checks it stops using the port.
        /// </summary>
        private void disposeSp()
        {
            SerialPort sp = SP;
             if(sp ==null)
                return;
            sp.DataReceived -= new SerialDataReceivedEventHandler(SP_DataReceived);
            try
            {
                sp.Close();
                sp.Dispose();
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message, true);
            }
            SP = null;
        }
        /// <summary>
        /// 串口是否存在
        /// </summary>
        public bool IsComExist
        {
            // Returns false when SP is null. Apart from that it compares the configured name with
            // SerialPort.GetPortNames and broadcasts a message when the name is missing, so
            // reading this property can have a side effect.
            get
            {
                List<string> portNames = SerialPort.GetPortNames().ToList();
                SerialPort sp = SP;
                if (sp == null)
                    return false;
                if (!portNames.Contains(sp.PortName))
                {
                    risMsgBroadCast("所选串口不存在", false);
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Discards whatever input is pending in the port's buffer; errors are only broadcast.
        /// </summary>
        public void CleanSpBuffer()
        {
            if (SP != null)
                try
                {
                    SP.ReadExisting();

                }
                catch (Exception ex)
                {
                    risMsgBroadCast(ex.Message, true);
                }
        }



        public override void ClearAllEventBinding()
        {
            // OnIOError is declared in this class, so it is cleared here along with the base
            // bindings.
            base.ClearAllEventBinding();
            OnIOError = null;
        }
        private static Exception SpClosedException = new Exception("串口已关闭");


        /// <summary>
        /// Synchronous pull from the base stream. It returns -1 when SP is null, on a read timeout
        /// (port kept open) or on any other error (port closed and OnIOError raised).
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if(SP==null)
            {
                return -1;
            }
            try
            {
                return SP.BaseStream.Read(buffer, offset, count);
              }
            catch (TimeoutException)
            {
                return -1;
            }
            catch (Exception ex)
            {
                disposeSp();
                risOnIOError(ex);
                risMsgBroadCast("读取串口数据失败", false);
                risMsgBroadCast(ex.Message + "，WriteBytes()", true);

                return -1;
            }
        }


        /// <summary>
        /// 查看物理
        /// </summary>
        /// <param name="hardType">Win32...</param>
        /// <param name="propKey"></param>
        /// <returns></returns>
        public static string[] MulGetHardwareInfo(HardwareEnum hardType, string propKey = "Name")
         {

            // Runs a WMI query against the class named by hardType and keeps only values of
            // propKey that contain "COM".
            var strs = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var hardInfos = searcher.Get();  //Win32_PnPEntity

                    foreach (var hardInfo in hardInfos)
                    {
                        // A missing property makes Value null, and ToString then throws; the catch
                        // below turns that, like any other error, into a null result instead of an
                        // empty array.
                        if (hardInfo.Properties[propKey].Value.ToString().Contains("COM"))
                        {
                            strs.Add(hardInfo.Properties[propKey].Value.ToString());
                            //串口名字有Com而已
                        }
                    }
                    searcher.Dispose();
                }

                return strs.ToArray();
            }
            catch 
            {
                return null;
            }
            finally
            {
                strs = null;
            }
        }
    }
}
