/*
 * Holds one station setup record: its name, station coordinates and instrument height, backsight
 * name and angle, a time, the instrument name, a remark, and how the orientation was set.
 * DirMethodDis turns DirMethod into a localized label for display.
 */
using System;

namespace TsControlor.BLL
{
    public class BaseStationInfo
    {
        public System.Int32 ID { get;  set; }
        public System.String STATION_NAME { get;  set; }
        public DirMethod DirMethod { get; set; } = DirMethod.KnownBs;

        public string DirMethodDis
        {
            get
            {
                switch (this.DirMethod)
                {
                    case DirMethod.KnownBs:
                        {
                            return QuariLor.FormatHelper.GetWord("KnownBsDir");
                        }
                    case DirMethod.SetAzimuth:
                        {
                            return QuariLor.FormatHelper.GetWord("SetAzimuthDir");
                        }

                    default:    // 后方交会
                        return QuariLor.FormatHelper.GetWord("ResectionDir");
                }
            }
        }
        public System.Double STATION_N { get; set; }
        public System.Double STATION_E { get; set; }
        public System.Double STATION_Z { get; set; }
        public System.Double STATION_HIGHT { get; set; }
        public System.String BACKSIGNT_NAME { get; set; }
        /// <summary>
        /// The backsight angle is stored as text and starts as a zero with four decimals.
        /// </summary>
        public System.String BACKSIGNT_ANGLE { get;  set; } = "0.0000";
        public System.DateTime SEARCH_TIME { get;  set; }
        public System.String Instrument_Name { get;  set; }
        /// <summary>
        /// 备注
        /// </summary>
        public System.String REMARK { get;set; }
    }
}
