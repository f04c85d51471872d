/*
 * Measure point created either empty or by copying N, E and Z from any ICoordinate; the rest comes
 * from BaseTargetPosition.
 */
using QuariLor;

namespace TsControlor.BLL.MeasurePoints
{
    /// <summary>
    /// 扫描用的测量点：坐标加上由测站算得的预期角度与斜距。
    /// </summary>
    public class BaseMeasurePoint : BaseTargetPosition, IMeasurePoint
    {
        public BaseMeasurePoint()
        {
        }

        public BaseMeasurePoint(ICoordinate coordinate)
        {
            N = coordinate.N;
            E = coordinate.E;
            Z = coordinate.Z;
        }
    }
}
