/*
 * Lists local serial ports with a description for each. Port names come from
 * SerialPort.GetPortNames. On Windows versions below 6.2, when details are requested, descriptions
 * come from the Name of each Win32_PnPEntity via ComManager. Otherwise each port's own name serves
 * as its description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Management;
using System.Net.Sockets;
using QuariLor;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 串口信息
    /// </summary>
    public class ComInfo
    {
        public string Com { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// 获取本地所有串口信息
        /// </summary>
        /// <param name="GetDetials">true:获取详情，遍历所有串口的详细;false:获取简坐,遍历端口名列表；</param>
        /// <returns></returns>
        public static List<ComInfo> ListLocalComInfo(bool GetDetials = true)
        {
            List<string> ports = SerialPort.GetPortNames().ToList();
            List<string> infos;
            //win7系统使用此方法，无法获得串口产品信息
            var ver = Environment.OSVersion.Version;
            var win8Version = new Version("6.2");
            if (GetDetials && ver.CompareTo(win8Version) < 0)
            {
                try
                {
                    infos = ComManager.MulGetHardwareInfo(HardwareEnum.Win32_PnPEntity, "Name").ToList();
                }
                catch
                {
                    infos = ports;
                    //如果异常，则使用获得串口名当做产品名
                }
            }
            else
            {
                infos = ports;
            }
            List<ComInfo> list = new List<ComInfo>();
            foreach (var p in ports)
            {
                // A port is kept only if some description contains its name, and Info is the first
                // such description. With PnP names, a port missing from that list is dropped.
                if (infos.Exists(c => c.Contains(p)))
                {
                    var info = infos.Find(c => c.Contains(p));
                    list.Add(new ComInfo() { Com = p, Info=info });
                }
            }
            return list;
        }
    }
 }
