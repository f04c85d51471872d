/*
 * Shows rank-grouped deformation points on a VTK map hosted in a WPF window, beside two pie charts
 * for the vertical (ddZ) and horizontal (dHd) groupings. After the window loads, the map's load
 * callback draws each point and its label coloured by group, then draws horizontal difference
 * vectors. Clicking a pie slice sets Mode, recolours the cached point actors by that grouping and
 * outlines the chosen group. Point and label actors are cached per MoveRank and reused, while
 * outline and vector actors are removed and redrawn.
 */
using Kitware.VTK;
using MyUiLibrary;
using MyUiLibrary.Chart;
using MyUiLibrary.WPF;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TMOS_DAL.MODEL;
using WPF.VTK;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_MoveMap.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_RankMoveMap : Window
    {
        /// <summary>
        /// 0 groups by VerGroup, any other value by HorGroup; the pie chart handlers set it before
        /// recolouring.
        /// </summary>
        public int Mode { get; set; } = 0;
        /// <summary>
        /// Matched to each MoveRank by POINT_NAME to get coordinates; a rank with no matching name
        /// is skipped wherever drawing happens.
        /// </summary>
        private List<StudyPoint> studyPoints;//所有变形点
        /// <summary>
        /// Leaves studyPoints null and oneStPoints empty and does not hook Loaded, so this instance
        /// never builds the map or charts.
        /// </summary>
        public Frm_RankMoveMap()
        {
            InitializeComponent();
        }

        //定义无限次的淡出动画





        private static DoubleAnimation doubleAnimation = new DoubleAnimation
        {
            From = 0.0,
            To = 1.0,
            Duration = new Duration(new TimeSpan(0, 0, 1)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever
        };
        private void StopAllPointAnimation()
        {
            foreach (var item in pointShapes)
            {
                item.Value.BeginAnimation(UIElement.OpacityProperty, null);

            }
        }
        /// <summary>
        /// Outlines the members of one group under the current Mode: it removes the previous
        /// outline, matches each member to its StudyPoint by name, and draws one line actor kept in
        /// maskShapies so the next call or UpdateMap can remove it.
        /// </summary>
        private void HighLightSelectGroupPoint(int group)
        {
            {
                removeMasks();
                IEnumerable<MoveRank> relatives;
                List<double[]> data = new List<double[]>();
                if (Mode == 0)
                {
                    relatives = oneStPoints.Where(t => t.VerGroup == group);
                }
                else
                {
                    relatives = oneStPoints.Where(t => t.HorGroup == group);
                }
                List<StudyPoint> validRelatives = new List<StudyPoint>(relatives.Count());
                // Stays black if no member has a drawn actor; otherwise it ends as the colour of
                // the last member found, which UpdateMap gave the same colour as the rest of its
                // group.
                System.Drawing.Color relativeColor = System.Drawing.Color.Black;
                foreach (var item in relatives)
                {
                    if (pointShapes.ContainsKey(item))
                    {
                        pointShapes[item].BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
                        relativeColor = pointShapes[item].GetColor();
                    }
                    StudyPoint dbrel = studyPoints.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                    if (dbrel is object)
                    {
                        validRelatives.Add(dbrel);
                    }
                }
                // Three or more points: the hull from Graham.GetOutLine is drawn as segments
                // between consecutive entries in its returned order, z set to 0; a hull list of 5
                // entries gives 4 segments.
                if (validRelatives.Count > 2)
                {
                    List<XYN> convexHull = QuariLor.Graham.GetOutLine(validRelatives);
                    //画一个顺时针环
                    for (int i = 0; i < convexHull.Count - 1; i++)
                    {
                        XYN currentVec0 = convexHull[i];
                        XYN currentVec1 = convexHull[i + 1];
                        data.Add(new double[] { currentVec0.X, currentVec0.Y,0, currentVec1.X,  currentVec1.Y,0});
                    }
                }
                else if (validRelatives.Count == 2)
                {
                    // Two points cannot form a hull, so one segment joins them using E and N.
                    data.Add(new double[] { validRelatives[0].E, validRelatives[0].N, 0, validRelatives[1].E, validRelatives[1].N, 0 });
                }
                // With fewer than two matched points data stays empty, and DrawLines is still
                // called with the empty list.
                maskShapies.Add(map.DrawLines(data, relativeColor.GetBytes()));
            }

        }

        /// <summary>
        /// 遮罩物体列表
        /// </summary>
        List<vtkActor> maskShapies { get; } = new List<vtkActor>();

        /// <summary>
        /// Converts a WPF brush to RGB bytes for VTK. Only a SolidColorBrush gives its colour; any
        /// other brush or null yields black. Alpha is dropped: a SolidColorBrush of #80FF0000 gives
        /// {255, 0, 0}.
        /// </summary>
        public byte[] GetColor(System.Windows.Media.Brush brush)
        {

            var sbrush = brush as System.Windows.Media.SolidColorBrush;
            System.Drawing.Color displayColor = System.Drawing.Color.Black;
            if (sbrush != null)
            {
                displayColor = System.Drawing.Color.FromArgb(sbrush.Color.R, sbrush.Color.G, sbrush.Color.B);
            }
            return new byte[] { displayColor.R, displayColor.G, displayColor.B };
        }
        /// <summary>
        /// Set in the Loaded handler; until then UpdateMap only removes outlines and returns.
        /// </summary>
        bool initialMapSuccess = false;
        private void UpdateMap()
        {
            removeMasks();
            if (!initialMapSuccess)
            {
                return;
            }
            // Groups sorted by key descending, so the highest group number takes palette index 0:
            // keys 3, 2, 1 get brushes 0, 1, 2.
            var groups = Mode == 0 ? oneStPoints.GroupBy(t => t.VerGroup).OrderByDescending(t => t.Key) : oneStPoints.GroupBy(t => t.HorGroup).OrderByDescending(t => t.Key);
            int index = 0;
            foreach (var item in groups)
            {
                var brush = MyUiLibrary.SystemBrushes.GetBrush(index++);
                foreach (var pn in item)
                {
                    // The first call creates a point and a label actor for each rank with a
                    // matching StudyPoint; later calls only recolour them. Both dictionaries are
                    // filled together, so the else branch can index pointTexts with any key found
                    // in pointShapes.
                    if (!pointShapes.ContainsKey(pn))
                    {
                        StudyPoint dbrel = studyPoints.Find(p => p.POINT_NAME == pn.POINT_NAME);
                        if (dbrel is object)
                        {
                            var shape = map.DrawPoint2D(dbrel.ToXYZArray(), dbrel.IsControlPoint, GetColor(brush));
                            pointShapes.Add(pn, shape);
                            var text = map.DrawText(dbrel.ToXYZArray(), dbrel.POINT_NAME, GetColor(brush));
                            pointTexts.Add(pn, text);
                        }
                    }
                    else
                    {
                        pointShapes[pn].SetColor(GetColor(brush));
                        pointTexts[pn].SetColor(GetColor(brush));
                    }
                }
            }
        }
        //绘制动画线

        private void DrawHorVector(Dictionary<int, Brush> horGroupBrush)
        {
            vectorLines.ForEach(l => map.Remove(l));
            vectorLines.Clear();
            {
                //根据水平位移差，着色线


                double maxHdDiff = double.MinValue;
                // Scans absolute horizontal differences over all ranks for the range that scales
                // line length. Max and Min throw on an empty sequence, so each rank needs at least
                // one PointDisDiffs entry.
                double minHdDiff = double.MaxValue;

                foreach (var item in oneStPoints)
                {
                    var maxHddif = item.PointDisDiffs.Max(t => t.HdDiffAbs);
                    var minHddif = item.PointDisDiffs.Min(t => t.HdDiffAbs);
                    if (maxHddif > maxHdDiff)
                        maxHdDiff = maxHddif;
                    if (minHddif < minHdDiff)
                        minHdDiff = minHddif;
                }
                double dHdDelta = maxHdDiff - minHdDiff;
                // Longest possible line is five point widths, so vectors scale with the fitted
                // point size.
                double maxDrawLineDistance = map.MapShapeWidth * 5;


                Dictionary<int, List<double[]>> movePointVectorData = new Dictionary<int, List<double[]>>();//key为每条线的 1s期组号，1sValue 为 pointvectors，用于画线
                                                                                                            //绘制所有的线
                foreach (var pn in oneStPoints)
                {
                    // Ranks without coordinates are skipped, and so are neighbours missing from
                    // studyPoints or from the rank list, since the neighbour's HorGroup picks the
                    // line colour.
                    StudyPoint selfSp = studyPoints.FirstOrDefault(p => p.POINT_NAME == pn.POINT_NAME);
                    if (selfSp is null)
                        continue;
                    foreach (var item in pn.PointDisDiffs)
                    {
                        StudyPoint arroundSp = studyPoints.FirstOrDefault(p => p.POINT_NAME == item.POINT_NAME);
                        if (arroundSp is null)
                            continue;
                        var rankRelative = oneStPoints.FirstOrDefault(p => p.POINT_NAME == item.POINT_NAME);
                        if (rankRelative is null)
                            continue;
                        // Min 1, max 5 and a value of 3 give factor 0.5, so the line is 2.5 times
                        // MapShapeWidth; if every value is equal the delta is 0 and every line
                        // gets full length.
                        double factor = dHdDelta > 0 ? Math.Abs(item.HdDiffAbs - minHdDiff) / dHdDelta : 1;
                        double drawLineDistance = maxDrawLineDistance * factor;
                        Coordinate direction;
                        // Positive HdDiff uses self minus neighbour, otherwise neighbour minus
                        // self; the line starts at the point itself either way.
                        if (item.HdDiff > 0)
                        {
                            direction = selfSp - arroundSp;//先求位移规则化向量
                        }
                        else
                        {
                            direction = arroundSp - selfSp;//如果是差分为负，将方向向量取反
                        }
                        Coordinate drawTargetCoordinate = VectorTool.GetCoordinateAlongVector(direction, selfSp.GetCoordinate() as Coordinate, drawLineDistance);
                        if (!movePointVectorData.ContainsKey(rankRelative.HorGroup))
                        {
                            movePointVectorData.Add(rankRelative.HorGroup, new List<double[]>(this.oneStPoints.Count * this.oneStPoints.Count));
                        }
                        movePointVectorData[rankRelative.HorGroup].Add(new double[] { selfSp.E, selfSp.N, selfSp.Z, drawTargetCoordinate.E, drawTargetCoordinate.N, drawTargetCoordinate.Z });
                    }
                }
                foreach (var item in movePointVectorData)
                {
                    // One actor per horizontal group. The lookup throws KeyNotFoundException if
                    // the chart's brush map lacks a neighbour's HorGroup.
                    vectorLines.Add(map.DrawVectors(item.Value, GetColor(horGroupBrush[item.Key])));
                }
            }
        }

        private void removeMasks()
        {
            for (int i = 0; i < maskShapies.Count; i++)
            {
                map.Remove(maskShapies[i]);
            }
            maskShapies.Clear();
        }

        List<vtkActor> vectorLines = new List<vtkActor>();
        /// <summary>
        /// Point and label actors per rank, created once by UpdateMap and reused for recolouring
        /// and highlighting.
        /// </summary>
        private Dictionary<MoveRank, vtkActor> pointShapes = new Dictionary<MoveRank, vtkActor>();
        private Dictionary<MoveRank, vtkActor> pointTexts = new Dictionary<MoveRank, vtkActor>();
        private List<MoveRank> oneStPoints = new List<MoveRank>();
        //旧期点数据

        /// <summary>
        /// VTKHost对象
        /// </summary>
        VTKHost map;
        /// <summary>
        /// Charts and the VTK host are built only in the Loaded handler.
        /// </summary>
        public Frm_RankMoveMap(IEnumerable<MoveRank> oneStPoints,List<StudyPoint> studyPoints)
        {
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
            this.studyPoints = studyPoints;
            this.oneStPoints.AddRange(oneStPoints);
            this.Loaded += Frm_RankMoveMap_Loaded;
        }

        PieChart dHdGroupChart;
        PieChart ddZGroupChart;
        private void Frm_RankMoveMap_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before the map exists; drawing is deferred to OnLoadDraw, which runs UpdateMap
            // before DrawHorVector, so vectors use the brush map the horizontal chart returned.
            initialMapSuccess = true;

            //添加饼图
            ddZGroupChart = new PieChart();
            ddZGroupChart.OnSelectedClass += DdZGroupChart_OnSelectedClass;
            ddZGroupChart.Title = FormatHelper.GetWord("ddZGroupChartAreaName");
            gridGroupChart.Children.Add(ddZGroupChart);

            dHdGroupChart = new PieChart();
            dHdGroupChart.Title = FormatHelper.GetWord("dhdGroupChartAreaName");
            dHdGroupChart.SetValue(Grid.ColumnProperty, 1);
            dHdGroupChart.OnSelectedClass += DHdGroupChart_OnSelectedClass;
            gridGroupChart.Children.Add(dHdGroupChart);

            FmosChartHelper.DisplayDdZGroupPieChart(ddZGroupChart, oneStPoints);

            Dictionary<int, Brush> horGroupBrush = FmosChartHelper.DisplayDHdroupPieChart(dHdGroupChart, oneStPoints);

            map = new VTKHost();
            // The WinForms VTK form is made a borderless non-top-level child so it can sit inside
            // a WindowsFormsHost.
            map.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            map.TopLevel = false;

            // Point size is fitted to all study points and also bounds vector length in
            // DrawHorVector.
            double shapeSize = VectorTool.GetFittestPointSize(studyPoints.Select(t => QuariLor.CoorConvert.FourParmeterTool.ConvertToPoint(t)));
            map.MapShapeWidth = shapeSize;
            map.OnLoadDraw += (m) =>
              {
                  UpdateMap();
                  DrawHorVector(horGroupBrush);
              };
            WindowsFormsHost wfh = new WindowsFormsHost();

            wfh.Child = map;
            gridMain.Children.Add(wfh);

        }

        /// <summary>
        /// The selection object must convert to an int group number; the outline is drawn after
        /// recolouring because UpdateMap clears outlines.
        /// </summary>
        private void DHdGroupChart_OnSelectedClass(object obj)
        {
            this.Mode = 1;
            StopAllPointAnimation();
            UpdateMap();
            HighLightSelectGroupPoint(Convert.ToInt32(obj));
        }

        private void DdZGroupChart_OnSelectedClass(object obj)
        {
            this.Mode = 0;
            StopAllPointAnimation();
            UpdateMap();
            HighLightSelectGroupPoint(Convert.ToInt32(obj));
        }
    }

    internal static class Tool
    {
        public static void BeginAnimation(this vtkActor vtkActor, object arg1, object arg2)
        {
        }
    }

}
