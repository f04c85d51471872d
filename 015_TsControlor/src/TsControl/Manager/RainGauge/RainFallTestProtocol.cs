/*
 * Text-based test protocol: sends a fixed UTF-8 command and parses the reply as a decimal number.
 */
using QuariLor;
using System;
using System.Text;
using TMOS_TsControl.Manager.RainGauge;
using TsControlor;

namespace TsControl.Manager.RainGauge
{
   public class RainFallTestProtocol : BaseSensorProtocol<RainFall>, IRainFallProtocol
   {
      private static byte[] readCmd = Encoding.UTF8.GetBytes("get RainFall , please return a number !");
      public RainFallTestProtocol()
      {
         Name = "RainFallTestProtocol";
         Alias = FormatHelper.GetWord("Test");
      }
      /// <summary>
      /// 读取命令
      /// </summary>
      public byte[] ReadCmd => readCmd;

      protected override RainFall getValue(byte[] buffers, int bufferCount)
      {
         // The whole received chunk is trimmed and parsed with the current culture, so the decimal
         // separator follows the system locale.
         if (double.TryParse(Encoding.UTF8.GetString(buffers, 0, bufferCount).Trim(),out double value))
         {
            return new RainFall { Value = value };
         }
         // An unparseable reply still yields a reading with Value 0, not null.
         return new RainFall { };
      }
   }
}
