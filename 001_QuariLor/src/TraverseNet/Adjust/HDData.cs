/*
 * Models one horizontal-distance observation between a station and a target. It keeps the averaged
 * distance, an original value for rollback, and the residual against the distance computed from
 * the current approximate coordinates. It also records the first residual ever set. UpdateResidual
 * refreshes the cached geometry before forming the residual, and CalFirstFullyPartialDerivative
 * reads that same cached geometry. The geometry must therefore be refreshed after coordinates
 * change and before coefficients are built.
 */
using System;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class HDData : TsMeasureData, IHDAdjData
    {

        /// <summary>
        /// 第一次迭代时，计算出来的残差
        /// 这个值用来评估，HD是否具有穿越信息
        /// </summary>
        public virtual double FirstIterationResidual { get; private set; } = double.NaN;

        /// <summary>
        /// Backing field for HDResidual. The first value written also becomes
        /// FirstIterationResidual.
        /// </summary>
        private double hDResidual = 0;

        public HDData(BaseApproximateValue target, BaseApproximateValue station) : base(target, station)
        {
        }

        /// <summary> 观测值与近似值的差 </summary>
        public double HDResidual
        {
            get
            {
                return hDResidual;
            }

            // NaN marks "not yet set", so only the first assignment is captured. Later iterations
            // change HDResidual but never FirstIterationResidual.
            set
            {
                hDResidual = value;
                if (double.IsNaN(FirstIterationResidual))
                    FirstIterationResidual = value;
            }
        }


        /// <summary>距离改正数</summary>
        public double Vhd { get; set; }


        double avgHD = 0;
        /// <summary>
        /// 平均水平距离
        /// </summary>
        public double AvgHD
        {
            // While OrglHD is still 0, each assignment also becomes the original. For example,
            // setting 125.432 and then 125.440 leaves OrglHD at 125.432.
            get => avgHD; set { avgHD = value; if (this.OrglHD == 0) { OrglHD = value; } }
        }
        /// <summary>
        /// 未经过任何改正的AvgHD，用于强制改正后无法恢复复原平差点
        /// </summary>
        public double OrglHD { get; private set; }

        /// <summary>
        /// 水平距离测量中误差
        /// </summary>
        public double HD_MsAcc { get; set; }

        /// <summary>
        /// Converts millimetres to metres and shifts both values, so ReCover restores the shifted
        /// distance. For example, 5 mm adds 0.005.
        /// </summary>
        public void OrglAppendValue(double mm)
        {
            this.AvgHD += mm / 1000.0;
            this.OrglHD += mm / 1000.0;
        }
       
        /// <summary>更新HD值的残差信息，是预测值/近似值的残差值</summary>
        public void UpdateResidual()
        {
            UpdatedNEAndHDApp();
            // Residual = observed average minus approximate distance, using the geometry just
            // refreshed from the current coordinates.
            this.HDResidual = this.AvgHD - this.HDApproximate;
        }

        public HDData Clone()
        {
            return (HDData)this.MemberwiseClone();
        }
        /// <summary>
        /// Discards every correction applied to AvgHD since the original was captured, and returns
        /// this instance for chaining.
        /// </summary>
        public HDData ReCover()
        {
            this.AvgHD = this.OrglHD;
            return this;
        }

        public override TaylorFullyPartialDerivative CalFirstFullyPartialDerivative()
        {
            TaylorFullyPartialDerivative HD_dat = new TaylorFullyPartialDerivative(this.Index)
            {
                IndexOfX1 = this.P1.IndexOfX,
                IndexOfY1 = this.P1.IndexOfY,

                IndexOfX2 = this.P2.IndexOfX,
                IndexOfY2 = this.P2.IndexOfY,
            };
            // For S = √(dN²+dE²), the target coefficients are dN/S and dE/S, and the station gets
            // their negatives. For example, dN=30 and dE=40 give S=50, 0.6 and 0.8. Control points
            // are skipped, so they are not treated as unknowns. If the points coincide, S is 0 and
            // the coefficients become NaN.
            var dN = this.dNo;
            var dE = this.dEo;
            var hdApprox = this.HDApproximate;
            var sOfHD_X1 = dN / hdApprox;
            var sOfHD_Y1 = dE / hdApprox;
            if (!this.Station.IsControlPoint)
            {
                HD_dat.fdX1 = -1 * sOfHD_X1;
                HD_dat.fdY1 = -1 * sOfHD_Y1;
            }

            if (!this.Target.IsControlPoint)
            {
                HD_dat.fdX2 = sOfHD_X1;
                HD_dat.fdY2 = sOfHD_Y1;
            }

            // A distance has no orientation term, and here no height terms.
            HD_dat.fdAngP = 0;
            HD_dat.fdZ1 = 0;
            HD_dat.fdZ2 = 0;
            return HD_dat;
        }

    }
}
