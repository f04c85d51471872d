/*
 * Stores one deformation result for a point in one period. FreeSql persists it to a table with a
 * composite index on CYC and TaskId. On top of BaseCycData it adds averaged angles and their
 * period-to-period differences, correction values for both this-time and cumulative change, and a
 * separate set of coordinates and deltas without projection. CulEncrypCode and CulEncrypCode2 each
 * compute an MD5 digest over the point name, coordinates and either the cycle or the time, and
 * store it in EncrypCode. CheckNoProjectionCoord fills the no-projection fields from the projected
 * ones when they are unset. SetThisVerZero resets this-time changes, and IsOverFlow compares both
 * kinds of change against alarm thresholds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using System.Security.Cryptography;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 变形期号记录
    /// </summary>
    [FreeSqlEx.Index("selfdefineIndex1", "CYC,TaskId")]
    [Table(Name = "fmos_cycdirnet")]
    public class Cyc : BaseCycData, IDentity, IReportData, ICycCoordinateBase, ICoordinate, INE
    {
        /// <summary>
        /// 平均水平度盘均值
        /// </summary>
        [Pro(DisplayName = "Cyc_AvgHar", Index = 1.1,  IsMajorProperty = true, Unit = Unit.DMS)]
        public string AvgHar { get; set; } = "0.0000";




        /// <summary>
        /// 后视坐标和角度改化
        /// </summary>
        [Pro(DisplayName = "Cyc_CorrectAzimuth", Index = 1.2,  IsMajorProperty = true, Unit = Unit.DMS)]
        public string CorrectAzimuth { get; set; } = "0.0000";


        /// <summary>
        /// 平均垂直度盘均值
        /// </summary>
        [Pro(DisplayName = "Cyc_AvgVar", Index = 1.3,  IsMajorProperty = true, Unit = Unit.DMS)]
        public string AvgVar { get; set; } = "0.0000";



        /// <summary>
        /// 本期和上期后视改化的差值
        /// </summary>
        [Pro(DisplayName = "Cyc_dCorrectAzimuth", Index = 1.4,  IsMajorProperty = true, Unit = Unit.Deg)]
        public override double dCorrectAzimuth { get; set; } = 0;




        /// <summary>
        /// 本期斜距和上一期的斜距的差值
        /// </summary>
        [Pro(DisplayName = "Cyc_dAvgSD", Index = 1.5,IsMajorProperty = true, Unit = Unit.M)]
        public override double dAvgSD { get; set; } = 0;

        /// <summary>
        /// 当前期--上期 水平角变化量均值
        /// </summary>
        [Pro(DisplayName = "Cyc_dAvgHar", Index = 1.6,  IsMajorProperty = true, Unit = Unit.Deg)]
        public override double dAvgHar { get; set; } = 0;

        /// <summary>
        /// 当前期--上一期垂直角变化均值
        /// </summary>
        [Pro(DisplayName = "Cyc_dAvgVar", Index = 1.7, IsMajorProperty = true, Unit = Unit.Deg)]
        public override double dAvgVar { get; set; } = 0;

        /// <summary>
        /// 垂直加常数本期值与上期值的差值
        /// </summary>
        [Pro(DisplayName = "Cyc_dAvgZeroAng", Index = 1.8, IsMajorProperty = true, Unit = Unit.Deg)]
        public override double dAvgZeroAng { get; set; } = 0;


        /// <summary>
        /// 是否是控制点
        /// </summary>
        [Pro(DisplayName = "IsControlPoint", Index = 1.8, IsMajorProperty = true, Unit = Unit.Deg)]
        public override bool IsControlPoint { get; set; } = false;

        /// <summary>
        /// Marks the point as a control point when the quasi-stable adjustment is computed for
        /// cumulative change, while IsThQsControlPoint below does the same for this-time change.
        /// </summary>
        [Description("计算累计变化量拟稳平差控制点")]
        public bool IsAcQsControlPoint { get; set; } = false;

        [Description("计算本次变化量拟稳平差控制点")]
        public bool IsThQsControlPoint { get; set; } = false;


        public bool IsStationPoint { get; set; } = false;

        /// <summary>
        /// 本次变化量水平角改正数
        /// </summary>
        [Pro(DisplayName = "Cyc_This_dAvgHar", Index = 19, IsMajorProperty = false, Unit = Unit.Sec)]
        public double This_dAvgHar { get; set; } = 0;

        /// <summary>
        /// The This_ corrections use the units given in their Pro attributes: seconds for the two
        /// angles and millimetres for the slope distance.
        /// </summary>
        [Pro(DisplayName = "Cyc_This_dAvgVar", Index = 20, IsMajorProperty = false, Unit = Unit.Sec)]
        public double This_dAvgVar { get; set; } = 0;


        [Pro(DisplayName = "Cyc_This_dAvgSd", Index = 21, IsMajorProperty = false, Unit = Unit.MM)]
        public double This_dAvgSd { get; set; } = 0;

        /// <summary>
        /// 累计变化量的水平角改正数
        /// </summary>
        [Pro(DisplayName = "Cyc_Ac_dAvgHar", Index = 22, IsMajorProperty = false, Unit = Unit.Sec)]
        public double Ac_dAvgHar { get; set; } = 0;
        [Pro(DisplayName = "Cyc_Ac_dAvgVar", Index = 23, IsMajorProperty = false, Unit = Unit.Sec)]
        public double Ac_dAvgVar { get; set; } = 0;
        [Pro(DisplayName = "Cyc_Ac_dAvgSd", Index = 24, IsMajorProperty = false, Unit = Unit.MM)]
        public double Ac_dAvgSd { get; set; } = 0;

        [Pro(DisplayName = " 后验平面精度", Index = 25, IsMajorProperty = false, Unit = Unit.MM)]
        public override double AccXy { get; set; } = 0;

        [Pro(DisplayName = "后验高程精度", Index = 26, IsMajorProperty = false, Unit = Unit.MM)]
        public override double AccZ { get; set; } = 0;

        [Pro(DisplayName = "Cyc_SpdN", Index = 27, IsMajorProperty = false, Unit = Unit.MM)]
        public double SpdN { get; set; } = 0;

        [Column(DbType = "double")]
        [Pro(DisplayName = "Cyc_SpdE", Index = 28, IsMajorProperty = false, Unit = Unit.MM)]
        public double SpdE { get; set; } = 0;

        [Pro(DisplayName = "Cyc_SpdZ", Index =29, IsMajorProperty = false, Unit = Unit.MM)]
        public double SpdZ { get; set; } = 0;

        /// <summary>
        /// TaskId and CYC together make up the selfdefineIndex1 index declared on the class.
        /// </summary>
        public Int64 TaskId { get; set; } = -1;

        #region 无投影数据
        [Description("无投影N")]
        public double N_NoProjection { get; set; } = 0;

        [Description("无投影E")]
        public double E_NoProjection { get; set; } = 0;

        [Description("无投影Z")]
        public double Z_NoProjection { get; set; } = 0;

      
        [Description("无投影累计dN")]
        public double Ac_dN_NoProjection { get; set; } = 0;

        [Description("无投影累计dE")]
        public double Ac_dE_NoProjection { get; set; } = 0;

        [Description("无投影累计dZ")]
        public double Ac_dZ_NoProjection { get; set; } = 0;




        [Description("无投影本次dN")]
        public double This_dN_NoProjection { get; set; } = 0;

        [Description("无投影本次dE")]
        public double This_dE_NoProjection { get; set; } = 0;

        [Description("无投影本次dZ")]
        public double This_dZ_NoProjection { get; set; } = 0;



        #endregion  

        public Int64 StationId { get; set; } = -1;



        /// <summary>
        /// IsIgnore keeps TeamId out of the table, so it is never stored or read back and keeps -1
        /// after a load unless code sets it.
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public Int64 TeamId { get; set; } = -1;

        /// <summary>
        /// 是否是历史数据(本周期没有计算到，只是为了不丢失历史记录)
        /// </summary>
        [Description("本周期没有测到，这个数据是历史数据")]
        public bool IsHistoryData { get; set; } = false;

        /// <summary>
        /// Empty until CulEncrypCode or CulEncrypCode2 runs. After that it holds a 32-character
        /// uppercase hex digest, which each call overwrites.
        /// </summary>
        public String EncrypCode { get; set; } = string.Empty;


        public Cyc() { }

        /// <summary>
        /// 这个变形数据是否已知
        /// </summary>
        [Column(IsIgnore = true)]
        public override bool IsKnowEdge { get; set; }


        /// <summary>
        /// Not mapped, and it is only another name for CYC: reading it returns CYC, and writing it
        /// changes CYC.
        /// </summary>
        [Column(IsIgnore = true)]
        public int SourceCyc { get => CYC; set => CYC = value; }

        /// <summary>
        /// Joins POINT_NAME, N, E, Z, CYC and a fixed suffix with commas, encodes the text as UTF-8
        /// and hashes it to 16 MD5 bytes. Because the hash covers the formatted values, changing
        /// any of those fields afterwards makes EncrypCode differ from a fresh call.
        /// </summary>
        public virtual string CulEncrypCode()
        {
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] encrypedvalue = md5.ComputeHash(Encoding.UTF8.GetBytes($"{POINT_NAME},{N},{E},{Z},{CYC},<ENCRYP_CODE_SALT>"));

            // BitConverter.ToString gives byte pairs joined by dashes, such as "0A-1B-…". Removing
            // the dashes leaves 32 hex characters, such as "0A1B…".
            EncrypCode = BitConverter.ToString(encrypedvalue).Replace("-", "");

            return EncrypCode;
        }

        /// <summary>
        /// Same as CulEncrypCode, except that Time formatted to whole seconds (yyyyMMddHHmmss)
        /// takes the place of CYC. Two times within the same second therefore give the same code,
        /// and whichever method runs last decides EncrypCode.
        /// </summary>
        public virtual string CulEncrypCode2()
        {
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] encrypedvalue = md5.ComputeHash(Encoding.UTF8.GetBytes($"{POINT_NAME},{N},{E},{Z},{Time.ToString("yyyyMMddHHmmss")},<ENCRYP_CODE_SALT>"));

            EncrypCode = BitConverter.ToString(encrypedvalue).Replace("-", "");

            return EncrypCode;
        }

        /// <summary>
        /// A shallow copy: value fields and strings are duplicated, but any reference-typed members
        /// inherited from the base class stay shared with the original.
        /// </summary>
        public Cyc Clone()
        {
            return (Cyc)MemberwiseClone();
        }


        /// <summary>
        /// The base reset runs first, then the this-time corrections and no-projection deltas
        /// defined here are zeroed. Ac_ values and coordinates are left untouched.
        /// </summary>
        public override void SetThisVerZero()
        {
            base.SetThisVerZero();

            This_dAvgHar = 0;
            This_dAvgVar = 0;
            This_dAvgSd = 0;
            This_dN_NoProjection = 0;
            This_dE_NoProjection = 0;
            This_dZ_NoProjection = 0;
        }

        /// <summary>
        /// Builds a new Coordinate from the no-projection fields. Before CheckNoProjectionCoord has
        /// run, these may still be at their 0 defaults.
        /// </summary>
        public Coordinate GetNoProjectCoord()
        {
            return new Coordinate(N_NoProjection, E_NoProjection, Z_NoProjection);
        }

        /// <summary>
        /// 检查无投影数据
        /// </summary>
        public Cyc CheckNoProjectionCoord()
        {
            // A triple counts as unset only when all three parts are exactly 0, and each of the
            // three triples below is checked on its own. For example, with N_NoProjection,
            // E_NoProjection and Z_NoProjection all 0 and N=3012.5, N_NoProjection becomes 3012.5;
            // if only E_NoProjection were 0.1, the whole triple would be kept.
            if (N_NoProjection == 0 && E_NoProjection == 0 && Z_NoProjection == 0)
            {
                N_NoProjection = N;
                E_NoProjection = E;
                Z_NoProjection = Z;
            }

            if (This_dN_NoProjection == 0 && This_dE_NoProjection == 0 && This_dZ_NoProjection == 0)
            {
                This_dN_NoProjection = This_dN;
                This_dE_NoProjection = This_dE;
                This_dZ_NoProjection = This_dZ;
            }

            if (Ac_dN_NoProjection == 0 && Ac_dE_NoProjection == 0 && Ac_dZ_NoProjection == 0)
            {
                Ac_dN_NoProjection = Ac_dN;
                Ac_dE_NoProjection = Ac_dE;
                Ac_dZ_NoProjection = Ac_dZ;
            }

            // Returns the same instance, so the call can be chained or used inside a projection.
            return this;
        }


        /// <summary>
        /// True as soon as any absolute change is strictly greater than its threshold; a value
        /// equal to the limit does not count. For example, Ac_dN=-3.2 with Ac_rN=3 gives 3.2&gt;3,
        /// so it returns true without checking the rest. If av is null, the first comparison
        /// throws.
        /// </summary>
        public bool IsOverFlow(AlarmValue av)
        {
            return Math.Abs(Ac_dN) > av.Ac_rN ||
                         Math.Abs(Ac_dE) > av.Ac_rE ||
                    Math.Abs(Ac_dZ) > av.Ac_rZ ||
              Math.Abs(This_dN) > av.This_rN ||
              Math.Abs(This_dE) > av.This_rE ||
              Math.Abs(This_dZ) > av.This_rZ;
        }
    }

}
