/*
 * Generates a regular grid of scan points inside a polygon of border points and gives each point a
 * height from a fitted surface. GetScanPoints loads the border and extra points into instance
 * lists. GetAllScanPointNEInBorders then rotates the border about its centroid using a direction
 * taken from the polygon's longest edge, lays a GridWidth grid over the rotated bounding box,
 * keeps the points inside the rotated polygon and rotates them back. SetScanPointZ fits a surface
 * through the border and extra points and writes the fitted value into each grid point's Z. Both
 * steps read the lists that GetScanPoints fills, so GetScanPoints must run first.
 */
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TsScan
{
    /// <summary>
    /// 满网格曲面扫描点生成器基类
    /// </summary>
    public class BaseFullGridSurfaceSpProducter
    {
        public event Action<int, int, string> ProcessChangeEvent;
        /// <summary>
        /// 格网间距
        /// </summary>
        public double GridWidth { get; set; }
        
        /// <summary>
        /// This state is refilled by each GetScanPoints call; the grid and fitting steps read it
        /// instead of taking parameters.
        /// </summary>
        List<ICoordinate> BorderPoints { get; set; } = new List<ICoordinate>();
        List<ICoordinate> EncryptionPoints { get; set; } = new List<ICoordinate>();
        /// <summary>
        /// 边界点是否需要加入扫描点
        /// </summary>
        protected Boolean isBorderAddPoint { get; set; }
        /// <summary>
        /// 设置扫描点斜率坡度,同时转换成Slope斜距
        /// </summary>
        private void SetSlope()
        {
            List<ICoordinate> coordsN = BorderPoints.OrderBy(b => b.N).ToList();
            List<ICoordinate> coordsE = BorderPoints.OrderBy(b => b.E).ToList();
            List<ICoordinate> coordsZ = BorderPoints.OrderBy(b => b.Z).ToList();
            int count = BorderPoints.Count;
            /// 较小地形面南北差
            double dn = coordsN[count - 1].N - coordsN[0].N;
            /// 较小地形面东西差
            double de = coordsE[count - 1].E - coordsE[0].E;
            /// 较小地形面纵向高程差
            double dhn = coordsN[count - 1].Z - coordsN[0].Z;
            /// 较小地形面横向高程差
            double dhe = coordsE[count - 1].Z - coordsE[0].Z;
            ICoordinate LowPoint = coordsZ[count - 1];
            ICoordinate Eendpoint = coordsE[count - 1];
            ICoordinate Nendpoint = coordsN[count - 1];
        }
        private ICoordinate[] GetAllScanPointNEInBorders()
        {
            #region 将边界点按照第一个边界点旋转角度转正

            // The ordered result replaces BorderPoints, so the later steps and SetScanPointZ see
            // the points in this order.
            BorderPoints = BorderPoints.OrderByCenterAzimuthAsc();
            double[] arrayN = BorderPoints.Select(t => t.N).ToArray();
            double[] arrayE = BorderPoints.Select(t => t.E).ToArray();
            double averN = BorderPoints.Select(m => m.N).Average();
            double averE = BorderPoints.Select(m => m.E).Average();
            // The longest-edge search starts from the closing edge, from the last point back to
            // the first. A later edge replaces it only when strictly longer, so ties keep the
            // earlier edge.
            ICoordinate TopA = BorderPoints[0];
            ICoordinate TopB = BorderPoints[BorderPoints.Count - 1];
            double dc = VectorTool.GetTwoCoordinateHD(TopA, TopB);
            for (int i = 0; i < BorderPoints.Count - 1; i++)
            {
                double dcc = VectorTool.GetTwoCoordinateHD(BorderPoints[i], BorderPoints[i + 1]);
                if (dcc > dc)
                {
                    TopA = BorderPoints[i];
                    TopB = BorderPoints[i + 1];
                    dc = dcc;
                }
            }
            // The copies are centred on the mean of the border points so the rotation below turns
            // about the centroid; BorderPoints themselves are not changed.
            for (int i = 0; i < arrayN.Length; i++)
            {
                arrayE[i] = arrayE[i] - averE;
                arrayN[i] = arrayN[i] - averN;
            }
            double dyN = TopA.N - averN;
            double dyE = TopA.E - averE;
            double Nob = TopB.N - averN;
            double Eob = TopB.E - averE;
            Coordinate coordperp = VectorTool.GetCoordPerpendToVector(new Coordinate { N = 0, E = 0 }, new Coordinate { N = dyN, E = dyE }, new Coordinate { N = Nob, E = Eob });
            // ooo is the angle in degrees that turns the azimuth of coordperp to 180. For example,
            // if coordperp lies at azimuth 30, ooo is 150.
            double ooo = 180 - AngCoordCaculater.GetAzimuth(0, 0, coordperp.N, coordperp.E, OutPutFormat.Degree);
            for (int i = 0; i < arrayN.Length; i++)
            {
                // Each centred point is rotated by ooo through polar form: its distance d is kept
                // and only its azimuth changes, wrapped by CastAzimuth.
                double d = Math.Sqrt(arrayE[i] * arrayE[i] + arrayN[i] * arrayN[i]);
                double az = AngCoordCaculater.CastAzimuth(AngCoordCaculater.GetAzimuth(0, 0, arrayN[i], arrayE[i], OutPutFormat.Degree) + ooo);
                arrayE[i] = AngCoordCaculater.CaldE(az, d);
                arrayN[i] = AngCoordCaculater.CaldN(az, d);
            }
            #endregion        
            double minN = arrayN.Min();
            double maxN = arrayN.Max();
            double minE = arrayE.Min();
            double maxE = arrayE.Max();
            //设置采样点网格W(GridWidth)
            int lineN = (int)Math.Ceiling(Math.Abs(maxN - minN) / GridWidth);
            int lineE = (int)Math.Ceiling(Math.Abs(maxE - minE) / GridWidth);
            ICoordinate[] coords = new ICoordinate[lineN * lineE];
            int count = 0;
            for (int n = 0; n < lineN; n++)
            {
                double NV = minN + n * GridWidth;
                for (int e = 0; e < lineE; e++)
                {
                    coords[count++] = new Coordinate { E = minE + e * GridWidth, N = NV };
                }
            }
            // The rotated border is rebuilt as coordinates using the same transform as the arrays
            // above, so the inside test compares the grid and the polygon in the same frame.
            List<ICoordinate> arr = new List<ICoordinate>(BorderPoints.Count);
            foreach (var c in BorderPoints)
            {
                double dx = c.E - averE;
                double dy = c.N - averN;
                double d = Math.Sqrt(dx * dx + dy * dy);
                double az = AngCoordCaculater.CastAzimuth(AngCoordCaculater.GetAzimuth(0, 0, dy, dx, OutPutFormat.Degree) + ooo);
                arr.Add(new Coordinate
                {
                    E = AngCoordCaculater.CaldE(az, d),
                    N = AngCoordCaculater.CaldN(az, d)
                });
            }
            // Only grid points inside the rotated polygon are kept; their Z is still unset at this
            // point.
            coords = MathTool.GetPointInBorders(coords, arr);
            foreach (var c in coords)
            {
                // The rotation is undone by subtracting ooo, and then the centroid is added back;
                // the grid objects are changed in place and returned.
                double d = Math.Sqrt(c.E * c.E + c.N * c.N);
                double az = AngCoordCaculater.CastAzimuth(AngCoordCaculater.GetAzimuth(0, 0, c.N, c.E, OutPutFormat.Degree) - ooo);

                c.E = AngCoordCaculater.CaldE(az, d) + averE;
                c.N = AngCoordCaculater.CaldN(az, d) + averN;
            }
            return coords;
        }
        /// <summary>
        /// [以边界点为限制]求解区域内的每个扫描点的Z值[以整个区域中在曲面上投影的平均值为原则]
        /// </summary>
        /// <param name="ScanPoints">需要计算Z值的点集合</param>
        private void SetScanPointZ(ICoordinate[] ScanPoints)
        {
            //针对扫描点在区域内部(边界点围成的区域),写程序提取边界点，加密点，扫描点，
            //边界点和加密点做为已知点进行曲面拟合，将扫描点带入得到扫描点的高程值
            if (ScanPoints.Length < 1) return;
            // The border and extra points supply the known heights; each ElvaData keeps its source
            // coordinate in Tag.
            List<ElvaData> elvaPoints = new List<ElvaData>();
            foreach (ICoordinate t in BorderPoints)
            {
                elvaPoints.Add(new ElvaData(t) { Tag = t });
            }
            foreach (ICoordinate t in EncryptionPoints)
            {
                elvaPoints.Add(new ElvaData(t) { Tag = t });
            }
            List<ElvaData> scanPs = new List<ElvaData>();
            foreach (ICoordinate t in ScanPoints)
            {
                scanPs.Add(new ElvaData(t) { Tag = t });
            }
            ElevationFittor elevationFittor = new ElevationFittor();
            elevationFittor.Ergodic = false;
            elevationFittor.Calculate(elvaPoints, scanPs);
            foreach (ElvaData elvaData in scanPs)
            {
                // Tag is the scan point itself, so writing the fitted value here updates the array
                // that GetScanPoints returns.
                elvaData.Tag.Z = elvaData.CalHeightAnomaly;
            }
        }
        /// <summary>
        /// 处理状态改变作为回调时被调用
        /// </summary>
        /// <param name="max"></param>
        /// <param name="value"></param>
        private void eff_ProcessChangeEvent(int max, int value)
        {
            if (ProcessChangeEvent != null)
            {
                ProcessChangeEvent(max, value++, "");
            }
        }
        /// <summary>
        /// 根据边界点集合与加密点集合获取满格网扫描点集合
        /// </summary>
        /// <param name="borderPoints"></param>
        /// <param name="encryptionPoints"></param>
        /// <returns></returns>
        public ICoordinate[] GetScanPoints(List<ICoordinate> borderPoints, params ICoordinate[] encryptionPoints)
        {
            // Clearing first means each call works only on its own inputs and not on points left
            // over from an earlier call.
            BorderPoints.Clear();
            EncryptionPoints.Clear();
            BorderPoints.AddRange(borderPoints);
            EncryptionPoints.AddRange(encryptionPoints);

            // With fewer than three border points there is no polygon, so the input is returned as
            // an array with no grid and no height fitting.
            if (BorderPoints.Count < 3) return borderPoints.ToArray();
            MathTool.OrderByCenterAzimuthAsc(BorderPoints);
            ICoordinate[] nearPointNE = GetAllScanPointNEInBorders();
            SetScanPointZ(nearPointNE);
            return nearPointNE;
        }
        /// <summary>
        /// 判断顺逆时针 false:逆时针
        /// </summary>
        /// <returns></returns>
        private bool IsCwToShanpe()
        {
            int countLeft = 0; //当叉积>0,向左拐的个数
            int countRight = 0;//当叉积<=0,向右拐的个数
            for (int i = 1; i + 1 < BorderPoints.Count; i++)
            {
                double temp = (BorderPoints[i].E - BorderPoints[i - 1].E) * (BorderPoints[i + 1].N - BorderPoints[i].N) - (BorderPoints[i].N - BorderPoints[i - 1].N) * (BorderPoints[i + 1].E - BorderPoints[i].E);
                if (temp > 0)
                    countLeft++;
                else
                    countRight++;
            }
            return countRight > countLeft;
        }
    }
}
