/*
 * Describes a point's roles in a traverse net as flags. IsDetailPoint is get-only, so each
 * implementer works it out rather than a caller setting it.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet
{
    public interface IPointInfo
    {
        [Description("作为水平控制点")]
        bool IsControlPoint { get; set; }
        [Description("作为垂直控制点")]
        bool IsVerControlPoint { get; set; }
        [Description("是否为起算点")]
        bool IsInitialPoint { get; set; }
        string POINT_NAME { get; set; }
        bool IsStation { get; set; }
        [Description("是否为碎步点")]
        bool IsDetailPoint { get; }
    }
}
