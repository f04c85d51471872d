using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 执行拟稳定分析的方法类 采用1 、出最弱点；2、补充稳定点，分组编号，形成一块、三块、２块等方式
    /// 需要坐标中误差评定
    /// </summary>

    public interface IQusasiSteadyReferCoord : ICoordinatePoint
    {
        /// <summary>
        /// 计算拟稳平差的时候，是否作为控制点
        /// </summary>
        [Description("计算拟稳平差的时候，是否作为控制点")]
        bool IsControlPoint { get; set; }

        /// <summary>
        /// 克隆对象自身
        /// </summary>
        IQusasiSteadyReferCoord Clone();
    }
}
