using System;
using System.ComponentModel;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 基础的报表输出类接口
    /// </summary>
    public interface IBaseReportHandler
    {
        /// <summary>
        /// 处理过程中的进度变化
        /// </summary>
        Action<int, int, string> ProcessChangeEvent { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 是否需要选择变形量类型？
        /// </summary>
        bool NeedSelectVarModel { get; }

        /// <summary>
        /// 是否需要选择观测点班组
        /// </summary>
        bool NeedSelectPointTeam { get; }

        /// <summary>
        /// 是否支持使用观测点别名替换
        /// </summary>
        bool IsEnableUsePointNameReplace { get; }

        /// <summary>
        /// 是否启用观测点别名替换
        /// </summary>
        bool IsUsePointNameReplace { get; set; }

        /// <summary>
        /// 是否使用可视化工具过滤器
        /// </summary>
        bool IsUseOutputFilter { get; set; }

        /// <summary>
        /// 是否使用独立坐标系
        /// </summary>
        bool IsUseCoordinateBase { get; set; }

        /// <summary>
        /// 是否允许使用独立坐标系
        /// </summary>
        bool IsEnableUseCoordinateBase { get; }

        /// <summary>
        /// 是否允许使用过滤器过滤数据
        /// </summary>
        bool IsEnableUseOutputFilter { get; }

        /// <summary>
        /// 过滤过滤日志等级
        /// </summary>
        AlarmLeval FilterLevel { get; set; }

        /// <summary>
        /// 是否需要选择观测点
        /// </summary>
        bool NeedSelectPoints { get; }

        /// <summary>
        /// 是否需要选择计算方法
        /// </summary>
        bool NeedSelectCalMethod { get; }

        /// <summary>
        /// 是否需要用户输入
        /// </summary>
        /// <returns></returns>
        bool NeedUserData { get; }

        /// <summary>
        /// 是否需要选择周期
        /// </summary>
        bool NeedSelectCyc { get; }

        /// <summary>
        /// 是否支持输出统计图，如果true，那么在选择周期的选项中才显示图要导出那几个周期
        /// </summary>
        bool CanOutPutChart { get; }

        /// <summary>
        /// 是否导出统计图
        /// </summary>
        bool IsOutPutChart { get; set; }

        /// <summary>
        /// 用户设置数据 <br></br>
        /// 比如超限报表,最大超限值？<br></br>
        /// 在界面上可以展示出来等改编
        /// </summary>
        string UserData { get; set; }

        /// <summary>
        /// 用户设置数据的提示
        /// </summary>
        string UserDataTips { get; }

        /// <summary>
        /// 选择的观测点
        /// </summary>
        PointNameID[] SelectPoints { get; set; }

        /// <summary>
        /// 选择的班组,0表示现场，1表示内业，2表示无班组
        /// </summary>
        long SelectPointTeam { get; set; }

        /// <summary>
        ///  选择的任务
        /// </summary>
        TMOSTask SelectTask { get; set; }

        /// <summary>
        /// 选择的项目
        /// </summary>
        TMOSProject SelectProject { get; set; }

        /// <summary>
        /// 起始周期
        /// </summary>
        int SelectStartCyc { get; set; }

        /// <summary>
        /// 终止周期
        /// </summary>
        int SelectEndCyc { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        [Description("别名")]
        String Alias { get; set; }

        /// <summary>
        /// 报表介绍
        /// </summary>
        string Introduce { get; }

        /// <summary>
        /// 比如数据来源
        /// </summary>
        VarModel VarModel { get; set; }
    }
}
