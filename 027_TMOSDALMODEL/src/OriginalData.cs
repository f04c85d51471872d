/*
 * Holds one observation of a point in fmos_orgldata: cycle, task and point keys, the measuring
 * time, learned-value comparisons and a digest for checking that the stored readings were not
 * altered. Raw readings live in BaseOriginalData; this class adds columns and screen-only quality
 * values marked IsIgnore. Before saving, CulEncrypCode fills EncrypCode, and GetEncrypCode
 * recomputes the same digest for a check. The explicit interface members all forward to the same
 * base storage.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using TsControlor.CMD;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 测站数据。观测数据都是这里面的
    /// </summary>
    [Table(Name = "fmos_orgldata")]
    [Index("selfdefineIndex1", "CYC,TaskId")]
    public class OriginalData : BaseOriginalData, IOriginalData, ICoordinate, IDentity, IReportData, IDataId, IOrglPointInfo, IOrgldId, IOrgldDataInfo
    {
        /// <summary>
        /// CYC and TaskId together form the selfdefineIndex1 composite index, for loading a whole
        /// cycle of one task.
        /// </summary>
        [Pro(DisplayName = "周期", IsMajorProperty = true, Index = 0)]
        public int CYC { get; set; } = 0;
        #region  父类属性

        /// <summary>
        /// Obsolete and not mapped, so its value never reaches the table.
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public long TeamId { get; set; } = -1;

       
        public long TaskId { get; set; } = -1;
       

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 点id
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 测量时间。
        /// </summary>
        [Pro(DisplayName = "测量时间", IsMajorProperty = true, Index = 12)]
        [Column(DbType = "datetime")]
        public override DateTime SEARCH_TIME { get; set; } = DateTime.Now;

        /// <summary>
        /// 是否被排除参加 学习。
        /// </summary>
        public bool IsExcluded { get; set; } = false;
        /// <summary>
        /// Not a column; stays null after a load until code attaches the matching study point.
        /// </summary>
        [Column(IsIgnore = true)]
        public StudyPoint StudyPoint { get; set; }

      

        /// <summary>
        /// 补齐 齐 来自于哪个Id. 此Id可能是 OriginalData,DesignOriginalData 实体的Id。
        /// </summary>
        public long SuppleFromId { get; set; } = -1;
      
        /// <summary>
        /// DSD
        /// </summary>
        [Column(IsIgnore = true)]
        public double dSD { get; set; }
        

        /// <summary>
        /// N, E and Z are declared new, hiding the inherited members of the same names: code
        /// holding the object as BaseOriginalData reaches the inherited values, not these.
        /// </summary>
        [Pro(DisplayName = "直测N", IsMajorProperty = true, Index = 7, Unit = Unit.MM)]
        public new double N { get; set; } = 0;

        [Pro(DisplayName = "直测E", IsMajorProperty = true, Index = 8, Unit = Unit.MM)]
        public new double E { get; set; } = 0;

        [Pro(DisplayName = "直测Z", IsMajorProperty = true, Index = 9, Unit = Unit.MM)]
        public new double Z { get; set; } = 0;

        /// <summary>
        /// 本次学习值与上次学习值比较。 dN 算法是  本次学习值-上次学习值
        /// </summary>
        [Pro(DisplayName = "对比学习值dN(mm)", IsMajorProperty = true, Index = 10, Unit = Unit.None)]
        public new double dN { get; set; } = 0;

        /// <summary>
        /// 本次学习值与上次学习值比较。 dE 算法是 本次学习值-上次学习值
        /// </summary>
        [Pro(DisplayName = "对比学习值dE(mm)", IsMajorProperty = true, Index = 11, Unit = Unit.None)]
        public new double dE { get; set; } = 0;

        /// <summary>
        /// 本次学习值与上次学习值比较。 dZ 算法是 本次学习值- 上次学习值
        /// </summary>
        [Pro(DisplayName = "对比学习值dZ(mm)", IsMajorProperty = true, Index = 12, Unit = Unit.None)]
        public new double dZ { get; set; } = 0;

        /// <summary>
        /// 盘面
        /// </summary>
        [Column(IsIgnore = true)]
        public TMC_FACE Face { get; set; }

        /// <summary>
        /// 两倍照准差
        /// </summary>
        [Column(IsIgnore = true)]
        public double DoubleC { get; set; }

        /// <summary>
        /// 盘左盘右距离差（归零差）
        /// </summary>
        [Column(IsIgnore = true)]
        public double LRdSd { get; set; }

        /// <summary>
        /// 指标差
        /// </summary>
        [Column(IsIgnore = true)]
        [Description("指标差")]
        public double IndexError { get; set; }
        /// <summary>
        /// 最大Har重合读数差
        /// </summary>
        [Column(IsIgnore = true)]
        [Description("最大Har重合读数差")]
        public double MaxHarDiff { get; set; }

        /// <summary>
        /// 最大Var重合读数差
        /// </summary>
        [Column(IsIgnore = true)]
        [Description("最大Var重合读数差")]
        public double MaxVarDiff { get; set; }

        /// <summary>
        /// 最大斜距重合读数差
        /// </summary>
        [Column(IsIgnore = true)]
        [Description("最大斜距重合读数差")]
        public double MaxSdDiff { get; set; }

        /// <summary>
        /// 水平距离
        /// </summary>
        [Column(IsIgnore = true)]
        public override double HD { get => base.HD; }
        /// <summary>
        /// 测量时环境温度℃
        /// </summary>
        [Column(IsIgnore = true)]
        public float Temperature { get; set; }

        /// <summary>
        /// 在存储前生成加密码，防止数据篡改
        /// </summary>
        [Description("在存储前生成加密码，防止数据篡改")]
        public string EncrypCode { get; set; } = string.Empty;

        /// <summary>
        /// 时间消耗，单位(ms)
        /// </summary>
        [Description("时间消耗，单位(ms)")]
        public double TimeSpent { get; set; } = -1;
        #endregion

        /// <summary>
        /// Only the initializers run: SEARCH_TIME becomes the construction time and TimeSpent
        /// starts at -1.
        /// </summary>
        public OriginalData()
        {
        }

        /// <summary>
        /// Call after POINT_NAME, Har, Var, SD and SEARCH_TIME hold their final values; changing
        /// any of them later makes the stored code differ from one computed again.
        /// </summary>
        public virtual void CulEncrypCode()
        {
            EncrypCode = GetEncrypCode(this);
        }

        public static string GetEncrypCode(OriginalData originalData)
        {
            // Only these five values and a fixed suffix enter the digest, so CYC, TaskId, N/E/Z
            // and the other members can change without affecting it. The time is cut to whole
            // seconds, so two times within the same second give the same text.
            string str = $"{originalData.POINT_NAME},{originalData.Har},{originalData.Var},{originalData.SD},{originalData.SEARCH_TIME.ToString("yyyyMMddHHmmss")},<ENCRYP_CODE_SALT>";
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // The UTF-8 bytes of the text are hashed with MD5 into 16 bytes.
                byte[] result = md5.ComputeHash(Encoding.UTF8.GetBytes(str));

                // BitConverter writes each byte as two uppercase hex digits separated by hyphens;
                // removing the hyphens leaves 32 characters, e.g. bytes 0A and FF become "0AFF".
                return BitConverter.ToString(result).Replace("-", "");
            }
        }

        /// <summary>
        /// Shallow copy: references such as StudyPoint are shared with the source, and
        /// MemberwiseClone keeps the runtime type, so copying an OriginalDataBuff yields an
        /// OriginalDataBuff.
        /// </summary>
        public override BaseOriginalData Clone()
        {
            return (BaseOriginalData)MemberwiseClone();
        }

        /// <summary>
        /// Same shallow copy, typed as OriginalData so callers need no cast.
        /// </summary>
        public OriginalData CloneThis()
        {
            return (OriginalData)MemberwiseClone();
        }

        #region IOriginlData  与BaseOriginalData的区别是没有通知属性。

        /// <summary>
        /// Each explicit member reads and writes the base property directly, so a value set through
        /// IOriginalData is the same value seen through the class.
        /// </summary>
        int IOriginalData.CH { get => base.CH; set => base.CH = value; }
        string IOriginalData.POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }
        double IOriginalData.Har { get => base.Har; set => base.Har = value; }
        double IOriginalData.Var { get => base.Var; set => base.Var = value; }
        double IOriginalData.SD { get => base.SD; set => base.SD = value; }
        double IOriginalData.HarAcc { get => base.HarAcc; set => base.HarAcc = value; }
        double IOriginalData.VarAcc { get => base.VarAcc; set => base.VarAcc = value; }
        double IOriginalData.SdAcc { get => base.SdAcc; set => base.SdAcc = value; }
        double IOriginalData.CrossIncl { get => base.CrossIncl; set => base.CrossIncl = value; }
        double IOriginalData.LenIncl { get => base.LenIncl; set => base.LenIncl = value; }
        string IOriginalData.StationName { get => base.StationName; set => base.StationName = value; }
        double IOriginalData.TargetHeight { get => base.TargetHeight; set => base.TargetHeight = value; }
        string IOriginalData.POINT_HAR { get => base.POINT_HAR; set => base.POINT_HAR = value; }
        string IOriginalData.POINT_VAR { get => base.POINT_VAR; set => base.POINT_VAR = value; }

        #endregion

        /// <summary>
        /// These views share the base storage too; IDataId exposes StationId read-only, while
        /// IOrgldId can also set it.
        /// </summary>
        string IReportData.POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }
        long IDataId.StationId => base.StationId;
        string IOrglPointInfo.POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }
        string IOrglPointInfo.StationName { get => base.StationName; set => base.StationName = value; }
        long IOrgldId.StationId { get => base.StationId; set => base.StationId = value; }
    }


    /// <summary>
    /// 原始数据替换表。要经过多少个周期，才 进行改正。应该是做此 周期 时的改正数。
    /// <para>回退周期时，应该也 回退此条数据</para>
    /// </summary>
    [Table(Name = "fmos_origldatareplace")]
    public class OriglDataReplace : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 从哪个周期开始使用
        /// </summary>
        [Description("从哪个周期开始使用")]
        public int StartUseFromCyc { get; set; }
        
        /// <summary>
        /// 来源周期
        /// </summary>
        [Description("来源周期")]
        public int SourceCyc { get; set; }

        [Column(DbType = "datetime")]
        public DateTime Time { get; set; }


        /// <summary>
        /// Point and station names are kept as text next to PointId and StationId.
        /// </summary>
        public string POINT_NAME { get; set; }

        public string StationName { get; set; }


        /// <summary>
        /// 外键
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 外键
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 外键
        /// </summary>
        public long StationId { get; set; } = -1;


        /// <summary>
        /// Without initializers, StartUseFromCyc and SourceCyc start at 0, Time at
        /// DateTime.MinValue and the names at null; only the three ids default to -1.
        /// </summary>
        public OriglDataReplace()
        {
        }
    }
}
