using QuariLor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetSection
{ 
    /// <summary>
    /// Section editing on a CAD view, covering picking, moving, redrawing, deleting, export and
    /// measuring.
    /// </summary>
    public interface ISetSectionByCad
    {  
        /// <summary>
        /// 删除一个剖面
        /// </summary>
        void DeleteSection();
        
        /// <summary>
        /// 重绘剖面
        /// </summary>
        void ReDrawSection(Section section);
        
        /// <summary>
        /// 拾取剖面点
        /// </summary>
        void PickUpSection();
        
        /// <summary>
        /// 移动剖面
        /// </summary>
        void MoveSection();
         
        /// <summary>
        /// 输出到CAD
        /// </summary>
        void OuputDwg();

        /// <summary>
        /// 绘制标尺
        /// </summary>
        void CallRuler();

        /// <summary>
        /// 添加到测点集中
        /// </summary>
        void AppendMoreStudyPoints(List<StudyPoint> studyPoints);

        /// <summary>
        /// Redraws the view; point display width defaults to 0.8.
        /// </summary>
        void Refresh(double PointDisplayWidth = 0.8);
        
    }
}
