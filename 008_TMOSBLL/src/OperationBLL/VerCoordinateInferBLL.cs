/*
 * Defines the four point-selection states, Cp or Sp and chosen or not, and the modes for inferring
 * a point's coordinates, from none through resection and station-based reckoning to coordinate
 * constraints.
 */
using System.ComponentModel;

namespace TMOS_BLL.OperationBLL
{
    public enum SelectPointType { unChoseCp, haveChoseCp, UnChoseSp, HaveChoseSp }
    /// <summary>
    /// 平差方式
    /// </summary>
    public enum VerInferMode
    {
        
        /// <summary>
        /// UnInfer is 0, so it is the value of any VerInferMode field that is never assigned.
        /// </summary>
        UnInfer,
        /// <summary>
        /// 后方交会
        /// </summary>
        [Description("使用控制点进行后方交会")]
        UseCpResection,
        [Description("测站&观测值推算")]
        BySt,
        /// <summary>
        /// 已知点边角交会
        /// </summary>
        [Description("测站&观测值推算")]
        ByKnowSt,
        [Description("如果是测站，使用公共点后方交会")]
        UsePublicPointResection,

        [Description("控制点，本身为控制点，不需要推算")]
        IsControlPoint,

        [Description("使用坐标约束推算")]
        UseCoordContrain,
      
    }
}
