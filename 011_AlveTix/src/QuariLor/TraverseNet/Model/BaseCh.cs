/*
 * Holds one round of face-left and face-right readings to one target at a station. Angles are kept
 * as strings, defaulting to "0.0000" with the DMS unit, while distances and error terms are
 * doubles. LHD and RHD are not stored: each read passes the slant distance and the parsed
 * vertical-angle string of its face to AngCoordCaculater.GetHD, so they follow any change to L_SD,
 * L_Var, R_SD or R_Var. LHar and RHar are plain virtual properties, and nothing in this class
 * keeps them in step with AvgHar.
 */
using QuariLor.Extend;
using System;

namespace QuariLor.TraverseNet.Model
{
    /// <summary>
    /// 在每个测站上的每个测回的数据
    /// </summary>
    public class BaseCh
    {
        /// <summary>
        /// Starts at 0 and has no Pro attribute, unlike the displayed measurement fields.
        /// </summary>
        public int MsOrder { get; set; } = 0;
        [Pro(DisplayName = "Round", Index = 1, IsMajorProperty = true)]
        /// <summary>
        /// 测回
        /// </summary>
        public int CH { get; set; } = 0;
        [Pro(DisplayName = "PointName", Index = 2, IsMajorProperty = true)]
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; } = "";
        /// <summary>
        /// A string in the DMS unit, unlike the numeric degree fields below. It must stay
        /// parseable, because face-left distances read L_Var through the angle parser.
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
        /// <summary>
        /// Used with L_Var by LHD. A zero distance gives a zero-based horizontal distance whatever
        /// the angle.
        /// </summary>
        [Pro(DisplayName = "L_SD", Index = 9, IsMajorProperty = true, Unit = Unit.M)]
        public double L_SD { get; set; } = 0;
        [Pro(DisplayName = "R_SD", Index = 10, IsMajorProperty = true, Unit = Unit.M)]
        public double R_SD { get; set; } = 0;
        /// <summary>
        /// DoubleC and IndexError are virtual so derived types can compute them. The base keeps
        /// them as stored values starting at 0.
        /// </summary>
        [Pro(DisplayName = "DoubleC", Index = 5.1, IsMajorProperty = true, Unit = Unit.Sec)]
        public virtual double DoubleC { get; set; } = 0;
        [Pro(DisplayName = "IndexError", Index = 8.1, IsMajorProperty = true, Unit = Unit.Sec)]
        public virtual double IndexError { get; set; } = 0;
        [Pro(DisplayName = "CrossInclinationZero", Index = 8.3, IsMajorProperty = true, Unit = Unit.Sec)]
        public double CrossInclinationZero { get; set; } = 0;
        [Pro(DisplayName = "LengthInclinationZero", Index = 8.4, IsMajorProperty = true, Unit = Unit.Sec)]
        public double LengthInclinationZero { get; set; } = 0;
        /// <summary>
        /// Stored here, not computed from L_SD and R_SD. The caller must set it whenever the face
        /// distances change.
        /// </summary>
        [Pro(DisplayName = "LRSdDiff", Index = 10.2, IsMajorProperty = true, Unit = Unit.MM)]
        public double dSD { get; set; } = 0;
        /// <summary>
        /// DateTime.Now is taken when the object is built, so it holds the creation time until a
        /// real measurement time is assigned.
        /// </summary>
        [Pro(DisplayName = "Time", Index = 99, IsMajorProperty = true)]
        public virtual DateTime Time { get; set; } = DateTime.Now;
        [Pro(DisplayName = "StationName", Index = 99, IsMajorProperty = true)]
        public virtual string StationName { get; set; } = "";
        [Pro(DisplayName = "TargetHeight")]
        public double TargetHeight { get; set; } = 0;
        [Pro(DisplayName = "dAvgHar", Index = 11, IsMajorProperty = false, Unit = Unit.Deg)]
        public double dAvgHar { get; set; } = 0;
        [Pro(DisplayName = "dAvgVar", Index = 12, IsMajorProperty = false, Unit = Unit.Deg)]
        public double dAvgVar { get; set; } = 0;
        [Pro(DisplayName = "Azimuth", Index = 5.2, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Azimuth { get; set; } = 0;
        [Pro(DisplayName = "dAvgSD", Index = 10.1, IsMajorProperty = true, Unit = Unit.M)]
        public double dAvgSD { get; set; } = 0;
        /// <summary>
        /// Leaves every property at the defaults above.
        /// </summary>
        public BaseCh()
        {
        }
        /// <summary>
        /// AvgHar的原角度形式
        /// </summary>
        public virtual double LHar { get; set; }
        /// <summary>
        /// AvgHar的反角度形式
        /// </summary>
        public virtual double RHar { get; set; }
        /// <summary>
        /// Hd by RobotObsP，减轻负担，这个不在app中使用
        /// </summary>
        public virtual double LHD { get => AngCoordCaculater.GetHD(L_SD, FormatHelper.ParseAngleToDegree(L_Var)); }
        /// <summary>
        /// Hd by RobotObsP，减轻负担，这个不在app中使用
        /// </summary>
        public virtual double RHD { get => AngCoordCaculater.GetHD(R_SD, FormatHelper.ParseAngleToDegree(R_Var)); }
    }
}
