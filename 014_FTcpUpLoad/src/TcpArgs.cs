/*
 * Connection settings and upload metadata for the DongGuang platform, stored as Base64 JSON user
 * data.
 */
using QuariLor.TraverseNet.Adjust;
using AlveTix.OtherModel;
using System.Collections.Concurrent;
using System.Web.Script.Serialization;

namespace FTcpUpLoad
{

    public class TcpArgs
    {
        public string Ip { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Never null on a new instance, so validation can read its fields directly.
        /// </summary>
        public metadata Metadata { get; set; }= new metadata();
    }
}
