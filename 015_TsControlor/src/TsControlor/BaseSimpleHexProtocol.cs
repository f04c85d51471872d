/*
 * Collects incoming bytes in a 1024-byte buffer and reports whether an expected reply has
 * appeared. The buffer accumulates across calls until Reset, so a reply split over several reads
 * is still found. IsCmdReponse and Reset share one lock.
 */
using QuariLor;
using System;

namespace TsControlor
{
   /// <summary>
   /// 简单的十六进制模式，适用与多数RS232传感器
   /// </summary>
   public class BaseSimpleHexProtocol
   {
      /// <summary>
      /// 数据帧缓冲
      /// </summary>
      private byte[] buffer = new byte[1024];
      /// <summary>
      /// 数据帧长度
      /// </summary>
      private volatile int bufferLenght = 0;

      /// <summary>
      /// 并发锁
      /// </summary>
      private readonly object locker = new object();
      /// <summary>
      /// 协议名称
      /// </summary>
      public string Name { get; protected set; } = "HexProtectCoverProtocol";
      /// <summary>
      /// 协议别名
      /// </summary>
      public string Alias { get; protected set; } = FormatHelper.GetWord("Simple_Hexadecimal_Protocol");
      /// <summary>
      /// 是否为指令回复
      /// </summary>
      /// <param name="newBytes"> 收到的字节</param>
      /// <param name="count">收到的字节数</param>
      /// <param name="shouldResponse"> 期望应收到的字节</param>
      /// <returns></returns>
      public bool IsCmdReponse(byte[] newBytes, int count, byte[] shouldResponse)
      {
         // With no expected reply, any nonzero byte count counts as an answer and the buffer is
         // left untouched.
         if (shouldResponse == null || shouldResponse.Length == 0)
         {
            return count > 0;
         }
         lock (locker)
         {
            // A single chunk larger than the whole buffer throws instead of being truncated.
            if (count > buffer.Length)
            {
               throw new Exception(FormatHelper.GetWord("Receiving_bytes_larger_than_buffer"));
            }
            // On overflow the accumulated bytes are discarded and filling restarts at 0, so a
            // reply straddling that point is lost.
            if (bufferLenght + count > buffer.Length)
            {
               bufferLenght = 0;
            }
            // 把收到的数据拷贝到缓冲
            Array.Copy(newBytes, 0, buffer, bufferLenght, count);
            bufferLenght += count;
            // 判断缓冲中是否包含指令回复
            if (MathTool.Contains(buffer, bufferLenght, shouldResponse, out _))
            {
               // The buffer is not cleared on a match; without Reset, the next command would match
               // the old reply again.
               return true;
            }
         }
         return false;
      }
      /// <summary>
      /// 收到数据后解析为数据前 先重置缓冲
      /// </summary>
      public void Reset()
      {
         lock (locker)
         {
            bufferLenght = 0;
         }
      }

   }
}
