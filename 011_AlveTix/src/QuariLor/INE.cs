namespace QuariLor
{
    /// <summary>
    /// N,E平面坐标。坐标类，这里面不包含数据，只做方法支持
    /// </summary>
    public interface INE
    {
        /// <summary>
        /// 北向坐标
        /// </summary>
        double N { get; set; }
        /// <summary>
        /// 东向坐标
        /// </summary>
        double E { get; set; }
    }

    /// <summary>
    /// 高程基础的三维坐标。NEZ三个属性坐标接口，在此接口上增加各种功能。这里面不包含数据，只做方法支持
    /// </summary>
    public interface ICoordinate : INE
    {
        /// <summary>
        /// Z坐标高程点。不支持三维以上数据。
        /// </summary>
        double Z { get; set; }
    }

    /// <summary>
    /// 计算测站近似坐标用的控制点
    /// </summary>
    public interface IMeasurePoint : ICoordinate, INE
    {
        /// <summary>
        /// The Expected values are the predicted observations to this point, on both faces.
        /// </summary>
        double TargetHeight { get; set; }
        double ExpectedSd { get; set; }
        double ExpectedLHar { get; set; }
        double ExpectedLVar { get; set; }
        double ExpectedRHar { get; set; }
        double ExpectedRVar { get; set; }
    }
    public interface ISd
    {
        double SD { get; set; }
        double Har { get; set; }
        double Var { get; set; }
    }

    /// <summary>
    /// 计算测站近似坐标用的控制点
    /// </summary>
    public interface IBaseStData : ICoordinate, INE
    {
        /// <summary>
        /// Instrument height above the station mark.
        /// </summary>
        double STATION_HIGHT { get; set; }
    }

    /// <summary>
    /// 包含源系中的xy坐标
    /// </summary>
    public interface ISourceXY
    {
        /// <summary>
        /// 原始坐标系中的x值
        /// </summary>
        double SourceX { get; set; }
        /// <summary>
        /// 原始坐标系中的y值
        /// </summary>
        double SourceY { get; set; }
    }

    /// <summary>
    /// xyz坐标
    /// </summary>
    public interface IXYZ : IXY
    {
        /// <summary>
        /// Separate from ICoordinate: this uses X/Y, not N/E.
        /// </summary>
        double Z { get; set; }
    }
}
