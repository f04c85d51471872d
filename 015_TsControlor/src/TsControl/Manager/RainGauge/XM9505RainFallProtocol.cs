/*
 * Decodes XM9505 rain sensor frames that may arrive split across several reads. GetValue runs a
 * byte-by-byte state machine under a lock to find the header. The header is two marker bytes and a
 * length byte. The state machine then collects length+2 bytes, the data plus two CRC bytes, into
 * frameBuff. getValue rebuilds the header, checks the CRC and turns the first two data bytes into
 * a rainfall value. Frame state lives in instance fields, so one instance serves one byte stream.
 */
using QuariLor;
using AlveTix.Verification;
using System;
using System.Diagnostics;
using TMOS_TsControl.Manager.RainGauge;
using TsControlor;

namespace TsControl.Manager.RainGauge
{
   /// <summary>
   /// XM9505雨量传感器报文协议
   /// </summary>
   public class XM9505RainFallProtocol : BaseSensorProtocol<RainFall>, IRainFallProtocol
   {
      /// <summary>
      /// 读取雨量传感器命令
      /// </summary>
      private static byte[] readCmd = new byte[] { 0x01, 0x03, 0x00, 0x01, 0x00, 0x01, 0xD5, 0xCA };

      /// <summary>
      /// 读取命令
      /// </summary>
      public byte[] ReadCmd => readCmd;

      public XM9505RainFallProtocol()
      {
         Name = "XM9505";
         Alias = FormatHelper.GetWord("XM9505_Dual_Channel_Stainless_Steel_Optical_Rain_Sensor");
      }
      /// <summary>
      /// The largest frame is 255+2 bytes, so it always fits.
      /// </summary>
      private const int bufferSize = 1024;
      /// <summary>
      /// 起始帧包含数据
      /// </summary>
      private const byte symb1 = 0x01;
      /// <summary>
      /// 起始帧包含数据
      /// </summary>
      private const byte symb2 = 0x03;

      /// <summary>
      /// Guards frameBuff, buffflag, dataflag and needReadCount across concurrent GetValue calls.
      /// </summary>
      private object frameBuffLocker = new object();
      /// <summary>
      /// 帧缓冲
      /// </summary>
      private byte[] frameBuff = new byte[bufferSize];

      /// <summary>
      /// Header progress: 0 = none, 1 = after symb1, 2 = after symb1 then symb2, 3 = length read,
      /// now collecting.
      /// </summary>
      private int dataflag = 0;
      /// <summary>
      /// 缓冲
      /// </summary>
      private int buffflag = 0;

      /// <summary>
      /// 起始符的个数
      /// </summary>
      private readonly int startSymbolCount = 3;

      // 数据帧中需要读取的个数
      private int needReadCount = 4;
      /// <summary>
      /// Returns as soon as one frame is complete; bytes left in the same chunk are not consumed.
      /// Returns null when no frame has completed yet, and keeps the partial state for the next
      /// call.
      /// </summary>
      public override RainFall GetValue(byte[] bytes, int count)
      {
         lock (frameBuffLocker)
         {
            for (int i = 0; i < count; i++)
            {
               if (buffflag == needReadCount)
               {
                  buffflag = 0;
                  dataflag = 0;
                  return getValue(frameBuff, needReadCount);
               }

               // Before collection starts, bytes are written to slot 0 and later overwritten by
               // the first data byte.
               if (buffflag < bufferSize)
               {
                  frameBuff[buffflag] = bytes[i];
               }
               if (dataflag >= startSymbolCount)
               {
                  buffflag++;
                  if (buffflag == needReadCount)
                  {
                     buffflag = 0; dataflag = 0;
                     return getValue(frameBuff, needReadCount); ;
                  }
               }
               else
               {
                  // A byte equal to symb1 or symb2 at state 2 is taken as a marker rather than a
                  // length.
                  switch (bytes[i])
                  {
                     case symb1:
                        // Any symb1 restarts the header, so repeated 0x01 bytes leave the state at
                        // 1.
                        dataflag = 1;
                        break;
                     case symb2:
                        if (dataflag == 1)
                        {
                           dataflag++;
                        }
                        else
                        {
                           dataflag = 0;
                        }
                        break;
                     default:
                        if (dataflag == 2)
                        {
                           dataflag++;
                           // Example: length 2 means 4 bytes to collect, two data bytes and two
                           // CRC bytes.
                           needReadCount = bytes[i] + 2;
                        }
                        break;
                  }
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Trace: the leading 0x01 bytes keep the state at 1, then 0x03 and length 2 start collection
      /// of 02 18 B9 2E. The data word 0x0218 = 536 gives 53.6.
      /// </summary>
      public static void Test()
      {
         var bytes = new byte[] { 0x01,0x01,1,1, 0x03, 0x02, 0x02, 0x18, 0xB9, 0x2E };
         var protocol = new XM9505RainFallProtocol();
         var value = protocol.GetValue(bytes, bytes.Length);
         Debug.Assert(value.Value == 53.6);
         bytes = new byte[] { 0x01, 0x03, 0, 0, 0, 1 };
         var crc = CRC.CRC_16_MODBUS(bytes, bytes.Length);
         bytes = new byte[] { 0x01, 0x03, 0, 1, 0, 1 };
         crc = CRC.CRC_16_MODBUS(bytes, bytes.Length);

      }
      /// <summary>
      /// buffers holds data followed by CRC, without the header. The header is rebuilt so the CRC
      /// covers the same bytes the sensor checksummed.
      /// </summary>
      protected unsafe override RainFall getValue(byte[] buffers, int len)
      {
         var dataLength = len - 2;
         var l = startSymbolCount + dataLength;
         var need = stackalloc byte[l];
         need[0] = 0x01;
         need[1] = 0x03;
         need[2] = (byte)(dataLength);
         for (int i = 0; i < dataLength; i++)
         {
            need[i + 3] = buffers[i];
         }

         var verification = CRC.CRC_16_MODBUS(need, l);
         // The first CRC byte must match the second-to-last frame byte and the second must match
         // the last; on a mismatch, null is returned.
         if (verification[0] == buffers[len - 2] && verification[1] == buffers[len - 1])
         {
            var word = new byte[2];
            // The bytes are swapped so that, on a little-endian machine, BitConverter reads the
            // big-endian data word correctly.
            word[0] = buffers[1];
            word[1] = buffers[0];
            // The raw count is scaled by 0.1.
            double rainFall = BitConverter.ToUInt16(word, 0) * 0.1;
            return new RainFall { Value = rainFall };
         }

         return null;
      }
   }
}
