/*
 * Models one horizontal direction observed from a station to a target. It keeps the adjusted angle
 * with its first value for rollback, the approximate azimuth from current coordinates, and a
 * residual in arcseconds. It also provides linearised coefficients for the error equation. The
 * expected order is UpdateApproximate, then UpdateResidual, then CalFirstFullyPartialDerivative.
 * The caller must set ZeroDirAzimuth before the residual is computed. Every direction observed
 * from the same station object shares that station's orientation unknown.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QuariLor.TraverseNet.Adjust
{
    public class HarData : TsMeasureData, IHarAdjData
    {
        public HarData(BaseApproximateValue target, BaseApproximateValue station) : base(target, station)
        {
            // Evaluated only at construction. Changing the control flags later does not update it.
            IsKnowEdge = target.IsControlPoint && station.IsControlPoint;

        }

        /// <summary>方位角近似值</summary>
        public double AzimuthApproximate { get; set; }
        /// <summary>第一次迭代的残差，</summary>
        public virtual double FirstIterationResidual { get; set; }
        /// <summary>观测值与近似值的差</summary>
        public double HarResidual { get; set; }
        /// <summary>角度参数，方位角与方向定向角的差值</summary>
        public double HarPar { get; set; }
        /// <summary>水平角度改正数，单位秒</summary>
        public double Vhar { get; set; }

       
        /// <summary>
        /// Backing field for AdjustAngle. Its first value is kept in OrglAdjustAngle.
        /// </summary>
        private double adjustAngle = 0;
        /// <summary> 经过一系列改正后得到的角度 </summary>
        public double AdjustAngle
        {
            get
            {
                return adjustAngle;
            }

            // Null marks "not yet captured", so only the first assignment becomes the original
            // angle.
            set
            {
               
                adjustAngle = value;
                if (OrglAdjustAngle == null)
                    OrglAdjustAngle = value;
            }
        }

        /// <summary>
        /// 回滚角度改正
        /// </summary>
        /// <returns></returns>
        public HarData ReCover()
        {
            // Throws InvalidOperationException if AdjustAngle was never assigned, because
            // OrglAdjustAngle is still null.
            this.AdjustAngle = this.OrglAdjustAngle.Value;
            return this;

        }
       
        /// <summary>
        /// 归零角均值，二测回取均值，一测回就是原始的观测值
        /// </summary>
        public double dAvgHar { get; set; }


        /// <summary>
        /// 归零角度，进行修剪后的平均值
        /// </summary>
        public double dAvgZeroAng { get; set; }

        /// <summary>
        /// 未经过任何改正的角度
        /// </summary>
        public double? OrglAdjustAngle { get; private set; } = null;

        /// <summary>
        /// 水平角测量中误差
        /// </summary>
        public double Har_MsAcc { get; set; }

        public double FristZeroDirAzimuth { get; set; }
        /// <summary>
        /// 上一个测站的方向观测值归零之后的方位角
        /// </summary>
        public double ZeroDirAzimuth { get; set; }

        /// <summary>
        /// Taken from the station, so every direction from one station maps to the same orientation
        /// unknown.
        /// </summary>
        public int IndexOfAng { get => this.Station.IndexOfAng; }

        public bool IsKnowEdge { get; set; }

        /// <summary>
        /// 加上秒角度之后，角度OrglAdjustAngle也会修正
        /// </summary>
        /// <param name="second"></param>
        public void OrglAppendValue(double second)
        {
            // Does nothing until an angle has been assigned. Seconds become degrees, so 36″ adds
            // 0.01°. Both values are then normalised with CastAzimuth.
            if (this.OrglAdjustAngle != null)
            {
                this.AdjustAngle += second / 3600.0;
                this.OrglAdjustAngle += second / 3600.0;

                this.AdjustAngle = AngCoordCaculater.CastAzimuth(this.AdjustAngle);
                this.OrglAdjustAngle = AngCoordCaculater.CastAzimuth(this.OrglAdjustAngle.Value);
            }
        }

        /// <summary>
        /// 更新近似值
        /// </summary>
        public void UpdateApproximate()
        {
            // Refreshes dNo, dEo and the distance, then computes the station-to-target azimuth in
            // degrees.
            this.UpdatedNEAndHDApp();
            this.AzimuthApproximate = AngCoordCaculater.GetAzimuth(this.Station.N, this.Station.E, this.Target.N, this.Target.E, OutPutFormat.Degree);
        }

        /// <summary>
        /// 获得方向定向角
        /// </summary>
        public double GetZo()
        {
            // Orientation = approximate azimuth minus adjusted direction, normalised. For example,
            // 100° and 30° give 70°.
            return AngCoordCaculater.CastAzimuth(this.AzimuthApproximate - this.AdjustAngle);
        }

        private static double GetZo(double azimuth_Approximate, double obsAngleL)
        {
            var zero = 0.0;
            zero = azimuth_Approximate - obsAngleL;
            if (zero > 180) zero = -1.0 * (360 - zero);
            else if (zero < -180) zero += 360.0;

            return zero;
        }
        /// <summary>
        /// 更新残差信息
        /// </summary>
        public void UpdateResidual()
        {
            // The expected direction is the approximate azimuth minus ZeroDirAzimuth, normalised.
            // GetdHar compares it with the adjusted angle, and the result is scaled by 3600 to
            // arcseconds, the same unit as Vhar.
            var zero = AngCoordCaculater.CastAzimuth(this.AzimuthApproximate - this.ZeroDirAzimuth);
            var dHar = this.AdjustAngle;

            this.HarResidual = AngCoordCaculater.GetdHar(zero, dHar)* 3600.0;//残差
        }

        public void UpdateResidual_()
        {
            var dHar = this.AdjustAngle;
            var zero= AngCoordCaculater.CastAzimuth(this.AzimuthApproximate - this.ZeroDirAzimuth);
 
            // Computes observed minus expected and wraps it into ±180°. For example, 359.999° and
            // 0.001° give -0.002°, which scales to -7.2″.
            this.HarResidual = dHar - zero;//残差=角度-近似值角度
            if (this.HarResidual > 180) this.HarResidual = -1.0 * (360 - this.HarResidual);
            else if (this.HarResidual < -180) this.HarResidual = 360 + this.HarResidual;
            this.HarResidual *= 3600.0;
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public HarData Clone()
        {
            // A shallow copy. It shares Station, Target and the matrices with the original.
            return (HarData)this.MemberwiseClone();  
        }

        public override TaylorFullyPartialDerivative CalFirstFullyPartialDerivative()
        {
            TaylorFullyPartialDerivative harPartial = new TaylorFullyPartialDerivative(this.Index)
            {
                IndexOfX1 = this.P1.IndexOfX,
                IndexOfY1 = this.P1.IndexOfY,

                IndexOfX2 = this.P2.IndexOfX,
                IndexOfY2 = this.P2.IndexOfY,
                IndexOfAngP = this.IndexOfAng,
            };

            //计算最终方程，法方程的结果需要进行，秒－＞弧度的转换
            var dN = this.dNo;
            // For the azimuth atan2(dE,dN), the station coefficients are dE/S² and -dN/S² in
            // radians per unit, converted to seconds. The target gets the negatives. For example,
            // dN=0, dE=100 gives 0.01 rad before conversion. The coefficients are undefined when
            // the points coincide.
            var dE = this.dEo;
            var sDD = this.HDApproximate;
            var s2No = sDD * sDD;//边长平方
            var sOfHar_X1 = MathTool.RadToSec(dE / s2No);
            var sOfHar_Y1 = -1 * MathTool.RadToSec(dN / s2No);
            if (!this.Station.IsControlPoint)
            {
                harPartial.fdX1 = sOfHar_X1;
                harPartial.fdY1 = sOfHar_Y1;
            }
            if (!this.Target.IsControlPoint)
            {
                harPartial.fdX2 = -1 * sOfHar_X1;
                harPartial.fdY2 = -1 * sOfHar_Y1;
            }

            // Direction equals azimuth minus orientation, so the orientation unknown enters with
            // -1.
            harPartial.fdAngP = -1;
            harPartial.fdZ1 = 0;
            harPartial.fdZ2 = 0;
            return harPartial;
        }
    }
}
