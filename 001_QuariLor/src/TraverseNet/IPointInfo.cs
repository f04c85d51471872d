namespace QuariLor.TraverseNet
{
    using System.ComponentModel;
    /// <summary>
    /// 提供点的一些基本特性
    /// </summary>
    public interface IPointInfo
    {

        /// <summary>
        /// 作为水平控制点
        /// </summary>
        [Description("作为水平控制点")]
        bool IsControlPoint { get; set; }

        /// <summary>
        /// 作为垂直控制点
        /// </summary>
        [Description("作为垂直控制点")]
        bool IsVerControlPoint { get; set; }

        /// <summary>
        /// Point name. This interface sets no format or uniqueness rule for it.
        /// </summary>
        string POINT_NAME { get; set; }

        /// <summary>
        /// Kept apart from the control-point flags. Nothing here stops a point from being a station
        /// and a control point at once.
        /// </summary>
        bool IsStation { get; set; }

        /// <summary>
        /// 是否为起算点
        /// </summary>
        [Description("是否为起算点")]
        bool IsInitialPoint { get; set; }

        /// <summary>
        /// 是否为碎步点
        /// </summary>
        [Description("是否为碎步点")]
        bool IsDetailPoint { get; }


    }
}
