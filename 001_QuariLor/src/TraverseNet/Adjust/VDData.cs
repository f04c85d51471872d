/*
 * Represents one vertical observation between a station and a target. It keeps the adjusted value
 * AvgVD, the first value it received as OrglVD, and the residual against the value predicted from
 * point heights. UpdateResidual must run before the residual is read into the constant vector, and
 * CalFirstFullyPartialDerivative supplies a coefficient row that involves only the two heights.
 */
using System;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 天顶距
    /// </summary>
    public class VDData : TsMeasureData, IVDAdjData
    {
        private double avgVD;

        #region IVDAdjData成员

        /// <summary>
        /// 章动改正：测点点曲率改正(γ，蝾)的计算，以及将单方向读数归算到同一测点的点位曲面上
        ///   （1）测点点曲率改正值为：γ = ρ"Hm ／ R',
        ///  其中Hm 为测点至目标点间的平均高程的近似值；
        ///  R‘= Rm(Sm/ S)，Rm 为平均曲率半径。
        ///   （2）将单方向读数归算到同一测点的点位曲面上，用下式：A’= - γsin A – 蝾sin 2A / 2
        /// </summary>
        public double CurvatureReftCorrection { get; set; } = 0.0;

        public VDData(BaseApproximateValue target, BaseApproximateValue station, double targetHeight) : base(target, station)
        {
            this.TargetHeight = targetHeight;
        }

        /// <summary>
        /// 当前目标点的高度
        /// </summary>
        public double TargetHeight { get; set; }

        /// <summary>
        /// 平差后的方向值
        /// </summary>
        public double AvgVD
        {
            get
            {
                return this.avgVD;
            }
            set
            {
                this.avgVD = value;
                // OrglVD takes the first nonzero assignment; while it is still 0 every assignment
                // overwrites it, so an original value of exactly 0 is never kept.
                if (this.OrglVD == 0)
                {
                    this.OrglVD = value;
                }
            }
        }

        /// <summary>
        /// 恢复到方向的原值
        /// </summary>
        public VDData ReCover()
        {
            // Resets AvgVD to the stored original and returns the same instance, so the call can
            // be chained.
            this.AvgVD = this.OrglVD;
            return this;
        }

        public double dAvgVar { get; set; }

        /// <summary>
        /// 平差计算所得到的近似值
        /// </summary>
        public double VDApproximate { get; set; }
        public double VDResidual { get; set; }
        public double Vvd { get; set; }



        /// <summary>
        /// 观测值参与平差的精度。
        /// 《误差理论与测量平差基础》P156，单位：秒
        /// </summary>
        public double VarApproximate { get; set; }
        public double OrglVD { get; private set; }

        /// <summary>
        /// 六秒法的读值中误差；
        /// 使用该值，来进行平差时，计算的单位权中误差接近于1；
        /// </summary>
        public double VD_MsAcc { get; set; }

        /// <summary>
        /// 天顶距观测值的改正
        /// </summary>
        /// <param name="mm"></param>
        public void OrglAppendValue(double mm)
        {
            // The argument is in millimetres and is divided by 1000, so passing 5 adds 0.005.
            this.AvgVD += mm / 1000.0;
            this.OrglVD += mm / 1000.0;
        }

        #endregion

        /// <summary>
        /// 基于此对象克隆一个新的对象
        /// </summary>
        public VDData Clone()
        {
            return (VDData)this.MemberwiseClone();
        }

        /// <summary>
        /// 计算天顶距的改正数
        /// </summary>
        public void UpdateResidual()
        {
            this.UpdatedNEAndHDApp();
            // The predicted value is the target-to-station height difference including both
            // instrument heights: target Z 10, TargetHeight 1.5, station Z 8 and StationHeight 1.2
            // give 2.3, and an AvgVD of 2.31 then gives a residual of 0.01.
            this.VDApproximate = this.Target.Z + this.TargetHeight - this.Station.Z - this.Station.StationHeight;
            this.VDResidual = -1.0 * (this.VDApproximate - this.AvgVD);
        }

        #region BaseAdjustor成员
        public override TaylorFullyPartialDerivative CalFirstFullyPartialDerivative()
        {
            var tsData = this;
            TaylorFullyPartialDerivative val = new TaylorFullyPartialDerivative(Index);
            val.IndexOfZ1 = P1.IndexOfZ;
            val.IndexOfZ2 = P2.IndexOfZ;

            // A vertical control point's height is fixed, so its partial derivative is zero;
            // otherwise the station height enters with -1 and the target height with +1, and every
            // plan and angle partial is zero.
            val.fdZ1 = tsData.Station.IsVerControlPoint ? 0.0 : -1.0;
            val.fdZ2 = tsData.Target.IsVerControlPoint ? 0.0 : 1.0;
            val.fdX1 = 0.0;
            val.fdY1 = 0.0;
            val.fdX2 = 0.0;
            val.fdY2 = 0.0;
            val.fdAngP = 0.0;
            return val;
        }
        #endregion
    }

}
