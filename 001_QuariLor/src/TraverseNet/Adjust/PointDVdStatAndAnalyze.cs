/*
 * Holds the results of comparing height-difference differences between two observation periods at
 * one station. The results are a mean and a mean error in mm, the name of the point taken as the
 * most stable reference, and a per-point list that adds a suspected horizontal movement to the
 * base BaseDvd data.
 */
using MathNet.Numerics.Distributions;
using System.Collections.Generic;
using System.ComponentModel;


namespace QuariLor.TraverseNet.Adjust
{
    [Description("")]
    public class PointDVdDisplace : BaseDvd
    {
        [Description("水平距离疑似移动，值= [此点- 稳定点] 水平净空收敛，单位：mm")]
        public double HorizontalMovement { get; set; }
    }

    /// <summary>
    /// 单个测站下2个周期间进行‘高差差’分析，分析其稳定性
    /// </summary>
    [Description("单个测站下2个周期间进行‘高差差’分析，分析其稳定性")]
    public class OneStPointDvds
    {
        [Description("测站名")]
        public string Station { get; set; }

        [Description("高差差均值，单位：mm")]
        public double DvdMean { get; set; }

        [Description("高差差中误差，单位：mm")]
        public double DVdMeanError { get; set; }

        /// <summary>
        /// Movements in PointdVDs are stated relative to the point named here.
        /// </summary>
        [Description("用于计算水平净空的基准方向，认为是两个周期中最稳定的一个点")]
        public string BaseDirName { get; set; }

        /// <summary>
        /// 存储此点前视，高差数据变化，与基准点高差差，同第一期与第二期的高差差形成合适的‘2任意’下的供水平净空计算的数据
        /// </summary>
        public List<PointDVdDisplace> PointdVDs { get; } = new List<PointDVdDisplace>();

    }
}
