using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 曲面参数接口
    /// </summary>
    public interface ISurfaceParmeter
    {
        /// <summary>
        /// 输入XY得到Z值
        /// </summary>
        /// <param name="x">输入X</param>
        /// <param name="y">输入Y</param>
        /// <param name="defaultZ">输入Z为0时的缺省处理</param>
        /// <returns></returns>
        double GetZValue(double x, double y, double defaultZ = 0);

        /// <summary>
        /// 曲面拟合方法
        /// </summary>
        LQSurfaceFitMethod LQSurfaceFitMethod { get; }

        /// <summary>
        /// 描述
        /// </summary>
        string Description { get; }
    }

    /// <summary>
    /// 曲面拟合接口
    /// </summary>
    public interface ISurfaceFitter
    {
        /// <summary>
        /// 计算计算曲面参数
        /// </summary>
        /// <param name="samplePoints">采样点</param>
        CommonExecuteResult<ISurfaceParmeter> GetParmeter<T>(IEnumerable<T> samplePoints)
            where T : ICoordinate;

        /// <summary>
        /// 运行最少采样点数
        /// </summary>
        int MinSampleCount { get; }
    }

    /// <summary>
    /// 曲面拟合法
    /// </summary>
    public enum LQSurfaceFitMethod
    {
        /// <summary>
        /// 根据参数个数自动选择
        /// </summary>
        [LQSFDescription("根据参数个数自动选择", Name = "自动")]
        AUTO,
        /// <summary>
        /// 曲面方程：ax + by + cz + d = 0
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cz + d = 0", Name = "平面拟合")]
        OnePower,
        /// <summary>
        /// 曲面方程：ax + by + cx² + dy² + exy + f = z
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cx² + dy² + exy + f = z", Name = "二次曲面")]
        Square,
        /// <summary>
        /// 曲面方程：ax + by + cx² + dy² + exy + fx³ + gy³ + hx²y + iy²x + j = z
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cx² + dy² + exy + fx³ + gy³ + hx²y + iy²x + j = z", Name = "三次曲面")]
        Triple,
        /// <summary>
        /// 柱面（SurfaceFittingAdjustor）；未单列拟合器，按默认的平面拟合
        /// </summary>
        柱面,
    }

    /// <summary>
    /// 曲面拟合方法
    /// </summary>
    public enum CalMethod
    {
        /// <summary>
        /// 一次
        /// </summary>
        OneTm,
        /// <summary>
        /// 二次
        /// </summary>
        TwoTm,
        /// <summary>
        /// 三次
        /// </summary>
        ThreeTm
    }

    /// <summary>
    /// 曲面拟合器
    /// </summary>
    public interface ICurveSurfaceFitter : ISurfaceParmeter
    {
        #region 属性

        #region NearSamplePointCount

        /// <summary>
        /// 需要设置临近采样点数量
        /// </summary>
        bool IsNeedSetNearSamplePointCount { get; }

        /// <summary>
        /// 临近采样点数量
        /// </summary>
        int NearSamplePointCount { get; set; }

        #endregion NearSamplePointCount
        #region UnitEffectiveRadius
        /// <summary>
        /// 需要设置单位有效半径
        /// </summary>
        bool IsNeedUnitEffectiveRadius { get; }
        /// <summary>
        /// 单位有效半径
        /// </summary>
        double UnitEffectiveRadius { get; set; }
        #endregion UnitEffectiveRadius
        #region EffectiveRadius
        /// <summary>
        /// 需要设置有效半径
        /// </summary>
        bool IsNeedEffectiveRadius { get; }
        /// <summary>
        /// 有效半径
        /// </summary>
        double EffectiveRadius { get; set; }
        #endregion EffectiveRadius
        #region LQSurfaceFitMethod

        /// <summary>
        /// 能选择不同的曲面拟合方法
        /// </summary>
        bool IsEnableSelectLQSurfaceFitMethod { get; }

        /// <summary>
        /// Re-declares the fit method as writable, hiding the read-only member from
        /// ISurfaceParmeter.
        /// </summary>
        new LQSurfaceFitMethod LQSurfaceFitMethod { get; set; }
        #endregion LQSurfaceFitMethod
        #region FitGroups

        /// <summary>
        /// 可以分组拟合
        /// </summary>
        bool IsEnableUseFittingGroup { get; }

        /// <summary>
        /// 分组拟合
        /// </summary>
        List<List<ICoordinate>> FitGroups { get; set; }
        #endregion FitGroups
        #region SamplePoints

        /// <summary>
        /// 拟合点
        /// </summary>
        List<ICoordinate> SamplePoints { get; set; }
        #endregion SamplePoints
        #region IsEnableRmove
        /// <summary>
        /// 能去除离群点
        /// </summary>
        bool IsEnableRmoveNoise { get; }

        /// <summary>
        /// 是否去除离群点
        /// </summary>
        bool IsRmoveNoise { get; set; }

        /// <summary>
        /// 残差中误差过滤倍数
        /// </summary>
        double TimesOfResidualMeanErrorFilt { get; set; }

        /// <summary>
        /// 残差阈值
        /// </summary>
        double ResidualThresHold { get; set; }
        #endregion IsEnableRmove

        #endregion 属性

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        void Initial();

        #endregion 方法
    }
}
