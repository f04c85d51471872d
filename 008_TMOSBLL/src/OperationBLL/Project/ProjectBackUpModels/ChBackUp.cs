using System;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    /// <summary>
    /// Backup of one round observation to one target, holding both telescope faces. There is no
    /// conversion method, so whoever reads this record maps the fields.
    /// </summary>
    public class ChBackUp
    {
        /// <summary>
        /// 测回
        /// </summary>
        public int Cyc { get; set; } = 0;
        /// <summary>
        /// 测回内的测站序
        /// </summary>
        public int MsOrder { get; set; } = 0;
        /// <summary>
        /// 测回数
        /// </summary>
        public int ChNum { get; set; } = 0;
        /// <summary>
        /// 镜站点名
        /// </summary>
        public string PointName { get; set; } = "";
        /// <summary>
        /// Has no initializer, so it stays 0 when the backup omits it. The other Id fields default
        /// to -1.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 正镜水平方向
        /// </summary>
        public double LHar { get; set; }

        /// <summary>
        /// 正镜竖直方向
        /// </summary>
        public double LVar { get; set; }

        /// <summary>
        /// 倒镜水平方向
        /// </summary>
        public double RHar { get; set; }

        /// <summary>
        /// 倒镜竖直方向
        /// </summary>
        public double RVar { get; set; }
        /// <summary>
        /// 正镜水平方向
        /// </summary>
        public string LHarDms { get; set; } = "0.0000";

        /// <summary>
        /// 倒镜水平方向
        /// </summary>
        public string RHarDms { get; set; } = "0.0000";

        /// <summary>
        /// 平均水平方向
        /// </summary>
        public string AvgHar { get; set; } = "0.0000";

        /// <summary>
        /// 正镜竖直方向
        /// </summary>
        public string LVarDms { get; set; } = "0.0000";

        /// <summary>
        /// 倒镜竖直方向
        /// </summary>
        public string RVarDms { get; set; } = "0.0000";

        /// <summary>
        /// 平均竖直方向
        /// </summary>
        public string AvgVar { get; set; } = "0.0000";

        /// <summary>
        /// 正镜斜距
        /// </summary>
        public double LSD { get; set; } = 0;

        /// <summary>
        /// 倒镜斜距
        /// </summary>
        public double RSD { get; set; } = 0;
        /// <summary>
        /// 2C
        /// </summary>
        public double DoubleC { get; set; } = 0;

        /// <summary>
        /// Stored next to DoubleC for the same observation, with no unit or range enforced here.
        /// </summary>
        public double IndexError { get; set; } = 0;

        /// <summary>
        /// 倒镜减正镜的差值
        /// </summary>
        public double DSD { get; set; } = 0;

        /// <summary>
        /// 测量时间
        /// </summary>
        public DateTime Time { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 测站名
        /// </summary>
        public string StationName { get; set; } = "";

        /// <summary>
        /// 目标高
        /// </summary>
        public double TargetHeight { get; set; } = 0;

        /// <summary>
        /// 差值平均水平方向
        /// </summary>
        public double DAvgHar { get; set; } = 0;

        /// <summary>
        /// 差值平均竖直方向
        /// </summary>
        public double DAvgVar { get; set; } = 0;

        /// <summary>
        /// 方位角
        /// </summary>
        public double Azimuth { get; set; } = 0;
        /// <summary>
        /// 差值平均距离
        /// </summary>
        public double DAvgSD { get; set; } = 0;
        /// <summary>
        /// 差值平均距离归算到测站
        /// </summary>
        public double DSdToSp { get; set; } = -1;
        /// <summary>
        /// 期望观测目标Id
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 期望观测任务Id
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 期望观测测站Id
        /// </summary>
        public long StationId { get; set; } = -1;
        /// <summary>
        /// 是否弃用该数据
        /// </summary>
        public bool IsDelete { get; set; } = false;
    }
}
