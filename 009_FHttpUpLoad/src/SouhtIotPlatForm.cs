/*
 * Data shapes for the IoT upload. SouthIOTArgs holds the connection settings that
 * UpLoadToSouthIotPlatForm places into its request URLs. SouthIotData is the report payload, with
 * one RawData per original observation and one ResultData per computed point record.
 */
using System.Web.Script.Serialization;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using FreeSqlEx;
using QuariLor;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
namespace FHttpUpLoad
{
    public class SouthIOTArgs
    {
        public string Port { get; set; }
        /// <summary>
        /// This is the default IP; saved settings replace it when loaded.
        /// </summary>
        public string IP { get; set; } = "172.16.31.126";
        public string ProductId { get; set; }
        public string DeviceId { get; set; }
    }
    public class SouthIotData
    {
        public RawData[] RawDatas { get; set; }
        public ResultData[] ResultDatas { get; set;}
    }
    public class ResultData
    {
        public string PointName { get; set; }
        public int Cyc { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// The This* values are filled from the cycle's This_dN, This_dE and This_dZ, and the Acd*
        /// values from Ac_dN, Ac_dE and Ac_dZ.
        /// </summary>
        public double ThisdN { get; set; }
        public double ThisdE { get; set; }
        public double ThisdZ { get; set; }
        public double AcdN { get; set; }
        public double AcdE { get; set; }
        public double AcdZ { get; set; }
        /// <summary>
        /// Time is sent as text in "yyyy-MM-dd HH:mm:ss" form.
        /// </summary>
        public string Time { get; set; }
    }
    public class RawData
    {
        public string PointName { get; set; }
        public int Cyc { get; set; }
        public int Ch { get; set; }
        public double Har { get; set; }
        public double Var { get; set; }
        public double SD { get; set; }
        public string StationName { get; set; }
        public string Time { get; set; }
        public double TargetHeight { get; set; }
    }
}
