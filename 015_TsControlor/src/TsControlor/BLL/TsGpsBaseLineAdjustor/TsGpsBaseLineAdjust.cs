/*
 * Adjusts GNSS baseline vectors, optionally together with total-station slope distances, into
 * X/Y/Z coordinates for the unknown points by iterated least squares. BaseLineAdjust first
 * propagates approximate coordinates outward from the control points along the baselines and
 * numbers the unknown points. In each pass it rebuilds the design matrix B, the misclosure vector
 * l and the weight matrix Px, solves for corrections and adds them to the approximate coordinates.
 * Rows hold three per GNSS baseline followed by one per slope distance; columns hold three per
 * unknown point. Distance weights come from propagating each station's angle and distance
 * precision into distance covariances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using QuariLor;
using QuariLor.TraverseNet.Adjust;

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
    public class TsGpsBaseLineAdjust
    {
        /// <summary>
        /// 改正数的单位为米，B中的单位也为米
        /// </summary>
        /// <param name="oneCycGpsBaseLineDatas"></param>
        /// <param name="oneCycSdBaseLineDatas"></param>
        /// <param name="ControlPoints"></param>
        /// <returns></returns>
        public static List<RetangularCoordApproximate> BaseLineAdjust(List<GpsBaseLineData> oneCycGpsBaseLineDatas, List<SDBaseLineData> oneCycSdBaseLineDatas, List<RetangularCoordApproximate> ControlPoints, Action<string, object> Log = null)
        {
            // Control points come first in the returned list and keep their coordinates. Every
            // other point gets a value derived from a baseline, and only those points change.
            List<RetangularCoordApproximate> approximateValues = GetAllApproximateValue(oneCycGpsBaseLineDatas, ControlPoints);

            // Index numbers only the unknown points, so Index*3 locates a point's three columns in
            // B and its three rows in x.
            SetApproximateValuesIndex(approximateValues);

            // Example: 2 GNSS baselines and 3 slope distances give 2*3+3 = 9 rows, and 2 unknown
            // points give 6 columns.
            int rowCount = oneCycGpsBaseLineDatas.Count * 3 + oneCycSdBaseLineDatas.Count;
            int colCount = approximateValues.Where(p => !p.IsControlPoint).Count() * 3;
            Matrix<double> Px = Matrix<double>.Build.DenseIdentity(rowCount, rowCount);//权阵方阵Px，该矩阵扔的行数和列数为GNSS基线向量个数的3倍加上边长个数
            Matrix<double> B = Matrix<double>.Build.Sparse(rowCount, colCount);//系数矩阵，为基线向量个数的3倍乘以非控制点的个数（每个非控制点增加三列（N E Z 每个的系数都是1））
            Matrix<double> l = Matrix<double>.Build.Sparse(rowCount, 1);//自由项
            Matrix<double> x = null;
            Matrix<double> v = null;

            // oldVTPV stays null in the first pass, so at least two passes always run before the
            // convergence test can end the loop.
            double? oldVTPV = null;
            int loopTimes = 0;
            while (true)
            {
                loopTimes++;
                // B, l and Px are rebuilt each pass because the distance rows and the misclosures
                // depend on the current approximate coordinates.
                SetB(oneCycGpsBaseLineDatas, approximateValues, ref B);
                Setl(oneCycGpsBaseLineDatas, approximateValues, ref l);
                SetP(oneCycGpsBaseLineDatas, approximateValues, ref Px);

                if (oneCycSdBaseLineDatas.Count > 0)
                {
                    // Distance rows start right after the GNSS rows, at baselineCount*3, for both
                    // the design rows and their weights.
                    SetBL(oneCycSdBaseLineDatas, approximateValues, oneCycGpsBaseLineDatas.Count * 3, ref B, ref l);
                    SetP(oneCycSdBaseLineDatas, oneCycGpsBaseLineDatas.Count * 3, oneCycGpsBaseLineDatas.Count * 3, ref Px, Log);
                }

                // x receives the coordinate corrections and v the residuals for this B, Px and l.
                QuariLor.Matrix_Method.GetXV(B, Px, l, out x, out v, false);
                // Corrections are added in place to the unknown points only, so the next pass
                // linearises around the improved coordinates.
                foreach (RetangularCoordApproximate ca in approximateValues)
                {
                    if (!ca.IsControlPoint)
                    {
                        int rowInxex = ca.Index * 3;
                        ca.X += x[rowInxex, 0];
                        ca.Y += x[rowInxex + 1, 0];
                        ca.Z += x[rowInxex + 2, 0];
                    }
                }

                Log?.Invoke("B:\r\n" + DisplayMatrix(B), null);
                Log?.Invoke("P:\r\n" + DisplayMatrix(Px), null);
                Log?.Invoke("l:\r\n" + DisplayMatrix(l), null);
                Log?.Invoke("x:\r\n" + DisplayMatrix(x), null);
                Log?.Invoke("v:\r\n" + DisplayMatrix(v), null);

                // The loop stops when the weighted residual sum vᵀPv changes by less than 0.0001
                // between passes, or when the pass count passes 15, so at most 16 passes run.
                double VTPV = (v.Transpose() * Px * v)[0, 0];
                if (oldVTPV is double old && (Math.Abs(VTPV - old) < 0.0001 || loopTimes > 15))
                {
                    Log?.Invoke($"{FormatHelper.GetWord("IterationTimesTitle")}{loopTimes}\r\n", null);
                    break;
                }
                else
                {
                    oldVTPV = VTPV;
                    continue;
                }
            }

            return approximateValues;
        }

        /// <summary>
        /// Formats each value with ten decimals followed by two spaces and ends every row with the
        /// localized text looked up under "Empty" plus a line break; the result is used only for
        /// logging.
        /// </summary>
        private static string DisplayMatrix(Matrix<double> m)
        {
            StringBuilder builder = new StringBuilder();
            for (int r = 0; r < m.RowCount; r++)
            {
                for (int c = 0; c < m.ColumnCount; c++)
                {
                    builder.Append(m[r, c].ToString("F10") + "  ");
                }
                builder.AppendLine(FormatHelper.GetWord("Empty"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 获取所有点的近似坐标数值，这个近似坐标数值是根据基线向量推算而来
        /// </summary>
        /// <param name="oneCycGpsBaseLineDatas"></param>
        /// <param name="ControlPoints"></param>
        /// <returns></returns>
        public static List<RetangularCoordApproximate> GetAllApproximateValue(List<GpsBaseLineData> oneCycGpsBaseLineDatas, List<RetangularCoordApproximate> ControlPoints)
        {
            List<RetangularCoordApproximate> approximateValues = new List<RetangularCoordApproximate>();
            approximateValues.AddRange(ControlPoints);

            // The index loop also visits points appended during the loop, so coordinates spread
            // outward along chains of baselines. A point is added once, from the first baseline
            // that reaches it, and points with no baseline path to a control point are not added.
            // Example: control A with X=100 and baseline A→B with dX=5 gives B X=105; when B is
            // visited, baseline C→B with dX=2 gives C X=103.
            for (int i = 0; i < approximateValues.Count; i++)
            {
                RetangularCoordApproximate cp = approximateValues[i];
                var unAdjustedPoint = oneCycGpsBaseLineDatas.Where(c => c.Point1 == cp.POINT_NAME || c.Point2 == cp.POINT_NAME);
                foreach (GpsBaseLineData line in unAdjustedPoint)
                {
                    // A baseline runs from Point1 to Point2, so its vector is added when moving
                    // forward along it and subtracted when moving back.
                    if (line.Point1 == cp.POINT_NAME && !approximateValues.Exists(p => p.POINT_NAME == line.Point2))
                    {
                        RetangularCoordApproximate approxi = new RetangularCoordApproximate()
                        {
                            POINT_NAME = line.Point2,
                            X = cp.X + line.dX,
                            Y = cp.Y + line.dY,
                            Z = cp.Z + line.dZ,
                            IsControlPoint = false
                        };
                        approximateValues.Add(approxi);
                    }
                    else if (line.Point2 == cp.POINT_NAME && !approximateValues.Exists(p => p.POINT_NAME == line.Point1))
                    {
                        RetangularCoordApproximate approxi = new RetangularCoordApproximate()
                        {
                            POINT_NAME = line.Point1,
                            X = cp.X - line.dX,
                            Y = cp.Y - line.dY,
                            Z = cp.Z - line.dZ,
                            IsControlPoint = false
                        };
                        approximateValues.Add(approxi);
                    }
                }
            }
            return approximateValues;
        }

        /// <summary>
        /// Numbers unknown points 0, 1, 2 and so on in list order, skipping control points.
        /// </summary>
        private static void SetApproximateValuesIndex(List<RetangularCoordApproximate> approximateValues)
        {
            int index = 0;
            foreach (RetangularCoordApproximate ca in approximateValues)
            {
                if (!ca.IsControlPoint)
                {
                    ca.Index = index;
                    index++;
                }
            }
        }

        /// <summary>
        /// 系数矩阵B赋值
        /// </summary>
        /// <param name="oneCycGpsBaseLineDatas"></param>
        /// <param name="approximateValues"></param>
        /// <param name="B"></param>
        private static void SetB(List<GpsBaseLineData> oneCycGpsBaseLineDatas, List<RetangularCoordApproximate> approximateValues, ref Matrix<double> B)
        {
            // Each baseline gets three rows, one per component. An unknown start point gets -1 and
            // an unknown end point +1 on the matching column; control points contribute nothing
            // because their coordinates are fixed.
            int startRowIndex = 0;
            foreach (GpsBaseLineData line in oneCycGpsBaseLineDatas)
            {
                RetangularCoordApproximate Point1 = approximateValues.Find(p => p.POINT_NAME == line.Point1);
                RetangularCoordApproximate Point2 = approximateValues.Find(p => p.POINT_NAME == line.Point2);

                if (!Point1.IsControlPoint)//如果不是控制点
                {
                    int starColIndex = Point1.Index * 3;
                    B[startRowIndex, starColIndex] = -1;
                    B[startRowIndex + 1, starColIndex + 1] = -1;
                    B[startRowIndex + 2, starColIndex + 2] = -1;
                }
                if (!Point2.IsControlPoint)//如果不是控制点
                {
                    int starColIndex = Point2.Index * 3;
                    B[startRowIndex, starColIndex] = 1;
                    B[startRowIndex + 1, starColIndex + 1] = 1;
                    B[startRowIndex + 2, starColIndex + 2] = 1;
                }
                startRowIndex += 3;
            }
        }

        /// <summary>
        /// Each component's misclosure is the observed vector minus the one computed from current
        /// coordinates. For example, dX 5.002 with points at 100 and 105 gives 0.002.
        /// </summary>
        private static void Setl(List<GpsBaseLineData> oneCycGpsBaseLineDatas, List<RetangularCoordApproximate> approximateValues, ref Matrix<double> l)
        {
            int lRowIndex = 0;
            foreach (GpsBaseLineData line in oneCycGpsBaseLineDatas)
            {
                RetangularCoordApproximate point1 = approximateValues.Find(p => p.POINT_NAME == line.Point1);//起始点
                RetangularCoordApproximate point2 = approximateValues.Find(p => p.POINT_NAME == line.Point2);

                l[lRowIndex++, 0] = (line.dX - (point2.X - point1.X));
                l[lRowIndex++, 0] = (line.dY - (point2.Y - point1.Y));
                l[lRowIndex++, 0] = (line.dZ - (point2.Z - point1.Z));
            }
        }

        /// <summary>
        /// Fills the diagonal of the GNSS rows, weighting each component 1/σ². σ is a constant of 5
        /// (10 for Z) plus 2e-6 times that component.
        /// </summary>
        private static void SetP(List<GpsBaseLineData> oneCycGpsBaseLineDatas, List<RetangularCoordApproximate> approximateValues, ref Matrix<double> P)
        {
            int startRowIndex = 0;
            foreach (GpsBaseLineData line in oneCycGpsBaseLineDatas)
            {
                // The column comes from the baseline's list position. It equals startRowIndex as
                // long as each baseline object appears in the list once, which keeps every write
                // on the diagonal.
                int lineIndex = 3 * oneCycGpsBaseLineDatas.IndexOf(line);
                RetangularCoordApproximate point1 = approximateValues.Find(p => p.POINT_NAME == line.Point1);//起始点
                RetangularCoordApproximate point2 = approximateValues.Find(p => p.POINT_NAME == line.Point2);//目标点

                double dXSigma = 5 + 2 * 0.000001 * line.dX;
                double dYSigma = 5 + 2 * 0.000001 * line.dY;
                double dZSigma = (10 + 2 * 0.000001 * line.dZ);

                P[startRowIndex, lineIndex + 0] = 1 / (dXSigma * dXSigma);
                startRowIndex++;
                P[startRowIndex, lineIndex + 1] = 1 / (dYSigma * dYSigma);
                startRowIndex++;
                P[startRowIndex, lineIndex + 2] = 1 / (dZSigma * dZSigma);
                startRowIndex++;
            }
        }

        /// <summary>
        /// Writes one row per slope distance, linearising D = sqrt(dX²+dY²+dZ²) around the current
        /// coordinates. The partial derivatives are dX/D, dY/D, dZ/D for the end point and their
        /// negatives for the start point. Lines are visited grouped by station, in the same order
        /// the distance SetP uses, so rows and weights line up.
        /// </summary>
        private static void SetBL(List<SDBaseLineData> oneCycSdBaseLineDatas, List<RetangularCoordApproximate> approximateValues, int startRowIndex, ref Matrix<double> B, ref Matrix<double> l)
        {
            var group = oneCycSdBaseLineDatas.GroupBy(s => s.StationName);
            foreach (var g in group)
            {
                foreach (SDBaseLineData line in g)
                {
                    RetangularCoordApproximate point1 = approximateValues.Find(p => p.POINT_NAME == line.Point1.POINT_NAME);//起始点
                    RetangularCoordApproximate point2 = approximateValues.Find(p => p.POINT_NAME == line.Point2.POINT_NAME);//目标点

                    // D0, the observed distance, comes from the station's own N/E/Z values of the
                    // two sighted points, while D comes from the current adjusted X/Y/Z. Then l =
                    // D0 - D; for example, D0 10.003 and D 10.000 give 0.003.
                    double D0 = Math.Sqrt(Math.Pow(line.Point2.N - line.Point1.N, 2) + Math.Pow(line.Point2.E - line.Point1.E, 2) + Math.Pow(line.Point2.Z - line.Point1.Z, 2));
                    double dX = point2.X - point1.X;
                    double dY = point2.Y - point1.Y;
                    double dZ = point2.Z - point1.Z;
                    double D = Math.Sqrt(Math.Pow(dX, 2) + Math.Pow(dY, 2) + Math.Pow(dZ, 2));

                    if (!point1.IsControlPoint)//如果不是控制点
                    {
                        int starColIndex = point1.Index * 3;
                        B[startRowIndex, starColIndex] = -1 * dX / D;
                        B[startRowIndex, starColIndex + 1] = -1 * dY / D;
                        B[startRowIndex, starColIndex + 2] = -1 * dZ / D;
                    }
                    if (!point2.IsControlPoint)//如果不是控制点
                    {
                        int starColIndex = point2.Index * 3;
                        B[startRowIndex, starColIndex] = dX / D;
                        B[startRowIndex, starColIndex + 1] = dY / D;
                        B[startRowIndex, starColIndex + 2] = dZ / D;
                    }

                    l[startRowIndex, 0] = D0 - D;
                    startRowIndex++;
                }
            }
        }

        /// <summary>
        /// Computes each station's distance covariance matrix and inverts only its diagonal
        /// variances into weights. c shifts each station's block down and right by the number of
        /// distances already placed. For example, a first station with 2 distances fills offsets
        /// 0–1 and the next starts at 2.
        /// </summary>
        private static void SetP(List<SDBaseLineData> oneCycSdBaseLineDatas, int startRowIndex, int startColumnIndex, ref Matrix<double> P, Action<string, object> Log = null)
        {
            var group = oneCycSdBaseLineDatas.GroupBy(s => s.StationName);

            int c = 0;
            foreach (var g in group)
            {
                List<SDBaseLineData> oneStList = g.ToList();
                Matrix<double> oneStDsd = GetOneStBaseLineDsd(oneStList, Log);
                Log?.Invoke(g.Key + FormatHelper.GetWord("Baseline_slant_covariance_matrix_title")+DisplayMatrix(oneStDsd), null);

                for (int r = 0; r < oneStDsd.RowCount; r++)
                {
                    for (int i = 0; i < oneStDsd.ColumnCount; i++)
                    {
                        double p = 1 / oneStDsd[r, i];
                        if (r == i)
                        {
                            P[startRowIndex + r + c, startColumnIndex + i + c] = p;
                        }
                    }
                }
                c += g.Count();
            }
        }

        private static double GetNoZeroMin(Matrix<double> Dsd)
        {
            double min = Dsd[0, 0];
            for (int i = 0; i < Dsd.RowCount; i++)
            {
                for (int j = 0; j < Dsd.ColumnCount; j++)
                {
                    if (Dsd[i, j] != 0)
                    {
                        min = Dsd[i, j];
                        break;
                    }
                }
            }
            for (int i = 0; i < Dsd.RowCount; i++)
            {
                for (int j = 0; j < Dsd.ColumnCount; j++)
                {
                    if (Dsd[i, j] != 0 && min < Dsd[i, j])
                    {
                        min = Dsd[i, j];
                    }
                }
            }

            return min;
        }

        /// <summary>
        /// 计算一测站所有边长观测的方差
        /// </summary>
        /// <param name="oneStLinesList"></param>
        /// <returns></returns>
        private static Matrix<double> GetOneStBaseLineDsd(List<SDBaseLineData> oneStLinesList, Action<string, object> Log = null)
        {
            // Propagates point covariances to distance covariances as K·D·Kᵀ. Each row of K holds
            // the derivatives of one distance with respect to the N/E/Z of its two points:
            // unit-vector components, negative for the start point and positive for the end point.
            // D is block-diagonal with one 3×3 block per distinct point, and point columns follow
            // the order of distinctPoint.
            List<string> points = new List<string>();
            points.AddRange(oneStLinesList.Select(p => p.Point1.POINT_NAME));
            points.AddRange(oneStLinesList.Select(p => p.Point2.POINT_NAME));
            List<string> distinctPoint = points.Distinct().ToList();//获取不重复的点名称

            Matrix<double> K = Matrix<double>.Build.Sparse(oneStLinesList.Count, distinctPoint.Count * 3);//行数为边长（不包括重复的对边）的个数，列数为点的个数的3倍
            List<TsOrglData> oneStDatasDistinct = new List<TsOrglData>();

            foreach (SDBaseLineData line in oneStLinesList)
            {
                //构建K阵
                int r = oneStLinesList.IndexOf(line);
                int cPoint1 = distinctPoint.IndexOf(line.Point1.POINT_NAME) * 3;
                int cPoint2 = distinctPoint.IndexOf(line.Point2.POINT_NAME) * 3;
                double d0 = Math.Sqrt(Math.Pow(line.Point2.N - line.Point1.N, 2) + Math.Pow(line.Point2.E - line.Point1.E, 2) + Math.Pow(line.Point2.Z - line.Point1.Z, 2));
                K[r, cPoint1] = -1 * (line.Point2.N - line.Point1.N) / d0;
                K[r, cPoint1 + 1] = -1 * (line.Point2.E - line.Point1.E) / d0;
                K[r, cPoint1 + 2] = -1 * (line.Point2.Z - line.Point1.Z) / d0;
                K[r, cPoint2] = 1 * (line.Point2.N - line.Point1.N) / d0;
                K[r, cPoint2 + 1] = 1 * (line.Point2.E - line.Point1.E) / d0;
                K[r, cPoint2 + 2] = 1 * (line.Point2.Z - line.Point1.Z) / d0;

                //收集该边观测的两个点的数据，不重复
                if (!oneStDatasDistinct.Exists(p => p.POINT_NAME == line.Point1.POINT_NAME))
                {
                    oneStDatasDistinct.Add(line.Point1);
                }
                if (!oneStDatasDistinct.Exists(p => p.POINT_NAME == line.Point2.POINT_NAME))
                {
                    oneStDatasDistinct.Add(line.Point2);
                }
            }

            // The precision of the first line is used for the whole station, so all lines of a
            // group are taken to share it.
            Matrix<double> DdXdYdZ = GetOneStPointsDxyz(distinctPoint, oneStDatasDistinct, oneStLinesList[0].StationPrecision, Log);//获取一测站的DdX,DdY,DdZ，行和列的数量与distinctPoint的数量一致
            Log?.Invoke(oneStLinesList[0].StationName + FormatHelper.GetWord("Small_scale_coordinate_covariance_matrix")+ DisplayMatrix(DdXdYdZ), null);
            Log?.Invoke(oneStLinesList[0].StationName + "  小范围坐标K：\r\n" + DisplayMatrix(K), null);
            return K * DdXdYdZ * K.Transpose();
        }

        /// <summary>
        /// 获取一个测站各个点大范围坐标与小范围平移的坐标的协方差(DdX,DdY,DdZ)，也包括了小范围旋转的方差，但与三个平移的方差相比，对结果的影响小到可以忽略
        /// </summary>
        /// <param name="targetIndexs"></param>
        /// <param name="obsDatas"></param>
        /// <returns></returns>
        private static Matrix<double> GetOneStPointsDxyz(List<string> targetIndexs, List<TsOrglData> oneStDatas, StationPrecision statinPre, Action<string, object> Log = null)
        {
            // Places each point's 3×3 N/E/Z covariance on the diagonal at its position*3. Each
            // block is derived from that point's horizontal angle, vertical angle and slope
            // distance. Blocks between different points stay zero.
            Matrix<double> DdXdYdZ = Matrix<double>.Build.Sparse(targetIndexs.Count * 3, targetIndexs.Count * 3);//targetIndexs的个数*3
            foreach (TsOrglData data in oneStDatas)
            {
                int c = targetIndexs.IndexOf(data.POINT_NAME) * 3;
                int r = c;
                Matrix<double> DNEZ = BaseAdjustor.GetDnez(statinPre.Precision, data.Har, data.Var, data.SD, 1, null);
                Log?.Invoke(data.POINT_NAME + FormatHelper.GetWord("NEZ_covariance_matrix_title")+DisplayMatrix(DNEZ), null);


                for (int i = 0; i < DNEZ.RowCount; i++)
                {
                    for (int j = 0; j < DNEZ.ColumnCount; j++)
                    {
                        DdXdYdZ[r + i, c + j] = DNEZ[i, j];
                    }
                }
            }
            return DdXdYdZ;
        }
    }
}
