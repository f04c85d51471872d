/*
 * Loads the cycle records of a chosen point for a task and offers three ways to fit and
 * extrapolate a series of y over x: a straight line, a polynomial, and a small neural network.
 * Setting Task builds the CycBLL that SelectPoint queries, so SelectProj must be set first, and
 * Task must be set before SelectPoint. Every fitting method fills the caller's valuePredict array:
 * first with fitted values at the known Xs, then with extra points spaced by the mean gap between
 * Xs. Xs and Ys need the same length and at least two entries.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.RegressionAnalysis
{
    /// <summary>
    /// 用于测站垂直位移分析的通用模型，业务无直接联系，可通用于各种应用场景
    /// 如无特殊需求请勿改变接口
    /// </summary>
    public class DataProviderBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        #region 属性

        /// <summary>
        /// The same text as nameof(SearchResult), used as the change-notification name.
        /// </summary>
        public const String SEARCH_RESULT = "SearchResult";
        private DataTable searchResult;

        private TMOSTask task;

        private PointNameID selectPoint;

        public DataTable SearchResult
        {
            get => searchResult; set
            {
                searchResult = value;
                risPropertyChanged(SEARCH_RESULT);
            }
        }

        public TMOSProject SelectProj { set; get; }

        /// <summary>
        /// 传入任务时会自动加载同一数据库下的所有点名
        /// </summary>
        public TMOSTask Task
        {
            // Needs SelectProj and value to be non-null, because both are dereferenced. Each
            // assignment adds every point name in the database to Points without clearing the list
            // first.
            get => task; set
            {
                task = value;
                cycbll = new CycBLL(value.GetAdjustorName(), SelectProj.DBName);
                var ptbll = new PointNameIDBLL(SelectProj.DBName);
                if (ptbll.ListAll(out var points))
                {
                    Points.AddRange(points);
                }
            }
        }

        private List<PointNameID> points = new List<PointNameID>();

        public List<PointNameID> Points => points;

        public PointNameID SelectPoint
        {
            // Null clears the selection but leaves SearchResult as it was. A failed query also
            // leaves the previous table in place.
            get => selectPoint; set
            {
                selectPoint = value;
                if (value != null)
                {
                    if (cycbll.ExecuteDt(c => c.PointId == value.ID && c.TaskId == task.ID, out DataTable searchResult))
                    {
                        SearchResult = searchResult;
                    }
                }
            }
        }

        protected CycBLL cycbll { get; set; }
        #endregion


        public DataProviderBLL(TMOSProject proj, TMOSTask task)
        {
            SelectProj = proj;
            Task = task;       
        }

        #region 线性回归
        /// <summary>
        /// 按最小二乘拟合 y= ax+b.并将预测结果按预测周期进行预测,缺少预测周期的部分会自动补全
        /// </summary>
        /// <param name="Xs">已知x</param>
        /// <param name="Ys">已知y</param>
        /// <param name="valuePredict">预测出来的值，长度为 X.length + 预测周期</param>
        public void Lq(double[] Xs, double[] Ys, ref double[] valuePredict)
        {
            // GetKb supplies the slope a and the intercept b that are used for every predicted
            // value below.
            MathTool.GetKb(Xs, Ys, out double a, out double b);
            for (int i = 0; i < Xs.Length; i++)
            {
                valuePredict[i] = a * Xs[i] + b;
            }
            // Extrapolated x values step forward by the mean gap, starting after the last known x.
            var avgInterval = getAvgInterval(Xs);//周期补全时的间隔
            // The number of extra points is the length of valuePredict minus Ys.Length. For
            // example, with Xs = {1,3,5} and valuePredict of length 5, it is 2, placed at x = 7
            // and 9. A valuePredict shorter than Xs would fail in the first loop.
            var minusCount = valuePredict.Length - Ys.Length;
            var Xlast = Xs[Xs.Length - 1];//记录最后一次周期，周期补全时会用到
            //至count为0为止的循环
            for (int i = 0; i < minusCount; i++)
            {
                valuePredict[i + Ys.Length] = a * (Xlast + (i + 1) * avgInterval) + b;
            }
        }

        /// <summary>
        /// 按Xs绝对数据来计算相邻之间的平均间隔
        /// </summary>
        /// <param name="Xs"></param>
        /// <returns></returns>
        private static double getAvgInterval(double[] Xs)
        {
            // Needs at least two Xs: with one, intervals is empty and Average throws
            // InvalidOperationException.
            double[] intervals = new double[Xs.Length - 1];
            for (int i = 1; i < Xs.Length; i++)
            {
                intervals[i - 1] = Xs[i] - Xs[i - 1];
            }
            // The mean of adjacent differences equals (last − first)/(n − 1). For example, {1,3,7}
            // gives gaps 2 and 4, so 3.
            return intervals.Average();
        }
        #endregion

        #region 三次曲线

        /// <summary>
        /// 三次曲线中，模型系数的计算遵循矩阵公式，使用Mathnet提供的计算方式实现，
        /// </summary>
        /// <param name="Xs"></param>
        /// <param name="Ys"></param>
        /// <param name="valuePredict"></param>
        /// <param name="N">不超过 Ys.length,不低于3次方</param>
        public void ThreePowerCurve(double[] Xs, double[] Ys, ref double[] valuePredict,int N=3)
        {
            //仿照github矩阵公式
            //https://github.com/mathnet/mathnet-numerics/blob/master/src/Numerics/LinearAlgebra/Matrix.cs
            var A = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(Xs.Length, 1);
            // B is the design matrix: row i holds Xs[i]^0 … Xs[i]^N. A holds the Ys as one column.
            // The coefficients solve the normal equations BᵀB·c = BᵀA.
            var B = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(Xs.Length, 1+N);
            for (int i = 0; i < Xs.Length; i++)
            {
                A[i, 0] = Ys[i];
                for (int j = 0; j <= N; j++)
                {
                    B[i, j] = Math.Pow(Xs[i], j);
                }
            }
            var trans = B.Transpose();
            var res1 = trans * A;//快  A*B
            var res2 = trans * B;
            // res is an (N+1)×1 column of coefficients, constant term first. Solving needs BᵀB to
            // be non-singular, which requires at least N+1 distinct Xs.
            var res = res2.Solve(res1);//快 B.Solve(res)

            //数据拟合预测
            Array.Clear(valuePredict, 0, valuePredict.Length);
            // valuePredict is cleared first because both loops add terms with +=; any old contents
            // would otherwise be added into the result.
            for (int i = 0; i < Xs.Length; i++)
            {
                var x0 = Xs[i];
                for (int k = 0; k <= N; k++)
                {
                    valuePredict[i] += res[k, 0] * Math.Pow(x0, k);
                }
            }
            //间隔与最后一位已知值
            var avgInterval = getAvgInterval(Xs);//周期补全时的间隔
            var minusCount = valuePredict.Length - Ys.Length;
            var Xlast = Xs[Xs.Length - 1];//记录最后一次周期，周期补全时会用到
            // Extra points use the same polynomial at Xlast + (i+1)·mean gap. Their index starts
            // at Xs.Length, so again Xs and Ys must be the same length.
            for (int i = 0; i < minusCount; i++)
            {
                var x0 = Xlast + (i + 1) * avgInterval;
                for (int k = 0; k <= N; k++)
                {
                    valuePredict[i + Xs.Length] += res[k, 0] * Math.Pow(x0, k);
                }
            }
        }

        #endregion

        #region BP神经网络
        /// <summary>
        /// BP神经网络预测模型,使用MathNet模拟
        /// </summary>
        /// <param name="Xs"></param>
        /// <param name="Ys"></param>
        /// <param name="valuePredict"></param>
        /// <param name="maxInter">迭代次数</param>
        /// <param name="N">隐藏层的数量</param>
        /// <param name="LOSS">损失函数的大小</param>
        /// <returns></returns>
        public bool NeuralNetwork(double[] Xs, double[] Ys, ref double[] valuePredict, int maxInter, int N, out double LOSS)
        {
            //矩阵A是N2×N3矩阵 矩阵A1是N1×N2矩阵，它们分别是隐藏层和输出层的权重系数矩阵；矩阵B是N3×1矩阵，为输出层阈值矩阵。
            var A1 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(Xs.Length, 1);
            // A1 holds the inputs and B1 the targets, each as an n×1 column.
            var B1 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(Ys.Length, 1);
            for (int i = 0; i < Xs.Length; i++)
            {
                A1[i, 0] = Xs[i];
                B1[i, 0] = Ys[i];
            }
            // w1 is a 1×n row of ones. Multiplying a bias column by it repeats the bias across all
            // n samples.
            var w1 = IRow(Xs.Length);
            MathNet.Numerics.LinearAlgebra.Matrix<double> W1 = null;//第一个权重 N行1列
            MathNet.Numerics.LinearAlgebra.Matrix<double> B11 = null;//第一个阈值 N行1列
            MathNet.Numerics.LinearAlgebra.Matrix<double> w2 = null;//第二个权重 1行N列
            MathNet.Numerics.LinearAlgebra.Matrix<double> B22 = null;//第二个阈值 1行1列
            MathNet.Numerics.LinearAlgebra.Matrix<double> Y_NN = null;//训练输出的值 1行 Xs.Length列

            double[] w3 = new double[Xs.Length];//观测值的权重
            int trainTimes = Xs.Length;
            // All weights and biases start at zero, because Sparse builds an all-zero matrix. The
            // network has one input, N sigmoid hidden units and one linear output.
            W1 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(N, 1);
            B11 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(N, 1);
            w2 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(1, N);
            B22 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(1, 1);
            LOSS = double.MaxValue;
            int trainCount = 1;//训练次数 也即是迭代次数,如果此数值不超过 maxInter 那就是收敛到最优了，满足需求
            do
            {
                // Z is N×n, with one column per sample. Y_NN is 1×n.
                var Z = W1 * A1.Transpose() + B11 * w1;//回归模型中方法为X * H → t
                var A_sigmoid = Sigmoid(Z);//回归模型中方法为 A*H
                Y_NN = w2 * A_sigmoid + B22 * w1;//回归模型中方法为 B*H → Y_NN
                
                // Loss is the n×1 residual column. LOSS is half the mean squared residual,
                // sum(r²)/2/n.
                var Loss = Y_NN.Transpose() - B1;
                LOSS = (Loss.Transpose() * Loss)[0, 0] / 2 / trainTimes;
                // Loss1sum is the mean residual, which is the gradient for the output bias B22.
                // dW2 is the 1×N gradient for w2.
                var Loss1sum = FirstColumnCount(Loss) / trainTimes;
                var dW2 = Loss.Transpose() * A_sigmoid.Transpose() / trainTimes;
                var diagw2 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Diagonal(w2.Row(0).ToArray());
                var dB1 = dSigmoid(A_sigmoid);
                // Back-propagates through w2 and the sigmoid derivative to give N×1 gradients for
                // the hidden biases (NmB1) and, scaled by each x through AdN, for the hidden
                // weights (QtW1).
                var NmB1 = diagw2 * dB1 * Loss / trainTimes;
                var AdN = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Diagonal(Xs);
                var QtW1 = diagw2 * dB1 * AdN * Loss / trainTimes;
                // Weights move by −0.1×gradient with Loss = prediction − observation.
                B22 -= Loss1sum * 0.1;
                w2 -= dW2 * 0.1;//0.1为学习率
                W1 -= QtW1 * 0.1;
                B11 -= NmB1 * 0.1;//nb1
                // trainCount starts at 1 and is raised before the check, so maxInter = 3 allows
                // two passes. Any maxInter of 2 or less allows exactly one.
                trainCount++;
                if (trainCount >= maxInter)
                {
                    break;
                }
                // LOSS here comes from this pass's forward step, taken before the weight update
                // above.
                if(LOSS<1)
                {
                    //训练到一定程度就停止，另外会有很多不确定的因素
                    //Ys在最大幅度上的值小于1的话， LOSS也是小于1的
                    break;
                }
                if (LOSS > 1000)
                {
                    break;
                }
            } while (true);

            // Y_NN is the output from before the final update, while the extrapolation below uses
            // the updated weights.
            for (int i = 0; i < Xs.Length; i++)
            {
                valuePredict[i] = Y_NN[0, i];
            }

            //预测总体结果中的未训练部分
            //与lq,threePowerCurve一致
            var avgInterval = getAvgInterval(Xs);//周期补全时的间隔
            var minusCount = valuePredict.Length - Ys.Length;
            var Xlast = Xs[Xs.Length - 1];//记录最后一次周期，周期补全时会用到
            for (int i = 0; i < minusCount; i++)
            {
                var Xp = Xlast + (i + 1) * avgInterval;//重新计算当前的Xs
                // Xp is a scalar, so W1·Xp + B11 is the N×1 hidden input for one new x. The result
                // yp is 1×1.
                var zp = W1 * Xp + B11;//回归模型中方法为X * H → t
                var apsp = Sigmoid(zp);//回归模型中方法为 A*H
                var yp = w2 * apsp + B22;
                valuePredict[i + Xs.Length] = yp[0, 0];
            }
            // Returns false when the iteration cap is reached or LOSS exceeds 1000, even if LOSS
            // also fell below 1. It returns true only after a LOSS < 1 exit before the cap.
            if (trainCount >= maxInter || LOSS> 1000)
            {
                //要求预警
                return false;
            }

            return true;
        }

        /// <summary>
        /// L1 的第1列相加
        /// </summary>
        /// <param name="loss"></param>
        /// <returns></returns>
        public double FirstColumnCount(MathNet.Numerics.LinearAlgebra.Matrix<double> loss)
        {
            // Adds up column 0 only. For the n×1 residual column, that is the sum of all
            // residuals.
            var sum = 0.0;
            for (int i = 0; i < loss.RowCount; i++)
            {
                sum += loss[i, 0];
            }
            return sum;
        }

        /// <summary>
        /// Builds a 1×columnCount matrix filled with ones.
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> IRow(int columnCount)
        {
            var I1 = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(1, columnCount);
            for (int i = 0; i < I1.RowCount; i++)
            {
                for (int j = 0; j < I1.ColumnCount; j++)
                {
                    I1[i, j] = 1;
                }
            }
            return I1;
        }

        /// <summary>
        /// Sigmoid非线性函数
        /// </summary>
        /// <param name="A1"></param>
        /// <returns></returns>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Sigmoid(MathNet.Numerics.LinearAlgebra.Matrix<double> A1)
        {
            var sortedAs = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(A1.RowCount, A1.ColumnCount);
            for (int i = 0; i < A1.RowCount; i++)
            {
                for (int j = 0; j < A1.ColumnCount; j++)
                {
                    // Applies 1/(1+e^−x) to each element. For example, 0 gives 0.5, and large
                    // negative inputs approach 0.
                    sortedAs[i, j] = 1.0 / (1 + Math.Pow(Math.E, (-1) * A1[i, j]));
                }
            }
            return sortedAs;
        }


        /// <summary>
        /// Sigmoid非线性函数的梯度
        /// </summary>
        /// <param name="A1"></param>
        /// <returns></returns>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> dSigmoid(MathNet.Numerics.LinearAlgebra.Matrix<double> A1)
        {
            var sortedAs = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(A1.RowCount, A1.ColumnCount);
            for (int i = 0; i < A1.RowCount; i++)
            {
                for (int j = 0; j < A1.ColumnCount; j++)
                {
                    // Expects values that are already sigmoid outputs s, and returns s(1−s). For
                    // example, s = 0.5 gives 0.25, the largest possible slope.
                    sortedAs[i, j] = A1[i, j] * (1.0 - A1[i, j]);
                }
            }
            return sortedAs;
        }

        #endregion

    }
}
