/*
 * Extension that turns a StudyPoint into an adjustment starting point by cloning it into a Csp and
 * returning it as IAdjIniPoint.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 学习点转换为平差用的初始点
    /// </summary>
    public static class ConvertSpTool
    {
        /// <summary>
        /// 复制学习点为平差初始点(Csp)；sp为null时抛出异常
        /// </summary>
        public static IAdjIniPoint GetAdjIniPoint(this StudyPoint sp)
        {
            return sp.Clone<Csp>();
        }
    }
}
