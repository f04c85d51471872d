/*
 * Builds the point lists that feed a heat map of monitoring-point movement, pairing each study
 * point's E/N coordinates with a chosen value. GetSpDvdList loads study points and the movement
 * rows for one task, cycle and base cycle, joins them through ConvertList, and then replaces each
 * value with the row's dVdSubAvgdVd. The other overloads build the same XYPoint shape from
 * PointDvd rows, Cyc rows or a DataTable, where isVertical picks the vertical or the horizontal
 * component. One overload instead maps Cyc coordinates into screen pixels for drawing, and Test
 * renders the result in a window.
 */
using AlveTix;
using AlveTix.Image;
using AlveTix.OtherModel;
using QuariLor.CoorConvert;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMOS_DAL.MODEL;
using XYZ = QuariLor.XYZ;

namespace TMOS_BLL.OperationBLL
{
    public class HeatMapBLL
    {
        public static List<XYPoint> GetSpDvdList(string db, long taskId, int cyc, int baseCyc)
        {
            StudyPointBLL studyPointBLL = new StudyPointBLL(db);
            studyPointBLL.ListAll(out var sps);
            PointDvdBLL pointDvdBLL = new PointDvdBLL(db);
            pointDvdBLL.List(t => t.TaskId == taskId && t.CYC == cyc && t.BaseCyc == baseCyc, out var pdvds);
            // Passing true first fills Value with VerticalMovement. The loop below then overwrites
            // it, because every entry in as1 came from a row in pdvds.
            var as1 = ConvertList(sps, pdvds, true);
            foreach (var p in as1)
            {
                // This takes the first row with a matching PointId. If pdvds holds two rows for
                // one point, as1 has two entries and both get the first row's dVdSubAvgdVd.
                var item = pdvds.FirstOrDefault(t => t.PointId == p.ID);
                if (item != null)
                {
                    p.Value = item.dVdSubAvgdVd;
                }
            }
            return as1;
        }




        /// <summary>
        /// 将 数据<see cref="XYZ"/> 转为 画图的图片
        /// </summary>
        public static List<XYZ> ConvertList(double renderWidth, double renderHeight, bool isVertical, List<Cyc> points)
        {
            int border = 0;
            // ScreenMapParmeties is first fitted to the data extent and the render size, then
            // centred, then shifted. The points are only projected after those three steps.
            ScreenMapParmeties param = new ScreenMapParmeties(120);
            // Z holds the plotted value: Ac_dZ when vertical, otherwise Ac_dNE. Only X and Y are
            // rewritten below.
            var items = points.Select(t => new XYZ(t.E, t.N, isVertical ? t.Ac_dZ : t.Ac_dNE)).ToList();
            param.Initial(items, renderWidth - border, renderHeight - border);
            param.ZoomCenter(items, renderWidth - border, renderHeight - border);
            // With border at 0, integer division gives border / 2 = 0, so there is no shift.
            param.OnMove(border / 2, border / 2);
            foreach (var item in items)
            {
                var xy = param.GetScreenPoint(item.X, item.Y);
                // The E/N values are replaced in place by pixel coordinates, so the returned items
                // no longer hold ground coordinates.
                item.X = xy[0];
                item.Y = xy[1];
            }

            return items;
        }
        /// <summary>
        /// 转换坐标
        /// </summary>
        /// <param name="isVertical">是否垂直</param>
        public static List<XYPoint> ConvertList(IEnumerable<StudyPoint> sps, IEnumerable<PointDvd> pdvds, bool isVertical)
        {
            List<XYPoint> as1 = new List<XYPoint>();
            foreach (var pdvd in pdvds)
            {
                // This is a linear search over sps for each row, so the cost grows with the
                // product of the two counts. Rows with no matching study point are dropped, and
                // output order follows pdvds.
                var item = sps.FirstOrDefault(t => t.ID == pdvd.PointId);
                if (item != null)
                {
                    XYPoint x = new XYPoint()
                    {
                        ID = item.ID,
                        X = item.E,
                        Y = item.N,
                        PointName = item.POINT_NAME,
                        Value = isVertical ? pdvd.VerticalMovement : pdvd.HorizontalMovement
                    };
                    as1.Add(x);
                }
            }
            return as1;
        }

        public static List<XYPoint> ConvertList(IEnumerable<StudyPoint> sps, IEnumerable<Cyc> pdvds, bool isVertical)
        {
            List<XYPoint> as1 = new List<XYPoint>();
            foreach (var pdvd in pdvds)
            {
                // Same join as the PointDvd overload, but the value comes from the accumulated
                // Ac_dZ or Ac_dNE of the Cyc row.
                var item = sps.FirstOrDefault(t => t.ID == pdvd.PointId);
                if (item != null)
                {
                    XYPoint x = new XYPoint()
                    {
                        ID = item.ID,
                        X = item.E,
                        Y = item.N,
                        PointName = item.POINT_NAME,
                        Value = isVertical ? pdvd.Ac_dZ : pdvd.Ac_dNE
                    };
                    as1.Add(x);
                }
            }
            return as1;
        }

        public static List<XYPoint> ConvertCycList(DataTable dt, bool isVertical)
        {
            List<XYPoint> as1 = new List<XYPoint>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                XYPoint x = new XYPoint()
                {
                    ID = Convert.ToInt64(dt.Rows[i]["PointId"]),
                    X = Convert.ToDouble(dt.Rows[i]["E"]),
                    Y = Convert.ToDouble(dt.Rows[i]["N"]),
                    PointName = dt.Rows[i]["POINT_NAME"].ToString(),
                    Value = isVertical ? Convert.ToDouble(dt.Rows[i]["Ac_dZ"]) : Convert.ToDouble(dt.Rows[i]["Ac_dNE"])
                };
                as1.Add(x);

            }
            return as1;
        }

        public static List<XYPoint> ConvertCycList(List<Cyc> dt, bool isVertical)
        {
            List<XYPoint> as1 = new List<XYPoint>();
            foreach (var item in dt)
            {

                XYPoint x = new XYPoint()
                {
                    ID = item.PointId,
                    X = item.E,
                    Y = item.N,
                    PointName = item.POINT_NAME,
                    Value = isVertical ? item.Ac_dZ : item.Ac_dNE
                };
                as1.Add(x);

            }
            return as1;
        }

        public static void Test()
        {
            Window frm = new Window();
            frm.Background = System.Windows.Media.Brushes.Gray;
            // The drawing waits for Loaded because ActualWidth and ActualHeight are only set after
            // layout. The 20 subtracted from each leaves a margin around the bitmap.
            frm.Loaded += (s, ee) =>
            {
                HeatMapHelper xx = new HeatMapHelper();

                var ss = GetSpDvdList("f20210105113135c", 2, 319, 318);
                frm.Content = new Image() { Source = ImageSourceConveter.ChangeBitmapToBitmapSource(xx.HeatMap(ss, frm.ActualWidth - 20, frm.ActualHeight - 20, out _)) };
            };

            // ShowDialog blocks the caller until the window closes.
            frm.ShowDialog();
        }
    }
}
