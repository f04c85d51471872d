/*
 * Contract for a start point of an adjustment: point info and N/E coordinates, an ID, a read-only
 * spare-control flag, a Clone method, target height, reflector ID and a remark.
 */
using QuariLor;
using QuariLor.TraverseNet;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 平差起算数据
    /// </summary>
    [Description("平差起算数据")]
    public interface IAdjIniPoint: IPointInfo, ICoordinate, INE
    {
        /// <summary>
        /// 点ID。这个点可能在本表里面的ID。也可能是LearnStudy表里面的ID。
        /// 不过两个ID是完全可以区分的，因为两个表ID无交集
        /// </summary>
        long ID { get; set; }
        bool IsSpareControlPoint { get; }
        IAdjIniPoint Clone();

        double TargetHeight { get;set; }
        long ReflectorId { get; set; }

        string REMARK { get; set; }
    }
}
