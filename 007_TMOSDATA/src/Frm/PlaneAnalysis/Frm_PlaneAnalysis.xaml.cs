/*
 * A WPF window that runs a point-to-plane distance analysis through a PlaneAnalysisBLL and shows
 * the result in a 3D viewport. The calculate button removes earlier visuals and has the BLL fit
 * planes from one of three data sources chosen by radio buttons. It then draws, in a fixed order,
 * the grid, points and projections, distance arrows, ground lines, plane rectangles, ground
 * angles, names and stations. Each drawn element is kept in a list so it can be removed from
 * renderView before that layer is redrawn. Menu handlers change arrow length, font size, alarm
 * colours, section or main direction and redraw only the affected layer.
 */
using JalvoNo;
using MyUiLibrary;
using MyUiLibrary.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Microsoft.Win32;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.SurfaceFitting;
using QuariLor.TraverseNet.Adjust;
using VELVIVIK.Page;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.PlaneAnalysis;
using TMOS_DAL.MODEL;
using Point = System.Windows.Point;

namespace TMOS_DATA.Frm.PlaneAnalysis
{
    /// <summary>
    ///     Frm_PlaneAnalysis.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_PlaneAnalysis : Window, IRender
    {
        #region 字段、属性 

        /// <summary>
        /// Static, so the tip setting is shared by every instance of this window and carries over
        /// when the window is opened again.
        /// </summary>
        private static bool showTips = true;

        /// <summary>
        /// Also static: the point-name toggle is shared across instances, like showTips.
        /// </summary>
        private static bool showPointName = false;

        /// <summary>
        /// Created only in the constructor that takes a project and task; the drawing methods all
        /// use it without a null check.
        /// </summary>
        private HelixViewport3DExt renderView;

        /// <summary>
        /// Each of these tip properties looks up its localized text every time it is read.
        /// </summary>
        public string ChTips => FormatHelper.GetWord("PlaneAnalysisChTips");


        public string CycTips => FormatHelper.GetWord("PlaneAnalysisCycTips");


        public string SpTips => FormatHelper.GetWord("PlaneAnalysisSpTips");

        /// <summary>
        ///     高度亮点
        /// </summary>
        private Ellipse highLightPoint;

        /// <summary>
        /// Only reads and writes the static flag; changing it redraws nothing.
        /// </summary>
        public bool ShowTip
        {
            get => showTips;
            set => showTips = value;
        }

        public bool ShowPointName
        {
            get => showPointName;
            // Setting the flag redraws at once: DrawPointName removes the current labels and draws
            // them again only when the flag is true.
            set
            {
                showPointName = value;
                DrawPointName();
            }
        }

        /// <summary>
        /// Holds the project, task, computed Planes, alarm levels, main directions and selected
        /// section that the drawing methods read after each BLL call.
        /// </summary>
        public PlaneAnalysisBLL BLL { get; set; } = new PlaneAnalysisBLL();

        /// <summary>
        /// Holds the projection ellipse and the measured-point ellipse for each plane point, plus
        /// the station ellipses from DrawStation; btn_Cal_Click removes and clears them.
        /// </summary>
        private readonly List<Ellipse> points = new List<Ellipse>();

        /// <summary>
        /// Name labels drawn by DrawPointName, removed from the view at the start of each
        /// DrawPointName call.
        /// </summary>
        private readonly List<TextBlock> pointNameTextBlocks = new List<TextBlock>();

        /// <summary>
        /// Line and face visuals from the ground-line, ground-angle and DrawAngleFace drawing;
        /// btn_Cal_Click removes them before a new calculation.
        /// </summary>
        private readonly List<ModelVisual3D> shapes = new List<ModelVisual3D>();

        /// <summary>
        ///     主断面
        /// </summary>
        private readonly List<ModelVisual3D> sections = new List<ModelVisual3D>();

        /// <summary>
        ///     主断面的标签
        /// </summary>
        private readonly List<TextBlock> sectionsTextBlocks = new List<TextBlock>();

        private readonly List<ModelUIElement3D> rectangles = new List<ModelUIElement3D>();
        /// <summary>
        /// Distance arrows, removed from the view at the start of every DrawDisArrow call so colour
        /// or length changes can redraw them.
        /// </summary>
        private readonly List<ModelUIElement3D> planeDisArrows = new List<ModelUIElement3D>();
        /// <summary>
        /// Plane names, ground-line labels and angle text; removed in btn_Cal_Click.
        /// </summary>
        private readonly List<TextBlock> textBlocks = new List<TextBlock>();

        /// <summary>
        /// 字体大小
        /// </summary>
        private double fontSize = 12;

        /// <summary>
        /// 点大小
        /// </summary>
        private double pointSize = 10;

        /// <summary> 箭头长度
        /// </summary>
        private double arrowLenght = 2;
        #endregion


        #region 构造函数

        /// <summary>
        /// The BLL gets the project and task before the UI is built, then the message broadcast is
        /// wired and the viewport is created and added to Grid_Main.
        /// </summary>
        public Frm_PlaneAnalysis(TMOSProject fmosProject, TMOSTask task)
        {
            BLL.SelectProj = fmosProject;
            BLL.Task = task;

            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;

            renderView = new HelixViewport3DExt();
            renderView.SetParmeterAsGisVersion();

            // Vertical gradient: white at the top fading to light cyan at the middle; past the
            // last stop the cyan continues to the bottom.
            var linearGradientBrush = new LinearGradientBrush {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1)
            };
            // Picking a point in the view moves the single yellow highlight there.
            renderView.GetPointEvent += RenderView_GetPointEvent;
            linearGradientBrush.GradientStops.Add(new GradientStop {
                Offset = 0,
                Color = Colors.White
            });
            linearGradientBrush.GradientStops.Add(new GradientStop {
                Offset = .5,
                Color = Color.FromRgb(224, 255, 255)
            });
            renderView.Background = linearGradientBrush;
            Grid_Main.Children.Add(renderView);
        }

        /// <summary>
        /// Only loads the XAML; renderView is not created, so the drawing methods cannot be used
        /// from this constructor.
        /// </summary>
        public Frm_PlaneAnalysis()
        {
            InitializeComponent();
        }

        #endregion
        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            // Shows the broadcast text in the window's message box; the second argument is
            // ignored.
            msgBox.MessageShow(arg1, 10);
        }

        /// <summary>
        /// 三维视图高亮显示临近的点
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void RenderView_GetPointEvent(HelixViewport3DExt arg1, Point3D arg2)
        {
            // The previous highlight is removed first so only one highlight exists at a time.
            if (highLightPoint != null)
            {
                renderView.Remove(highLightPoint);
            }
            highLightPoint = renderView.DrawPoint(arg2, pointSize, Brushes.Yellow);

        }
        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cal_Click(object sender, RoutedEventArgs e)
        {
            //删除之前的渲染
            shapes.ForEach(f => renderView.Remove(f));
            points.ForEach(p => renderView.Remove(p));
            textBlocks.ForEach(t => renderView.Remove(t));
            rectangles.ForEach(t => renderView.Remove(t));

            // The lists are emptied after removal so the next draw does not remove already-gone
            // visuals; rectangles, arrows, names and section lines are removed here or in their
            // own draw methods.
            shapes.Clear();
            points.Clear();
            textBlocks.Clear();


            //计算点到平面的距离和投影坐标
            bool result;
            // The cycle-data radio is checked first, then the Ch-data radio; any other state falls
            // through to the study-point calculation.
            if (rdb_useCycData.IsChecked == true)
                result = BLL.GetPointToPlaneDisBySectionGroup_CycData();
            else if (rdb_useChData.IsChecked == true)
                result = BLL.GetPointToPlaneDisBySectionGroup_ChData();
            else
                result = BLL.GetPointToPlaneDisByStudyPointMill();

            //点位太少，不能计算取消    
            if (BLL.Planes.Count < 1) return;

            //取消没有使用的点后，有平面的点小于1不再往下执行
            if (result == false) return;

            // Drawing runs only after a successful calculation with at least one plane; an early
            // return leaves the view empty of the previous results.
            DrawGrid();

            DrawPointAndProjectionPoint();

            DrawDisArrow();

            DrawPlaneLineOnGround();


            DrawPlaneRectangle();

            DrawPlaneAngleBetweenGround();

            DrawPointName();

            DrawStation();
            // Fits the camera to everything just drawn.
            renderView.ZoomExtents();
        }

        /// <summary>
        /// 绘制地格子
        /// </summary>
        public void DrawGrid()
        {
            // The grid is centred on the mean E/N of the measured points at Z = 0, and each side
            // is three times the largest horizontal distance from that centre. For example, a
            // farthest point 10 units away gives a 30 by 30 grid.
            var coordinateCenter = getCenter();
            var fittingDis = getFittingDis(coordinateCenter);
            renderView.DrawGrid(coordinateCenter, fittingDis * 3, fittingDis * 3, 1);
        }

        /// <summary>
        ///     绘制点和投影点
        /// </summary>
        private void DrawPointAndProjectionPoint()
        {
            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                {
                    // Each plane point gives two dots: its projection on the plane in yellow and
                    // the measured point in blue.
                    var planePoint1 = renderView.DrawPoint(planePoint.PlaneProjection.GetPoint3D(), pointSize, Brushes.Yellow);
                    var point = renderView.DrawPoint(planePoint.PointData.GetPoint3D(), pointSize, Brushes.Blue);
                    points.Add(planePoint1);
                    points.Add(point);
                }
        }

        /// <summary>
        ///     绘制点到平面的方向箭头，以及箭头长度表示大小
        /// </summary>
        private void DrawDisArrow()
        {

            //将到平面的方向的箭头删除重新绘制；
            planeDisArrows.ForEach(f => renderView.Remove(f));
            // Sorted ascending so that, in the colour loop below, the last limit a distance
            // exceeds, which is the highest one, sets the arrow colour.
            var alarmLevels = BLL.PlaneAlarmLevels.OrderBy(c => c.DistanceToPlaneLimit);
            //求出离平面最远的距离，在后面用于求当前这个距离占平面最大距离的百分比； 
            var maxDir = 0.0;
            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                    if (planePoint.Dis > maxDir)
                        maxDir = planePoint.Dis;

            /*
             * 设置箭头长度
             * 设最大距离的时候，箭头长度为2
             * 所以箭头长度与maxDir的比值为  2/maxDir
             * 则比例系数为  arrowLenght/maxDir
             */
            double ratio = arrowLenght / maxDir, minLen = arrowLenght / 3;


            //绘制箭头，箭头短表示差异小，箭头长表示差异大
            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                {
                    //反转的方向
                    var dir = new Coordinate {N = planePoint.PointData.N - planePoint.PlaneProjection.N, E = planePoint.PointData.E - planePoint.PlaneProjection.E, Z = planePoint.PointData.Z - planePoint.PlaneProjection.Z};

                    // Light green is kept when no limit is exceeded. With limits 1 and 3, a
                    // distance of 2 takes the colour of limit 1 and a distance of 4 takes the
                    // colour of limit 3.
                    var color = Color.FromRgb(144, 238, 144);
                    foreach (var alarmLevel in alarmLevels)
                        if (planePoint.Dis > alarmLevel.DistanceToPlaneLimit)
                            color = Color.FromRgb((byte)alarmLevel.Red, (byte)alarmLevel.Green, (byte)alarmLevel.Blue);

                    //箭头的长度根据最远距离的比例进行绘制，即：差异大的长，差异小的短
                    var len = planePoint.Dis * ratio;
                    if (len < minLen) len = minLen;

                    //得到两个点，但是只有一个在箭头的方向
                    var points = VectorTool.GetCoordinatesAlongVector(dir, planePoint.PlaneProjection, len);
                    Coordinate coor; //点的方向与箭头的方向一致
                    coor = (points[0].N - planePoint.PlaneProjection.N) / dir.N > 0 ? points[0] : points[1];

                    // The arrow starts at the projection and has a shaft width of 0.1.
                    var arrow = renderView.DrawArrow(planePoint.PlaneProjection.GetPoint3D(), coor.GetPoint3D(), color, 0.1);
                    // The handler captures planePoint. A click shows the point name and measured
                    // E/N/Z, then the section-converted coordinates if a section is selected, and
                    // then the residual distance.
                    arrow.MouseDown += (s, e) => {
                        txt_PointInfo.Text = FormatHelper.GetFormatString("PointMeasureCoordFormat", (planePoint as ICoordinatePoint).POINT_NAME, planePoint.PointData.E, planePoint.PointData.N, planePoint.PointData.Z);

                        if (BLL.SelectSection != null)
                        {
                            // A new Coordinate built from PointData's values is passed to the
                            // section conversion, so PointData itself is not handed to that call.
                            var co = new Coordinate {N = planePoint.PointData.N, E = planePoint.PointData.E, Z = planePoint.PointData.Z};

                            AngCoordCaculater.CoordinateDealWithSection(co, BLL.SelectSection);

                            var line = FormatHelper.GetFormatString("NaturalizedCoordFormat", co.E, co.N, co.Z);

                            txt_PointInfo.Text += line;
                        }

                        txt_PointInfo.Text += FormatHelper.GetFormatString("ProjectionResidualFormat", planePoint.Dis);
                    };
                    planeDisArrows.Add(arrow);
                }
        }

        /// <summary>
        ///     绘制平面矩形
        /// </summary>
        private void DrawPlaneRectangle()
        {
            foreach (var plane in BLL.Planes)
            {
                // The plane name is drawn in orange at the rectangle centre.
                var t = renderView.DrawText(plane.RectangleCenter.GetPoint3D(), plane.Name, fontSize, Colors.Orange);
                textBlocks.Add(t);

                //绘制透明面板
                var rectangle = renderView.DrawRectangle(plane.NormalVector.GetPoint3D(), plane.RectangleCenter.GetPoint3D(), (plane.LongEdgePoint1 - plane.LongEdgePoint2).GetPoint3D(), (plane.DiagonalPoint1 - plane.DiagonalPoint2).GetLenght(), new SolidColorBrush(Color.FromRgb(144, 238, 144)) {
                    Opacity = 0.8});
                rectangles.Add(rectangle);
            }
        }

        private void DrawPlaneLineOnGround()
        {
            // Every ground trace is drawn at Z = 0.
            var z = 0;
            foreach (var plane in BLL.Planes)
            {
                var diag = (plane.DiagonalPoint1 - plane.DiagonalPoint2).GetLenght();
                //获取平面与地面的线
                VectorTool.GetLineOfPlaneOnXYPlane(plane.Parmeter, out var k, out var b);
                var minE = plane.PlanePoints.Select(c => c.PointData.E).Min() - diag / 5;
                var maxE = plane.PlanePoints.Select(c => c.PointData.E).Max() + diag / 5;
                Point3D point1 = new Point3D {Z = z, X = maxE, Y = k * maxE + b}, point2 = new Point3D {Z = z, X = minE, Y = k * minE + b};
                var shape = renderView.DrawLines(new[] {point1, point2}, Colors.Blue);
                shapes.Add(shape);
                // The label sits at the minE end of the trace.
                var t = renderView.DrawText(point2, plane.Name+ FormatHelper.GetWord("GroundCrossingLine"), fontSize, Colors.Blue);
                textBlocks.Add(t);
            }
        }

        private void DrawPointName()
        {
            // Old labels are always removed first, so turning names off or changing the font
            // leaves no stale text.
            pointNameTextBlocks.ForEach(t => renderView.Remove(t));
            if (!ShowPointName) return;

            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                {
                    var p = planePoint.PointData.GetPoint3D();
                    p.Z += .2; //测站点在平面之下，所以增加Z方便观察
                    pointNameTextBlocks.Add(renderView.DrawText(p, (planePoint as ICoordinatePoint).POINT_NAME, fontSize, Brushes.Red));
                }

            // Main-direction (station) points are labelled the same way as plane points.
            foreach (var mainDir in BLL.MainDirs)
            {
                var p = mainDir.GetPoint3D();
                p.Z += .2; //测站点在平面之下，所以增加Z方便观察
                pointNameTextBlocks.Add(renderView.DrawText(p, mainDir.POINT_NAME, fontSize, Brushes.Red));
            }
        }

        /// <summary>
        /// 绘制测站
        /// </summary>
        private void DrawStation()
        {
            // Station dots go into points so the next calculation removes them.
            foreach (var mainDir in BLL.MainDirs)
            {
                points.Add(renderView.DrawPoint(mainDir.GetPoint3D(), pointSize, Brushes.Yellow));
            }
        }

        /// <summary>
        ///     绘制平面和地面夹角
        /// </summary>
        private void DrawPlaneAngleBetweenGround()
        {
            Coordinate ground1, ground2, ground3, plane1;
            foreach (var plane in BLL.Planes)
            {
                //获取平面对角线长度
                var diag = (plane.DiagonalPoint1 - plane.DiagonalPoint2).GetLenght();

                // Gives three ground coordinates; the two lines from ground1 to ground2 and to
                // ground3 form the ground reference.
                PlaneEx.GetGroundVector(plane, out ground1, out ground2, out ground3);

                /*  得到地面的三个点 ground 1,2,3*/
                var shape1 = renderView.DrawLines(new[] {ground1.GetPoint3D(), ground2.GetPoint3D()}, Colors.Blue);
                var shape2 = renderView.DrawLines(new[] {ground1.GetPoint3D(), ground3.GetPoint3D()}, Colors.Blue);
                shapes.Add(shape1);
                shapes.Add(shape2);

                // Gives a point on the plane reached from ground1 using the direction ground2 −
                // ground3; the line from ground1 to it is the plane leg of the angle.
                PlaneEx.GetVectorOnPlane(plane, ground2 - ground3, ground1, out plane1);
                var shape3 = renderView.DrawLines(new[] {ground1.GetPoint3D(), plane1.GetPoint3D()}, Colors.Blue);
                /*  得到了平面上的一个点 plane 1*/
                shapes.Add(shape3);

                //绘制夹角
                RenderTool.DrawIncludeAngle(this, ground1, ground2, plane1, diag / 10);
                RenderTool.DrawIncludeAngle(this, ground1, ground3, plane1, diag / 10);
            }
        }

        /// <summary>
        /// Public drawing entry point whose face is tracked in shapes.
        /// </summary>
        public void DrawAngleFace(IEnumerable<ICoordinate> point3Ds, Color brush)
        {
            var shape = renderView.DrawFace(point3Ds.Select(t => t.GetPoint3D()), new SolidColorBrush(brush));
            shapes.Add(shape);
        }

        /// <summary>
        /// Public drawing entry point whose label is tracked in textBlocks and uses the current
        /// fontSize.
        /// </summary>
        public void DrawAngleText(Point3D point3D, string text, Color brush)
        {
            var tBlock = renderView.DrawText(point3D, text, fontSize, new SolidColorBrush(brush));
            textBlocks.Add(tBlock);
        }

        private void mi_setArrowColor_Click(object sender, RoutedEventArgs e)
        {
            // After the colour-level dialog closes, the arrows are redrawn so the new levels
            // apply.
            new Frm_PointToPlaneDisColorLevel(BLL).ShowDialog();
            DrawDisArrow();
        }

        private void mi_lenght_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's header text is the new length at the largest distance; a header of
            // "3" makes the farthest arrow 3 units long.
            arrowLenght = Convert.ToDouble((sender as MenuItem).Header);
            DrawDisArrow();
        }


        /// <summary>  
        /// 输出数据到Excel
        /// </summary> 
        private void mi_OutputExcel_Click(object sender, RoutedEventArgs e)
        {

            // Nothing is exported until a calculation has produced planes.
            if (BLL.Planes.Count < 1) return;
            var save = new System.Windows.Forms.SaveFileDialog {Filter = "Excel|*.xlsx"};

            // The export runs only when the user confirms a file name.
            if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            BLL.OutputExcel(save.FileName);
        }

        private int calMehtod
        {
            // Maps the radio buttons to 0 for study point, 1 for Ch data and 2 for cycle data,
            // with 0 when none is checked; unlike btn_Cal_Click, study point is tested first.
            get => rdb_useStudyPoint.IsChecked.Value ? 0 : rdb_useChData.IsChecked.Value ? 1 : rdb_useCycData.IsChecked.Value ? 2 : 0;
        }

        /// <summary>
        ///     获取中心
        /// </summary>
        /// <returns></returns>
        private Point3D getCenter()
        {
            // Averages E and N over every plane point and leaves Z at 0. Points at (E 0, N 0) and
            // (E 4, N 2) give X 2, Y 1.
            var sumN = 0.0;
            var sumE = 0.0;
            var count = 0;
            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                {
                    sumN += planePoint.PointData.N;
                    sumE += planePoint.PointData.E;
                    count++;
                }

            return new Point3D {X = sumE / count, Y = sumN / count};
        }

        /// <summary>
        ///     获取到中心点的距离
        /// </summary>
        /// <param name="coordinateCenter"></param>
        /// <returns></returns>
        private double getFittingDis(Point3D coordinateCenter)
        {
            // Starts at double.MinValue so the first distance always replaces it; with no points
            // that value is returned. For centre (2, 1) and point (4, 2) the distance is √5 ≈
            // 2.236.
            var fittingDis = double.MinValue;
            foreach (var plane in BLL.Planes)
                foreach (var planePoint in plane.PlanePoints)
                {
                    var dn = planePoint.PointData.N - coordinateCenter.Y;
                    var de = planePoint.PointData.E - coordinateCenter.X;
                    var dis = Math.Sqrt(dn * dn + de * de);
                    if (dis > fittingDis) fittingDis = dis;
                }

            return fittingDis;
        }

        /// <summary>
        /// 选择断面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mi_setSection_Click(object sender, RoutedEventArgs e)
        {
            // The section is drawn and its angle computed only when the dialog returns true and a
            // section was actually chosen.
            if (new Frm_SelectSection(BLL).ShowDialog() == true&&BLL.SelectSection!=null)
            {
                DrawSection();


                BLL.CalAngleBetweenSectionAndProjectLine();
            }
        }

        /// <summary>
        ///  绘制断面
        /// </summary>
        private void DrawSection()
        {

            // Earlier section lines and labels are removed before the new ones are drawn.
            sections.ForEach(f => renderView.Remove(f));
            sectionsTextBlocks.ForEach(f => renderView.Remove(f));

            // Section ends are placed on the ground plane at Z = 0.
            var start = new Coordinate { E = BLL.SelectSection.BeginE, N = BLL.SelectSection.BeginN, Z = 0 };
            var end = new Coordinate { E = BLL.SelectSection.EndE, N = BLL.SelectSection.EndN, Z = 0 };

            var center = getCenter();
            var fittingDis = getFittingDis(center);

            //获取超出边界一点的线
            var end1 = VectorTool.GetCoordinateAlongVector(end - start, start, fittingDis * 2);
            var start1 = VectorTool.GetCoordinateAlongVector(start - end, start, fittingDis * 2);


            // The section's x-axis direction gives a second red axis through start, extended the
            // same way.
            var xCoord = BLL.SelectSection.GetCoordinateOfXAxis();  //获取断面的x坐标

            var xcoord1 = VectorTool.GetCoordinateAlongVector(xCoord - start, start, fittingDis * 2);
            var xcoord2 = VectorTool.GetCoordinateAlongVector(start - xCoord, start, fittingDis * 2);



            var shape1 = renderView.DrawLines(new[] {start1.GetPoint3D(), end1.GetPoint3D()}, Colors.Red);
            sections.Add(shape1);

            shape1 = renderView.DrawLines(new[] {xcoord2.GetPoint3D(), xcoord1.GetPoint3D()}, Colors.Red);
            sections.Add(shape1);


            // Labels are nudged 0.2 in X and Y from the axis ends and drawn 1.5 times larger, with
            // Y(N)' on the section line and X(E)' on the x-axis.
            var p = xcoord1.GetPoint3D();
            p.X += .2;
            p.Y += .2;

            var p2 = end1.GetPoint3D();
            p2.X += .2;
            p2.Y += .2;

            sectionsTextBlocks.Add(renderView.DrawText(p2, "Y(N)'", fontSize * 1.5, Colors.Red));
            sectionsTextBlocks.Add(renderView.DrawText(p, "X(E)'", fontSize * 1.5, Colors.Red));
        }

        private void rdb_Checked(object sender, RoutedEventArgs e)
        {
            // The IsLoaded check avoids a message when a radio is checked while the XAML loads;
            // otherwise the radio's tooltip is shown.
            if (IsLoaded)
                msgBox.MessageShow((sender as Control).ToolTip.ToString(), 10);
        }

        private void mi_setMainDir_Click(object sender, RoutedEventArgs e)
        {
            // The direction sign is set only when the dialog returns true and a section is already
            // selected.
            if (new Frm_SelectMainDir(BLL).ShowDialog() == true && BLL.SelectSection != null)
            {
                BLL.SetDirPosOrNevSign();
            }
        }

        private void mi_fontSize_Click(object sender, RoutedEventArgs e)
        {
            // The new size affects point names at once; other labels take it only when they are
            // next drawn.
            fontSize = Convert.ToDouble((sender as MenuItem).Header);
            DrawPointName();
        }
    }
}
