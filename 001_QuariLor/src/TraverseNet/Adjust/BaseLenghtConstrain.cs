namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// Known end-point coordinates and their covariance terms for one pair of points. The
    /// constraint classes derive their target differences and precisions from these.
    /// </summary>
    public class BaseLenghtConstrain : IConstrainPair
    {
        /// <summary>
        /// 已知边长
        /// </summary>
        public bool IsKnowEdge { get; set; } = false;

        /// <summary>
        /// 起算点点名
        /// </summary>
        public virtual string P1Name { get; }

        /// <summary>
        /// 终止点点名
        /// </summary>
        public virtual string P2Name { get; }

        /// <summary>
        /// 起算点N
        /// </summary>
        public double P1N { get; set; }

        /// <summary>
        /// 起算点E
        /// </summary>
        public double P1E { get; set; }

        /// <summary>
        /// 起算点Z
        /// </summary>
        public double P1Z { get; set; }

        /// <summary>
        /// 终止点N
        /// </summary>
        public double P2N { get; set; }

        /// <summary>
        /// 终止点E
        /// </summary>
        public double P2E { get; set; }

        /// <summary>
        /// 终止点Z
        /// </summary>
        public double P2Z { get; set; }

        /// <summary>
        /// 起算点dNN方差
        /// </summary>
        public double P1dNN { get; set; }
        /// <summary>
        /// 起算点dEE方差
        /// </summary>
        public double P1dEE { get; set; }
        /// <summary>
        /// 起算点dZZ方差
        /// </summary>
        public double P1dZZ { get; set; }

        /// <summary>
        /// 起算点dNE协方差
        /// </summary>
        public double P1dNE { get; set; }
        /// <summary>
        /// 起算点dNZ协方差
        /// </summary>
        public double P1dNZ { get; set; }
        /// <summary>
        /// 起算点dEZ协方差
        /// </summary>
        public double P1dEZ { get; set; }

        /// <summary>
        /// 终止点dNN方差
        /// </summary>
        public double P2dNN { get; set; }
        /// <summary>
        /// 终止点dEE方差
        /// </summary>
        public double P2dEE { get; set; }
        /// <summary>
        /// 终止点dZZ方差
        /// </summary>
        public double P2dZZ { get; set; }

        /// <summary>
        /// 终止点dNE协方差
        /// </summary>
        public double P2dNE { get; set; }
        /// <summary>
        /// 终止点dNZ协方差
        /// </summary>
        public double P2dNZ { get; set; }
        /// <summary>
        /// 终止点dEZ协方差
        /// </summary>
        public double P2dEZ { get; set; }


        /// <summary>
        /// A shallow copy, which is enough here because all fields are value types or strings.
        /// </summary>
        public virtual BaseLenghtConstrain Clone()
        {
            return (BaseLenghtConstrain)this.MemberwiseClone();
        }
    }
}
