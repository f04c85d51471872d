/*
 * Represents a measured point in fmos_studypoint. It extends BaseCsPoint with ProAttribute display
 * names and aliases, observation-quality figures, instrument, reflector and back-sight links, and
 * the initial angles and distance. CalCoordinate is the main write path: it takes averaged
 * readings and a station, stores the converted angles as text in orglHar and orglVar, copies the
 * reading spreads and, for ChAvgSdData, the 2C and index figures, then computes the coordinates.
 * Har and Var are degree views over that stored text and are not columns. Clone, IsChoosed and
 * RisPropertyChanged support editing and binding.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 测量点
    /// </summary>
    [Table(Name = "fmos_studypoint")]
    public class StudyPoint : BaseCsPoint, IBaseStData, IDentity, ITMOSMeasurePoint, IMeasurePoint, ICoordinatePoint, System.ComponentModel.INotifyPropertyChanged 
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StudyPoint()
        {

        }
        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="coordinate"></param>
        public StudyPoint(ICoordinate coordinate)
        {
            // Passes the coordinate to SetValue, so the new point starts from those values.
            this.SetValue(coordinate);
        }
        /// <summary>
        /// 点名
        /// </summary>
        [ProAttribute(DisplayName = "PointName", Alias = "点名")]
        public override string POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }

        /// <summary>
        /// 正北方向
        /// </summary>
        [ProAttribute(DisplayName = "North", Alias = "N(北)")]
        public override double N
        {
            // Both accessors defer to the base; the override only carries the ProAttribute name
            // and alias. E, Z and IsControlPoint below follow the same pattern.
            get => base.N; set
            {
                base.N = value;

            }
        }
        /// <summary>
        /// 正东方向
        /// </summary>
        [ProAttribute(DisplayName = "East", Alias = "E(东)")]
        public override double E
        {
            get => base.E; set
            {
                base.E = value;

            }
        }
        /// <summary>
        /// 高程
        /// </summary>
        [ProAttribute(DisplayName = "CoordZ", Alias = "Z(高)")]
        public override double Z
        {
            get => base.Z; set
            {
                base.Z = value;

            }
        }
        /// <summary>
        /// 是否作为控制点
        /// </summary>
        [ProAttribute(DisplayName = "IsControlPoint", Alias = "是否作为控制点")]
        public override bool IsControlPoint
        {
            get => base.IsControlPoint; set
            {
                base.IsControlPoint = value;
            }
        }

        /// <summary>
        /// 是否作为公共点
        /// </summary>
        [System.ComponentModel.Description("是否作为公共点")]
        public bool IsPublicPoint { get; set; } = false;

        /// <summary>
        /// 是否作为备选控制点
        /// </summary>
        [System.ComponentModel.Description("是否作为备选控制点")]
        public bool IsSpareControlPoint { get; set; } = false;

        /// <summary>
        /// 设置为测站
        /// </summary>
        [ProAttribute(DisplayName = "IsStation", Alias = "是否作为测站")]
        public override bool IsStation { get => base.IsStation; set => base.IsStation = value; }

        /// <summary>
        /// 是否作为起始点
        /// </summary>
        [ProAttribute(DisplayName = "联测是否作为起始点", IsEableInput = false, IsEableOutput = false)]
        public override bool IsInitialPoint { get => base.IsInitialPoint; set => base.IsInitialPoint = value; }
        /// <summary>
        /// 棱镜高度
        /// </summary>
        [ProAttribute(DisplayName = "PrismHeight", Alias = "目标高")]
        public override double TargetHeight { get => base.TargetHeight; set => base.TargetHeight = value; }
        /// <summary>
        /// 仪器高度
        /// </summary>
        [ProAttribute(DisplayName = "StationHeight", Alias = "测站高")]
        public override double STATION_HIGHT { get => base.STATION_HIGHT; set => base.STATION_HIGHT = value; }
        
        /// <summary>
        /// 记录N方向的协方差
        /// </summary>
        [ProAttribute(DisplayName = "N协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dnn { get => base.Dnn; set => base.Dnn = value; }

        /// <summary>
        /// 记录E方向的协方差
        /// </summary>
        [ProAttribute(DisplayName = "E协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dee { get => base.Dee; set => base.Dee = value; }

        /// <summary>
        /// 记录Z方向的协方差
        /// </summary>
        [ProAttribute(DisplayName = "Z协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dzz { get => base.Dzz; set => base.Dzz = value; }

        /// <summary>
        /// 记录N方向和E方向的逆协方差
        /// </summary>
        [ProAttribute(DisplayName = "NE协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dne { get => base.Dne; set => base.Dne = value; }

        /// <summary>
        /// 记录N方向和Z方向的逆协方差
        /// </summary>
        [ProAttribute(DisplayName = "NZ协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dnz { get => base.Dnz; set => base.Dnz = value; }

        /// <summary>
        /// 记录E方向和Z方向的逆协方差
        /// </summary>
        [ProAttribute(DisplayName = "EZ协方差", IsEableInput = false, IsEableOutput = false)]
        public override double Dez { get => base.Dez; set => base.Dez = value; }

        /// <summary>
        /// NAcc, EAcc and ZAcc are square roots of Dnn, Dee and Dzz and are not stored. For
        /// example, Dnn 0.0004 gives 0.02, while zero or negative gives 0.
        /// </summary>
        [Column(IsIgnore = true)]
        public double NAcc
        {
            get
            {
                // This guard keeps Math.Sqrt from returning NaN on negative input.
                if (Dnn <= 0) return 0;
                else
                    return Math.Sqrt(Dnn);
            }
        }
        [Column(IsIgnore = true)]
        public double EAcc
        {
            get
            {
                if (Dee <= 0) return 0;
                else
                    return Math.Sqrt(Dee);
            }
        }
        [Column(IsIgnore = true)]
        public double ZAcc
        {
            get
            {
                if (Dzz <= 0) return 0;
                else
                    return Math.Sqrt(Dzz);
            }
        }

        /// <summary>
        /// 主键
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 实测点时间
        /// </summary>
        [ProAttribute(DisplayName = "测量时间", IsEableInput = false, IsEableOutput = false)]
        [Column(DbType = "datetime", IsNullable = true)]
        public DateTime SEARCH_TIME { get; set; } = DateTime.Now;

        /// <summary>
        /// 测站名
        /// </summary>
        [ProAttribute(DisplayName = "StationName", Alias = "测站名")]
        [Column(IsNullable = true)]
        public string StationName { get; set; } = string.Empty;
        /// <summary>
        /// 第二次测量之前的初始水平角
        /// </summary>
        [ProAttribute(DisplayName = "InitialHarDeg", Alias = "初始Har(°)")]
        [Column(IsIgnore = true)]
        public double Har { get => FormatHelper.ParseAngleToDegree(orglHar); set => orglHar = FormatHelper.DegreeAngToStringAng(value, 1, AngleStrFormat.NORMAL_ANGLE).ToString(); }

        /// <summary>
        /// 第二次测量之前的初始竖直角
        /// </summary>
        [ProAttribute(DisplayName = "InitialVarDeg", Alias = "初始Var(°)")]
        [Column(IsIgnore = true)]
        public double Var { get => FormatHelper.ParseAngleToDegree(orglVar); set => orglVar = FormatHelper.DegreeAngToStringAng(value, 1, AngleStrFormat.NORMAL_ANGLE).ToString(); }
        /// <summary>
        /// 第二次测量之前的初始水平角
        /// </summary>
        [ProAttribute(DisplayName = "InitialHar", Alias = "初始Har(DMS)")]
        public string orglHar { get; set; } = "0.0000";

        /// <summary>
        /// 第二次测量之前的初始竖直角
        /// </summary>
        [ProAttribute(DisplayName = "InitialVar", Alias = "初始Var(DMS)")]
        public string orglVar { get; set; } = "0.0000";

        /// <summary>
        /// 第二次测量之前的初始距离
        /// </summary>
        [Column(DbType = "double", IsNullable = true)]
        [ProAttribute(DisplayName = "InitialSd", Alias = "初始SD")]
        public double orglSd { get; set; } = 0;

        /// <summary>
        /// 是否是后视
        /// </summary>
        [Column(IsNullable = true)]
        public DirMethod DirMethod { get; set; } = 0;

        /// <summary>
        /// Ignored by FreeSql, so it is null after loading. The stored link is ReflectorName and
        /// ReflectorId, which both default from L_MINI_PRISM.
        /// </summary>
        [Column(IsIgnore = true)]
        public ReflectorDefine Reflector { get; set; }

        /// <summary>
        /// 90度可接收的方向值变化的量
        /// </summary>
        [Column(IsIgnore = true)]
        public double ExpectedLHar { get; set; }

        /// <summary>
        /// 90度可接收的左正右负的竖直角变化的量
        /// </summary>
        [Column(IsIgnore = true)]
        public double ExpectedLVar { get; set; }

        /// <summary>
        /// 180度可接收的方向值变化的量
        /// </summary>
        [Column(IsIgnore = true)]
        public double ExpectedRHar { get; set; }

        /// <summary>
        /// 180度可接收的右正左负的竖直角变化的量
        /// </summary>
        [Column(IsIgnore = true)]
        public double ExpectedRVar { get; set; }

        /// <summary>
        /// 90度开始观测时可接收的SD变化的量
        /// </summary>
        [Column(IsIgnore = true)]
        public double ExpectedSd { get; set; }

        /// <summary>
        /// IsImportant is ignored by FreeSql, so every loaded point starts with it false.
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsImportant { get; set; }
        /// <summary>
        /// 测量结果ID
        /// </summary>
        [Column(IsNullable = true)]
        public long StationId { get; set; } = -1;
        /// <summary>
        /// 2C误差,左正右负
        /// </summary>
        [ProAttribute(DisplayName = "2C", IsEableInput = false, IsEableOutput = false)]
        public double DoubleC { get; set; } = 0;
        /// <summary>
        /// 指标差
        /// </summary>
        [ProAttribute(DisplayName = "指标差", IsEableInput = false, IsEableOutput = false)]
        public double IndexError { get; set; } = 0;
        /// <summary>
        /// 盘左盘右斜距差
        /// </summary>
        [ProAttribute(DisplayName = "盘左盘右斜距离差", IsEableInput = false, IsEableOutput = false)]
        public double TwoFaceSdDiff { get; set; } = 0;
        /// <summary>
        /// 水平角最大读数差
        /// </summary>
        [ProAttribute(DisplayName = "水平角重合读数差", IsEableInput = false, IsEableOutput = false)]
        public double MaxHarDiff { get; set; } = 0;
        /// <summary>
        /// 竖直角最大读数差
        /// </summary>
        [ProAttribute(DisplayName = "竖直角重合读数差", IsEableInput = false, IsEableOutput = false)]
        public double MaxVarDiff { get; set; } = 0;
        /// <summary>
        /// 斜距最大读数差
        /// </summary>
        [ProAttribute(DisplayName = "斜距重合读数差", IsEableInput = false, IsEableOutput = false)]
        public double MaxSdDiff { get; set; } = 0;
        /// <summary>
        /// 后视点名
        /// </summary>
        [Column(IsNullable = true)]
        public string BACKSIGNT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 后视角度
        /// </summary>
        [Column(IsNullable = true)]
        public string BACKSIGNT_ANGLE { get; set; } = "0.0000";

        /// <summary>
        /// 测量仪器
        /// </summary>
        [Column(IsNullable = true)]
        public string Instrument_Name { get; set; } = String.Empty;

        /// <summary>
        /// 测量仪器ID
        /// </summary>
        public long InstrumentID { get; set; } = -1;
        /// <summary>
        /// 当与主任务为同类坐标系时，使用此ID来关联后视点
        /// </summary>
        [Column(IsNullable = true)]
        public long BackSightId { get; set; } = -1;

        public string REMARK { get; set; } = "";

        /// <summary>
        /// 反射器名称
        /// </summary>
        [ProAttribute(DisplayName = "ReflectorName", Alias = "反射器名称")]
        public string ReflectorName { get; set; } = ReflectorDefine.L_MINI_PRISM.NAME;
        /// <summary>
        /// Unlike the numeric links here, which default to -1, this id is text and defaults to
        /// empty.
        /// </summary>
        public string ResectionRecordId { get; set; } = String.Empty;
        /// <summary>
        /// 反射器ID
        /// </summary>
        public long ReflectorId { get; set; } = ReflectorDefine.L_MINI_PRISM.ID;

        /// <summary>
        /// 里程
        /// </summary>
        [ProAttribute(DisplayName = "Mileage", Alias = "里程")]
        public string Mileage { get; set; } = "K0+0";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one property name. With no subscriber, the null-conditional call does nothing.
        /// </summary>
        protected void risPropertyChanged(string pro)
        {

            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(pro));

        }

        /// <summary>
        /// Uses GetType(), so on a derived type it also raises that type's own properties, unlike
        /// Instrument, which reflects over its own type only.
        /// </summary>
        public void RisPropertyChanged()
        {
            var properties = this.GetType().GetProperties();
            foreach (var p in properties)
            {
                risPropertyChanged(p.Name);
            }
        }
        /// <summary>
        /// MemberwiseClone copies shallowly. The copy shares Reflector, SetAzimuthSummy and the
        /// PropertyChanged subscribers, and it keeps the same ID.
        /// </summary>
        public StudyPoint Clone()
        {
            return this.MemberwiseClone() as StudyPoint;
        }

        /// <summary>
        /// 方位测设汇总信息
        /// </summary>
        [Column(IsIgnore = true)]
        public SetAzimuthSummy SetAzimuthSummy { get; set; }
        /// <summary>
        /// 当选择第一点坐标设置时
        /// </summary>
        private bool isChoosed = false;
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get => isChoosed;
            // Raises IsChoosed on every assignment, even when the value does not change.
            set
            {
                isChoosed = value;
                risPropertyChanged("IsChoosed");
            }
        }

        /// <summary>
        /// avgSdData and station are read without null checks. The raw Har, Var and SD go to
        /// CulCoordinate, while the stored orglHar and orglVar hold the values returned by
        /// GetLeftHar and GetLeftVar, converted to angle text.
        /// </summary>
        public void CalCoordinate(AvgSdData avgSdData, IBaseStData station)
        {

            // The three readings are read once and reused for both the stored text and the
            // coordinate computation.
            var har = avgSdData.Har;
            var var = avgSdData.Var;
            var sd = avgSdData.SD;

            // These are stored as text, and the Har and Var properties read them back through
            // ParseAngleToDegree. The "0.0000" defaults are overwritten here.
            orglHar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftHar(har, var)).ToString();
            orglVar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftVar(var)).ToString();

            // orglSd keeps the raw averaged SD with no conversion.
            orglSd = sd;

            // The reading spreads are copied for any kind of average, while the three figures
            // below come only from ChAvgSdData.
            MaxHarDiff = avgSdData.MaxHarDiff;
            MaxVarDiff = avgSdData.MaxVarDiff;
            MaxSdDiff = avgSdData.MaxSdDiff;

            // For any other average the cast gives null, and DoubleC, IndexError and TwoFaceSdDiff
            // keep their earlier values, which are 0 on a new point.
            var ch = avgSdData as ChAvgSdData;
            if (ch != null)
            {
                this.DoubleC = ch.DoubleC;
                IndexError = ch.IndexError;
                TwoFaceSdDiff = ch.TwoFaceSdDiff;
            }

            //计算相对于仪器的坐标
            AngCoordCaculater.CulCoordinate(this, TargetHeight, sd, har, var, station);
        }

        /// <summary>
        /// No Column attribute is given, so FreeSql maps this as an ordinary column with a default
        /// of false.
        /// </summary>
        public bool OnlyAngleUseful { get; set; } = false;
        /// <summary>
        /// This is a read-only override ignored by FreeSql, so the base IsDetailPoint value is
        /// never stored.
        /// </summary>
        [Column(IsIgnore = true)]
        public override bool IsDetailPoint => base.IsDetailPoint;
    }
}
