using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 此改正数不参加推算，但是要增加到项目中。同轴两个单面棱镜改正数
    /// </summary>
    [Description("此改正数不参加推算，但是要增加到项目中。同轴两个单面棱镜改正数")]
    public class CoaxialPrismHdVdHarCorrection: QuariLor.TraverseNet.Adjust.BaseHdVdHarCorrection
    {
        /// <summary>
        /// 实际朝向测站的棱镜，要归算到公共，但不朝向的测站棱镜
        /// </summary>
        [Description("实际朝向测站的棱镜，要归算到公共，但不朝向的测站棱镜")]
        public string FaceToStPrism{get;set;}
    }
}
