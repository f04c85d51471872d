using System;
using System.Security.Cryptography;
using System.Text;

namespace QuataLor.HardWare
{
    /// <summary>
    /// 硬件码: a code that names this computer (the licence check looks it up).
    /// </summary>
    public interface IHardWareCodeProvider
    {
        string GetHardWareCode();
    }

    /// <summary>
    /// The code of this computer: md5 (32 lower-case hex digits) of its name, processor count and system.
    /// </summary>
    public class HardWareCodeProvider : IHardWareCodeProvider
    {
        public string GetHardWareCode()
        {
            string info = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.VersionString;
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(info));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
