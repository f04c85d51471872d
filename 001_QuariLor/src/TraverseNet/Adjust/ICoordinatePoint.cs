/*
 * Adds a settable point name to the members of ICoordinate and INE.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 带有点名属性的三维坐标
    /// </summary>
    public interface ICoordinatePoint : ICoordinate, INE
    {
        string POINT_NAME { get; set; }
    }
}
