/*
 * Draws the three-dimensional ellipses fitted per section, both in the 3D view and flattened onto
 * 2D canvases. Do shows a settings dialog and then branches on the data mode. Measured data and
 * single-cycle adjusted data draw each section's ellipse in orange and open one window holding all
 * of them. The other projection mode opens one canvas per section and, after loading, overlays
 * that section's ellipses from every selected cycle. Each cycle gets its own color, and the most
 * likely base cycle is shown in red.
 */
using System.Windows.Media.Media3D;
using System.Windows.Media;
using QuariLor;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using TMOS_DAL.MODEL;
using QuariLor.SurfaceFitting;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 分组添加椭圆
    /// 三维连续椭圆拟合
    /// </summary>
    public class AddEllipses3DBySections : BaseCommand, I3DCommand
    {
        private readonly Frm_AddEllipseBySectionsSetting frm;
        /// <summary>
        /// The per-section canvas window is assigned in UseCycDataDisplay and read in
        /// UseMulCycDataDisplay, so drawing must wait until it exists and has loaded.
        /// </summary>
        private Frm_MulCanve frm_MulCanve;

        public AddEllipses3DBySections(Frm_Main frm_main) : base(frm_main)
        {
            frm = new Frm_AddEllipseBySectionsSetting(frm_main.BLL);
        }

        public void Cancel()
        {
        }

        public void Do()
        {
            var dialogResult = frm.ShowDialog();
            // Only an explicit false from the nullable ShowDialog result aborts to NoneCommand.
            if (dialogResult == false)
            {
                this.frm_main.ExecuteCommand(new NoneCommand(frm_main));
                return;
            }
            if (frm.FitEllipseByDataMode == (int)FitDataMode.测量数据)
            {
                UseStudyPointDisplay();
            }
            else if (frm.FitEllipseByDataMode == (int)FitDataMode.平差计算)
            {
                UseCycDataDisplay(frm.PlaneProjectMode);
            }
        }

        private void UseStudyPointDisplay()
        {
            var ellipses = this.frm_main.BLL.GetSpEllipse3DBySections();
            foreach (var item in ellipses.Select(s => s.Value))
            {
                frm_main.DrawSupportEllipse(item, Colors.Orange);
            }
            DrawAllEllipseInOneCanvas(ellipses.Select(s => s.Value).ToList());
        }

        private void UseCycDataDisplay(int planeProjectMode)
        {
            // The time projection mode shows only the selected cycle. Any other value shows every
            // cycle in the selected range, with one canvas per section.
            if (planeProjectMode == (int)PlaneProjectMode.时间)
            {
                UseSelectedOneCycDataDisplay();
            }
            else
            {

                frm_MulCanve = new Frm_MulCanve();
                // One canvas is added per section, keyed by section name. UseMulCycDataDisplay
                // later fetches each canvas by that same name.
                frm_MulCanve.AddCanves(frm.BLL.Sections.Select(s => s.Name));
                // Drawing waits for Loaded so the canvases exist in a shown window before ellipses
                // are projected onto them.
                frm_MulCanve.Loaded += (s, e) =>
                {
                    UseMulCycDataDisplay();
                };
                frm_MulCanve.Show();
            }
        }

        private Dictionary<int, Color> GetCycColors()
        {
            var ellipseColorModes = new Dictionary<int, Color>();
            // GetColors is asked for one row per cycle in the inclusive range, and each cycle maps
            // to row (cycle minus SelectMinCyc). For example, cycles 3 to 5 request 3 colors, and
            // cycle 5 takes row 2.
            var colors = MathTool.GetColors(frm.BLL.SelectMaxCyc - frm.BLL.SelectMinCyc + 1);
            for (int i = frm.BLL.SelectMinCyc; i <= frm.BLL.SelectMaxCyc; i++)
            {
                var v = i - frm.BLL.SelectMinCyc;
                if (!ellipseColorModes.ContainsKey(i))
                {
                    ellipseColorModes.Add(i, Color.FromRgb(colors[v, 0], colors[v, 1], colors[v, 2]));
                }
            }
            return ellipseColorModes;
        }

        private void UseMulCycDataDisplay()
        {
            //最佳计算周期
            int optimumCyc;
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(frm.BLL.SelectProj.DBName);
            // The most likely base cycle is looked up for the maximum cycle and the current task.
            // Its ellipses are drawn in red in place of their range color.
            optimumCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(frm.BLL.TheMaxCYC, frm.BLL.Task.ID);
            
            // Holds the cycles from SelectMinCyc to SelectMaxCyc inclusive, in ascending order. If
            // SelectMinCyc exceeds SelectMaxCyc the list stays empty and nothing is drawn.
            List<int> cycs = new List<int>();
            for (int i = frm.BLL.SelectMinCyc; i <= frm.BLL.SelectMaxCyc; i++)
            {
                if (!cycs.Contains(i))
                {
                    cycs.Add(i);
                }
            }

            // Gathers each section's ellipses across all cycles, keyed by section name, so the
            // cycles of one section end up on one canvas.
            Dictionary<string, List<Ellipse3D>> ellipsesDict = new Dictionary<string, List<Ellipse3D>>();
            foreach (var c in cycs)
            {
                var ellipses = this.frm_main.BLL.GetSelectCycEllipse3DBySections(c);
                foreach (var item in ellipses)
                {
                    if (!ellipsesDict.ContainsKey(item.Key))
                    {
                        ellipsesDict.Add(item.Key, new List<Ellipse3D>());
                    }
                    ellipsesDict[item.Key].Add(item.Value);
                }
            }

            //各个椭圆颜色
            var colorModes = GetCycColors();
            foreach (var ellipses in ellipsesDict)
            {
                // The first fit point of each ellipse is cast to Cyc to read its cycle, which sets
                // both the order and the color. This query is deferred and re-evaluated each time
                // it is used below.
                var orderEllipses = ellipses.Value.OrderBy(s => (s.UseToFitPoints[0] as Cyc).CYC);
                //计算椭圆数据选择共同计算的点
                //获取共同计算的点数量
                var sectionPointCount = ellipses.Value.Max(s => s.UseToFitPoints.Count);
                // Only ellipses fitted with the section's largest point count are kept, so cycles
                // that lost points drop out. For example, cycles with 6, 6 and 5 points keep the
                // first two. The 3D view shows them only for sections marked as chosen, while the
                // canvas below is drawn for every section.
                if (frm.BLL.Sections.FirstOrDefault(s => s.IsChoosed && ellipses.Key == s.Name) != null)
                {

                    foreach (var item in orderEllipses)
                    {
                        if (item.UseToFitPoints.Count == sectionPointCount)
                        {
                            frm_main.DrawSupportEllipse(item, ((item.UseToFitPoints[0] as Cyc).CYC == optimumCyc ? Colors.Red : colorModes[(item.UseToFitPoints[0] as Cyc).CYC]));
                        }
                    }
                }
                // The canvas is looked up by the section name used when the window's canvases were
                // created.
                DrawCanve canve = frm_MulCanve.GetCanve(ellipses.Key);
                List<Brush> brushes = new List<Brush>();
                // Brushes are built only for the ordered ellipses that are drawn, so the brush
                // index matches the ellipse index.
                foreach (var item in orderEllipses.Where(s => s.UseToFitPoints.Count == sectionPointCount))
                {
                    brushes.Add((item.UseToFitPoints[0] as Cyc).CYC == optimumCyc ? Brushes.Red : new SolidColorBrush(colorModes[(item.UseToFitPoints[0] as Cyc).CYC]));
                }
                DrawEllipseInOneCanves(orderEllipses.Where(s => s.UseToFitPoints.Count == sectionPointCount).ToList(), canve, brushes);
            }
        }

        private void UseSelectedOneCycDataDisplay()
        {
            // Works like UseStudyPointDisplay, but takes the ellipses from the adjusted data of
            // the selected cycle.
            var ellipses = this.frm_main.BLL.GetSelectCycEllipse3DBySections();
            foreach (var item in ellipses.Select(s => s.Value))
            {
                frm_main.DrawSupportEllipse(item, Colors.Orange);
            }
            DrawAllEllipseInOneCanvas(ellipses.Select(s => s.Value).ToList());
        }

        private void DrawAllEllipseInOneCanvas(List<Ellipse3D> ellipse3Ds)
        {
            // This local form shadows the settings-dialog field frm within this method.
            Frm_OnePicture frm = new Frm_OnePicture();
            frm.DrawCanve.MapShapeWidth = 0.1;
            frm.Loaded += (s, e) =>
            {
                byte[,] colors;
                // Requests one color per ellipse, so each brush lines up with its ellipse by
                // index.
                colors = QuariLor.MathTool.GetColors(ellipse3Ds.Count);
                List <Brush> brushes = new List<Brush>();
                for (int i = 0; i < ellipse3Ds.Count; i++)
                {
                    brushes.Add(new SolidColorBrush(Color.FromRgb(colors[i, 0], colors[i, 1], colors[i, 2])));
                }
                DrawEllipseInOneCanves(ellipse3Ds.Select(s => s).ToList(), frm.DrawCanve, brushes);
            };
            frm.Show();
        }

        private void DrawEllipseInOneCanves(List<Ellipse3D> ellipse3Ds, DrawCanve drawCanve, List<Brush> brushes)
        {
            // An empty list returns before the center is averaged, because the averages need at
            // least one ellipse.
            if (ellipse3Ds.Count < 1)
            {
                return;
            }
            List<XY> Points = new List<XY>(ellipse3Ds.Count * 4);
            // The shared center is the mean of the ellipse centers and anchors the projection
            // plane used for every ellipse.
            Coordinate plane_point, center = new Coordinate() { E = ellipse3Ds.Average(s => s.Center.E), N = ellipse3Ds.Average(s => s.Center.N), Z = ellipse3Ds.Average(s => s.Center.Z) };
            FlatSurfaceParmeties parmeties;
            Coordinate N, E;
            VisualAngle visualAngle;
            // From the ellipses' surface parameters and this center, this call derives the plane,
            // a point on it, the in-plane N and E directions used as 2D axes, and the view angle
            // applied to the canvas.
            VectorTool.GetPicturePlaneParmeties(ellipse3Ds.Select(s => s.SurfaceParmeter).ToList(), center, out parmeties, out plane_point, out N, out E, out visualAngle);
            drawCanve.VisualAngle = visualAngle;
            foreach (var item in ellipse3Ds)
            {
                foreach (var p in item.SimulatePoints)
                {
                    var xy = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, p);
                    Points.Add(xy);
                }
            }
            // Initial receives every projected outline point before anything is drawn, so the
            // canvas extent covers all ellipses and they share one scale.
            drawCanve.Initial(Points);
            //绘制椭圆
            foreach (var ellipse in ellipse3Ds)
            {
                List<XY> xYs = new List<XY>();
                foreach (var p in ellipse.SimulatePoints)
                {
                    var xy = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, p);
                    xYs.Add(xy);
                }
                for (int i = 1; i < xYs.Count; i++)
                {
                    // The brush is chosen by the ellipse's index in the list, so the brush list
                    // must be at least as long and in the same order.
                    drawCanve.DrawLine(xYs[i - 1].X, xYs[i - 1].Y, xYs[i].X, xYs[i].Y, brushes[ellipse3Ds.IndexOf(ellipse)]);
                }
                // Joining the last point back to the first closes the outline.
                drawCanve.DrawLine(xYs[xYs.Count - 1].X, xYs[xYs.Count - 1].Y, xYs[0].X, xYs[0].Y, brushes[ellipse3Ds.IndexOf(ellipse)]);
                //绘制长半轴
                var l1 = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, ellipse.LongAxisP1);
                var l2 = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, ellipse.LongAxisP2);
                drawCanve.DrawLine(l1.X, l1.Y, l2.X, l2.Y, Frm_Main.EllipseLongAxisBrush);
                //绘制短轴
                l1 = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, ellipse.ShortAxisP1);
                l2 = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, ellipse.ShortAxisP2);
                drawCanve.DrawLine(l1.X, l1.Y, l2.X, l2.Y, Frm_Main.EllipseShortAxisBrush);
                //绘制显示的点
                foreach (var p in ellipse.UseToFitPoints)
                {
                    // Each fit point is first projected onto the ellipse plane and then mapped to
                    // 2D. Every fit point must implement ICoordinatePoint to supply its label.
                    var planePoint = VectorTool.GetPointToPlaneProjection<Coordinate>(parmeties, p);
                    var point = VectorTool.Get2DPlaneXY(parmeties, plane_point, N, E, planePoint);
                    xYs.Add(point);
                    drawCanve.DrawText(point.X, point.Y, (p as ICoordinatePoint).POINT_NAME, Brushes.Blue);
                }
            }
        }

        /// <summary>
        /// Returns the four axis endpoints in the order long P1, long P2, short P1, short P2.
        /// </summary>
        public static List<Coordinate> GetAxisPoints(Ellipse3D ellipse)
        {
            return new List<Coordinate>()
                {
                    ellipse.LongAxisP1,
                    ellipse.LongAxisP2,
                    ellipse.ShortAxisP1,
                    ellipse.ShortAxisP2,
                };
        }

    }
}
