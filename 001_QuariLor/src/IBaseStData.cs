using QuariLor;

namespace QuariLor
{
    /// <summary>
	/// 测站数据接口
	/// </summary>
	public interface IBaseStData : ICoordinate, INE
    {
        /// <summary>
        /// 测站设备高
        /// </summary>
        double STATION_HIGHT { get; set; }
    }
}
