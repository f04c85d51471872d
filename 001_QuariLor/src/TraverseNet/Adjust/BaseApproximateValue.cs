/*
 * Holds the working approximate coordinates of one network point while the adjustment runs.
 * Besides N, E and Z, it keeps control and station flags, how the coordinates were inferred
 * together with differences against known points, unadjusted and inversed coordinates, and the
 * indices of the point's unknowns. An optional 3×3 covariance matrix, Dxyz, gives the a priori
 * accuracies. Observation objects hold references to these instances, so coordinate changes made
 * here are seen by every observation that uses the point. The generic subclass also attaches the
 * source object the point came from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    [Description("近似值")]
    public class BaseApproximateValue : ICoordinate, INE, IPointInfo
    {
        /// <summary>
        /// Backing field for IsControlPoint, whose setter also keeps IsVerControlPoint and
        /// InferMode in step.
        /// </summary>
        private bool isControlPoint = false;

        public bool IsReferable { get; set; } = true;
        public int InferTimes { get; set; } = 0;

        /// <summary>
        /// These stay -1 until code in this assembly assigns the point's unknown indices.
        /// </summary>
        public int IndexOfX { get; internal set; } = -1;
        public int IndexOfY { get; internal set; } = -1;
        public int IndexOfZ { get; internal set; } = -1;

        /// <summary>
        /// 作为依上平差点的标记，只有不是新点的，才会有这个值
        /// </summary>
        internal int IndexOfAng { get; set; } = -1;

        public InferMode InferMode { get; set; } = InferMode.UnInfer;
        /// <summary>
        /// 与已知点的差
        /// </summary>
        public List<InferDiff> InferDiffs { get; } = new List<InferDiff>(3);

        public string InferBySt { get; internal set; } = string.Empty;

        /// <summary>
        /// Copies only the coordinates, so the name, flags and covariance keep their defaults.
        /// </summary>
        public BaseApproximateValue(ICoordinate coordinate)
        {
            this.N = coordinate.N;
            this.E = coordinate.E;
            this.Z = coordinate.Z;
        }


        public BaseApproximateValue(BaseAdjData coordinate) {
           POINT_NAME = coordinate.POINT_NAME;
            this.N = coordinate.N;
            this.E = coordinate.E;
            this.Z = coordinate.Z;
            this.IsControlPoint=coordinate.IsControlPoint;
            this.IsVerControlPoint = coordinate.IsControlPoint;
        }

        public BaseApproximateValue()
        {
        }

        public string POINT_NAME { get; set; }

        public bool IsVerControlPoint { get; set; }

        /// <summary>
        /// Setting this property overwrites IsVerControlPoint, so a differing vertical flag must be
        /// assigned afterwards. Setting it to false leaves InferMode unchanged.
        /// </summary>
        public bool IsControlPoint
        {
            get => isControlPoint;
            set
            {
                this.IsVerControlPoint = value;
                this.isControlPoint = value;
                if (value)
                {
                    this.InferMode = InferMode.IsControlPoint;
                }
            }
        }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }

        public double OrglN { get; set; }
        public double OrglE { get; set; }
        public double OrglZ { get; set; }
        public double StationHeight { get; set; }

        /// <summary>
        /// MemberwiseClone shares the InferDiffs list with the original. Dxyz gets its own matrix
        /// copy, so later covariance edits do not leak between the copies.
        /// </summary>
        public BaseApproximateValue Clone()
        {
            var res = (BaseApproximateValue)this.MemberwiseClone();
            if (this.Dxyz != null)
            {
                res.Dxyz = this.Dxyz.Clone();
            }
            return res;
        }

        /// <summary>
        /// A control point gives false, a non-control station gives false, and a point that is
        /// neither gives true.
        /// </summary>
        [Description("不是控制点且不是测站点的，为碎步点")]
        public virtual bool IsDetailPoint { get => !IsControlPoint && !IsStation; }

        /// <summary>不考虑测量精度的话，由起算数据误差产生的误差，即先验精度</summary>
        public double NPrioriAccuracy
        {
            // Takes the square root of the N variance on the diagonal. With no covariance set it
            // returns 0. For example, SetDxyz(0.002, …) stores 4e-6 here, and this returns 0.002.
            get
            {
                if (Dxyz != null)
                {
                    return Math.Sqrt(Dxyz[0, 0]);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Uses diagonal element [1,1] in the same way and returns 0 when Dxyz is null.
        /// </summary>
        public double EPrioriAccuracy
        {
            get
            {
                if (Dxyz != null)
                {
                    return Math.Sqrt(Dxyz[1, 1]);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Uses diagonal element [2,2] in the same way and returns 0 when Dxyz is null.
        /// </summary>
        public double ZPrioriAccuracy
        {
            get
            {
                if (Dxyz != null)
                {
                    return Math.Sqrt(Dxyz[2, 2]);
                }
                else
                {
                    return 0;
                }
            }
        }
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Dxyz { get; set; }

        /// <summary>
        /// Replaces any earlier matrix with a new dense 3×3 matrix. Only the diagonal variances are
        /// set, so every covariance is zero. Squaring makes the sign of each accuracy irrelevant.
        /// </summary>
        public void SetDxyz(double accX, double accY, double accZ)
        {
            this.Dxyz = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(3, 3);
            this.Dxyz[0, 0] = accX * accX;
            this.Dxyz[1, 1] = accY * accY;
            this.Dxyz[2, 2] = accZ * accZ;
        }


        /// <summary>未经过平差的N坐标</summary>
        public double NNoAdj { get; internal set; }
        /// <summary>未经过平差的E坐标</summary>
        public double ENoAdj { get; internal set; }
        /// <summary>未经过平差的Z坐标</summary>
        public double ZNoAdj { get; internal set; }

        /// <summary>坐标推算速度</summary>
        public double SpdN { get; internal set; }
        /// <summary>坐标推算速度</summary>
        public double SpdE { get; internal set; }
        /// <summary>坐标推算速度</summary>
        public double SpdZ { get; internal set; }

        /// <summary>
        /// Returns a display label for each InferMode value, and an empty string for any value not
        /// listed.
        /// </summary>
        public string InferRemark
        {
            get
            {
                switch (this.InferMode)
                {
                    case InferMode.UnInfer: return "未推算";
                    case InferMode.UseCpResection: return "控制点后方交会";
                    case InferMode.UseCoordContrain: return "坐标差约束推算";
                    case InferMode.IsControlPoint: return "本身为控制点";
                    case InferMode.UsePublicPointResection: return "公共点后方交会";
                    case InferMode.BySt: return "测站&观测值推算";
                    default: return string.Empty;
                }
            }
        }
     
        public double InversedN { get; internal set; }
        public double InversedE { get; internal set; }
        public double InversedZ { get; internal set; }
        public bool IsStation { get; set; }

        /// <summary>
        /// 用于推算的起始点，即伪平太所选择的起始点
        /// 后优化平差模式会判断该值
        /// </summary>
        public bool IsInitialPoint { get; set; }

        /// <summary>
        /// 点类型：1 控制点，2 测站，0 碎步点
        /// </summary>
        public int PointType => IsControlPoint ? 1 : (IsStation ? 2 : 0);

        /// <summary>
        /// 近似坐标由内部推算得到（既非控制点，也非未推算）
        /// </summary>
        public bool InfferedInternal => InferMode != InferMode.UnInfer && InferMode != InferMode.IsControlPoint;

    }

    /// <summary>
    /// Records how far a point's inferred coordinates differ from those obtained via the point
    /// named in InferByPoint. Only this assembly sets its values.
    /// </summary>
    public class InferDiff
    {
        public double InferNDiff { get; internal set; }
        public double InferEDiff { get; internal set; }
        public double InferZDiff { get; internal set; }
        public string InferByPoint { get; internal set; } = string.Empty;
        public bool IsInferDiffClose { get; internal set; }
        public string Remark { get; internal set; }
    }

    /// <summary>
    /// 近似值的类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseApproximateValue<T> : BaseApproximateValue where T:class
    { 
        /// <summary>
        /// Set once by the constructor and read-only to outside code afterwards.
        /// </summary>
        public T Source { get; private set; }

        /// <summary>
        /// Chains to the parameterless base constructor, so the coordinates stay 0 and the indices
        /// stay -1 until they are set.
        /// </summary>
        public BaseApproximateValue(T source)
        {
            this.Source = source;
        }
    }

}
