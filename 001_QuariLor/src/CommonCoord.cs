namespace QuariLor;

/// <summary>
/// 共用座標基礎類
/// </summary>
public abstract class BaseSourceXY : ISourceXY
{
    /// <summary>
    /// 原始X
    /// </summary>
    public double SourceX { get; set; }
    /// <summary>
    /// 原始Y
    /// </summary>
    public double SourceY { get; set; }
}
/// <summary>
/// 共用座標類
/// </summary>
public class CommonCoord : BaseSourceXY
{
    /// <summary>
    /// 原始Z(參考用, 椭球高)
    /// </summary>
    public double SourceZ { get; set; }
    /// <summary>
    /// 目標X
    /// </summary>
    public double TargetX { get; set; }
    /// <summary>
    /// 目標Y
    /// </summary>
    public double TargetY { get; set; }
    /// <summary>
    /// 目標Z
    /// </summary>
    public double TargetZ { get; set; }
    /// <summary>
    /// 構造函數
    /// </summary>
    public CommonCoord() { }
    /// <summary>
    /// 構造函數
    /// </summary>
    /// <param name="sourceX">原始X</param>
    /// <param name="sourceY">原始Y</param>
    /// <param name="sourceZ">原始高</param>
    /// <param name="targetX">目標X</param>
    /// <param name="targetY">目標Y</param>
    /// <param name="targetZ">目標高</param>
    public CommonCoord(double sourceX, double sourceY, double sourceZ,
        double targetX, double targetY, double targetZ)
    {
        // Stores all six values as given, with no check, so NaN or infinite values pass through
        // unchanged.
        SourceX = sourceX;
        SourceY = sourceY;
        SourceZ = sourceZ;
        TargetX = targetX;
        TargetY = targetY;
        TargetZ = targetZ;
    }
    /// <summary>
    /// 克隆
    /// </summary>
    /// <returns></returns>
    public CommonCoord Clone()
    {
        // 直接调用MemberwiseClone进行浅拷贝
        return (CommonCoord)this.MemberwiseClone();
    }
	/// <summary>
	/// 获取坐标
	/// </summary>
	/// <returns></returns>
	public Coordinate GetCoordinate()
	{
		// Target X maps to easting and target Y to northing. The source values are not carried
		// over, so the result holds only the transformed position.
		var results = new Coordinate
		{
			E = this.TargetX,
			N = this.TargetY,
			Z = this.TargetZ
		};


		// A new Coordinate is built on every call, so changing the result does not change this
		// point.
		return results;
	}
}
