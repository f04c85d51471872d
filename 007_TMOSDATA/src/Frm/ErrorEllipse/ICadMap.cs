using System.Collections.Generic;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    /// <summary>
    /// Drawing surface for error ellipses and for designing study points and measurement paths;
    /// Initial takes the BLL the other members work with.
    /// </summary>
    public interface ICadMap
    {
        /// <summary>
        /// Draws ellipses for a set of adjustment results using the given BLL.
        /// </summary>
        void DrawEllipse(ErrorEllipseBLL BLL, List<BaseAdjResult> BaseAdjResults);
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        void DrawEllipse(EllipseArgs ellipseArgs);

        /// <summary>
        /// 增加推演点
        /// </summary>
        void AddDesignSp();

        /// <summary>
        /// 设置量测路线
        /// </summary>
        void AddDesignPath();

        /// <summary>
        /// 删除推演点
        /// </summary>
        void DeleteDesignStudyPoint(List<DesignStudyPoint> p);

        /// <summary>
        /// 删除设置的路线
        /// </summary>
        void DeleteDesignPath(List<DesignMeasurePath> p);

        /// <summary>
        /// 获取设置的推演点
        /// </summary>
        List<DesignStudyPoint> GetDesignStudyPoints();

        /// <summary>
        /// 获取设置的量测路线
        /// </summary>
        List<DesignMeasurePath> GetDesignMeasurePaths();

        /// <summary>
        /// 初始化
        /// </summary>
        void Initial(ErrorEllipseBLL BLL);


    }
}
