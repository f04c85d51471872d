/*
 * Each member has a fixed integer, so reordering members changes no stored or cast value. Unit
 * codes run from 0 to 8.
 */
namespace QuariLor
{
    public enum VisualAngle
    {
        NE = 0,
        ZE = 1,
        ZN = 2
    }
    public enum Unit
    {
        None = 0,
        M = 1,
        MM = 2,
        MMpd = 3,
        Deg = 4,
        DMS = 5,
        Degpd = 6,
        Sec = 7,
        Secpd = 8
    }
    /// <summary>
    /// 角度字符串格式
    /// </summary>
    public enum AngleStrFormat
    {
        NORMAL_ANGLE = 0,
        SPA_ANGLE
    }

    /// <summary>
    /// 输出格式
    /// </summary>
    public enum OutPutFormat
    {
        Degree,
        Radian
    }
}
