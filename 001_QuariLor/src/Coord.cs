namespace QuariLor
{
    /// <summary>
    /// 坐标系统
    /// </summary>
    public enum Coord
    {
        /// <summary>
        /// 北京54
        /// </summary>
        Beijing54 = 0,
        /// <summary>
        /// 西安80
        /// </summary>
        XiAng80 = 1,
        /// <summary>
        /// WGS84
        /// </summary>
        WGS84 = 2,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom = 101
    }
}
