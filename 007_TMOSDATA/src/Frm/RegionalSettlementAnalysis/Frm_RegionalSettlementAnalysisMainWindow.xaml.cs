/*
 * Shows the regional settlement of study points in a hosted CAD editor control as a heat-map image
 * overlaid with contour lines. On load it refreshes the business layer, sizes the point symbols
 * and draws the study points coloured by section. Each button handler gets per-point values:
 * either results for a reference and a current period chosen in a dialog, or the rows of one
 * selected period. It filters them, then draws a heat map saved as a JPEG in a temp folder, plus
 * contour lines built from a triangulation or from a fitted grid. The study points are drawn again
 * last so they sit on top. Drawn entity ids are kept in Points, lineIds and heatMapId so that each
 * redraw first clears the previous one, and progress is marshalled to the UI thread through
 * BLL_DisProcess.
 */
using MathNet.Numerics.LinearAlgebra;
using MyUiLibrary.WPF;
using QuariLor;
using QuariLor.Cluster;
using QuariLor.Geometry;
using QuariLor.SurfaceFitting;
using QuariLor.TIN;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using AlveTix.Image;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using VELVIVIK.Page;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TraverseMxCadEditor;
using TMOS_DATA.Frm.ErrorEllipse;
using CoorConvert = QuariLor.CoorConvert;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    public partial class Frm_RegionalSettlementAnalysisMainWindow : Window
    {
        /// <summary>
        /// Supplies the point result tuples whose first list feeds the heat maps and contours; also
        /// used on load to decide whether anything is drawn.
        /// </summary>
        private ISuspectMovePointProvider suspectMovePointProvider { get; set; }
        /// <summary>
        /// Hosted WinForms CAD form; all drawing and clearing goes through it and its Editor. Only
        /// the three-argument constructor creates it.
        /// </summary>
        private Frm_CadEditor render { get; set; }

        public RegionalSettlementAnalysisBLL BLL { get; set; } = new RegionalSettlementAnalysisBLL();
        /// <summary>
        /// Entities of the drawn study points, kept so the next ReDrawStudyPoints can remove them
        /// from the editor.
        /// </summary>
        private List<MyDrawPoint> Points { get; } = new List<MyDrawPoint>(200);
        /// <summary>
        /// 点符号的大小
        /// </summary>
        private double PointSize = 2;

        /// <summary>
        /// Passed to HeatMapHelper as MaxPositiveValue and MinPositiveValue; edited through
        /// Frm_HeatMapSetting.
        /// </summary>
        public double MaxHeatMapValue { get; set; } = 5;
        public double MinHeatMapValue { get; set; } = 1;
        /// <summary>
        /// Values whose absolute value is at or above this are dropped before drawing, e.g. 25 is
        /// dropped and 19.9 is kept.
        /// </summary>
        public double DZGrossErrorThreshold { get; set; } = 20;
        /// <summary>
        /// 待删除的线段
        /// </summary>
        private List<long> lineIds = new List<long>(1000);
        /// <summary>
        /// Heat-map JPEGs are written here; the .jpg files are deleted once the window has loaded.
        /// </summary>
        private string pictureDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");

        /// <summary>
        /// Contour levels run from MindZ up to but not including MaxdZ in steps of DeltaZ: with -6,
        /// 6 and 2 the levels are -6, -4, -2, 0, 2 and 4.
        /// </summary>
        public double MaxdZ { get; set; } = 6;
        public double MindZ { get; set; } = -6;
        public double DeltaZ { get; set; } = 2;
        /// <summary>
        /// Segment groups below MinLineCount are discarded; unclosed groups also need at least
        /// MinUnclosedLineCount segments.
        /// </summary>
        public int MinLineCount { get; set; } = 4;
        public int MinUnclosedLineCount { get; set; } = 20;
        public bool IsSort { get; set; } = true;
        public bool IsShowTriangles { get; set; } = true;
        public bool IsIgnoreUnCloseLine { get; set; } = true;
        public bool IsUseTriangle { get; set; } = true;
        /// <summary>
        /// Sets the project and task on the business layer before the Loaded handler reads them,
        /// and subscribes its progress event to the progress bar.
        /// </summary>
        public Frm_RegionalSettlementAnalysisMainWindow(
            TMOSProject fmosProject,
            TMOSTask fmosTask,
            ISuspectMovePointProvider provider)
        {
            BLL.SelectProj = fmosProject;
            BLL.Task = fmosTask;
            this.suspectMovePointProvider = provider;
            InitializeComponent();
            this.SetRenderMode();
            render = new Frm_CadEditor();
            render.TopLevel = false;
            // A WinForms Form can only be hosted as a child control when TopLevel is false, which
            // is why it is set just above.
            WindowsFormHost.Child = render;
            this.Loaded += Frm_RegionalSettlementAnalysisMainWindow_Loaded;
            BLL.DisProcess += BLL_DisProcess;
        }
        /// <summary>
        /// Creates no render and no provider and does not hook Loaded, so the drawing handlers
        /// cannot work with an instance built this way.
        /// </summary>
        public Frm_RegionalSettlementAnalysisMainWindow() => InitializeComponent();

        /// <summary>
        /// 窗口加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Frm_RegionalSettlementAnalysisMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Must finish first, because StudyPoints, the base and max periods and Sections all
            // come from this refresh.
            await BLL.RefreshAsync();
            // The symbol size is half of what VectorTool fits to the study points' E/N spread.
            PointSize = VectorTool.GetFittestPointSize(BLL.StudyPoints.Select(t => new TraverseMxCadEditor.Point { X = t.E, Y = t.N }).ToArray()) / 2;
            var res = await suspectMovePointProvider.GetSuspectMovePointAsync(BLL.SelectProj.DBName, BLL.Task, BLL.mostLikelyBaseCyc, BLL.TheMaxCYC, false);
            // The provider result only gates drawing here; on failure or fewer than three points,
            // nothing is drawn and the temp folder is not cleared.
            if (!res.IsSuccess || res.Content.Item1.Count < 3) return;
            ReDrawStudyPoints(BLL.Sections, new Dictionary<string, string>());
            // Deleting old images runs on the thread pool so the UI stays responsive.
            await Task.Run(ClearPictureDirectory);
        }

        /// <summary>
        /// Maps each point name to a "+ " or "- " label prefix by the sign of its value; zero gets
        /// "+ ", and for duplicate names the first occurrence wins.
        /// </summary>
        private static Dictionary<string, string> getPointNamePrefixs(IEnumerable<XYPoint> pointDvds)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var item in pointDvds)
            {
                if (!dic.ContainsKey(item.PointName))
                    dic.Add(item.PointName, item.Value >= 0 ? "+ " : "- ");
            }
            return dic;
        }

        /// <summary>
        /// 绘制研究点
        /// </summary>
        private void ReDrawStudyPoints(IEnumerable<Section> sections, Dictionary<string, string> pointNamePrefix)
        {
            // Removes the previously drawn study points so repeated calls do not stack symbols.
            if (Points.Count > 0)
            {
                render.Clear(Points.Select(t => t.MxID).ToArray());
            }
            Points.Clear();
            render.Editor.SpWidth = PointSize;

            var drawStudyPointIds = new List<long>();
            foreach (var sec in sections)
            {
                // Each section gets its own random colour from three GUID-seeded generators; each
                // channel lies in 0–254 because Next's upper bound is exclusive.
                Color color = Color.FromArgb(
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255),
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255),
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255));
                foreach (var myPoint in sec.StudyPoints)
                {
                    // Only points the editor reports as drawn are tracked, so the loop below still
                    // draws failed ones in gray.
                    if (render.Editor.DrawPoint(
                        new CsPoint(myPoint)
                        {
                            POINT_NAME = myPoint.POINT_NAME,
                            IsControlPoint = myPoint.IsControlPoint,
                        }, out var p, color))
                    {
                        Points.Add(p);
                        drawStudyPointIds.Add(myPoint.ID);
                    }
                }
            }

            // Study points not drawn in any section are drawn gray, with the sign prefix from
            // pointNamePrefix when their name is present.
            foreach (var item in BLL.StudyPoints)
            {
                if (drawStudyPointIds.Contains(item.ID))
                {
                    continue;
                }
                var csPoint = new CsPoint(item)
                {
                    POINT_NAME = (pointNamePrefix.ContainsKey(item.POINT_NAME) ? pointNamePrefix[item.POINT_NAME] : string.Empty) + item.POINT_NAME,
                    IsControlPoint = item.IsControlPoint,
                };
                if (render.Editor.DrawPoint(csPoint, out var p, Color.Gray))
                {
                    Points.Add(p);
                }
            }
            render.ZoomAll();
        }

        /// <summary>
        /// 绘制角度矢量之差
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_DrawChDVD_Click(object sender, RoutedEventArgs e)
        {
            // Shows the period dialog and then queries the provider for the chosen pair.
            var pointDvds = await GetChdVdAsync();
            if (!pointDvds.IsSuccess || pointDvds.Content.Item1.Count < 3) return;
            // Keeps only results with AvgSd above 1 before they are converted to plane points with
            // values.
            List<PointdOrgld> ops = pointDvds.Content.Item1.Where(t => t.AvgSd > 1).ToList();
            List<XYPoint> pdvdd = HeatMapBLL.ConvertList(BLL.StudyPoints, ops, true);
            await DrawHeatMapAndContourLines(pdvdd);
        }
        /// <summary>
        /// 热力图ID
        /// </summary>
        private long? heatMapId { get; set; }
        /// <summary>
        /// 绘制热力图
        /// </summary>
        /// <param name="pdvdd"></param>
        [Description("绘制热力图")]
        private async Task DrawHeatMap(List<AlveTix.Image.XYPoint> pdvdd)
        {
            // The heat map needs at least three points and a selected surface fitter; otherwise
            // the previous image stays.
            if (pdvdd.Count < 3) return;
            if (BLL.SelectedCurveSurfaceFitter == null) return;
            if (heatMapId != null)
            {
                render.Clear(heatMapId.Value);
                heatMapId = null;
            }
            // Only the fitter's success matters here; on failure the error is shown and the old
            // image has already been removed.
            var fittorRes = BLL.SetFittor(pdvdd);
            if (!fittorRes.IsSuccess)
            {
                MessageBox.Show(fittorRes.ErrorMessage);
                return;
            }
            var fittor = fittorRes.Content;

            //对该数据集进行转换
            double width = ActualWidth;//窗口的宽度
            // The image height keeps the data's aspect ratio, e.g. width 1000 and spans X 200, Y
            // 100 give rate 0.5 and height 500 pixels.
            double maxx = pdvdd.Max(t => t.X), minx = pdvdd.Min(t => t.X);
            double maxy = pdvdd.Max(t => t.Y), miny = pdvdd.Min(t => t.Y);
            double deltaY = maxy - miny, deltaX = maxx - minx;
            double rate = deltaY / deltaX;
            double height = rate * width;
            var heatMapHelper = new HeatMapHelper
            {
                DrawPointName = false,
                IsIgnoreOutRange = true,
                IsSeparatePosNag = true,
                MaxPositiveValue = MaxHeatMapValue,
                MinPositiveValue = MinHeatMapValue,
            };
            // Forwards the helper's progress to the window's progress bar with no status text.
            heatMapHelper.OnProcessChanged = (max, value) => BLL_DisProcess(max, value, string.Empty);
            Bitmap bitmap = null;
            double screenLenght = 1;
            CoorConvert.ScreenMapParmeties map;
            double[] position = new double[2];
            string imgFile = string.Empty;
            // Rendering and saving run off the UI thread; bitmap, map, position and imgFile are
            // captured and read after the await.
            await Task.Run(() =>
            {
                //生成场地云图
                bitmap = heatMapHelper.HeatMap(pdvdd, width, height, out map);
                //保存图片
                CommonExecuteResult res = FileHelper.CheckDirectory(pictureDir);
                if (!res.IsSuccess) return;
                // Named from the database name and task id; the loop below derives new names until
                // one is unused, since old files are only purged on load.
                imgFile = Path.Combine(pictureDir, $"{BLL.SelectProj.DBName}_{BLL.Task.ID}.jpg");
                // The bitmap is disposed here; afterwards it is only checked against null, and the
                // editor loads the image from imgFile.
                using (bitmap)
                {
                    while (File.Exists(imgFile))
                    {
                        imgFile = StringHelper.GetFileNameIncrease(imgFile);
                    }
                    try
                    {
                        using (FileStream fs = new FileStream(imgFile, FileMode.Create, FileAccess.Write))
                        {
                            bitmap.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }
                    catch
                    {
                        // Nulling the bitmap on a failed save keeps the picture from being added
                        // below.
                        bitmap = null;
                        return;
                    }
                }
                //根据左下角和右上角的两个坐标来调绘图控件的位置
                screenLenght = map.GetScreenLenght(1);
                // Pixel (0, height) is the image's bottom-left corner, converted to map
                // coordinates as the insertion point.
                position = map.GetMapPoint(0, height);
            });
            if (bitmap != null)
            {
                render.Editor.AddPicture(position[0], position[1], 1 / screenLenght, 0, imgFile);
            }
        }
        /// <summary>
        /// Drops gross errors, draws the heat map, clears the old lines, draws new contours and
        /// finally redraws the points so they sit above the image and lines.
        /// </summary>
        private async Task DrawHeatMapAndContourLines(List<AlveTix.Image.XYPoint> pdvd)
        {
            var pdvdd = pdvd.Where(t => Math.Abs(t.Value) < DZGrossErrorThreshold).ToList();
            if (pdvdd.Count < 3)
            {
                return;
            }
            await DrawHeatMap(pdvdd);
            render.Clear(lineIds.ToArray());
            lineIds.Clear();
            //绘制等值线
            if (IsUseTriangle)
            {
                await DrawTriangleContourLinesAsync(pdvdd);
            }
            else
            {
                await DrawGridContourLines(pdvdd);
            }
            //重新绘制,确保在图的上面
            ReDrawStudyPoints(BLL.Sections, getPointNamePrefixs(pdvdd));
        }

        /// <summary>
        /// 绘制高程差
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_DrawCycdZ_Click(object sender, RoutedEventArgs e)
        {
            var pointDvds = GetCycs();
            if (!pointDvds.IsSuccess || pointDvds.Content.Count < 3) return;
            List<Cyc> ops = pointDvds.Content.Where(t => t.dAvgSD > 1).ToList();
            List<AlveTix.Image.XYPoint> pdvdd = HeatMapBLL.ConvertList(BLL.StudyPoints, ops, true);
            await DrawHeatMapAndContourLines(pdvdd);
        }

        /// <summary>
        /// Old lines are cleared before the dialog, so cancelling leaves none; the 20 limit here is
        /// fixed and ignores DZGrossErrorThreshold.
        /// </summary>
        private async void btn_ChTriangleContourLines_Click(object sender, RoutedEventArgs e)
        {
            render.Clear(lineIds.ToArray());
            lineIds.Clear();
            var pointDvds = await GetChdVdAsync();
            if (!pointDvds.IsSuccess || pointDvds.Content.Item1.Count < 3) return;
            var xypoints = HeatMapBLL.ConvertList(BLL.StudyPoints, pointDvds.Content.Item1.Where(t => t.AvgSd > 1 && Math.Abs(t.dVD) < 20).ToList(), true);
            await DrawTriangleContourLinesAsync(xypoints);
        }

        private async Task DrawTriangleContourLinesAsync(List<XYPoint> xypoints)
        {
            // Each point's value becomes the Z that the triangulation contours.
            var pdvds = xypoints.Select(t => new XYZ(t) { Z = t.Value }).ToList();
            TriangleContourLines ctrTin = new TriangleContourLines();
            var triangleIDs = ctrTin.Inital(pdvds);
            var triangleLineIds = new List<long>(triangleIDs.Count * 3);
            // Edges shared by two triangles are drawn twice, once per triangle.
            if (IsShowTriangles)
                for (int i = 0; i < triangleIDs.Count; i++)
                {
                    triangleLineIds.Add(render.Editor.DrawLine(triangleIDs[i].A.X, triangleIDs[i].A.Y, triangleIDs[i].B.X, triangleIDs[i].B.Y, Color.LightBlue, 0.01));
                    triangleLineIds.Add(render.Editor.DrawLine(triangleIDs[i].B.X, triangleIDs[i].B.Y, triangleIDs[i].C.X, triangleIDs[i].C.Y, Color.LightBlue, 0.01));
                    triangleLineIds.Add(render.Editor.DrawLine(triangleIDs[i].C.X, triangleIDs[i].C.Y, triangleIDs[i].A.X, triangleIDs[i].A.Y, Color.LightBlue, 0.01));
                }
            // The block is made even when triangles are hidden, and its id goes into lineIds so
            // the next clear removes it.
            lineIds.Add(render.Editor.MakeEntitysToBlock(Guid.NewGuid().ToString(), false, triangleLineIds.ToArray()));
            await DrawContourLines(ctrTin);
        }
        private async Task DrawContourLines(IContourLineProvider contourLineProvider)
        {
            // Copied once, so settings changed during the awaits do not alter this run's levels.
            double min = MindZ;
            double max = MaxdZ;
            double delta = DeltaZ;
            //几个插入点相连只算一次
            double samePointThs = 0.01;

            var tasks = new List<Task<List<Group<Tuple<XYZ, XYZ>>>>>();
            // DeltaZ must be positive, otherwise i never reaches max and the loop does not end.
            for (double i = min; i < max; i += delta)
            {
                // Reports integer progress, e.g. min -6, max 6, i -2 reports 4 of 12.
                BLL_DisProcess((int)(max - min), (int)(i - min), string.Empty);
                // Segments at level i are computed on the UI thread; only the grouping is
                // offloaded.
                var xyzls = contourLineProvider.GetLines(i);
                if (xyzls.Count == 0)
                {
                    continue;
                }
                // Groups this level's segments in parallel, with samePointThs as the distance
                // threshold under MathTool.GetLineDistance.
                tasks.Add(Task.Run(() =>
                {
                    return DBSCAN.Execute(xyzls, 4, samePointThs, MathTool.GetLineDistance);
                }));
            }
            int index = 0;
            // Awaited in level order so that all drawing happens back on the UI thread.
            foreach (var task in tasks)
            {
                var lineGroups = await task;
                DrawLines(samePointThs, lineGroups);
                BLL_DisProcess(tasks.Count, index++, string.Empty);
            }
            // Reporting 1 of 1 gives progress 1, which hides the bar.
            BLL_DisProcess(1, 1, string.Empty);
        }

        /// <summary>
        /// Draws each segment on its own, recording each id and the wrapping block id in lineIds
        /// for later clearing.
        /// </summary>
        private void DrawLines(List<Tuple<XYZ, XYZ>> lines, Color color)
        {
            var ids = new List<long>(lines.Count);
            foreach (var item in lines)
            {
                long id = render.Editor.DrawLine(item.Item1.X, item.Item1.Y, item.Item2.X, item.Item2.Y, color, 0.1);
                lineIds.Add(id);
                ids.Add(id);
            }
            lineIds.Add(render.Editor.MakeEntitysToBlock(Guid.NewGuid().ToString(), false, ids.ToArray()));
        }

        /// <summary>
        /// Joins consecutive vertices into a polyline; fewer than two vertices yields an empty
        /// block.
        /// </summary>
        private void DrawLine(Color color, List<XYZ> line)
        {
            var ids = new List<long>(line.Count);
            for (int i = 1; i < line.Count; i++)
            {
                long id = render.Editor.DrawLine(line[i].X, line[i].Y, line[i - 1].X, line[i - 1].Y, color, 0.1);
                lineIds.Add(id);
                ids.Add(id);
            }
            lineIds.Add(render.Editor.MakeEntitysToBlock(Guid.NewGuid().ToString(), false, ids.ToArray()));
        }

        /// <summary>
        /// 画线
        /// </summary>
        /// <param name="samePointThs"></param>
        /// <param name="lineGroups"></param>
        private void DrawLines(double samePointThs, List<Group<Tuple<XYZ, XYZ>>> lineGroups)
        {
            // One random colour per contour level, shared by all its groups.
            var color = Color.FromArgb(
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255),
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255),
                    new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, 255));
            foreach (var itemc in lineGroups)
            {
                // Example with 4 and 20: 3 segments are dropped, a closed group of 10 is drawn,
                // and an unclosed group of 10 is dropped.
                if (itemc.Count < MinLineCount) continue; //剔除数目较少的线
                bool isclose = MathTool.IsCloseLine(itemc.List, samePointThs);
                if (!isclose && itemc.Count < MinUnclosedLineCount)
                {
                    continue;
                }
                if (isclose)//闭合图形
                {
                    DrawLines(itemc.List, color);
                }
                else
                {
                    // If unclosed lines are not ignored, an unclosed group of 30 is below 40 and
                    // gets sorted into one polyline, while 50 is drawn as loose segments.
                    if (IsIgnoreUnCloseLine)
                    {
                        continue;
                    }
                    if (IsSort && itemc.Count < MinUnclosedLineCount*2) //未闭合曲线且线段数目不多时排序
                    {
                        var line = MathTool.SortLine(itemc.List, samePointThs);
                        DrawLine(color, line);
                    }
                    else
                    {
                        DrawLines(itemc.List, color);
                    }
                }
            }
        }

        /// <summary>
        /// 异步计算回调函数
        /// </summary>
        /// <param name="max"></param>
        /// <param name="value"></param>
        /// <param name="DoingWhat"></param>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            // Invoke is synchronous and marshals to the UI thread, so this can be called from
            // worker threads such as the heat-map task.
            Dispatcher.Invoke(() =>
            {
                lab_ProcessTips.Text = DoingWhat;
                double progress = 1;
                // A max of 0 leaves progress at 1, which hides the bar.
                if (max != 0)
                {
                    progress = value * 1.0 / max;
                }
                // The bar is visible only strictly between 0 and 1, so both the start and
                // completion hide it.
                if (progress > 0 && progress < 1)
                {
                    Process.Value = progress;
                    Process.Visibility = Visibility.Visible;
                }
                else
                {
                    Process.Visibility = Visibility.Collapsed;
                }
            });
        }

        private async Task DrawGridContourLines(List<XYPoint> xypoints)
        {
            // The grid contours take their Z from the fitted surface; without a fitter the user
            // sees the error and nothing is drawn.
            var fittorRes = BLL.SetFittor(xypoints);
            if (!fittorRes.IsSuccess)
            {
                MessageBox.Show(fittorRes.ErrorMessage);
                return;
            }
            var fittor = fittorRes.Content;
            GridContourLines ctr = new GridContourLines();
            ctr.GetZValue = (x, y) => fittor.GetZValue(x, y, 0);
            var grids = ctr.Inital(1, xypoints.Select(t => new XYZ(t) { Z = t.Value }).ToList());
            await DrawContourLines(ctr);
        }

        private void btn_AutoSetFittingGroup_Click(object sender, RoutedEventArgs e)
        {
            Frm_AutoSetFitGroupSetting frm = new Frm_AutoSetFitGroupSetting();
            if (!frm.ShowDialog().GetValueOrDefault()) return;

            // Splits the study points into row by column sections from the dialog; on failure it
            // returns silently and the drawing is unchanged.
            var res = BLL.AutoSetSections(frm.RowCount, frm.ColumnCount);
            if (!res.IsSuccess)
            {
                return;
            }
            ReDrawStudyPoints(res.Content, new Dictionary<string, string>());
        }

        /// <summary>
        /// 获取角度矢量之差
        /// </summary>
        /// <returns></returns>
        private async Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>> GetChdVdAsync()
        {
            //选择参与运算的参考期和测量期
            Frm_dVdHeatMapSetting frm = new Frm_dVdHeatMapSetting(BLL.TheMaxCYC, FormatHelper.GetWord("ReferencePeroid") + ": ", FormatHelper.GetWord("CurrentPeroid") + ": ");
            if (!frm.ShowDialog().GetValueOrDefault())
            {
                return new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>();
            }
            return await suspectMovePointProvider.GetSuspectMovePointAsync(BLL.SelectProj.DBName, BLL.Task, frm.SelectedCyc1, frm.SelectedCyc2, false);
        }

        /// <summary>
        /// 获取周期数据
        /// </summary>
        /// <returns></returns>
        private CommonExecuteResult<List<Cyc>> GetCycs()
        {
            Frm_SelectOneCyc frm = new Frm_SelectOneCyc(BLL.TheMaxCYC);
            if (!frm.ShowDialog().GetValueOrDefault())
            {
                return new CommonExecuteResult<List<Cyc>>();
            }
            // Reads the rows of the selected period for this task from the adjustor's table in the
            // project database.
            CycBLL cb = new CycBLL(BLL.Task.GetAdjustorName(), BLL.SelectProj.DBName);
            // Copied to locals so the filter lambda compares against fixed values.
            long taskId = BLL.Task.ID;
            int cyc = frm.SelectedCyc;
            cb.List(t => t.TaskId == taskId && t.CYC == cyc, out List<Cyc> cycs);
            return new CommonExecuteResult<List<Cyc>>(cycs);
        }

        private async void btn_ChContourLines_Click(object sender, RoutedEventArgs e)
        {
            // Old lines are cleared before the dialog, so cancelling still leaves none.
            render.Clear(lineIds.ToArray());
            lineIds.Clear();
            var pointDvds = await GetChdVdAsync();
            if (!pointDvds.IsSuccess || pointDvds.Content.Item1.Count < 3) return;
            var xypoints = HeatMapBLL.ConvertList(BLL.StudyPoints, pointDvds.Content.Item1.Where(t => t.AvgSd > 1).ToList(), true);
            await DrawGridContourLines(xypoints);
        }

        private void btn_SetFittor_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialogs get this window or the BLL and set their public properties;
            // changes apply on the next draw.
            Frm_FittorSetting frm = new Frm_FittorSetting(BLL, this);
            frm.ShowDialog();
        }

        private void btn_ContourLineSetting_Click(object sender, RoutedEventArgs e)
        {
            new Frm_ContourLineSetting(this).ShowDialog();
        }

        private void btn_HeatMapSetting_Click(object sender, RoutedEventArgs e)
        {
            new Frm_HeatMapSetting(this).ShowDialog();
        }

        private async void mi_OutputExcels_Click(object sender, RoutedEventArgs e)
        {
            Frm_OuputExcelSet frm = new Frm_OuputExcelSet(BLL);
            if (!frm.ShowDialog().GetValueOrDefault()) return;

            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The chosen folder is stored on the business layer, which writes the Excel files
            // there.
            BLL.OutputDir = folderDialog.SelectedPath;
            await BLL.OutputExcelAsync();
        }
        /// <summary>
        /// 清理图片目录
        /// </summary>
        private void ClearPictureDirectory()
        {
            CommonExecuteResult res = FileHelper.CheckDirectory(pictureDir);
            if (!res.IsSuccess) return;
            // The Windows "*.jpg" pattern also matches longer extensions such as ".jpgx", so
            // EndsWith below keeps only true .jpg files; files that cannot be deleted are skipped.
            string[] imgFiles = Directory.GetFiles(pictureDir, "*.jpg");
            foreach (string item in imgFiles)
            {
                if (!item.EndsWith(".jpg")) continue;
                try
                {
                    File.Delete(item);
                }
                catch
                {
                    continue;
                }
            }
        }
    }
}
