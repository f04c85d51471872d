using TsControlor.Model;
using TsControlor.Manager;
using QuariLor;
using QuariLor.TraverseNet;
using TsControlor.Sensor;

namespace TsControlor.BLL.MeasureSection
{
    /// <summary>
    /// 用于转站归算之扩展的PointPosition
    /// </summary>
    public class PointPositionEx : PointPosition
    {
        /// <summary>
        /// 获取当前这个对象的浅复制的副本
        /// </summary>
        /// <returns></returns>
        public new PointPositionEx Clone()
        {
            // This is a shallow copy: reference members of the clone and the original point to the
            // same objects.
            return (PointPositionEx)this.MemberwiseClone();
        }

        /// <summary>
        /// 点位实际坐标N
        /// </summary>
        public double ActualN { get; internal set; }
        /// <summary>
        /// 点位实际坐标E
        /// </summary>
        public double ActualE { get; internal set; }
        /// <summary>
        /// 点位实际坐标Z
        /// </summary>
        public double ActualZ { get; internal set; }
    }
}
