/*
 * Holds Taylor expansion coefficients for one observation function. First-order values for the two
 * end points and the angle sit beside the positions where each lands in external coefficient
 * arrays. Every index starts at -1, which no list position equals, so an unassigned slot can be
 * detected before use. The further fd pairs are plain settable doubles, and this class computes
 * none of them.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 泰勒全微分系数
    /// </summary>
    public class TaylorFullyPartialDerivative
    {
        public double fdX1 { get; set; }
        public double fdY1 { get; set; }
        public double fdZ1 { get; set; }
        public double fdX2 { get; set; }
        public double fdY2 { get; set; }
        public double fdZ2 { get; set; }
        public double fdAngP { get; set; }
        /// <summary>
        /// 在fdNorthingEasting中，x的位置
        /// </summary>
        public int IndexOfX1 { get; set; } = -1;
        /// <summary>
        /// 在fdNorthingEasting中，y的位置
        /// </summary>
        public int IndexOfY1 { get; set; } = -1;
        /// <summary>
        /// 在fdHeights中，x的位置
        /// </summary>
        public int IndexOfZ1 { get; set; } = -1;
        /// <summary>
        /// 在fdNorthingEasting中，x的位置
        /// </summary>
        public int IndexOfX2 { get; set; } = -1;
        /// <summary>
        /// 在fdNorthingEasting中，y的位置
        /// </summary>
        public int IndexOfY2 { get; set; } = -1;
        /// <summary>
        /// 在fdHeights中，x的位置
        /// </summary>
        public int IndexOfZ2 { get; set; } = -1;
        /// <summary>
        /// 方位角相对位置
        /// </summary>
        public int IndexOfAngP { get; set; } = -1;


        /// <summary>
        /// There is no parameterless constructor, so every instance must name its function index
        /// when it is created.
        /// </summary>
        public TaylorFullyPartialDerivative(int funcIndex)
        {
            FuncIndex = funcIndex;
        }
        /// <summary>
        /// Only the constructor assigns it here. It identifies which observation function these
        /// coefficients belong to.
        /// </summary>
        public int FuncIndex { get; set; }
        public double fdXstdXst { get; set; }
        public double fdYstdYst { get; set; }
        public double fdXstdYst { get; set; }
        public double fdYstdXst { get; set; }
        public double fdXpdXp { get; set; }
        public double fdYpdYp { get; set; }
        public double fdXpdYp { get; set; }
        public double fdYpdXp { get; set; }
        public double fdXstdXp { get; set; }
        public double fdXstdYp { get; set; }
        public double fdYstdXp { get; set; }
        public double fdYstdYp { get; set; }
        public double fdXpdXst { get; set; }
        public double fdYpdXst { get; set; }
        public double fdXpdYst { get; set; }
        public double fdYpdYst { get; set; }
    }
}
