/*
 * Abstract base for one total-station observation from a station to a target. It holds the
 * equation index, function and round counts, cached geometry from the current approximate
 * coordinates, and covariance and weight matrices. Subclasses provide the linearised coefficients.
 * P1 and P2 alias Station and Target, so derivative code always treats the station as the first
 * point.
 */
using MathNet.Numerics.Integration;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Runtime.CompilerServices;

namespace QuariLor.TraverseNet.Adjust
{
    public abstract class TsMeasureData
    {
        /// <summary>
        /// 这个全导置误差方程的序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Each subclass returns its coefficients for the equation at Index, reading the geometry
        /// cached by UpdatedNEAndHDApp.
        /// </summary>
        public abstract TaylorFullyPartialDerivative CalFirstFullyPartialDerivative();


        /// <summary>
        /// 方程的个数，观测边和测角方程的个数为1
        /// 有相对关系的边和角，个数是2
        /// </summary>
        public int FuncCount { get; protected set; } = 1;

        /// <summary>
        /// 如果是有关系的边和角，就是相对应关系的测回数序号
        /// </summary>
        public int ComplexIndex { get; set; } = -1;
        /// <summary>
        /// 测回数
        /// </summary>
        public int ChCount { get; set; } = 1;
        /// <summary>
        /// Stores references rather than copies, so coordinate updates to shared point objects are
        /// picked up on the next UpdatedNEAndHDApp.
        /// </summary>
        public TsMeasureData(BaseApproximateValue target, BaseApproximateValue station)
        {
            this.Target = target;
            this.Station = station;
        }

        /// <summary>
        /// These cached values are not recomputed automatically and must be refreshed after
        /// coordinates change. For example, a station at (1000, 2000) and a target at (1030, 2040)
        /// give dNo=30, dEo=40 and a distance of 50.
        /// </summary>
        public void UpdatedNEAndHDApp()
        {
            this.dNo = Target.N - Station.N;
            this.dEo = Target.E - Station.E;
            this.HDApproximate = Math.Sqrt(dNo * dNo + dEo * dEo);
        }

        public string TargetName { get => Target.POINT_NAME; }
        public string StationName { get => Station.POINT_NAME; }
        ///<summary>
        ///如果为true，说明起始点和测站呈现倒置状态，那就不能用起始点和测站行成的边、角信息，只能观测显示的边角信息，不能观测隐含的起始边角
        ///</summary>
        public bool IsStStInv { get;  set; }
        /// <summary>
        /// 近似值的南北距
        /// </summary>
        public double dNo { get; set; }
        /// <summary>
        /// 近似值的东西距
        /// </summary>
        public double dEo { get; set; }
        /// <summary>
        /// 近似值的，两点间水平距离
        /// </summary>
        public double HDApproximate { get; set; }

        /// <summary>
        /// 与方位角，水平距离和垂直角相关的协方差阵
        /// </summary>
        public Matrix<double> Dhdvdhar { get; set; }
        /// <summary> 
        /// 对于边观测值而言，该矩阵的值为一个常数
        /// </summary>
        public Matrix<double> P { get; set; } 

        public double Acc { get; set; }
       /// <summary>
        /// 测站
       /// </summary>
        public BaseApproximateValue Station { get; set; }
      /// <summary>
      /// 后视点或目标点
      /// </summary>
        public BaseApproximateValue Target { get; set; }

        /// <summary>
        /// Read-only aliases. Reassigning Station or Target changes them too.
        /// </summary>
        public BaseApproximateValue P1 { get => Station; }
        public BaseApproximateValue P2 { get => Target; }

    }
}
