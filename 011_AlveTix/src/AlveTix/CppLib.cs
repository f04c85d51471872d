/*
 * Managed entry points to the native CppLib.dll, bound with the Cdecl convention, for opening,
 * reading, writing, clearing and closing serial ports and for a CRC over a byte buffer. Only
 * InitialCom holds managed logic. It turns the Parity and StopBits enums into the byte codes that
 * the native initialCom takes.
 */
using AlveTix.GalrerenComunication;
using System.Runtime.InteropServices;

namespace AlveTix
{
    /// <summary>
    /// Each extern binds by name to an export of CppLib.dll; the pointer-taking ones need an unsafe
    /// context and a pinned buffer from the caller, and the count passed must not exceed that
    /// buffer.
    /// </summary>
    public static class CPPLib
    {



        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="comNum"></param>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void closeCom(int comNum);

        /// <summary>
        /// 初始化IMUCOM
        /// </summary>
        /// <param name="comNum"></param>
        /// <param name="baudrate"></param>
        /// <returns></returns>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool initialIMUCom(int comNum, int baudrate, int bufferSize);


        /// <summary>
        /// 初始化Com
        /// </summary>
        /// <param name="portNum">端口号</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">奇偶校验</param>
        /// <param name="databit">数据位</param>
        /// <param name="stopbit">停止位</param>
        /// <param name="bufferSize">缓存区字节大小</param>
        /// <returns></returns>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool initialCom(int portNum, int baudrate, byte parity, byte databit, byte stopbit, int bufferSize);


        /// <summary>
        /// StopBits.One maps to 0, OnePointFive to 1 and Two to 2; Parity is passed as its
        /// underlying enum number, and databit is narrowed to a byte.
        /// </summary>
        public static bool InitialCom(int portNum, int baudrate, Parity parity, int databit, StopBits stopbit, int bufferSize)
        {
            // Starts at 0, so any StopBits value not matched in the switch is sent with the same
            // code as One.
            byte stopBitCode = 0;
            switch (stopbit)
            {
                case StopBits.One:
                    stopBitCode = 0;
                    break;
                case StopBits.Two:
                    stopBitCode = 2;
                    break;
                case StopBits.OnePointFive:
                    stopBitCode = 1;
                    break;

            }
            return initialCom(portNum, baudrate, (byte)parity, (byte)databit, stopBitCode, bufferSize);
        }


        /// <summary>
        /// 进行写入操作
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe ulong writeCom(byte* bytes, int count);

        /// <summary>
        /// 进行读取操作
        /// </summary>
        /// <param name="comNum"></param>
        /// <param name="buf"></param>
        /// <param name="readCount"></param>
        /// <returns></returns>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int readFromCom(int comNum, byte* buf, int offset, ulong readCount);


        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="comNum"></param>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void clearComBuff(int comNum);




        /// <summary>
        /// 通过CRC-16校验计算校验码
        /// </summary>
        /// <param name="pBuffer">二进制数据指针</param>
        /// <param name="bufferSize">二进制数据大小</param>
        /// <returns></returns>
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe ushort calcCRC(byte* pBuffer, ushort bufferSize);
    }






}
