/*
 * Holds one row of the linearised equation system: FuncIndex is the row, each IndexOf property is
 * the column of a parameter, and each fd property is the coefficient in that column. Constraint
 * classes build new instances on every call, one per equation.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 泰勒级数展开的偏导数值，尽行单点展开，所以迭代过程需要每回都生成新的实体。
    /// </summary>
    public class TaylorFullyPartialDerivative
    {
        /// <summary>
        /// In the distance constraints shown, X corresponds to the N coordinate and Y to the E
        /// coordinate of each endpoint.
        /// </summary>
        public double fdX1 { get; set; }
        public double fdY1 { get; set; }
        public double fdZ1 { get; set; }
        public double fdX2 { get; set; }
        public double fdY2 { get; set; }
        public double fdZ2 { get; set; }
        public double fdAngP { get; set; }
        /// <summary>
        /// -1 marks a parameter with no column in this row; the vertical constraint sets the X and
        /// Y indices to -1 explicitly.
        /// </summary>
        public int IndexOfX1 { get; set; } = -1;
        public int IndexOfY1 { get; set; } = -1;
        public int IndexOfZ1 { get; set; } = -1;
        public int IndexOfX2 { get; set; } = -1;
        public int IndexOfY2 { get; set; } = -1;
        public int IndexOfZ2 { get; set; } = -1;
        public int IndexOfAngP { get; set; } =-1;
        public TaylorFullyPartialDerivative(int funcIndex)
        {
            this.FuncIndex = funcIndex;
        }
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
