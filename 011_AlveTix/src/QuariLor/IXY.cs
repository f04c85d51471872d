namespace QuariLor
{
    /// <summary>
    /// x，y 坐标
    /// </summary>
    public interface IXY
    {
        double X { get; set; }
        double Y { get; set; }
    }
}
