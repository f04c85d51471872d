/*
 * Holds one target's result for one round: face-left and face-right angles as text and as numbers,
 * averaged direction, vertical angle and slant distance, the DoubleC and index error values, tilt
 * averages, and the direction relative to the round's zero target. Pro attributes attach a display
 * name, index and unit to each value. The statistics code fills these objects, and CulAvg reads
 * them when rounds are merged. LHD and RHD recompute horizontal distance from the text L_Var and
 * R_Var, so those strings must parse as angles.
 */
using QuariLor.TraverseNet;
using System;
using System.ComponentModel;
using QuariLor.TraverseNet.Model;

namespace QuariLor.TraverseNet.Model
{
    public class BaseCh
    {
        /// <summary>
        /// Zero-based position in time order, assigned by CalOneSt after sorting.
        /// </summary>
        public int MsOrder { get; set; } = 0;

        [Pro(DisplayName = "Round", Index = 1, IsMajorProperty = true)]
        public int CH { get; set; } = 0;

        [Pro(DisplayName = "PointName", Index = 2, IsMajorProperty = true)]
        public string POINT_NAME { get; set; } = "";

        /// <summary>
        /// Text form of the face-left direction; stays "0.0000" until an averaging method fills it.
        /// </summary>
        [Pro(DisplayName = "L_Har", Index = 3, IsMajorProperty = true, Unit = Unit.DMS)]
        public string L_Har { get; set; } = "0.0000";

        [Pro(DisplayName = "R_Har", Index = 4, IsMajorProperty = true, Unit = Unit.DMS)]
        public string R_Har { get; set; } = "0.0000";

        [Pro(DisplayName = "Ch_AvgHar", Index = 5, IsMajorProperty = true, Unit = Unit.DMS)]
        public string AvgHar { get; set; } = "0.0000";

        [Pro(DisplayName = "L_Var", Index = 6, IsMajorProperty = true, Unit = Unit.DMS)]
        public string L_Var { get; set; } = "0.0000";

        [Pro(DisplayName = "R_Var", Index = 7, IsMajorProperty = true, Unit = Unit.DMS)]
        public string R_Var { get; set; } = "0.0000";

        [Pro(DisplayName = "Ch_AvgVar", Index = 8, IsMajorProperty = true, Unit = Unit.DMS)]
        public string AvgVar { get; set; } = "0.0000";

        [Pro(DisplayName = "L_SD", Index = 9, IsMajorProperty = true, Unit = Unit.M)]
        public double L_SD { get; set; } = 0;

        [Pro(DisplayName = "R_SD", Index = 10, IsMajorProperty = true, Unit = Unit.M)]
        public double R_SD { get; set; } = 0;

        [Pro(DisplayName = "DoubleC", Index = 5.1, IsMajorProperty = true, Unit = Unit.Sec)]
        public virtual double DoubleC { get; set; } = 0;

        [Pro(DisplayName = "IndexError", Index = 8.1, IsMajorProperty = true, Unit = Unit.Sec)]
        public virtual double IndexError { get; set; } = 0;

        [Pro(DisplayName = "CrossInclinationZero", Index = 8.3, IsMajorProperty = true, Unit = Unit.Sec)]
        public double CrossInclinationZero { get; set; } = 0;

        [Pro(DisplayName = "LengthInclinationZero", Index = 8.4, IsMajorProperty = true, Unit = Unit.Sec)]
        public double LengthInclinationZero { get; set; } = 0;

        /// <summary>
        /// Set only when a left and right reading are paired; results from a single face keep 0.
        /// </summary>
        [Pro(DisplayName = "LRSdDiff", Index = 10.2, IsMajorProperty = true, Unit = Unit.MM)]
        public double dSD { get; set; } = 0;

        /// <summary>
        /// Defaults to the time the object is created, until averaging copies a reading's
        /// SEARCH_TIME into it.
        /// </summary>
        [Pro(DisplayName = "Time", Index = 99, IsMajorProperty = true)]
        public virtual DateTime Time { get; set; } = DateTime.Now;

        [Pro(DisplayName = "StationName", Index = 99, IsMajorProperty = true)]
        public virtual string StationName { get; set; } = "";

        [Pro(DisplayName = "TargetHeight")]
        public double TargetHeight { get; set; } = 0;

        /// <summary>
        /// 平均方向值
        /// </summary>
        [Pro(DisplayName = "dAvgHar", Index = 11, IsMajorProperty = false, Unit = Unit.Deg)]
        public double dAvgHar { get; set; } = 0;//角度

        /// <summary>
        /// 垂直角
        /// </summary>
        [Pro(DisplayName = "dAvgVar", Index = 12, IsMajorProperty = false, Unit = Unit.Deg)]
        public double dAvgVar { get; set; } = 0;//角度

        /// <summary>
        /// 跟零方向的差角
        /// </summary>
        [Pro(DisplayName = "Azimuth", Index = 5.2, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Azimuth { get; set; } = 0;

        /// <summary>
        /// Numeric face-left direction; results from a single face set both LHar and RHar to
        /// dAvgHar.
        /// </summary>
        public virtual double LHar { get; set; }

        public virtual double RHar { get; set; }
        /// <summary>
        /// 平距
        /// </summary>
        public virtual double LHD { get { return AngCoordCaculater.GetHD(L_SD, FormatHelper.ParseAngleToDegree(L_Var)); } }

        /// <summary>
        /// 平距
        /// </summary>
        public virtual double RHD { get { return AngCoordCaculater.GetHD(R_SD, FormatHelper.ParseAngleToDegree(R_Var)); } }

        /// <summary>
        /// Mean slant distance in metres; for a single-face result it equals L_SD and R_SD.
        /// </summary>
        [Pro(DisplayName = "dAvgSD", Index = 10.1, IsMajorProperty = true, Unit = Unit.M)]
        public double dAvgSD { get; set; } = 0;//测距
    }
}
