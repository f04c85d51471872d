namespace QuariLor
{
    /// <summary>
    /// 列车比例因子计算中的一个数据包（GNSS 姿态、姿态变化或记录包）。
    /// 分组结构 TrainGroupPackage 按类型收存这些包。
    /// </summary>
    public class TMOSPackage
    {
    }
}
