// Stand-in TCP upload platforms, one class per platform the plug-ins send to. Each recognises a
// whole message in its platform's framing, checks it as the platform does, and answers in the
// form the plug-in reads. Refuse answers the platform's failure.
using System;
using System.Linq;
using System.Text;

namespace Platforms
{
    /// <summary>
    /// Text platform (BaseTcpUpLoad, FreeTcpUpLoad, UpLoadToHuananPlatform): the message is text in
    /// Encoding, whole once it ends with EndMark (or, with no EndMark, once it parses as JSON);
    /// answered "success", or "fail" when refused, in the same encoding.
    /// </summary>
    public class TextTcpPlatform : TcpPlatform
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public string EndMark { get; set; }

        public string LastText { get; private set; }

        protected override byte[] Answer(byte[] message)
        {
            var text = Encoding.GetString(message);
            if (EndMark != null)
            {
                if (!text.TrimEnd().EndsWith(EndMark)) return null;
            }
            else
            {
                try { new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(text); }
                catch { return null; }
            }
            LastText = text;
            return Encoding.GetBytes(Refuse ? "fail" : "success");
        }
    }

    /// <summary>
    /// DongGuang platform (DongGuangPlatForm): the message is qzyAuto:{json}:end in UTF-8; answered
    /// {"returnCode":0}, or a non-zero code with errorString when the JSON does not parse or when
    /// refused.
    /// </summary>
    public class DongGuangPlatform : TcpPlatform
    {
        public string LastJson { get; private set; }

        protected override byte[] Answer(byte[] message)
        {
            var text = Encoding.UTF8.GetString(message);
            if (!text.StartsWith("qzyAuto:") || !text.EndsWith(":end")) return null;
            var json = text.Substring(8, text.Length - 12);
            int code = 0;
            string error = "";
            try { new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(json); LastJson = json; }
            catch { code = 2; error = "bad json"; }
            if (Refuse) { code = 1; error = "refused"; }
            return Encoding.UTF8.GetBytes(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new { returnCode = code, errorString = error }));
        }
    }

    /// <summary>
    /// Hydrology platform (PrivoniaShuikuDaba): a 7E 7E frame, whole when it ends with the 0x03 end
    /// byte and the CRC16-Modbus (high byte first) over all bytes before the CRC. Answered with
    /// 7E 7E 06 (received), or 7E 7E 15 when refused.
    /// Also the hex-frame platform (HunanUpLoadBLL): any other frame is acknowledged with 06.
    /// </summary>
    public class FramePlatform : TcpPlatform
    {
        public bool LastCrcOk { get; private set; }

        public static byte[] Crc16Modbus(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return new[] { (byte)(crc >> 8), (byte)(crc & 0xFF) };
        }

        protected override byte[] Answer(byte[] m)
        {
            if (m.Length >= 2 && m[0] == 0x7E && m[1] == 0x7E)
            {
                // Whole once it ends with the 0x03 end byte and a CRC that matches every byte
                // before it (the sender writes in chunks).
                if (m.Length < 16 || m[m.Length - 3] != 0x03) return null;
                var crc = Crc16Modbus(m, m.Length - 2);
                LastCrcOk = crc[0] == m[m.Length - 2] && crc[1] == m[m.Length - 1];
                if (!LastCrcOk) return null;
                return new byte[] { 0x7E, 0x7E, (byte)(Refuse ? 0x15 : 0x06) };
            }
            return new byte[] { (byte)(Refuse ? 0x15 : 0x06) };
        }
    }

    /// <summary>
    /// RSM platform (FDorleRaPlatform): frames start with "RSM" and a 4-byte little-endian total
    /// length (442 for a point frame). Each whole frame is answered "RSMsok" (7 bytes), a frame
    /// without the header "RSMe02", a refused one "RSMe01".
    /// </summary>
    public class RsmPlatform : TcpPlatform
    {
        public int Frames { get; private set; }

        protected override byte[] Answer(byte[] m)
        {
            if (m.Length < 7) return null;
            if (m[0] != 0x52 || m[1] != 0x53 || m[2] != 0x4D) return Encoding.ASCII.GetBytes("RSMe02\0");
            int length = BitConverter.ToInt32(m, 3);
            if (m.Length < length) return null;
            Frames++;
            return Encoding.ASCII.GetBytes(Refuse ? "RSMe01\0" : "RSMsok\0");
        }
    }
}
