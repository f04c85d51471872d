/*
 * Adds a point name and a reflector to the coordinate and measure-point contracts it extends.
 */
using QuariLor;
using TsControlor.Model;

namespace TsControlor.Model
{
    /// <summary>
    /// 测站前视点统一接口，TMOS任务管理器里获取有效的信息放到这个接口对象执行后去保存
    /// </summary>
    public interface ITMOSMeasurePoint : ICoordinate, INE,IMeasurePoint
    {
        string POINT_NAME { get; set; }

        ReflectorDefine Reflector { get; set; }
    }
}
