/*
 * Models one monitoring project's configuration: a single station, its target points, the
 * observation periods, a Setting of tolerances and instrument behaviour, and a project code,
 * activation flag, remark and version. Setting.FromFmosSetting builds a Setting from a TMOSSetting
 * by copying matching fields, and any field it skips keeps its initializer default. GetSummy
 * flattens the station, points and periods into a sectioned text block. IsSaveAs decides whether
 * two ProjectConfigs hold the same objects.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// One target point: its coordinates, target height and prism data, plus whether it serves as a
    /// control point.
    /// </summary>
    public class PointInfo
    {
        /// <summary>
        /// 点名
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// 北
        /// </summary>
        public double N { get; set; }

        /// <summary>
        /// 东
        /// </summary>
        public double E { get; set; }

        /// <summary>
        /// 高程
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 目标高
        /// </summary>
        public double TargetHeight { get; set; }

        /// <summary>
        /// 镜子类型
        /// </summary>
        public int PrismType { get; set; }

        /// <summary>
        /// 棱镜常数
        /// </summary>
        public double PrismConst { get; set; }

        /// <summary>
        /// 是否为控制点
        /// </summary>
        public bool IsControlPoint { get; set; }
    }

    /// <summary>
    /// The instrument station: its coordinates, instrument height and a control-point flag;
    /// ProjectConfigs holds exactly one.
    /// </summary>
    public class StationInfo
    {
        /// <summary>
        /// 点名
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// 北
        /// </summary>
        public double N { get; set; }

        /// <summary>
        /// 东
        /// </summary>
        public double E { get; set; }

        /// <summary>
        /// 高程
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 仪器高
        /// </summary>
        public double StationHeight { get; set; }

        /// <summary>
        /// 是否为控制点
        /// </summary>
        public bool IsControlPoint { get; set; }
    }

    /// <summary>
    /// One scheduled observation entry; GetSummy prints only Round, TimingHour and TimingMinute
    /// from it.
    /// </summary>
    public class Period
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 时
        /// </summary>
        public int TimingHour { get; set; }

        /// <summary>
        /// 分
        /// </summary>
        public int TimingMinute { get; set; }

        /// <summary>
        /// 观测次数
        /// </summary>
        public int Round { get; set; }

        /// <summary>
        /// 间隔时间(分钟)
        /// </summary>
        public int Interval { get; set; }
    }

    /// <summary>
    /// Tolerances and behaviour switches for measurement; a Setting created with new starts from
    /// the defaults in the property initializers below.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Copies each listed property one to one, mapping TMOSSetting's lowercase dN, dE, dZ and
        /// dSD onto DN, DE, DZ and DSD. A null setting throws when its first property is read.
        /// </summary>
        public static Setting FromFmosSetting(TMOSSetting setting)
        {
            var m = new Setting
            {
                //粗差检测相关
                IsGrossErrorCheck = setting.IsGrossErrorCheck,
                MaxGrossErrorOverFlowTimes = setting.MaxGrossErrorOverFlowTimes,
                DN = setting.dN,
                DE = setting.dE,
                DZ = setting.dZ,

                //多测回判断相关
                IsOnlyCheckSd = setting.IsOnlyCheckSd,
                DoubleC = setting.DoubleC,
                GetSdTimes = setting.GetSdTimes,
                ReSearchInterval = setting.ReSearchInterval,
                HarReadingDiff = setting.HarReadingDiff,
                VarReadingDiff = setting.VarReadingDiff,
                SdReadingDiff = setting.SdReadingDiff,
                HdReadingDiff = setting.HdReadingDiff,
                IndexError = setting.IndexError,
                HalfChRegZeroDiff = setting.HalfChRegZeroDiff,
                BetweenChRegZeroDiff = setting.BetweenChRegZeroDiff,
                BetweenCh2CDiff = setting.BetweenCh2CDiff,
                BetweenChIndexErrorDiff = setting.BetweenChIndexErrorDiff,
                BetweenChSdDiff = setting.BetweenChSdDiff,
                DSD = setting.dSD,

                //仪器相关
                CloseInstrument = setting.CloseInstrument,
                InstruMaxNoResponseTime = setting.InstruMaxNoResponseTime,

                //测量相关
                IgnoreSomeTsWarning = setting.IgnoreSomeTsWarning,
                CheckPOON = setting.CheckPOON,
                MaxCycMsTime = setting.MaxCycMsTime,
                RestrictCycMsTime = setting.RestrictCycMsTime,
                CheckAngle = setting.CheckAngle,
                ReSearchTime = setting.ReSearchTime,
                CpExtraReSearchTime = setting.CpExtraReSearchTime,
                AutoPause = setting.AutoPause,
                AlwaysCW = setting.AlwaysCW,
                AutoUpdateStudyPoint = setting.AutoUpdateStudyPoint,
                TurningAngleRegis = setting.TurningAngleRegis,
                PowerOffAllowInterval = setting.PowerOffAllowInterval,
                IsHdGrossErrorCheck = setting.IsHdGrossErrorCheck,
                RestartCycAndInstruWhileNoResponse = setting.RestartCycAndInstruWhileNoResponse,
                PowerOffIntervalWhileNoResponse = setting.PowerOffIntervalWhileNoResponse,
                AutoShutDowATRMode = setting.AutoShutDowATRMode,
                CpExtraMsTime = setting.CpExtraMsTime,
                LRdSd = setting.LRdSd,
                IsAutoSetTempAndPress = setting.IsAutoSetTempAndPress
            };
    
            // IsUseProtectCover, IsUseTemperaturePressureSensor, IsUserRainFallSensor and
            // RainFallThreshold are never assigned above, so the result always carries false,
            // false, false and 2.0 for them.
            return m;
        }

        #region 是否强制要求检核粗差

        /// <summary>
        /// 是否强制要求检核粗差
        /// </summary>
        public bool IsGrossErrorCheck { get; set; } = true;

        #endregion

        #region 最大粗差迭代超限次数

        /// <summary>
        /// 最大粗差超限迭代次数
        /// </summary>
        public int MaxGrossErrorOverFlowTimes { get; set; } = 3;

        #endregion

        #region 允许的坐标偏差

        /// <summary>
        /// 允许X偏差值
        /// </summary>
        public int DN { get; set; } = 50;

        /// <summary>
        /// 允许Y偏差值
        /// </summary>
        public int DE { get; set; } = 50;

        /// <summary>
        /// 允许Z偏差值
        /// </summary>
        public int DZ { get; set; } = 50;

        #endregion

        #region 相邻测回读数只检核水平

        /// <summary>
        /// 相邻测回读数只检核水平方向
        /// </summary>
        public bool IsOnlyCheckSd { get; set; } = false;

        #endregion

        #region 两倍照准差

        /// <summary>
        /// 两倍照准差差值限制
        /// </summary>
        public int DoubleC { get; set; } = 20;

        #endregion

        #region 获取多少次有效斜距

        /// <summary>
        /// 获取多少次有效斜距
        /// </summary>
        public int GetSdTimes { get; set; } = 3;

        #endregion

        #region 重搜授时间间隔

        /// <summary>
        /// 重搜授时间间隔
        /// </summary>
        public int ReSearchInterval { get; set; } = 10;

        #endregion

        #region 水平方向读数检核限差

        /// <summary>
        /// 半测回归零差限值
        /// </summary>
        public int HarReadingDiff { get; set; } = 2;

        /// <summary>
        /// 上下半测回归零差之差
        /// </summary>
        public int VarReadingDiff { get; set; } = 2;

        /// <summary>
        /// 斜距读数差限值
        /// </summary>
        public int SdReadingDiff { get; set; } = 1;

        /// <summary>
        /// Defaults to 1; FromFmosSetting overwrites it with TMOSSetting.HdReadingDiff.
        /// </summary>
        public int HdReadingDiff { get; set; } = 1;

        /// <summary>
        /// 指标差变化量
        /// </summary>
        public int IndexError { get; set; } = 40;

        /// <summary>
        /// 半测回归零差限值
        /// </summary>
        public int HalfChRegZeroDiff { get; set; } = 5;

        /// <summary>
        /// 两测回之间归零差值的变化量限值
        /// </summary>
        public int BetweenChRegZeroDiff { get; set; } = 2;

        /// <summary>
        /// 两测回之间2C变化量限值
        /// </summary>
        public int BetweenCh2CDiff { get; set; } = 9;

        /// <summary>
        /// 两测回间盘左指标差的变化量限值
        /// </summary>
        public int BetweenChIndexErrorDiff { get; set; } = 9;

        /// <summary>
        /// Defaults to 2; FromFmosSetting overwrites it with TMOSSetting.BetweenChSdDiff.
        /// </summary>
        public int BetweenChSdDiff { get; set; } = 2;

        #endregion

        #region 斜距读数检核限值

        /// <summary>
        /// 斜距差值
        /// </summary>
        public int DSD { get; set; } = 60;

        #endregion

        #region 关闭仪器是否断电

        /// <summary>
        /// 关闭仪器是否断电
        /// </summary>
        public bool CloseInstrument { get; set; } = true;

        #endregion

        #region 仪器最大没有响应时间

        /// <summary>
        /// 仪器最大没有响应时间
        /// </summary>
        public int InstruMaxNoResponseTime { get; set; } = 4;

        #endregion

        #region 忽略部分全站仪提醒信息

        /// <summary>
        /// 忽略部分全站仪提醒信息
        /// </summary>
        public bool IgnoreSomeTsWarning { get; set; } = true;

        #endregion
        #region 检测 POON

        /// <summary>
        /// 检测 POON
        /// </summary>
        public bool CheckPOON { get; set; } = false;

        #endregion
        #region 测回最大时长(分钟)

        /// <summary>
        /// 测回最大时长(分钟)
        /// </summary>
        public int MaxCycMsTime { get; set; } = 30;

        #endregion

        #region 限制测回最大时长

        /// <summary>
        /// Defaults to false; FromFmosSetting overwrites it with TMOSSetting.RestrictCycMsTime.
        /// </summary>
        public bool RestrictCycMsTime { get; set; } = false;

        #endregion
        #region 检核角度

        /// <summary>
        /// 是否检核角度
        /// </summary>
        public bool CheckAngle { get; set; } = true;

        #endregion

        #region 自动重搜次数

        /// <summary>
        /// 自动重搜次数
        /// </summary>
        public int ReSearchTime { get; set; } = 3;

        #endregion

        #region 特殊情况额外重搜次数

        /// <summary>
        /// 特殊情况额外重搜次数
        /// </summary>
        public int CpExtraReSearchTime { get; set; } = 3;

        #endregion

        #region 超差时暂停自动重测

        /// <summary>
        /// 是否暂停超差时的自动重测
        /// </summary>
        public bool AutoPause { get; set; } = false;

        #endregion
        #region 总是采用顺时针观测方式

        /// <summary>
        /// 总是采用顺时针观测方式
        /// </summary>
        public bool AlwaysCW { get; set; } = false;

        #endregion

        /// <summary>
        /// 当已知方向改变时自动更新定向点
        /// </summary>
        public bool AutoUpdateStudyPoint { get; set; } = false;

        #region 转角度检核限值

        /// <summary>
        /// 转角度检核限值
        /// </summary>
        public double TurningAngleRegis { get; set; } = 2d;

        #endregion

        #region 至少超过多少时间才会检测电压不足

        /// <summary>
        /// 至少超过多少时间才会检测电压不足
        /// </summary>
        public int PowerOffAllowInterval { get; set; } = 30;

        #endregion

        /// <summary>
        /// 进行水平方向粗差检测
        /// </summary>
        public bool IsHdGrossErrorCheck { get; set; } = true;

        /// <summary>
        /// 当仪器无响应的时候,刷新周期和相关联的设备
        /// </summary>
        public bool RestartCycAndInstruWhileNoResponse { get; set; } = false;

        /// <summary>
        /// 无响应重启仪器距离最后一次自动关机时间时，间隔时间 模式为一分钟的整数倍，
        /// 如果该值为2则说明至少两分钟后仍无响应才重启仪器
        /// </summary>
        public int PowerOffIntervalWhileNoResponse { get; set; } = 1;

        /// <summary>
        /// 自动切换马达模式为反射片后关机模式
        /// </summary>
        public bool AutoShutDowATRMode { get; set; } = false;

        /// <summary>
        /// 额外等待时间(分钟)
        /// </summary>
        public int CpExtraMsTime { get; set; } = 1;

        /// <summary>
        /// 観測精度
        /// </summary>
        public double LRdSd { get; set; } = 1d;

        /// <summary>
        /// 是否自动补偿气压温度
        /// </summary>
        public bool IsAutoSetTempAndPress { get; set; } = false;

        /// <summary>
        /// 是否启用保护罩
        /// </summary>
        public bool IsUseProtectCover { get; set; } = false;

        /// <summary>
        /// 启用温湿度气压计
        /// </summary>
        public bool IsUseTemperaturePressureSensor { get; set; } = false;

        /// <summary>
        /// 启用下雨检测功能
        /// </summary>
        public bool IsUserRainFallSensor { get; set; } = false;

        /// <summary>
        /// 有效雨量(mm)
        /// </summary>
        public double RainFallThreshold { get; set; } = 2d;
    }

    /// <summary>
    /// The whole project configuration. GetSummy needs StationInfo, PointInfos and Periods to be
    /// non-null, and IsSaveAs needs PointInfos and Periods to be non-null on both sides; otherwise
    /// a NullReferenceException follows.
    /// </summary>
    public class ProjectConfigs
    {
        /// <summary>
        /// 点
        /// </summary>
        public List<PointInfo> PointInfos { get; set; }
        
        /// <summary>
        /// 测站
        /// </summary>
        public StationInfo StationInfo { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        public List<Period> Periods { get; set; }

        /// <summary>
        /// 设置
        /// </summary>
        public Setting Setting { get; set; }
        
        /// <summary>
        /// 工程编号
        /// </summary>
        public string ProjectCode { get; set; }

        /// <summary>
        /// Builds the text line by line: a station section, then a points section whose lines are
        /// followed directly by the period lines with no header of their own, then the activation
        /// flag.
        /// </summary>
        public string GetSummy()
        {
            StringBuilder summy = new StringBuilder();
            summy.AppendLine("[测站]");
            // Coordinates use five decimals via ToString("F5") in the current culture; for
            // example, N 3512345.1 prints as 3512345.10000.
            summy.AppendLine($"{StationInfo.PointName},{StationInfo.N.ToString("F5")},{StationInfo.E.ToString("F5")},{StationInfo.Z.ToString("F5")}");
            summy.AppendLine("[测点]");
            // An empty PointInfos writes the header with no lines beneath it.
            foreach(var point in PointInfos)
            {
                // The fields are name, N, E, Z, prism constant and target height, comma-separated
                // in that order; the last two use default formatting.
                summy.AppendLine($"{point.PointName},{point.N.ToString("F5")},{point.E.ToString("F5")},{point.Z.ToString("F5")},{point.PrismConst},{point.TargetHeight}");
            }
            foreach (var po in Periods)
            {
                // Hour and minute are not zero-padded, so Round 8 at 9:05 prints as "8,9:5".
                summy.AppendLine($"{po.Round},{po.TimingHour}:{po.TimingMinute}");
            }
            summy.AppendLine("[是否激活]");
            // Prints True or False.
            summy.AppendLine(IsActivated.ToString());
            return summy.ToString();
        }

        /// <summary>
        /// Returns false at the first difference, checking in this order: counts, StationInfo,
        /// Setting, each point, then each period. ProjectCode, IsActivated, Remark and Version are
        /// not compared.
        /// </summary>
        public bool IsSaveAs(ProjectConfigs config)
        {
            // The count checks come first so the index loops below cannot run past the end of
            // config's lists. For example, Periods counts of 3 and 4 return false here without
            // looking at any points.
            if(Periods.Count != config.Periods.Count)
                return false;
            if (PointInfos.Count != config.PointInfos.Count)
                return false;
            // Object.Equals falls back to reference equality because StationInfo, Setting,
            // PointInfo and Period declare no Equals override. Equal values held in separate
            // objects therefore count as different, while two nulls count as equal.
            if (!Object.Equals(StationInfo, config.StationInfo))
                return false;
            // Setting likewise matches only when both configs reference the same Setting object,
            // or both are null.
            if (!Object.Equals(Setting, config.Setting))
                return false;
            // Elements are compared by position, so the same points in a different order give
            // false.
            for(int i = 0; i < PointInfos.Count; i++)
            {
                if(!Object.Equals(PointInfos[i],config.PointInfos[i]))
                    return false;
            }
            for (int i = 0; i < Periods.Count; i++)
            {
                if (!Object.Equals(Periods[i], config.Periods[i]))
                    return false;
            }
            // Reached only when the counts match and every compared reference is identical or both
            // are null.
            return true;
        }

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool IsActivated { get; set; } = true;

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; } = FormatHelper.GetWord("Empty");

        /// <summary>
        /// 版本
        /// </summary>
        public int Version { get; set; } = 1;
    }
}
