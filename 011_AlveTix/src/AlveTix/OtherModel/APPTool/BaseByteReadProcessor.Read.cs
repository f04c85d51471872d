/*
 * Default byte source for the reader: it reads from DataReceiver when that receiver is a
 * WinAPICom.
 */
using AlveTix.GalrerenComunication;

namespace AlveTix.OtherModel.APPTool
{
    public abstract partial class BaseByteReadProcessor<T>
    {
        /// <summary>
        /// 默认的字节读取：从数据接收器（可按需读取的串口WinAPICom）读入缓冲区，返回读到的字节数
        /// </summary>
        private int readFromReceiver(byte[] buffer, int offset, int count)
        {
            if (DataReceiver is WinAPICom com)
            {
                return com.Read(buffer, offset, count);
            }
            // Any other receiver yields 0, which the caller sees as no bytes read.
            return 0;
        }
    }
}
