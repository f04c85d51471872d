/*
 * Station setup data. IStation holds the instrument height, the station coordinate and the
 * orientation settings, and refers to an IBackSightPoint, which pairs a point name with its point
 * and the reflector sighted on it.
 */
namespace TSUI
{
    using QuariLor;
    using QuariLor.TraverseNet;
    using TsControlor.Model;

    /// <summary>
    /// 测站：坐标、仪器高和后视，设站和后方交会窗口读写它
    /// </summary>
    public interface IStation
    {
        double StationHeight { get; set; }
        ICoordinate StationCoordinate { get; set; }
        IBackSightPoint BackSightPoint { get; set; }
        int SetAzimuthMethod { get; set; }
        bool IsUseSpecifiedBackSight { get; set; }
        double BacksightAzimuth { get; set; }
    }

    /// <summary>
    /// 后视点：点名、点和棱镜
    /// </summary>
    public interface IBackSightPoint
    {
        /// <summary>
        /// The name is read-only here, while the reflector and the point can be replaced.
        /// </summary>
        string PointName { get; }
        ReflectorDefine Reflector { get; set; }
        BaseCsPoint Point { get; set; }
    }
}
