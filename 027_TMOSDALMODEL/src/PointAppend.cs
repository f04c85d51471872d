/*
 * Three enums: how appended control points are constrained (by distance or by coordinate
 * difference), which shape points are fitted to, and which condition cancels an upload.
 */
using QuariLor;
using QuariLor.TraverseNet;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 附加模式，控制点追加模式
    /// </summary>
    public enum AppendConstrainType
    {
        DistanceRestrict =0,

        CoordDiffRestrict =1,
    }

    /// <summary>
    /// 点拟合类型
    /// </summary>
    public enum FitType
    {
        None=0,
        Plane =1,
        Circle =2,
        Ellipse =3,
        Line =4,
        Tunnel =5,
        Rigid =6,
        Cylinder =7,
    }

    public enum CancelUpdLoadCondition
    {
        PercentOverRate =0,

        SinglePointOverRate=1,

        SinglePointUpLoadAfterPercentNoOverRate=2
    }
}
