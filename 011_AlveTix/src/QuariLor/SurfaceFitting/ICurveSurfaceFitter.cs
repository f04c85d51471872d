using System.Collections.Generic;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// Settings for a moving-window surface fitter; each IsNeed/IsEnable flag tells whether the
    /// matching setting is used.
    /// </summary>
    public interface ICurveSurfaceFitter : ISurfaceParmeter
    {
        /// <summary>
        /// 距离移动窗口内点的最小数量
        /// </summary>
        bool IsNeedSetNearSamplePointCount { get; }
        /// <summary>
        /// Number of nearest sample points taken into each local fit.
        /// </summary>
        int NearSamplePointCount { get; set; }
        /// <summary>
        /// 是否需要单位有效均方根半径（有效距离占多大比例的单位标准时，让每个中心点的权为0.5）
        /// </summary>
        bool IsNeedUnitEffectiveRadius { get; }
        /// <summary>
        /// 单位有效均方根半径（有效距离占多大比例的单位标准时，让每个中心点的权为0.5）
        /// </summary>
        double UnitEffectiveRadius { get; set; }
        /// <summary>
        /// 是否需要有效半径（距离大于这个值的选项，都将被舍弃）
        /// </summary>
        bool IsNeedEffectiveRadius { get; }
        /// <summary>
        /// 有效半径（距离大于这个值的选项，都将被舍弃）
        /// </summary>
        double EffectiveRadius { get; set; }
        /// <summary>
        /// 是否支持切换二元曲面的计算方法
        /// </summary>
        bool IsEnableSelectLQSurfaceFitMethod { get; }
        /// <summary>
        /// Used only when IsEnableSelectLQSurfaceFitMethod is true; AUTO chooses by the number of
        /// parameters.
        /// </summary>
        LQSurfaceFitMethod LQSurfaceFitMethod { get; set; }
        /// <summary>
        /// 是否支持使用放样模式
        /// </summary>
        bool IsEnableUseFittingGroup { get; }
        /// <summary>
        /// 放样模式下的样本点分组
        /// </summary>
        List<List<ICoordinate>> FitGroups { get; set; }
        /// <summary>
        /// 使用单层的样本点
        /// </summary>
        List<ICoordinate> SamplePoints { get; set; }
        /// <summary>
        /// 是否支持使用抗差过滤功能
        /// </summary>
        bool IsEnableRmoveNoise { get; }
        /// <summary>
        /// 是否开启抗差过滤功能
        /// </summary>
        bool IsRmoveNoise { get; set; }
        /// <summary>
        /// 抗差过滤功能的倍数阈值
        /// </summary>
        double TimesOfResidualMeanErrorFilt { get; set; }
        /// <summary>
        /// 抗差过滤功能的绝对残差阈值
        /// </summary>
        double ResidualThresHold { get; set; }
        /// <summary>
        /// Call after the settings are changed and before fitting.
        /// </summary>
        void Initial();
    }
}
