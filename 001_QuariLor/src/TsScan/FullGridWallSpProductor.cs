/*
 * Builds scan points on a wall as a grid of vertical columns. GetScanPoints first completes the
 * wall's border with SurfaceTool.CompleteWallDefine and sorts it. InitialGridPoint then picks left
 * and right end points by horizontal angle from a default station, steps from left to right every
 * GridOrienteWidth, and fills each column upward every GridPortraiteWidth. Points inside the
 * bounding box of any exclusion zone are removed afterwards, and each generated point gets its
 * angles from AngCoordCaculater.SetPointsAngleSD.
 */
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;
using TsControlor.BLL.MeasurePoints;
namespace QuariLor.TsScan
{
    /// <summary>
    /// 满格网墙面层扫描点产生器类（线段中点）
    /// </summary>
    public class FullGridWallSpProductor : IGridScanPointProducter
    {
        /// <summary>
        /// 间距，墙面层的横向扫描线弧长间距
        /// </summary>
        public double GridOrienteWidth { get; set; }
        /// <summary>
        /// When the lowest height is below the highest, FillOneColumn ends only if this spacing is
        /// positive; the property starts at 0.
        /// </summary>
        public double GridPortraiteWidth { get; set; }

        /// <summary>
        /// 根据输入的墙面点最大最小高度，最左最右点，将满格网内的点对应上水平角与垂直角
        /// </summary>
        /// <param name="borderPoints"></param>
        /// <returns></returns>
        private List<ICoordinate> InitialGridPoint(List<ICoordinate> borderPoints)
        {
            BaseMeasurePoint LeftPoint, RightPoint;
            GetLeftRightPoint(borderPoints, out LeftPoint, out RightPoint);//计算区域最右与最左点
            double dnStep, deStep;
            // n and N hold the largest and smallest N, e and E do the same for E, and h and H do
            // the same for Z.
            double n = borderPoints.Max(m => m.N);
            double N = borderPoints.Min(m => m.N);
            double e = borderPoints.Max(m => m.E);
            double E = borderPoints.Min(m => m.E);
            double h = borderPoints.Max(m => m.Z);
            double H = borderPoints.Min(m => m.Z);

            List<ICoordinate> resultpoints = new List<ICoordinate>();
            GetCoordinateInCreaseStep(LeftPoint, RightPoint, out dnStep, out deStep);
            // The loop ends at the first step that leaves the N/E bounding box of the border.
            // Example: left (0,0), right (3,4) and width 1 give steps of (0.6, 0.8), so the
            // columns at i = 0 to 5 reach the right point, up to rounding, and i = 6 exits.
            for (int i = 0; ; i++)
            {
                double tempn = LeftPoint.N + i * dnStep;
                double tempe = LeftPoint.E + i * deStep;
                if (tempn >= N && tempn <= n
                    && tempe >= E && tempe <= e)
                {//满格网内
                    FillOneColumn(h, H, resultpoints, tempn, tempe);
                }
                else
                { //最后一根线
                    // With IsScanAlongBorder set, one more column is placed exactly at RightPoint;
                    // it can coincide with the last stepped column.
                    if (IsScanAlongBorder)
                    {
                        FillOneColumn(h, H, resultpoints, RightPoint.N, RightPoint.E);
                    }
                    return resultpoints;

                }
            }
        }
        /// <summary>
        /// 填充垂直线中的点
        /// </summary>
        /// <param name="maxZ"></param>
        /// <param name="minZ"></param>
        /// <param name="msps"></param>
        /// <param name="N"></param>
        /// <param name="E"></param>
        private void FillOneColumn(double maxZ, double minZ, List<ICoordinate> msps, double N, double E)
        {
            // Using strict < keeps maxZ itself out: minZ 0, maxZ 3 and spacing 1 give heights 0, 1
            // and 2.
            for (int i = 0; ; i++)
            {
                double tempz = minZ + i * GridPortraiteWidth;
                if (tempz < maxZ)
                {
                    BaseMeasurePoint p = new BaseMeasurePoint()
                    {
                        N = N,
                        E = E,
                        Z = tempz
                    };
                    AngCoordCaculater.SetPointsAngleSD(new BaseStData(), p);
                    msps.Add(p);
                }
                else break;
            }
        }
        /// <summary>
        /// 在满格网的设站内的点采取过滤机制
        /// </summary>
        /// <param name="gridPoints"></param>
        /// <param name="exclusionZoneBorderPs"></param>
        private void FiltPointByExclusionZoneBorder(List<ICoordinate> gridPoints, List<ICoordinate> exclusionZoneBorderPs)
        {
            // A zone with fewer than two border points leaves the list unchanged.
            if (exclusionZoneBorderPs.Count < 2) return;
            double maxn = exclusionZoneBorderPs.Max(m => m.N);
            double minn = exclusionZoneBorderPs.Min(m => m.N);
            double maxe = exclusionZoneBorderPs.Max(m => m.E);
            double mine = exclusionZoneBorderPs.Min(m => m.E);
            double maxz = exclusionZoneBorderPs.Max(m => m.Z);
            double minz = exclusionZoneBorderPs.Min(m => m.Z);
            int i = 0;
            // Points inside the zone's box, with bounds included on N, E and Z, are removed in
            // place. The index advances only when nothing was removed, so the element that shifts
            // into slot i is checked too.
            while (i < gridPoints.Count)
            {
                double n = gridPoints[i].N;
                double e = gridPoints[i].E;
                double z = gridPoints[i].Z;
                if (n >= minn && n <= maxn && e >= mine && e <= maxe && z >= minz && z <= maxz)
                {
                    gridPoints.RemoveAt(i);
                }
                else i++;
            }
        }
        /// <summary>
        /// 获取边界点中最左方点与最右方点
        /// </summary>
        /// <param name="wbps"></param>
        /// <param name="LeftPoint"></param>
        /// <param name="RightPoint"></param>
        protected void GetLeftRightPoint(List<ICoordinate> wbps, out BaseMeasurePoint LeftPoint, out BaseMeasurePoint RightPoint)
        {
            LeftPoint = null;
            RightPoint = null;
            List<BaseMeasurePoint> mps = new List<BaseMeasurePoint>();
            BaseStData stData = new BaseStData();
            //测站数据初始化
            BaseMeasurePoint measurePoint1 = new BaseMeasurePoint(wbps[0]);
            mps.Add(measurePoint1);
            AngCoordCaculater.SetPointsAngleSD(stData, measurePoint1);
            double min = measurePoint1.ExpectedLHar;
            double max = measurePoint1.ExpectedLHar;
            double minH = measurePoint1.ExpectedLVar;
            double maxH = measurePoint1.ExpectedLVar;
            //取碰触到的最大值与最小值
            for (int i = 1; i < wbps.Count; i++)
            {
                BaseMeasurePoint p = new BaseMeasurePoint(wbps[i]);
                mps.Add(p);
                AngCoordCaculater.SetPointsAngleSD(stData, p);
                if (p.ExpectedLHar > max)
                {
                    max = p.ExpectedLHar;
                }
                if (p.ExpectedLHar < min)
                {
                    min = p.ExpectedLHar;
                }



                if (p.ExpectedLVar > maxH)
                {
                    maxH = p.ExpectedLVar;
                }
                if (p.ExpectedLVar < minH)
                {
                    minH = p.ExpectedLVar;
                }
            }

            double dirTemp = 0.0;
            // When the horizontal angles spread less than 180, the smallest is taken as the left
            // end; otherwise the largest is. Example: angles 10 and 350 spread 340, so the point
            // at 350 becomes LeftPoint.
            if (max - min < 180)
            {
                dirTemp = min;
            }
            else
            {
                dirTemp = max;
            }
            // 从控制点找出最左方点与最右方点
            foreach (BaseMeasurePoint a in mps)
            {
                if (a.ExpectedLHar == dirTemp)
                {
                    LeftPoint = a;
                    break;
                }
            }
            foreach (BaseMeasurePoint mpt in mps)
            {
                // RightPoint ends up as the last point in list order whose angle differs from
                // dirTemp, which is not necessarily the opposite extreme. If every angle equals
                // dirTemp, RightPoint stays null.
                if (Math.Abs(mpt.ExpectedLHar - dirTemp) > 0.0)
                {
                    RightPoint = mpt;
                }
            }
        }
        /// <summary>
        /// 获取纵向与横向间距
        /// </summary>
        /// <param name="LeftPoint"></param>
        /// <param name="RightPoint"></param>
        /// <param name="dnStep"></param>
        /// <param name="deStep"></param>
        protected void GetCoordinateInCreaseStep(BaseMeasurePoint LeftPoint, BaseMeasurePoint RightPoint, out double dnStep, out double deStep)
        {
            // 对某控制点计算出在左右方向上的值
            double xDis = RightPoint.N - LeftPoint.N;
            double yDis = RightPoint.E - LeftPoint.E;
            double tDis = Math.Sqrt(xDis * xDis + yDis * yDis);
            // linNum is the number of GridOrienteWidth steps in the left-to-right distance, so
            // each step vector has length GridOrienteWidth. A distance of 5 and width 1 give
            // linNum 5 and steps of 0.6 and 0.8 for a 3, 4 offset. If the end points coincide the
            // result is 0/0, so both steps are NaN and InitialGridPoint exits on its first
            // comparison.
            double linNum = tDis / this.GridOrienteWidth;
            dnStep = (RightPoint.N - LeftPoint.N) / linNum; // 获得计算后的X方向向右的间距
            deStep = (RightPoint.E - LeftPoint.E) / linNum; // 获得计算后的Y方向向右的间距
        }

        public List<ICoordinate> GetScanPoints(ScanAreaDef ScanArea, params AreaDef[] NoScanAreas)
        {
            if (ScanArea.BorderPoints.Count < 2) return new List<ICoordinate>();
            // Both calls change ScanArea.BorderPoints itself; CompleteWallDefine appends points to
            // it, so the caller's list grows.
            SurfaceTool.CompleteWallDefine(ScanArea.BorderPoints);
            MathTool.WallBorderPointsOrderByClockWise(ScanArea.BorderPoints);
            List<ICoordinate> InitialScanpoints = InitialGridPoint(ScanArea.BorderPoints.ToList<ICoordinate>());

            // NoScanAreas is null when a caller explicitly passes null for the params array.
            if (NoScanAreas != null)
            {
                foreach (var exclusionZoneBorderPs in NoScanAreas)
                {
                    FiltPointByExclusionZoneBorder(InitialScanpoints, exclusionZoneBorderPs.BorderPoints.ToList<ICoordinate>());
                }
            }
            return InitialScanpoints;
        }
        /// <summary>
        /// 是否沿着曲面边界生产扫描点
        /// </summary>
        public bool IsScanAlongBorder
        {
            get;
            set;
        }
    }
}
