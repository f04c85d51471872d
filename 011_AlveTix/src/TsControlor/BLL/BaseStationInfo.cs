/*
 * A record of one survey station setup: station coordinates and height, backsight, how direction
 * was set, search time and instrument, plus a localized label for the direction method.
 */
using QuariLor;
using System;

namespace TsControlor.BLL
{
    public class BaseStationInfo
    {
        public int ID { get; set; }
        public string STATION_NAME { get; set; }
        public DirMethod DirMethod { get; set; } = DirMethod.KnownBs;
        public string DirMethodDis
        {
            get
            {
                // Any DirMethod other than KnownBs or SetAzimuth, including unnamed values, is
                // shown as resection.
                switch(this.DirMethod)
                {
                    case DirMethod.KnownBs:
                        return FormatHelper.GetWord("KnownBsDir");
                    case DirMethod.SetAzimuth:
                        return FormatHelper.GetWord("SetAzimuthDir");
                    default:
                        return FormatHelper.GetWord("ResectionDir");
                }
            }
        }
        public double STATION_N { get; set; }
        public double STATION_E { get; set; }
        public double STATION_Z { get; set; }
        public double STATION_HIGHT { get; set; }
        public string BACKSIGNT_NAME { get; set; }
        public string BACKSIGNT_ANGLE { get; set; } = "0.0000";
        public DateTime SEARCH_TIME { get; set; }
        public string Instrument_Name { get; set; }
        public string REMARK { get; set; }
    }

}
