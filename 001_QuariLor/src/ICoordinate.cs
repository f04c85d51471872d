using QuariLor;
namespace QuariLor
{
    /// <summary>
    /// 坐标接口
    /// </summary>
    public interface ICoordinate : INE
    {
        /// <summary>
        /// 高程
        /// </summary>
        double Z { get; set; }
    }

    /// <summary>
    /// 大地坐标接口
    /// </summary>
    public interface ILocation
    {
        /// <summary>
        /// 经度
        /// </summary>
        double Lng { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        double Lat { get; set; }
    }

    /// <summary>
    /// 大地坐标节点接口
    /// </summary>
    public interface ILocationNode
    {
        /// <summary>
        /// 大地坐标
        /// </summary>
        ILocation Location { get; set; }
    }

    /// <summary>
    /// 量测点接口
    /// </summary>
    public interface IMeasurePoint : ICoordinate, INE
    {
        /// <summary>
        /// 目标高
        /// </summary>
        double TargetHeight { get; set; }
        /// <summary>
        /// 预期斜距
        /// </summary>
        double ExpectedSd { get; set; }
        /// <summary>
        /// 预期水平左角
        /// </summary>
        double ExpectedLHar { get; set; }
        /// <summary>
        /// 预期垂直左角
        /// </summary>
        double ExpectedLVar { get; set; }
        /// <summary>
        /// 预期水平右角
        /// </summary>
        double ExpectedRHar { get; set; }
        /// <summary>
        /// 预期垂直右角
        /// </summary>
        double ExpectedRVar { get; set; }
    }

    /// <summary>
    /// 大地坐标节点接口
    /// </summary>
    public interface INE
    {
        /// <summary>
        /// N
        /// </summary>
        double N { get; set; }
        /// <summary>
        /// E
        /// </summary>
        double E { get; set; }
    }

    /// <summary>
    /// 观测角度、距离接口
    /// </summary>
    public interface ISd
    {
        /// <summary>
        /// 斜距
        /// </summary>
        double SD { get; set; }
        /// <summary>
        /// 水平角
        /// </summary>
        double Har { get; set; }
        /// <summary>
        /// 垂直角
        /// </summary>
        double Var { get; set; }
    }

    /// <summary>
    /// 原始坐标接口
    /// </summary>
    public interface ISourceXY
    {
        /// <summary>
        /// 原始坐标X
        /// </summary>
        double SourceX { get; set; }
        /// <summary>
        /// 原始坐标Y
        /// </summary>
        double SourceY { get; set; }
    }

    /// <summary>
    /// 二维坐标接口
    /// </summary>
    public interface IXY
    {
        /// <summary>
        /// X
        /// </summary>
        double X { get; set; }
        /// <summary>
        /// Y
        /// </summary>
        double Y { get; set; }
    }

    /// <summary>
    /// 三维坐标接口
    /// </summary>
    public interface IXYZ : IXY
    {
        /// <summary>
        /// Z
        /// </summary>
        double Z { get; set; }
    }
}
