/*
 * Static geometry helpers for tunnel point clouds in E, N, Z. They fit a horizontal line, a
 * cylinder, a plane or a circle to the points, then derive cross-section circles, ring outlines,
 * side splits and heading azimuths. Most methods start with one of these fits and return early
 * with an empty result, false or the unchanged input when it fails. GetAB is the line-finding step
 * used by GetOppsiteSidePoints and the list-based GetDirAzimuth, and GetProjection projects points
 * onto its line. The enumerable GetVirtualTunnelPoint feeds the Tunnel-based overload, and
 * FitCircle is handed as a callback to the plane routine in GetTunnelByFitingProject. The class
 * has no fields, so each call works only on its arguments.
 */
using QuariLor;
using QuariLor.CoorConvert;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.DataBrowseBLL.TunnelAnalysis
{
    public static class TunnelAnalysisTool
    {
        /// <summary>
        /// Projects the points onto their horizontal regression line, unrolls them into (distance
        /// along line, Z), fits a circle there and maps its center back to E, N, Z. If the line fit
        /// or the circle fit fails, the result is returned without IsAvailable being set.
        /// </summary>
        public static SectionCenterCircleResult GetSectionCenterCircle(List<ICoordinate> coordinates)
        {
            SectionCenterCircleResult res = new SectionCenterCircleResult();
            // GetKb fits N against E, giving slope kb and intercept b. The two points below are
            // where N = kb·E + b meets E = 0 and N = 0, so together they span the section line.
            if (!MathTool.GetKb(coordinates.Select(t => t.E).ToArray(), coordinates.Select(t => t.N).ToArray(), out var kb, out var b))
            {
                return res;
            }

            var verticalPoint = new Coordinate()
            {
                E = 0,
                N = b
            };
            var verticalVertivalPoint = new Coordinate()
            {
                E = -1 * b / kb,
                N = 0
            };
            List<Coordinate> newList = new List<Coordinate>();
            foreach (var item in coordinates)
            {
                Coordinate point = new Coordinate() { E = item.E, N = item.N };
                // Each point is projected onto the line in the horizontal plane, and its Z is
                // copied back so height survives the projection.
                var projection = MathTool.GetPointOnVectorProjection(point, verticalPoint, verticalVertivalPoint);
                projection.Z = item.Z;
                newList.Add(projection);
            }

            var projection2NeList = new List<Coordinate>();
            // The projected point with the smallest E is the origin of the unrolled section, so
            // every distance along the line is measured from one end and is non-negative.
            var st = newList.OrderBy(t => t.E).ElementAt(0);
            foreach (var item in newList)
            {
                // E becomes the horizontal distance from st and N becomes height. For example, st
                // at (10, 20) and a point at (13, 24) give a distance of 5.
                projection2NeList.Add(new Coordinate()
                {
                    E = Math.Sqrt((Math.Pow(item.N - st.N, 2) + (Math.Pow(item.E - st.E, 2)))),
                    N = item.Z
                });
            }
            double centerE = 0, centerZ = 0, r = 0;
            if (!MathTool.GetCircle(projection2NeList.Select(p => p.E).ToArray(), projection2NeList.Select(p => p.N).ToArray(), ref centerE, ref centerZ, ref r))
            {
                return res;
            }
            // R and IsAvailable are set only after the circle fit succeeds.
            res.R = r;
            res.IsAvailable = true;
            // A distance d along a line of slope kb moves E by d/√(kb²+1). With kb = 0.75 and d =
            // 5, E = st.E + 4, and the next line puts N back on the line.
            var centerN = Math.Sqrt((centerE * centerE) / (kb * kb + 1)) + st.E;
            var centerE2 = kb * centerN + b;

            var centerZ2 = centerZ;

            // centerN holds the E value and centerE2 the N value of the center, matching their
            // assignments here.
            res.Center.E = centerN;
            res.Center.N = centerE2;
            res.Center.Z = centerZ2;

            // (kb, −1, 0) is perpendicular to the line direction (1, kb) in the horizontal plane,
            // since their dot product is kb − kb = 0, so it is the normal of the vertical section
            // plane.
            res.Vector.E = kb;
            res.Vector.N = -1;
            res.Vector.Z = 0;
            return res;
        }
        /// <summary>
        /// 获取隧道点云多边形点集
        /// </summary>
        /// <param name="coordinates">单面扫描隧道全点位信息</param>
        /// <param name="pointCountPerSection">每一环的点数</param>
        /// <param name="sectionInterval">环间的距离</param>
        /// <returns></returns>
        public static List<Coordinate[]> GetVirtualTunnelPoint(IEnumerable<ICoordinate> coordinates, int pointCountPerSection = 10, int sectionInterval = 5)
        {
            List<Coordinate[]> res = new List<Coordinate[]>();
            // The centroid of all points serves as the tunnel middle when the length is worked out
            // in the other overload.
            Coordinate center = new Coordinate()
            {
                E = coordinates.Average(s => s.E),
                N = coordinates.Average(s => s.N),
                Z = coordinates.Average(s => s.Z)
            };
            var tunnelRes = CylinderFitter.TunnelLeastSquare<Tunnel>(coordinates.ToList(), 50);
            if (!tunnelRes.IsSuccess)
            {
                return res;
            }
            // The point farthest from the centroid is taken as the tunnel start.
            var tunnelStartPosition = coordinates.OrderBy(m => (center - m).GetLenght()).Last();
            return GetVirtualTunnelPoint(tunnelRes.Content, tunnelStartPosition, center, pointCountPerSection, sectionInterval);
        }
        /// <summary>
        /// 获取隧道点云多边形点集
        /// </summary>
        /// <param name="par">隧道轴心点拟合结果</param>
        /// <param name="tunnelStartPosition">隧道掘进起始点</param>
        /// <param name="coordinateCenter">隧道全点位重心</param>
        /// <param name="pointCountPerSection">每一环的点数</param>
        /// <param name="sectionInterval">环间的距离</param>
        /// <returns></returns>
        public static List<Coordinate[]> GetVirtualTunnelPoint(Tunnel par, ICoordinate tunnelStartPosition, ICoordinate coordinateCenter, int pointCountPerSection = 10, int sectionInterval = 5)
        {
            // Builds rings of points around the fitted axis. One circle of offsets is rotated into
            // the axis frame, then copied to stations spaced sectionInterval apart from the
            // start's projection onto the axis.
            var tunnelAxisVector = par.GetVector();

            var lg = par.GetLineThroughCenter();
            var tunnelCenterProjection = MathTool.GetPointOnVectorProjection(coordinateCenter, lg[0], lg[1]);
            var stProjection = MathTool.GetPointOnVectorProjection(tunnelStartPosition, lg[0], lg[1]);

            // The length is twice the distance between the projected centroid and the projected
            // start, so the centroid is treated as the midpoint. Projections 30 apart give a
            // length of 60.
            double tunnelHd = (tunnelCenterProjection - stProjection).GetLenght() * 2;
            // The axis is normalized to non-negative E before the angles are computed. The flip
            // toward the centroid further down only changes the stepping direction, not the ring
            // offsets.
            if (tunnelAxisVector.E < 0)
            {
                tunnelAxisVector = -1 * tunnelAxisVector;
            }
            //计算围绕隧道轴线旋转的坐标
            //求扫描正视面投影与北方向夹角
            var ang0 = AngCoordCaculater.GetAzimuth(0, 0, tunnelAxisVector.N, tunnelAxisVector.E);
            //隧道轴的水平夹角
            var tempVector = Math.Sqrt(tunnelAxisVector.E * tunnelAxisVector.E + tunnelAxisVector.N * tunnelAxisVector.N);
            // The tilt comes from GetAzimuth on (Z, horizontal length) minus 90, and it drives the
            // α rotation.
            var hVctAngle = AngCoordCaculater.GetAzimuth(0, 0, tunnelAxisVector.Z, tempVector) - 90;
            //环绕隧道轴的旋转矩阵四参数
            SevenParameter para = new SevenParameter()
            {
                α = hVctAngle * 3600,
                γ = ang0 * 3600,
                k = 0
            };
            //计算原始扫描点云坐标(到隧道坐标)
            double angle = 360.0 / pointCountPerSection;
            List<CommonCoord> paras = new List<CommonCoord>();
            for (int i = 0; i < pointCountPerSection; i++)
            {
                double currAngle = angle * i;
                // Each ring point sits at 1.2 times the fitted radius in the local X–Z plane with
                // Y = 0, so the ring is drawn around the local Y direction before rotation.
                var z = par.Radius * 1.2 * Math.Cos(currAngle / 180 * Math.PI);
                var x = par.Radius * 1.2 * Math.Sin(currAngle / 180 * Math.PI);
                CommonCoord p0 = new CommonCoord
                {
                    SourceX = x,
                    SourceY = 0,
                    SourceZ = z
                };
                // p0 is passed through the seven-parameter transform and then stored, and its
                // GetCoordinate later supplies the ring offset.
                SevenParmeterTool.LargeAnlge_CulCoordBySevenParam(para, new CommonCoord[] { p0 });
                paras.Add(p0);
            }
            // The axis is reversed if needed so that it points from the start toward the centroid,
            // and the stations advance into the tunnel.
            var projectToStCenterVector = tunnelCenterProjection - tunnelStartPosition;
            if (VectorTool.DotProduct(tunnelAxisVector, projectToStCenterVector) < 0)
            {
                tunnelAxisVector = -1 * tunnelAxisVector;
            }
            // The stations run from 0 to sectionCount·sectionInterval, giving sectionCount + 1
            // rings. A length of 23 with an interval of 5 gives 4, so rings fall at 0, 5, 10, 15
            // and 20.
            int sectionCount = (int)(tunnelHd / sectionInterval);
            List<Coordinate[]> res = new List<Coordinate[]>();
            for (int i = 0; i < sectionCount + 1; i++)
            {
                var tno = (i) * sectionInterval;
                Coordinate section = VectorTool.GetCoordinateAlongVector(tunnelAxisVector, stProjection, tno);
                Coordinate[] coordSection = new Coordinate[paras.Count];
                for (int j = 0; j < paras.Count; j++)
                {
                    // Every ring reuses the same rotated offsets, shifted to the axis point for
                    // this station.
                    coordSection[j] = paras[j].GetCoordinate() + section;
                }
                res.Add(coordSection);
            }
            return res;
        }
        /// <summary>
        /// project point on xy plane using plane ax+by+c=0
        /// </summary>
        /// <param name="p"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Coordinate GetProjection(ICoordinate p, double a, double b)
        {
            // The line is given by two points built from intercept b and −b/a, both with Z = 0,
            // and p is projected onto the line through them. An a of 0 makes −b/a infinite or NaN.
            Coordinate start = new Coordinate(b, 0, 0);
            Coordinate end = new Coordinate(0, -1 * b / a, 0);
            return MathTool.GetPointOnVectorProjection(p, start, end);
        }
        /// <summary>
        /// 获取点云处于同一侧的点，分割依据
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public static List<T> GetOppsiteSidePoints<T>(ICoordinate st, List<T> coordinates) where T : ICoordinate
        {
            // If the line fit or the cylinder fit fails, the input list itself is returned
            // unfiltered.
            if (!GetAB(coordinates.Select(t => (ICoordinate)t).ToList(), out var kb, out var b))
            {
                return coordinates;
            }

            var tunnelResult = CylinderFitter.TunnelLeastSquare<Tunnel>(coordinates.Select(t => (ICoordinate)t).ToList());
            if (!tunnelResult.IsSuccess)
            {
                return coordinates;
            }
            // isTop is true when the line value at st.E is greater than st.N. This records which
            // side of the line st lies on.
            var xest = kb * st.E + b;
            bool isTop = xest > st.N;
            // The farthest pair, with N and E swapped, is projected onto the line to give a
            // reference line through projection1 and projection2.
            var twoPoints = GetFarestMate(coordinates);
            var pp1 = new Coordinate(twoPoints[0].N, twoPoints[0].E, 0);
            var pp2 = new Coordinate(twoPoints[1].N, twoPoints[1].E, 0);
            var projection1 = GetProjection(pp1, kb, b);
            var projection2 = GetProjection(pp2, kb, b);
            List<T> resList = new List<T>();
            var tunnelres = tunnelResult.Content;
            foreach (var item in coordinates)
            {
                double xForYx = kb * item.E + b;
                var projection = MathTool.GetPointOnVectorProjection(item, projection1, projection2);
                Coordinate point = new Coordinate(item.N, item.E, 0);
                // dis is each point's distance to that reference line, measured with the same N/E
                // swap.
                var dis = (projection - point).GetLenght();
                // A point is kept only if it lies on the side opposite to st and is more than half
                // the fitted radius from the reference line; a radius of 4 requires dis > 2.
                // Points exactly on the regression line pass the side test in either branch.
                if (isTop)
                {
                    if (xForYx > item.N)
                    {
                        continue;
                    }

                    if (dis <= tunnelres.Radius / 2)
                    {
                        continue;
                    }

                    resList.Add(item);
                }
                else
                {
                    if (xForYx < item.N)
                    {
                        continue;
                    }

                    if (dis <= tunnelres.Radius / 2)
                    {
                        continue;
                    }

                    resList.Add(item);
                }
            }

            return resList;
        }

        /// <summary>
        /// Checks every pair, which is O(n²), and returns the pair with the largest distance. The
        /// strict comparison keeps the first pair found on ties. At least two points are needed,
        /// because reading sps[1] on a shorter list throws ArgumentOutOfRangeException.
        /// </summary>
        public static T[] GetFarestMate<T>(List<T> sps) where T : ICoordinate
        {
            double mmm = double.MinValue;
            T gp1 = sps[0];
            T gp2 = sps[1];
            for (int i = 0; i < sps.Count(); i++)
            {
                for (int j = i + 1; j < sps.Count(); j++)
                {
                    var p = sps[i];
                    var p1 = sps[j];
                    Coordinate pp = new Coordinate(p.N, p.E, p.Z);
                    var dis = (pp - p1).GetLenght();
                    if (dis > mmm)
                    {
                        gp1 = p;
                        gp2 = p1;
                        mmm = dis;
                    }
                }
            }

            return new T[] { gp1, gp2 };
        }

        public static double GetDirAzimuth(ICoordinate st, ICoordinate stToCenterlIneProject, double hd, bool IsHdRightSide, double r)
        {
            // angDif is the azimuth from st to its projection on the center line.
            double angDif = AngCoordCaculater.GetAzimuth(st.N, st.E, stToCenterlIneProject.N, stToCenterlIneProject.E);
            // The offset angle is acos(2r/hd) in degrees. With r = 2 and hd = 8 it is 60°, so
            // angDif = 90 gives 150 on the right side and 30 on the left. When 2r > hd, Math.Acos
            // returns NaN.
            var xcc = Math.Acos((2 * r) / hd) / Math.PI * 180;
            double res = 0;
            if (IsHdRightSide)
            {
                res = AngCoordCaculater.CastAzimuth(angDif + xcc);
            }
            else
            {
                res = AngCoordCaculater.CastAzimuth(angDif - xcc);
            }

            return res;
        }

        public static bool GetDirAzimuth(ICoordinate st, List<ICoordinate> studyPointBelongSt, double hd, bool IsRightSide, out double dirAzimuth)
        {
            dirAzimuth = 0;
            // The center line comes from GetAB, and the radius from a cylinder fit of the same
            // points. Either failure returns false with dirAzimuth left at 0.
            if (!GetAB(studyPointBelongSt.Select(t => t).ToList(), out double kb, out double b))
            {
                return false;
            }

            ICoordinate stToCenterIneProject = GetProjection(st, kb, b);
            double angDif = AngCoordCaculater.GetAzimuth(st.N, st.E, stToCenterIneProject.N, stToCenterIneProject.E);
            var resCenter = CylinderFitter.TunnelLeastSquare<Tunnel>(studyPointBelongSt.Select(t => t).ToList());
            if (!resCenter.IsSuccess)
            {
                return false;
            }

            if (IsRightSide)
            {
                // The projection of st onto the fitted line and the fitted radius feed the
                // geometric overload, which picks the side from IsRightSide.
                dirAzimuth = GetDirAzimuth(st, stToCenterIneProject, hd, IsRightSide, resCenter.Content.Radius);
            }
            else
            {
                dirAzimuth = GetDirAzimuth(st, stToCenterIneProject, hd, IsRightSide, resCenter.Content.Radius);
            }
            return true;
        }
        /// <summary>
        ///计算差值
        /// </summary>

        public static void CalDifference(List<ICoordinate> cloud_in,
            Tunnel final_Params)
        {
            double sum1 = 0;
            double sum2 = 0;
            // The axis is given by a start point (x0, y0, z0) and direction (a, b, c), and R is
            // taken as an absolute value.
            double x0 = final_Params.Start.E;
            double y0 = final_Params.Start.N;
            double z0 = final_Params.Start.Z;
            double a = final_Params.DirectionVector.E;
            double b = final_Params.DirectionVector.N;
            double c = final_Params.DirectionVector.Z;
            double R = Math.Abs(final_Params.Radius);

            for (int i = 0; i < cloud_in.Count; i++)
            {
                double x1 = cloud_in[i].E;
                double y1 = cloud_in[i].N;
                double z1 = cloud_in[i].Z;
                // d11 + d22 equals the squared perpendicular distance to the axis minus R². Take
                // an axis along Z through the origin with R = 1 and the point (2, 0, 5): d11 = 4 +
                // 25 − 1 = 28 and d22 = −25, giving 3 = 2² − 1².
                double d11 = Math.Pow(x1 - x0, 2) + Math.Pow(y1 - y0, 2) + Math.Pow(z1 - z0, 2) - Math.Pow(R, 2);
                double d22 = -Math.Pow((a * (x1 - x0) + b * (y1 - y0) + c * (z1 - z0)), 2) / (a * a + b * b + c * c);

                // sum1 accumulates squared residuals and sum2 accumulates absolute residuals.
                sum1 += Math.Pow((d11 + d22), 2);
                sum2 += Math.Abs((d11 + d22));
            }
        }
        /// <summary>
        /// 通过拟合获取隧道投影到xy平面后的属于的直线
        /// </summary>
        /// <param name="cloud_in"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool GetAB(List<ICoordinate> cloud_in, out double a, out double b)
        {
            // The default result is the N-on-E regression line. A false return means only that
            // this regression failed.
            a = 0; b = 0;
            var exs = cloud_in.Select(s => s.E).ToArray();
            var eys = cloud_in.Select(s => s.N).ToArray();
            var kbRes = MathTool.GetKb(exs, eys, out a, out b);
            if (!kbRes)
            {
                return false;
            }
            var tunnelRes = CylinderFitter.TunnelLeastSquare<Tunnel>(cloud_in);
            if (tunnelRes.IsSuccess)
            {
                var ll = tunnelRes.Content;
                // When the E span is under three fitted radii, the cylinder axis line replaces the
                // regression. A radius of 3 with an E span of 8 uses the axis. If the cylinder fit
                // fails, the regression line is returned with true.
                var isV = Math.Abs(exs.Max() - exs.Min()) < Math.Abs(ll.Radius) * 3;
                if (isV)
                {
                    //识别为纵向，取拟合直线
                    Coordinate[] cc = ll.GetLineThroughCenter();
                    Coordinate cc0 = cc[0];
                    Coordinate cc1 = cc[1];
                    //隧道轴心线
                    return MathTool.GetAB(cc0.E, cc0.N, cc1.E, cc1.N, out a, out b);
                }
            }
            return true;
        }
        /// <summary>
        /// 由圆周上的点计算最小包络圆圆心
        /// </summary>
        /// <param name="points"></param>
        /// <param name="Center"></param>
        /// <returns></returns>
        public static bool LeastSqureCenter(List<ICoordinate> points, out Coordinate Center)
        {
            {
                // The iteration starts from the centroid of the points.
                Center = new Coordinate()
                {
                    N = points.Average(t => t.N),
                    E = points.Average(t => t.E),
                    Z = points.Average(t => t.Z)
                };
                int fcsl = 0;
                // The loop has no iteration limit. It ends only when a step is small enough or
                // when solving throws.
                while (true)
                {
                    fcsl++;
                    var matrixA = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(points.Count, 3);
                    var matrixl = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(points.Count, 1);
                    for (int i = 0; i < points.Count; i++)
                    {
                        // Each row uses the offset from the current center to a point: A gets
                        // 2·(center − p) and l gets the negative distance.
                        var p = Center - points[i];
                        matrixA[i, 0] = 2 * p.E;
                        matrixA[i, 1] = 2 * p.N;
                        matrixA[i, 2] = 2 * p.Z;
                        matrixl[i, 0] = -1 * p.GetLenght();
                    }
                    // The system is reduced to the normal equations AᵀA·dx = Aᵀl, a 3×3 solve for
                    // the center correction.
                    var b1part = matrixA.Transpose();
                    matrixl = b1part * matrixl;
                    matrixA = b1part * matrixA;
                    try
                    {
                        var res = matrixA.Solve(matrixl);
                        Center.E += res[0, 0];
                        Center.N += res[1, 0];
                        Center.Z += res[2, 0];
                        var normRes = (res.Transpose() * res)[0, 0];
                        // The stop test is on the squared step length, so iteration stops once the
                        // step is shorter than 0.1.
                        if (normRes < 0.01)
                        {
                            break;
                        }
                    }
                    catch
                    {
                        // Any exception from the solve returns false. Center keeps its last
                        // updated value.
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 平面拟合投影纵切面
        /// </summary>
        /// <param name="coordinates"></param>
        /// <param name="center"></param>
        /// <param name="normalVector"></param>
        /// <param name="R"></param>
        /// <param name="centerOnXy"></param>
        /// <param name="ROnXy"></param>
        /// <returns></returns>
        public static bool GetTunnelByProject(List<ICoordinate> coordinates, out Coordinate center, out Coordinate normalVector, out double R,
            out Coordinate centerOnXy,
            out double ROnXy, out List<ICoordinate> PsPjOnPlanePjOnXy)
        {
            // The outputs start as null or NaN and stay that way if the plane fit or circle fit
            // fails. The projected list may already be filled when the circle fit fails.
            center = null; normalVector = null; R = double.NaN; centerOnXy = null; ROnXy = double.NaN;
            PsPjOnPlanePjOnXy = new List<ICoordinate>();
            // The plane is fitted to every point, because noise removal is switched off.
            var surrec = new FlatSurfaceFitterLS() { RemoveNoise = false };
            var surfaceRes = surrec.GetFlatSurfaceParmeter(coordinates);
            if (!surfaceRes.IsSuccess)
            {
                return false;
            }
            var tunnelplane = surfaceRes.Content;
            normalVector = tunnelplane.GetNormal();
            //计算垂直于xy平面的纵切面
            foreach (var item in coordinates)
            {
                // Each point is first projected onto the fitted plane and then moved along the
                // plane normal onto the XY plane.
                var pjOnPlane = VectorTool.GetPointToPlaneProjection<Coordinate>(tunnelplane, item);
                var pjOnPlane_Bj = VectorTool.GetCoordinateAlongVectorOnXYPlane(normalVector, pjOnPlane);
                PsPjOnPlanePjOnXy.Add(pjOnPlane_Bj);
            }
            // The circle is fitted in E and N of those XY-plane points.
            var res = MathTool.GetLqCircle(PsPjOnPlanePjOnXy.Select(s => s.E).ToArray(), PsPjOnPlanePjOnXy.Select(s => s.N).ToArray(), out var nn, out var ee, out var RR);
            if (!res.IsSuccess)
            {
                return false;
            }
            centerOnXy = new Coordinate(ee, nn, 0);
            ROnXy = RR;
            // The circle center is projected back onto the fitted plane to give the tunnel center
            // in space.
            center = VectorTool.GetPointToPlaneProjection<Coordinate>(tunnelplane, centerOnXy);
            // A point offset by RR from the XY center along the second coordinate is projected
            // onto the plane the same way. Its distance from center gives R as seen in the plane.
            var try1 = new Coordinate(ee, RR + nn, 0);
            var project1 = VectorTool.GetPointToPlaneProjection<Coordinate>(tunnelplane, try1);
            R = VectorTool.GetTwoCoordinateDistance(center, project1);
            return true;
        }
        /// <summary>
        /// 平面拟合投影纵切面
        /// </summary>
        /// <param name="coordinates"></param>
        /// <param name="center"></param>
        /// <param name="surfaceParmeter"></param>
        /// <param name="R"></param>
        /// <param name="PsPjOnPlanePjOnXy"></param>
        /// <returns></returns>
        public static bool GetTunnelByFitingProject(List<ICoordinate> coordinates, out Coordinate center, out FlatSurfaceParmeties surfaceParmeter,
                                                    out double R, out List<ICoordinate> PsPjOnPlanePjOnXy)
        {
            // center, R and the list keep these defaults when the fit fails.
            center = new Coordinate();
            R = double.NaN;
            PsPjOnPlanePjOnXy = new List<ICoordinate>();
            // FitCircle is passed as the in-plane fitting step. Its two output points come back
            // mapped into space in FitCoordinateOnSpace.
            var res = VectorTool.GetFitPlaneShapePointIn3DSpace(coordinates, FitCircle, out surfaceParmeter,
                                                                     out var FitCoordinateOnPlane, out var FitCoordinateOnSpace);
            if (res.IsSuccess)
            {
                // Index 0 is the mapped circle center and index 1 is the mapped rim point, so
                // their distance is the radius.
                center = FitCoordinateOnSpace[0];
                var try1 = FitCoordinateOnSpace[1];
                R = (center - try1).GetLenght();
                PsPjOnPlanePjOnXy.AddRange(FitCoordinateOnPlane);
            }
            return res.IsSuccess;
        }
        /// <summary>
        /// 平面拟合算法-最小二乘拟合圆
        /// </summary>
        /// <param name="xYs"></param>
        /// <returns></returns>
        public static CommonExecuteResult<XY[]> FitCircle(List<XYR> xYs)
        {
            // A least-squares circle is fitted to X and Y, and the radius values in the XYR input
            // are not used.
            var r1Res = MathTool.GetLqCircle(xYs.Select(s => s.X).ToArray(), xYs.Select(s => s.Y).ToArray(), out var xf, out var yf, out var rf);

            CommonExecuteResult<XY[]> res = new CommonExecuteResult<XY[]>();
            if (r1Res.IsSuccess)
            {
                res.IsSuccess = true;
                // Two points are returned: the center, and the point one radius further along Y.
                // Callers rebuild the radius from their distance after mapping.
                res.Content = new XY[]
                {
                    new XY(){X = xf,Y = yf},
                    new XY(){X = xf,Y = rf + yf }
                };
                return res;
            }
            else
            {
                // On failure IsSuccess is left unset, and the exception carries the localized
                // "Fitting_circle_failed" text.
                res.InnerException = new Exception(QuariLor.FormatHelper.GetWord("Fitting_circle_failed"));
                return res;
            }
        }

        /// <summary>
        /// Treats the cross-section as lying in a horizontal plane: the circle is fitted to E and N
        /// only, and the normal is fixed along +Z.
        /// </summary>
        public static bool GetTunnelVerticalXyPlane(List<ICoordinate> coordinates, out Coordinate center, out Coordinate normalVector, out double R)
        {
            R = 0; center = null;
            normalVector = new Coordinate(0, 0, 1);//指向Z正方向
            var res = MathTool.GetLqCircle(coordinates.Select(s => s.E).ToArray(), coordinates.Select(s => s.N).ToArray(), out var n, out var e, out R);
            if (!res.IsSuccess)
            {
                return false;
            }
            // The center height is the mean Z of the points, since the circle fit ignores Z. On
            // failure center stays null.
            center = new Coordinate(e, n,
                            coordinates.Average(s => s.Z));
            return true;
        }
    }
}
