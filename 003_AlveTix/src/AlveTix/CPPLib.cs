/*
 * Declares entry points into the native CppLib.dll for opening, reading, writing, clearing and
 * closing serial ports, and for a CRC over a raw byte buffer. Every import uses the Cdecl
 * convention. The pointer-taking ones are unsafe, so callers must pass pinned or stack-allocated
 * memory. InitialCom is the managed entry that turns the Parity and StopBits enums into the bytes
 * initialCom expects.
 */
using AlveTix.GalrerenComunication;
using System.Runtime.InteropServices;


namespace AlveTix
{
    /// <summary>
    /// dll库
    /// </summary>
    public static class CPPLib
    {
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void closeCom(int comNum);

        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool initialIMUCom(int comNum, int baudrate, int bufferSize);

        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool initialCom(int portNum, int baudrate, byte parity, byte databit, byte stopbit, int bufferSize);
        public static bool InitialCom(int portNum, int baudrate, Parity parity, int databit, StopBits stopbit, int bufferSize)
        {
            // Stop bits are recoded rather than cast: One becomes 0, OnePointFive becomes 1 and
            // Two becomes 2. Any other value, such as None, stays 0.
            byte stopbit_ = 0;
            switch (stopbit)
            {
                case StopBits.One:
                    stopbit_ = 0;
                    break;
                case StopBits.Two:
                    stopbit_ = 2;
                    break;
                case StopBits.OnePointFive:
                    stopbit_ = 1;
                    break;
            }
            // Parity and data bits are cast straight to byte, so the enum's numeric value is
            // passed unchanged.
            return initialCom(portNum, baudrate, (byte)parity, (byte)databit, stopbit_, bufferSize);
        }
        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe ulong writeCom(byte* bytes, int count);

        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int readFromCom(int comNum, byte* buf, int offset, ulong readCount);

        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void clearComBuff(int comNum);

        [DllImport("CppLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe ushort calcCRC(byte* pBuffer, ushort bufferSize);
    }
}
