/*
 * Lists the serial ports the system reports and pairs each port with a descriptive text. When
 * details are requested on a system older than version 6.2, the text comes from the Name values of
 * a Win32_PnPEntity hardware query through ComManager. Otherwise, or when that query throws, each
 * port is paired with its own name. A port is only included when some text contains its name.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Linq;

namespace AlveTix.GalrerenComunication
{
    public class ComInfo
    {
        public string Com { get; set; }
        public string Info { get; set; }

        public static List<ComInfo> ListLocalComInfo(bool GetDetials = true)
        {

            List<string> coms = SerialPort.GetPortNames().ToList();
            List<string> coms2;
            Version sysver = Environment.OSVersion.Version;
            Version ver = new Version("6.2");

            // 不需要详情或系统版本不低于 6.2 时，不获取串口详情
            if (!GetDetials || sysver.CompareTo(ver) >= 0)
            {
                coms2 = coms;
            }
            else
            {
                try
                {
                    coms2 = ComManager.MulGetHardwareInfo(HardwareEnum.Win32_PnPEntity, "Name").ToList();
                }
                catch
                {
                    // If the hardware query fails, the list falls back to the plain port names, so
                    // every port still matches itself and gets its own name as Info.
                    coms2 = coms;
                }
            }

            List<ComInfo> res = new List<ComInfo>();
            string comInfo;
            foreach (var com in coms)
            {
                // Matching is a substring test, and Find returns the first text that contains the
                // port name. For example, port COM3 takes the first Name that contains "COM3". A
                // port with no containing text is left out of the result.
                if (coms2.Exists(c => c.Contains(com)))
                {
                    comInfo = coms2.Find(c => c.Contains(com));
                    res.Add(new ComInfo { Com = com, Info = comInfo });
                }
            }

            return res;
        }
    }
}
