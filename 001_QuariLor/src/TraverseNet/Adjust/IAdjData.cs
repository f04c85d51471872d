using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;


namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    ///  计算中的数据类型
    /// </summary>
    public interface IAdjData : IHarAdjData, IHDAdjData, IVDAdjData
    {
        /// <summary>
        /// 目标点名
        /// </summary>
        string POINT_NAME { get; set; }
        /// <summary>
        /// 平均平距，参与计算的平均平距
        /// </summary>
        double dAvgSD { get; set; }

        /// <summary>
        /// 测回数，用于指定当前的点位属于线路上的第几测回，对于多测回导入的时候必须指定，比如说2
        /// </summary>
        int ChCount { get; set; }

        /// <summary>
        /// 测站名
        /// </summary>
        string StationName { get; set; }


        /// <summary>
        /// 方向中误差：角度值
        /// </summary>
        double HarAcc { get; set; }

        /// <summary>
        /// 天顶角中误差：角度值
        /// </summary>
        double VarAcc { get; set; }

        /// <summary>
        /// 边长中误差：角度值，相对精度要化算为比例的形式
        /// </summary>
        /// 
        /// 必须是以比例的形式提供边长中误差
        /// 
        double SdAcc { get; set; }


        /// <summary>
        /// 坐标推算先验精度
        /// </summary>
        [Description("坐标推算先验精度")]
        double NPrioriAccuracy { get; set; }

        /// <summary>
        /// 坐标推算先验精度
        /// </summary>
        [Description("坐标推算先验精度")]
        double EPrioriAccuracy { get; set; }

        /// <summary>
        /// 坐标推算先验精度
        /// </summary>
        [Description("坐标推算先验精度")]
        double ZPrioriAccuracy { get; set; }


        /// <summary>
        /// Returns a separate IAdjData. Whether nested data is shared depends on the
        /// implementation, so callers should not assume a deep copy.
        /// </summary>
        IAdjData CloneAdjData();

        [Description("目标点对象名")]
        string PtObjName { get; }

        [Description("是否为后视方向")]
        bool IsBase { get; }

        [Description("是否为GPS后视方向")]
        bool GPSBase { get; }
    }
}
