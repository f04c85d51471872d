/*
 * Estimates a target's heading from a stream of XY positions by keeping a short, filtered trail of
 * recent points and fitting a quadratic through it. AppendSample, GetFittingYaw and Initial feed
 * points through addToTsYawFittingCoordBuff, which rejects some near-duplicates and sharp turns,
 * appends accepted points and trims old ones. After an accepted point, getFittingYaw fits the
 * trail in a rotated local frame and predicts the next point, and the azimuth from the new point
 * toward that prediction becomes lastestYaw. The trail, the scratch copy buf and the matrices A
 * and Y are shared fields, and the trail is guarded by tsYawFittingCoordsBuffLocker.
 */
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using QuariLor;

namespace TsControlor.Model
{
    public class AzimuthEstimator : IAzimuthEstimator
    {
        public string Name { get; } = "轨迹推算";

        //tsYawFittingCoordsBuff用以缓存最新目标的坐标，依此拟合目标的航向解。
        object tsYawFittingCoordsBuffLocker = new object();
        /// <summary>
        /// Trail of accepted points, oldest at index 0 and newest at the end; its PointXY objects
        /// come from PointXY.Allocate and are handed back with Free when trimmed from the front.
        /// </summary>
        List<PointXY> tsYawFittingCoordsBuff = new List<PointXY>(500);
        //完全相邻(米)
        public double SamePointDisThreshold { get; set; } = 0.006;
        //被弹出的点(米)
        public double PopPointDistanceThreshold { get; set; } = 0.2;
        //拟合点的容量
        public int BufferCapacity { get; set; } = 50;
        //拟合点的方向偏离值
        public double AzimuthChangeThreshold { get; set; } = 3;

        const double removeElementYawDiffThreshold = 5;

        /// <summary>
        /// 获取缓存的目标轨迹点列表
        /// </summary>
        /// <returns>XY列表</returns>
        public List<XY> GetPointTrace()
        {
            // The list is sized from a count read before the lock, while the copy itself is taken
            // inside it; each point is copied into a new XY, so callers never hold the pooled
            // PointXY objects that the trail frees.
            List<XY> newPtl = new List<XY>(tsYawFittingCoordsBuff.Count);
            lock (tsYawFittingCoordsBuffLocker)
            {
                for (int i = 0; i < tsYawFittingCoordsBuff.Count; i++)
                {
                    newPtl.Add(new XY(tsYawFittingCoordsBuff[i].X, tsYawFittingCoordsBuff[i].Y));
                }
            }
            return newPtl;
        }

        /// <summary>
        /// 添加一个样本值
        /// </summary>
        public void AppendSample(double x, double y)
        {
            PointXY pt = PointXY.Allocate();
            pt.X = x;
            pt.Y = y;

            double dirPointX, dirPointY;
            // The predicted point and the accept/reject result are discarded here; only the trail,
            // lastestYaw and yaw00 change.
            addToTsYawFittingCoordBuff(pt, out dirPointX, out dirPointY);
        }
        /// <summary>
        /// Appends the given points unfiltered and without taking the lock, then sets lastestYaw to
        /// the azimuth of the last two given points; yaw00 is left as it was, and with fewer than
        /// two points lastestYaw is not touched.
        /// </summary>
        public void LoadHistoryTrace(List<IXY> xys)
        {
            foreach (var item in xys)
            {
                PointXY pt = PointXY.Allocate();
                pt.X = item.X;
                pt.Y = item.Y;

                tsYawFittingCoordsBuff.Add(pt);
            }

            if (xys.Count < 2) return;

            var lastSecond = xys[xys.Count - 2];
            var lastestPoint = xys[xys.Count - 1];
            lastestYaw = QuariLor.AngCoordCaculater.GetAzimuth(lastSecond.Y, lastSecond.X, lastestPoint.Y, lastestPoint.X);
        }

        /// <summary>
        /// lastestYaw is the current heading used to reject turns; yaw00 is the azimuth between the
        /// two oldest trail points, set when the trail first reaches two points and again after a
        /// heading-driven trim.
        /// </summary>
        double lastestYaw = 0;
        double yaw00;

        /// <summary>
        /// 添加一个目标坐标进样本队列，并尝试拟合出目标的航向
        /// </summary>
        /// <param name="pt">目标坐标</param>
        /// <param name="dirPointX"></param>
        /// <param name="dirPointY"></param>
        bool addToTsYawFittingCoordBuff(PointXY pt, out double dirPointX, out double dirPointY)
        {
            PointXY firstPoint = null;
            PointXY avg = null;
            lock (tsYawFittingCoordsBuffLocker)
            {
                // The first two points are always accepted; the second seeds both lastestYaw and
                // yaw00, and the predicted point is just the new point itself.
                if (tsYawFittingCoordsBuff.Count < 2)
                {
                    tsYawFittingCoordsBuff.Add(pt);
                    if(tsYawFittingCoordsBuff.Count == 2)
                    {
                        lastestYaw = yaw00 = 
                            QuariLor.AngCoordCaculater.GetAzimuth(tsYawFittingCoordsBuff[0].Y, tsYawFittingCoordsBuff[0].X,
                            tsYawFittingCoordsBuff[1].Y, tsYawFittingCoordsBuff[1].X);
                    }
                    dirPointX = pt.X;
                    dirPointY = pt.Y;
                    return true;
                }
                // Despite its name firstPoint is the newest trail point, and avg is the oldest
                // one.
                firstPoint = tsYawFittingCoordsBuff[tsYawFittingCoordsBuff.Count - 1];
                avg = tsYawFittingCoordsBuff[0];
                dirPointX = firstPoint.X;
                dirPointY = firstPoint.Y;
                //与上一个点过近，跳过此点
                double hd = QuariLor.VectorTool.GetHD(pt.X, pt.Y, firstPoint.X, firstPoint.Y);
                // A near-duplicate is dropped only when the trail already holds more than
                // BufferCapacity points; otherwise it falls through to the checks below like any
                // other point.
                if (hd < SamePointDisThreshold)
                {
                    if (tsYawFittingCoordsBuff.Count > BufferCapacity)
                    {
                        return false;
                    }
                }
                //与上一个点的距离超过阈值，直接添加，并移除上一个点
                if (hd > PopPointDistanceThreshold)
                {
                    // A jump longer than PopPointDistanceThreshold (0.2 by default) is taken
                    // without the heading check, and the oldest point is dropped, so the trail
                    // length stays the same.
                    tsYawFittingCoordsBuff.Add(pt);

                    if(getFittingYaw(pt, out dirPointX, out dirPointY))
                    {
                        // GetAzimuth takes Y before X; the heading runs from the new point toward
                        // the predicted next point, and a failed fit leaves lastestYaw unchanged.
                        lastestYaw = QuariLor.AngCoordCaculater.GetAzimuth(pt.Y, pt.X, dirPointY, dirPointX);
                    }

                    tsYawFittingCoordsBuff[0].Free();
                    tsYawFittingCoordsBuff.RemoveAt(0);
                    
                    return true;
                }
                else
                {
                    // Step azimuth from the previous point to the new one; with the default
                    // threshold of 3, a step at 94 when lastestYaw is 90 is rejected, while 92 is
                    // accepted.
                    var azi = QuariLor.AngCoordCaculater.GetAzimuth(firstPoint.Y, firstPoint.X, pt.Y, pt.X);
                    // The difference is wrapped at 360, so headings just either side of north,
                    // such as 359 and 1, count as a 2 degree change.
                    if (System.Math.Abs(AngCoordCaculater.GetdHar(lastestYaw, azi)) > AzimuthChangeThreshold)
                    {
                        return false;
                    }
                    else
                    {
                        tsYawFittingCoordsBuff.Add(pt);
                        if (getFittingYaw(pt, out dirPointX, out dirPointY))
                        {
                            lastestYaw = QuariLor.AngCoordCaculater.GetAzimuth(pt.Y, pt.X, dirPointY, dirPointX);
                        }

                        // Once the point is in, the span from the oldest point to the new one
                        // decides trimming: beyond PopPointDistanceThreshold the oldest point is
                        // dropped.
                        hd = QuariLor.VectorTool.GetHD(avg.X, avg.Y, pt.X, pt.Y);
                        if (hd > PopPointDistanceThreshold)
                        {
                            tsYawFittingCoordsBuff[0].Free();
                            tsYawFittingCoordsBuff.RemoveAt(0);

                            return true;
                        }
                        else
                        {
                            // If the span is short but lastestYaw has moved more than twice
                            // AzimuthChangeThreshold (6 by default) from yaw00, the oldest point
                            // is dropped and yaw00 is recomputed from the next two. The trail
                            // holds at least three points here, so two remain after the removal.
                            if(System.Math.Abs(AngCoordCaculater.GetdHar(lastestYaw, yaw00)) > AzimuthChangeThreshold * 2)
                            {
                                tsYawFittingCoordsBuff[0].Free();
                                tsYawFittingCoordsBuff.RemoveAt(0);

                                yaw00 = QuariLor.AngCoordCaculater.GetAzimuth(tsYawFittingCoordsBuff[0].Y, tsYawFittingCoordsBuff[0].X,
                                    tsYawFittingCoordsBuff[1].Y, tsYawFittingCoordsBuff[1].X);
                                return true;
                            }
                        }
                        return true;
                    }

                }
                
            }
        }

        /// <summary>
        /// 添加一个目标坐标并返回拟合的下一个方向
        /// </summary>
        /// <param name="pt">当前目标坐标</param>
        /// <param name="dirPointX">经过拟合后目标行进的下一点坐标X</param>
        /// <param name="dirPointY">经过拟合后目标行进的下一点坐标Y</param>
        /// <returns>拟合是否成功,返回false时X,Y无效，true时为目标的航向角，真北开始</returns>
        public bool GetFittingYaw(double x, double y, out double yaw, out double dirPointX, out double dirPointY)
        {
            PointXY pt = PointXY.Allocate();
            pt.X = x;
            pt.Y = y;
            // GetFittingPoint adds the point to the trail and may reject it; on rejection yaw is
            // NaN.
            if (!GetFittingPoint(pt, out dirPointX, out dirPointY))
            {
                yaw = double.NaN;
                return false;
            }
            yaw = 0;
            if (tsYawFittingCoordsBuff.Count > 1)
            {
                // The yaw is the azimuth from the given position toward the predicted next point,
                // turned into radians by DegToRad.
                yaw = MathTool.DegToRad(QuariLor.AngCoordCaculater.GetAzimuth(y, x,//目标向下一点
                dirPointY, dirPointX));
                return true;
            }
            return false;
        }

        public int BuffCount
        {
            get { return tsYawFittingCoordsBuff.Count; }
        }

        /// <summary>
        /// 添加一个目标坐标并返回拟合的下一个方向
        /// </summary>
        /// <param name="pt">当前目标坐标</param>
        /// <param name="dirPointX">经过拟合后目标行进的下一点坐标X</param>
        /// <param name="dirPointY">经过拟合后目标行进的下一点坐标Y</param>
        /// <returns></returns>
        private bool GetFittingPoint(PointXY pt, out double dirPointX, out double dirPointY)
        {
            if (!addToTsYawFittingCoordBuff(pt, out dirPointX, out dirPointY))
            {
                return false;
            }

            // Only the very first sample leaves a single point in the trail, and one point gives
            // no direction.
            if (tsYawFittingCoordsBuff.Count < 2)
            {
                dirPointX = 0;
                dirPointY = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加一个目标坐标进样本队列，用以进行轨迹平滑、航向推算
        /// </summary>
        /// <param name="pt">当前目标坐标</param>
        /// <param name="dirPointX">经过拟合后目标行进的下一点坐标X</param>
        /// <param name="dirPointY">经过拟合后目标行进的下一点坐标Y</param>
        /// <returns>拟合是否成功 返回true时：dirPointX与dirPointY分别为预测的下一坐标X,Y</returns>
        private bool getFittingYaw(PointXY pt, out double dirPointX, out double dirPointY)
        {
            dirPointX = 0;
            dirPointY = 0;
            //最佳拟合线，y=ax^2+bx+c，返回下一拟合点 直接返回输入点
            lock (tsYawFittingCoordsBuffLocker)
            {
                //拷贝缓存BUFF，后续只对此BUFF进行操作，以增加效率
                buf.Clear();
                // The trail is copied into the reusable buf under the lock, and the fit below
                // works on this copy.
                buf.AddRange(tsYawFittingCoordsBuff);
                // With exactly two points no curve is fitted: the prediction is the new point
                // moved 0.5 along the azimuth of the two points, using CaldE and CaldN.
                if (buf.Count == 2)
                {
                    var yaw = QuariLor.AngCoordCaculater.GetAzimuth(buf[0].Y, buf[0].X, buf[1].Y, buf[1].X);
                    dirPointX = pt.X + QuariLor.AngCoordCaculater.CaldE(yaw, 0.5);
                    dirPointY = pt.Y + QuariLor.AngCoordCaculater.CaldN(yaw, 0.5);
                    return true;
                }
            }
            int count = buf.Count;
            // azi2 is the direction of the trail's first step and azi1 the direction from the
            // oldest point to the new one; isRightDir holds when GetdHar(azi2, azi1) lies strictly
            // between 0 and 180.
            var azi1 = QuariLor.AngCoordCaculater.GetAzimuth(buf[0].Y, buf[0].X, pt.Y, pt.X);
            var azi2 = QuariLor.AngCoordCaculater.GetAzimuth(buf[0].Y, buf[0].X, buf[1].Y, buf[1].X);
            var diff = AngCoordCaculater.GetdHar(azi2, azi1);
            //找各坐标的公共方向
            //量1=控制输出的方向向量(不是方向)
            //量2=新输出方向上，投影为单位步长，对应的坐标偏移OFFSET量
            bool isRightDir = diff > 0 && diff < 180;
            double ctrlLineDir;     //控制偏移量、下一拟合线方向
            // The local x axis is set 45 from azi2 when isRightDir holds and 135 from it
            // otherwise, with CastAzimuth applied to the sum.
            if (isRightDir)
            {
                ctrlLineDir = AngCoordCaculater.CastAzimuth(azi2 + 45);//45度
            }
            else
            {
                ctrlLineDir = AngCoordCaculater.CastAzimuth(azi2 + 135);//135度
            }
            // Unit vectors of the local frame: lineDir_VectorX along ctrlLineDir and
            // lineDir_VectorY along ctrlLineDir minus 90, so the two are perpendicular and a dot
            // product with each gives a point's local coordinates.
            var lineDir_VectorX = PointXY.Allocate();    //已经正交化过的坐标系，容易求与各坐标的夹角
            lineDir_VectorX.X = AngCoordCaculater.CaldE(ctrlLineDir, 1);
            lineDir_VectorX.Y = AngCoordCaculater.CaldN(ctrlLineDir, 1);
            //垂线
            var perpLineDir = AngCoordCaculater.CastAzimuth(ctrlLineDir - 90);
            var lineDir_VectorY = PointXY.Allocate();
            lineDir_VectorY.X = AngCoordCaculater.CaldE(perpLineDir, 1);
            lineDir_VectorY.Y = AngCoordCaculater.CaldN(perpLineDir, 1);
            
            double ctrlVectorX = 0, ctrlVectorY = 0;
            //均方差法
            SetDefault(A);
            // A and Y are fields reused on every fit, so both are zeroed first; without this the
            // sums would pile up across calls.
            SetDefault(Y);
            // The loop builds the least-squares normal equations for v = a·u² + b·u + c: A gathers
            // Σu⁴, Σu³, Σu² and Σu, and Y gathers Σu²v, Σuv and Σv. Only the upper entries are
            // summed here; the symmetric ones are filled after the loop.
            for (int i = 0; i < buf.Count; i++)
            {
                // Each point is taken relative to the oldest point and projected onto the local
                // axes, giving u (ctrlVectorX) and v (ctrlVectorY).
                var offsetX = buf[i].X - buf[0].X;
                var offsetY = buf[i].Y - buf[0].Y;

                //坐标与x,y轴的欧几里乘积，得正交化坐标系中的坐标
                ctrlVectorX = VectorTool.DotProduct(offsetX, offsetY, lineDir_VectorX.X, lineDir_VectorX.Y);
                ctrlVectorY = VectorTool.DotProduct(offsetX, offsetY, lineDir_VectorY.X, lineDir_VectorY.Y);

                //求AX=Y中的A，A=XT*X，T表示转置矩阵
                var tt = System.Math.Pow(ctrlVectorX, 2);
                //求出最小乘法中的A矩阵中，3*3矩阵
                A[0, 0] += System.Math.Pow(ctrlVectorX, 4);
                A[0, 1] += System.Math.Pow(ctrlVectorX, 3);
                A[0, 2] += System.Math.Pow(ctrlVectorX, 2);
                A[1, 2] += ctrlVectorX;

                //求AX=Y中的Y，Y=XT*V，V为源y轴的向量
                Y[0, 0] += tt * ctrlVectorY;
                Y[1, 0] += ctrlVectorX * ctrlVectorY;
                Y[2, 0] += ctrlVectorY;
            }
            // A[1,1] takes A[0,2] because both are Σu², and A[2,2] is the number of points.
            A[1, 0] = A[0, 1];
            A[1, 1] = A[0, 2];
            A[2, 0] = A[0, 2];
            A[2, 1] = A[1, 2];
            A[2, 2] = buf.Count;
            // Solve returns the column [a, b, c]; a NaN coefficient rejects the fit and leaves the
            // predicted point at 0, 0.
            Matrix<double> outputMatrix = A.Solve(Y);//AX=Y，求矩阵X
            var a = outputMatrix[0, 0];
            var b = outputMatrix[1, 0];
            var c = outputMatrix[2, 0];
            if (double.IsNaN(a) || double.IsNaN(b)||double.IsNaN(c))
            {
                return false;
            }
            //对坐标进行修正
            var correctOffset = isRightDir ? 0.5 : -0.5;//修正量
            ctrlVectorY = ctrlVectorY + (2 * ctrlVectorX * a + b) * correctOffset;//修正的最小二乘拟合点Y坐标
            ctrlVectorX += correctOffset;//将修正X坐标作为下一个拟合点

            //拟合的下一点坐标
            dirPointX = buf[0].X + ctrlVectorX * lineDir_VectorX.X +
                ctrlVectorY * lineDir_VectorY.X;
            // The local point is turned back into trail coordinates as the oldest point plus u
            // times the x axis plus v times the y axis: X component above, Y here.
            dirPointY = buf[0].Y + ctrlVectorX * lineDir_VectorX.Y +
                ctrlVectorY * lineDir_VectorY.Y;
            lineDir_VectorX.Free();
            lineDir_VectorY.Free();
            return true;
        }


        //均方差法矩阵
        List<PointXY> buf = new List<PointXY>(10);
        Matrix<double> A = Matrix<double>.Build.Dense(3, 3);
        Matrix<double> Y = Matrix<double>.Build.Dense(3, 1);
        void SetDefault(Matrix<double> A)
        {
            for (int i = 0; i < A.RowCount; i++)
            {
                for (int j = 0; j < A.ColumnCount; j++)
                {
                    A[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Empties the trail under the lock; lastestYaw and yaw00 keep their values.
        /// </summary>
        public void ClearBuf()
        {
            lock (tsYawFittingCoordsBuffLocker)
            {
                tsYawFittingCoordsBuff.Clear();
            }
        }

        /// <summary>
        /// Restarts the trail from two positions: the second AppendSample brings the trail to two
        /// points, which sets yaw00 and lastestYaw to the azimuth from (x1, y1) to (x2, y2), and
        /// that value is returned.
        /// </summary>
        public double Initial(double x1, double y1, double x2, double y2)
        {
            ClearBuf();
            AppendSample(x1, y1);
            AppendSample(x2, y2);
            return yaw00;
        }
    }
}
