/*
 * Holds the outcome of adjusting one cycle on top of CommonExecuteResult: the adjusted records,
 * the study-point coordinates actually used, the cycle number, and three flags that all start
 * false for the control-point check, any movement it found, and the control-point update, plus the
 * combined adjustment package.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class AdjustOneCycDataRes : CommonExecuteResult
    {
        [Description("计算结果")]
        public List<CulCyc> Result { get; } = new List<CulCyc>();
        [Description("实际用到的学习点坐标，可能和当前坐标是不一样的")]
        public List<IAdjIniPoint> StudyPoints { get; } = new List<IAdjIniPoint>();

        public int Cyc { get; set; }

        [Description("是否了进行控制点检查")]
        public bool IsCheckedCp { get; set; } = false;

        [Description("控制点是否查出了移动")]
        public bool IsCpUnStable { get; set; } = false;

        [Description("是否进行控制点更新成功")]
        public bool IsUpDateCpSuccess { get; set; } = false;
        public TMOSTotalAdjResultPackage TotalAdjResultPackage { get; set; }
    }
}
