/*
 * Hosts a WPF window that shows survey study points in a 3D view and runs fitting and analysis
 * tools over them. The two-argument constructor creates a ThreeDAnalysisBLL for the project and
 * places a HelixRender into gd_3dView. It then wires BLL events and collections to that renderer,
 * so arrows, highlights and removed support lines follow the BLL state. Many menu handlers either
 * draw straight from BLL.SelectDisplayStudyPoints or start an I3DCommand through ExecuteCommand,
 * which cancels the running command first; commands call back into the public drawing, picking and
 * select-mode members. Analysis handlers run a BLL computation once and store the same call in
 * BLL.OnCycSelected, and the task data itself is loaded on the Loaded event.
 */
using HelixToolkit.Wpf;

using MyUiLibrary;
using QuariLor;
using QuariLor.Geometry;
using QuariLor.SurfaceFitting;

using AlveTix.OtherModel;


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TMOS;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuariLor.TIN;
using Point3D = System.Windows.Media.Media3D.Point3D;
namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_Main.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Main : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Business object that owns the sections, display list, convergences and cycle data used
        /// by every handler; it is created only by the two-argument constructor.
        /// </summary>
        public ThreeDAnalysisBLL BLL { get; set; }

        /// <summary>
        /// The 3D renderer every drawing call goes through; the two-argument constructor assigns it
        /// a HelixRender instance.
        /// </summary>
        public IRenderView renderView { get; private set; }

        /// <summary>
        /// Task passed to the constructor and held until TS_Loaded hands it to BLL.SetTask.
        /// </summary>
        private TMOSTask Task = null;
        public Frm_Main()
        {
            // This constructor only builds the XAML and sets the render mode, without creating BLL
            // or renderView.
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public Frm_Main(TMOSProject project, TMOSTask task)
        {
            // BLL is created and given its project before InitializeComponent, so XAML bindings
            // find it already set.
            this.BLL = new ThreeDAnalysisBLL();
            BLL.SelectProj = project;
            this.Task = task;
            this.InitializeComponent();
            HelixRender helixRenderView = new HelixRender();

            renderView = helixRenderView;

            // Picked 3D points from the renderer are forwarded to GetPointCallBack by
            // RenderView_GetPointEvent.
            renderView.GetPointEvent += RenderView_GetPointEvent;
            this.gd_3dView.Children.Add(helixRenderView);
            // Renderer hint messages are shown in the tip text block.
            helixRenderView.OnTips = msg =>
            {
                this.txt_tip.Text = msg;
            };

            // Existing sections get their zoom menu entries in name order; sections added later
            // are appended at the end by the handler below, not sorted.
            foreach (var s in BLL.Sections.OrderBy(t => t.Name))
            {
                AddSetionMenuItem(s);
            }

            // Keeps the zoom menu in step with BLL.Sections: an Add event adds an entry for the
            // first new item only.
            BLL.Sections.CollectionChanged += (s, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    AddSetionMenuItem(e.NewItems[0] as ThreeDPointGroup);
                }
                else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    // The menu entry whose Tag is the removed group is taken out of mi_zoomToSection.
                    var oldMi = mi_zoomToSection.Items.OfType<MenuItem>().FirstOrDefault(m => m.Tag == e.OldItems[0]);
                    // No entry is found when the removed group never got one; the lookup then
                    // returns null and nothing is removed.
                    if (oldMi != null)
                        mi_zoomToSection.Items.Remove(oldMi);
                }

            };
            // Selection changes on the BLL drive highlighting in the view, see
            // BLL_PropertyChanged.
            BLL.PropertyChanged += BLL_PropertyChanged;


            // A full arrow refresh also copies BLL.MaxVerLenght into the renderer's arrow length
            // limit, replacing any value picked from the arrow length menu.
            BLL.VectorsUpdated += v =>
            {
                renderView.UpdateArrows(v);
                renderView.MaxArrowLenght = BLL.MaxVerLenght;
            };

            // A single changed vector is redrawn as a one-element array, so the other arrows stay
            // as they are.
            BLL.VectorUpdated += v =>
            {
                renderView.UpdateArrows(new CoordinateVector[] { v });
            };
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            // Removing a 3D section or a convergence from the BLL also removes its support line
            // from the view; additions are drawn elsewhere by explicit calls.
            BLL.SectionThreeDs.CollectionChanged += (ss, ee) =>
            {
                if (ee.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    renderView.RemoveSupportLine(ee.OldItems[0] as SectionThreeD);
                }
            };
            BLL.Convergences.CollectionChanged += (ss, ee) =>
            {
                if (ee.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    renderView.RemoveSupportLine(ee.OldItems[0] as ConvergenceMate);
                }
            };

        }
        /// <summary>
        /// Adds a zoom menu entry for a point group whose header is the group name plus up to five
        /// member point names. Example: with seven members named A to G the header is "Name
        /// A,B,C,D,E ..."; with three it is "Name  A,B,C". The entry's Tag is the group itself,
        /// which the Remove handler in the constructor matches by reference.
        /// </summary>
        private void AddSetionMenuItem(ThreeDPointGroup s)
        {
            string spRemark = s.PointMembers.Count <= 5 ? string.Join(",", s.PointMembers.Select(sp => sp.POINT_NAME)) : string.Join(",", s.PointMembers.ToList().GetRange(0, 5).Select(sp => sp.POINT_NAME)) + " ...";
            MenuItem mi = new MenuItem { Header = s.Name + "  " + spRemark, Tag = s };
            // Clicking the entry zooms the renderer to the group.
            mi.Click += (ss, ee) =>
            {
                renderView.Zoom(s);
            };
            // The header is rebuilt with the same five-name rule whenever the group's members
            // change, so it stays current after groups are edited.
            s.PointMembers.CollectionChanged += (ss, e) =>
            {
                string spRemark2 = s.PointMembers.Count <= 5 ? string.Join(",", s.PointMembers.Select(sp => sp.POINT_NAME)) : string.Join(",", s.PointMembers.ToList().GetRange(0, 5).Select(sp => sp.POINT_NAME)) + " ...";

                mi.Header = s.Name + "  " + spRemark2;

            };
            mi_zoomToSection.Items.Add(mi);
        }

        /// <summary>
        /// Every BLL broadcast is shown for 10 in the message box; the second argument is ignored.
        /// </summary>
        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            msg_box.MessageShow(arg1, 10);
        }

        /// <summary>
        /// Selecting a 3D section or a convergence first replaces the running command with a
        /// NoneCommand, which cancels it through ExecuteCommand, and then highlights the selected
        /// item's line.
        /// </summary>
        private void BLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(BLL.SelectedSectionThreeD):
                    ExecuteCommand(new NoneCommand(this));
                    renderView.HighLineSectionThreeD(BLL.SelectedSectionThreeD);
                    break;
                case nameof(BLL.SelectedConvergence):
                    ExecuteCommand(new NoneCommand(this));
                    renderView.HighLineConvergenceLine(BLL.SelectedConvergence);
                    break;
            }
        }
        

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Receives each point the renderer reports through GetPointEvent; commands that pick
        /// points are expected to set it.
        /// </summary>
        public Action<System.Windows.Media.Media3D.Point3D> GetPointCallBack { get; set; }


        public void MessageShow(string msg)
        {
            msg_box.MessageShow(msg, 10);
        }

        public void SetCursor(Cursor cursor)
        {
            renderView.SetCursor(this.Cursor);
        }

        private void RenderView_GetPointEvent(IRenderView arg1, double[] arg2)
        {
            // The renderer supplies coordinates as an array read as x, y, z, so it must hold at
            // least three values.
            GetPointCallBack?.Invoke(new Point3D(arg2[0], arg2[1], arg2[2]));
        }

        /// <summary>
        /// Returns the displayed study point closest to the picked point, but only among points
        /// nearer than renderView.matchRange; null when none qualifies. The pick's X, Y, Z become
        /// E, N, Z. Example: with matchRange 0.5 and distances 0.3, 0.2 and 0.7, the point at 0.2
        /// is returned; with only 0.7 the result is null.
        /// </summary>
        public StudyPoint GetNearestStudyPoints(Point3D pickedPoint)
        {
            StudyPoint nearest = null;
            Coordinate pick = new Coordinate { E = pickedPoint.X, N = pickedPoint.Y, Z = pickedPoint.Z };
            double minDistance = double.MaxValue;
            foreach (var point in this.BLL.SelectDisplayStudyPoints)
            {
                double distance = (pick - point).GetLenght();
                if (distance < renderView.matchRange && distance < minDistance)
                {
                    nearest = point;
                    minDistance = distance;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Shared brushes so all ellipse drawings use the same colours for long-axis and short-axis
        /// points and labels.
        /// </summary>
        public static Brush EllipseLongAxisBrush { get; } = Brushes.Red;

        public static Brush EllipseShortAxisBrush { get; } = Brushes.Blue;
        /// <summary>
        /// A null shape is ignored, so callers can pass a shape handle that was never created.
        /// </summary>
        public void Remove(object shape)
        {
            if (shape != null)
                renderView.Remove(shape);
        }


        /// <summary>
        /// The menu item's header text is parsed as an integer arrow length, such as "50" giving
        /// 50; text that is not a number makes Convert throw. Arrows are redrawn afterwards so the
        /// new limit shows at once.
        /// </summary>
        private void mi_ArrowLenght_Click(object sender, RoutedEventArgs e)
        {
            renderView.MaxArrowLenght = Convert.ToInt32((sender as MenuItem).Header);
            renderView.UpdateArrows();
        }

        /// <summary>
        /// Escape or Cancel only cancels the current command; currentCommand keeps its reference
        /// until ExecuteCommand replaces it.
        /// </summary>
        private void TS_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Cancel || e.Key == Key.Escape)
            {
                if (currentCommand != null)
                {
                    currentCommand.Cancel();
                }
            }
        }

        private void num_Cyc_ValueChanged(object arg1, double arg2)
        {
        }

        /// <summary>
        /// BLL.SetTask is awaited, so Ver and SetPointsDisplay run after the task data is loaded.
        /// </summary>
        private async void TS_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike Mi_ThisVer_Click, loading does not set BLL.OnCycSelected, so only the initial
            // Ver(false) result is shown until a vector menu item is used.
            await BLL.SetTask(Task);
            this.BLL.Ver(false);
            renderView.SetPointsDisplay(this.BLL.SelectDisplayStudyPoints);
        }

        private async void SetTask()
        {
            await BLL.SetTask(Task);

        }

        private void TS_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The header text is parsed as a double and becomes the pick radius used by
        /// GetNearestStudyPoints; a non-numeric header makes Convert throw.
        /// </summary>
        private void mi_MatchRane_Click(object sender, RoutedEventArgs e)
        {
            renderView.matchRange = Convert.ToDouble((sender as MenuItem).Header);
        }

        private void mi_ZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            renderView.ZoomExtents();
        }


        /// <summary>
        /// Clears support shapes and arrows in the renderer only; the BLL collections they came
        /// from are left unchanged.
        /// </summary>
        private void Mi_clearAll_Click(object sender, RoutedEventArgs e)
        {
            renderView.ClearSupportShape();
            renderView.RemoveArrows();
        }

        /// <summary>
        /// 执行指令
        /// </summary>
        /// <param name="cmd"></param>
        public void ExecuteCommand(I3DCommand cmd)
        {
            // The previous command is cancelled before the new one starts, so at most one command
            // holds the view's mouse handling at a time.
            if (currentCommand != null)
            {
                currentCommand.Cancel();
            }

            currentCommand = cmd;
            currentCommand.Do();
        }
        /// <summary>
        /// 当前指令
        /// </summary>
        I3DCommand currentCommand;

        /// <summary>
        /// Starts the command that picks a circle centre in the view; it replaces whatever command
        /// was running.
        /// </summary>
        private void Mi_pickUpCircle_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommand(new AddCircleCenterCommand(this));
        }

        /// <summary>
        /// 添加网格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mi_DisplayGrid_Click(object sender, RoutedEventArgs e)
        {
            // Any earlier grid is removed first so repeated clicks do not stack grids; the new
            // grid spans the displayed study points converted to 3D points.
            this.renderView.RemoveGrid();
            this.renderView.DrawGrid(BLL.SelectDisplayStudyPoints.Select(s => VELVIVIK.Page.ConvertTool.GetPoint3D(s)));

        }

        private void Mi_pickUpEllipse_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommand(new AddEllipseCommand(this));
        }

        private void Mi_addOtherSps_Click(object sender, RoutedEventArgs e)
        {
            // Adds the study points without measurements to the display list and redraws the
            // points from it.
            this.BLL.AddUnMeasureSpsToDisplayList();
            renderView.SetPointsDisplay(this.BLL.SelectDisplayStudyPoints);

            // Select mode is turned on with the new display list before ZoomExtents and turned off
            // right after, so the zoom runs while that list is in select mode.
            this.UseSelectMode();
            renderView.ZoomExtents();
            this.ExitSelectMode();

        }

        private void Mi_FitEllipse2DBySectionGroup_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommand(new AddEllipses2DBySections(this));
        }

        /// <summary>
        /// Opens the section selection dialog and then limits the display list to points of the
        /// chosen sections. Only an explicit false from ShowDialog stops here; a null result
        /// continues.
        /// </summary>
        private void Mi_onlyShowSelectSections_Click(object sender, RoutedEventArgs e)
        {
            Frm_SelectionSection frmSelSec = new Frm_SelectionSection(this.BLL);
            if (frmSelSec.ShowDialog() == false)
            {
                return;
            }
            this.BLL.SetDisplayListBySections();

            // Both the point display and the arrow visibility are refreshed from the new list so
            // arrows of hidden points are hidden too.
            renderView.SetPointsDisplay(this.BLL.SelectDisplayStudyPoints);
            renderView.UpdateArrowVisibility(this.BLL.SelectDisplayStudyPoints);
        }

        private void Mi_PointsOnGound_Click(object sender, RoutedEventArgs e)
        {
            // Draws each displayed point through DrawPointOnGround, one call per point.
            foreach (var point in this.BLL.SelectDisplayStudyPoints)
            {
                renderView.DrawPointOnGround(point);
            }
        }

        private void mi_GroupSetting_Click(object sender, RoutedEventArgs e)
        {
            SetGroup();
        }

        /// <summary>
        /// Shows the group dialog; picking on the map closes it and runs a point-pick command. When
        /// picking finishes, the points are added to the group and SetGroup runs again, so the user
        /// returns to a fresh dialog and the cycle can repeat.
        /// </summary>
        private void SetGroup()
        {
            Frm_Group frm = new Frm_Group(BLL);
            frm.Topmost = true;

            frm.OnPickUpOnMapCallBack = () =>
            {
                frm.Close();
                PickUpPointsCommand cmd = new PickUpPointsCommand(this);
                cmd.FinishPickPoint = (ps) =>
                {
                    BLL.AddGroupMember(ps);

                    SetGroup();
                };
                ExecuteCommand(cmd);
            };

            frm.Show();
        }



        /// <summary>
        /// 拟合所有截面
        /// </summary>
        public void FitAllSection(bool useCycData, FitType? fitType = null)
        {
            // Fits each section with the fit type set on it; when fitType is given, sections of
            // other types are skipped. Coordinates come from the members' study points, or from
            // BLL.CycData when useCycData is true. Failed fits draw nothing.
            foreach (var section in this.BLL.Sections)
            {
                if (fitType.HasValue && section.FitType != fitType.Value)
                {
                    continue;
                }
                List<Coordinate> coordinates = new List<Coordinate>();
                foreach (var m in section.PointMembers)
                {
                    Coordinate coord = new Coordinate { N = m.StudyPoint.N, E = m.StudyPoint.E, Z = m.StudyPoint.Z };
                    // With cycle data, the first row whose PointId parses as an int equal to the
                    // member's PointId replaces N, E and Z. Rows whose PointId does not parse are
                    // skipped, and a member without a matching row keeps its study point
                    // coordinates.
                    if (useCycData)
                        for (int i = 0; i < BLL.CycData.Rows.Count; i++)
                        {
                            if (int.TryParse(BLL.CycData.Rows[i]["PointId"].ToString(), out int pid) && pid == m.PointId)
                            {
                                double n = Convert.ToDouble(BLL.CycData.Rows[i]["N"]);
                                double e = Convert.ToDouble(BLL.CycData.Rows[i]["E"]);
                                double z = Convert.ToDouble(BLL.CycData.Rows[i]["Z"]);

                                coord.N = n;
                                coord.E = e;
                                coord.Z = z;

                                break;
                            }
                        }
                    coordinates.Add(coord);
                }
                // Each fit type goes to its own fit method; any other type draws nothing. The
                // circle fit's return value is not used here.
                switch (section.FitType)
                {
                    case FitType.Plane:
                        fitPlane(coordinates, section.Name);
                        break;
                    case FitType.Line:
                        fitLine(coordinates);
                        break;
                    case FitType.Ellipse:
                        fitEllipse(coordinates);
                        break;
                    case FitType.Tunnel:
                        fitTunnel(coordinates);
                        break;
                    case FitType.Circle:
                        fitCircle(coordinates);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Fits a plane to the coordinates and draws it; when CalPlane reports failure nothing is
        /// drawn. sectionName is not used by the fit.
        /// </summary>
        private void fitPlane(List<Coordinate> coordinates, string sectionName)
        {
            QuariLor.SurfaceFitting.Plane plane = new QuariLor.SurfaceFitting.Plane();
            plane.PlanePoints.AddRange(coordinates.Select(t => new PlanePoint { PointData = t }));
            CommonExecuteResult ret = QuariLor.SurfaceFitting.Plane.CalPlane(plane, 0);
            if (!ret.IsSuccess)
            {
            }
            else
                renderView.DrawPlane(plane);
        }
        private void fitLine(List<Coordinate> coordinates)
        {
            // The fit takes separate arrays in E, N, Z order, built from the same list so index i
            // in each refers to the same point.
            var lineRes = QuariLor.SurfaceFitting.LineFitting.GetLine(coordinates.Select(s => s.E).ToArray(), coordinates.Select(s => s.N).ToArray(), coordinates.Select(s => s.Z).ToArray());
            if (!lineRes.IsSuccess)
            {
                return;
            }
            FitLineResult line = lineRes;
            renderView.DrawLine(line);
        }
        private void fitEllipse(List<Coordinate> coordinates)
        {
            // Fits a 3D ellipse with simulated outline points and a fitted plane, and draws it
            // only on success.
            CommonExecuteResult<Ellipse3D> ellipseRet = QuariLor.EllipseTool.GetEllipse3D(coordinates, needSimulatePoint: true, needCalPlane: true);
            if (!ellipseRet.IsSuccess)
                return;

            renderView.DrawEllipse(ellipseRet.Content);

        }
        /// <summary>
        /// Fits a 3D circle and draws it as a tunnel segment with the circle's radius, using the
        /// first two coordinates from GetCoordinatesAlongVector on the circle normal through its
        /// centre as the segment ends. Returns null when the fit fails.
        /// </summary>
        private QuariLor.Circle3D fitCircle(List<Coordinate> coordinates)
        {
            CommonExecuteResult<Circle3D> circleRet = QuariLor.EllipseTool.GetCircle3D(coordinates.ToList<ICoordinate>());
            if (!circleRet.IsSuccess)
                return null;
            double radius = circleRet.Content.Radius;
            Coordinate[] seqCoords = VectorTool.GetCoordinatesAlongVector(circleRet.Content.NormalVector, circleRet.Content.Center, 0.5);

            renderView.DrawTunnel(seqCoords[0], seqCoords[1], radius);
            return circleRet.Content;
        }
        /// <summary>
        /// Fits a tunnel to the coordinates through the BLL and draws its axis segment CoordP1 to
        /// CoordP2 with the fitted radius. The centre on the axis is marked with a yellow point.
        /// </summary>
        private void fitTunnel(List<Coordinate> coordinates)
        {
            CommonExecuteResult<TunnelD> ret = BLL.GetTunnel(coordinates.ToList<QuariLor.ICoordinate>());
            if (!ret.IsSuccess)
            {
                return;
            }
            TunnelD tunnel = ret.Content;
            var p1 = tunnel.CoordP1;
            var p2 = tunnel.CoordP2;
            var centerOnAxis = tunnel.Center;

            renderView.DrawTunnel(p1, p2, tunnel.Radius);

            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(centerOnAxis), Brushes.Yellow);

            // For each input point, a yellow line runs from its projection onto the axis line p1
            // to p2 to the point itself, showing each point's offset from the axis.
            foreach (var p in coordinates)
            {
                Coordinate rightPoint = VectorTool.GetPointOnVectorProjection(p, p1, p2);
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(rightPoint), VELVIVIK.Page.ConvertTool.GetPoint3D(p), Colors.Yellow);

            }
        }

        /// <summary>
        /// Runs Ver(false) now and stores the same call in OnCycSelected, replacing any handler set
        /// by another menu item.
        /// </summary>
        private void Mi_ThisVer_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.Ver(false);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.Ver(false);
            };
        }

        /// <summary>
        /// Same as Mi_ThisVer_Click but with Ver(true); the stored handler repeats the true
        /// variant.
        /// </summary>
        private void Mi_AcVer_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.Ver(true);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.Ver(true);
            };
        }

        /// <summary>
        /// Lets the user pick points, fits a plane to them with CalPlane, and draws its rectangle
        /// in red as the closed loop corner 1 to 2 to 3 to 4 to 1. A failed plane fit draws
        /// nothing.
        /// </summary>
        private void mi_minRectangle_Click(object sender, RoutedEventArgs e)
        {
            PickupRandomPointsCommand cmd = new PickupRandomPointsCommand(this);
            cmd.FinishPickPoint = (ps) =>
            {
                // Picked X, Y, Z map to E, N, Z, the same mapping used by GetNearestStudyPoints.
                var planeRes = (QuariLor.SurfaceFitting.Plane.CalPlane(ps.Select(t => new QuariLor.Coordinate() { E = t.X, N = t.Y, Z = t.Z }), 0));
                if (!planeRes.IsSuccess)
                {
                    return;
                }
                var plane = planeRes.Content;
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint1), VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint2), Colors.Red);
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint2), VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint3), Colors.Red);
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint3), VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint4), Colors.Red);
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint4), VELVIVIK.Page.ConvertTool.GetPoint3D(plane.CornerPoint1), Colors.Red);
                // The normal vector is drawn from the rectangle centre with a length one tenth of
                // the long edge; for a long edge of 20 the arrow is 2 long.
                RenderTool.DrawNormalVector(renderView, plane.NormalVector, plane.RectangleCenter, (plane.LongEdgePoint1 - plane.LongEdgePoint2).GetLenght() / 10);
            };
            ExecuteCommand(cmd);

        }
        /// <summary>
        /// 拟合所有截面
        /// </summary>
        private void Mi_Fitting_Click(object sender, RoutedEventArgs e)
        {
            // Uses study point coordinates rather than cycle data, then zooms to show all that was
            // drawn.
            FitAllSection(false);
            this.renderView.ZoomExtents();
        }

        private void Mi_EllipseAnaly_Click(object sender, RoutedEventArgs e)
        {
            // Here ShowDialog must return true; false or null both stop before the ellipse command
            // starts.
            Frm_SelectionSection frmSelSec = new Frm_SelectionSection(this.BLL);
            if (frmSelSec.ShowDialog() != true)
            {
                return;
            }
            this.ExecuteCommand(new AddEllipses3DBySections(this));
        }

        private void Mi_ThisCenterConvThis_Click(object sender, RoutedEventArgs e)
        {
            // Old support shapes are cleared and only tunnel sections are fitted, so the view
            // holds the fitted tunnels before TunnelCenterProj(false) runs. The same projection
            // call is then stored in OnCycSelected.
            this.renderView.ClearSupportShape();
            FitAllSection(false, FitType.Tunnel);

            this.BLL.TunnelCenterProj(false);

            this.BLL.OnCycSelected = () =>
            {
                this.BLL.TunnelCenterProj(false);
            };
        }

        /// <summary>
        /// 计算各期隧道轴线偏移量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mi_AcCenterConvThis_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as Mi_ThisCenterConvThis_Click with TunnelCenterProj(true), also
            // stored for OnCycSelected.
            this.renderView.ClearSupportShape();

            FitAllSection(false, FitType.Tunnel);

            this.BLL.TunnelCenterProj(true);

            this.BLL.OnCycSelected = () =>
            {
                this.BLL.TunnelCenterProj(true);
            };
        }

        private void Mi_ThisSpaceConv_Click(object sender, RoutedEventArgs e)
        {

            // Support lines are filtered through RmoveSupportLinesWhereIsNot with ConvergenceMate
            // before all convergence lines are drawn again, then SpaceConvergence(false) runs and
            // is stored in OnCycSelected.
            this.renderView.RmoveSupportLinesWhereIsNot<ConvergenceMate>();
            this.DrawConvergenceLinesLine();
            this.BLL.SpaceConvergence(false);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.SpaceConvergence(false);
            };
        }

        private void Mi_AcSpaceConv_Click(object sender, RoutedEventArgs e)
        {
            // Same as Mi_ThisSpaceConv_Click with SpaceConvergence(true).
            this.renderView.RmoveSupportLinesWhereIsNot<ConvergenceMate>();
            this.DrawConvergenceLinesLine();
            this.BLL.SpaceConvergence(true);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.SpaceConvergence(true);
            };
        }

        private void Mi_ThisFreeProj_Click(object sender, RoutedEventArgs e)
        {
            // Draws every 3D projection line, runs AnyProject(false), and stores that call in
            // OnCycSelected.
            this.DrawThreedDProjectionLine();
            this.BLL.AnyProject(false);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.AnyProject(false);
            };
        }

        private void Mi_AcFreeProj_Click(object sender, RoutedEventArgs e)
        {
            // Same as Mi_ThisFreeProj_Click with AnyProject(true).
            this.DrawThreedDProjectionLine();
            this.BLL.AnyProject(true);
            this.BLL.OnCycSelected = () =>
            {
                this.BLL.AnyProject(true);
            };
        }

        private void Mi_ProjectSetting_Click(object sender, RoutedEventArgs e)
        {
            // Existing projection lines are drawn first so the user sees them while the dialog is
            // open.
            DrawThreedDProjectionLine();

            SetProject();
        }

        /// <summary>
        /// Shows the projection dialog, which closes itself before either pick action. Adding a
        /// line goes through AddProjectLine; adding points runs AddPointToProjectLineCommand.
        /// Cancelling that command calls SetProject again, so the user lands back in a new dialog.
        /// </summary>
        private void SetProject()
        {
            Frm_AddProjectLine frm = new Frm_AddProjectLine(BLL);
            frm.Topmost = true;
            frm.OnPickProjectLineCallBack = () =>
            {
                frm.Close();
                AddProjectLine();
            };
            frm.OnAddPointToProjectionCallBack = () =>
            {
                frm.Close();
                AddPointToProjectLineCommand cmd = new AddPointToProjectLineCommand(this);
                cmd.OnCommandCancel = () => { SetProject(); };
                ExecuteCommand(cmd);

            };
            frm.Show();
        }

        /// <summary>
        /// Shows the 3D section dialog; its pick callback closes it and starts
        /// AddProjectionLineCommand, ignoring the argument it receives. Cancelling that command
        /// reopens the projection dialog through SetProject.
        /// </summary>
        private void AddProjectLine()
        {
            Frm_AddSection3D frmAddSc = new Frm_AddSection3D(BLL);
            frmAddSc.Topmost = true;

            frmAddSc.PickPointCallBlack = (s) =>
            {
                frmAddSc.Close();
                AddProjectionLineCommand cmd = new AddProjectionLineCommand(this);
                cmd.OnCommandCancel = () =>
                {
                    SetProject();
                };
                ExecuteCommand(cmd);
            };


            frmAddSc.Show();
        }
        /// <summary>
        /// 空间两点法
        /// </summary>
        private void Mi_ConvSetting_Click(object sender, RoutedEventArgs e)
        {
            // Existing convergence lines are drawn before the dialog opens.
            this.DrawConvergenceLinesLine();
            AddConvergenceMate();
        }

        /// <summary>
        /// Shows the convergence dialog with two paths. The manual path closes the dialog and runs
        /// a pick command whose cancel reopens this dialog. The tunnel path keeps the dialog open,
        /// adds waist convergences from the BLL, draws each one and runs SpaceConvergence(false).
        /// </summary>
        private void AddConvergenceMate()
        {
            Frm_AddConvergenceMate frm = new Frm_AddConvergenceMate(BLL);
            frm.Topmost = true;

            frm.AddConvergenceMateCallBack = () =>
            {
                frm.Close();
                AddConvergenceMateCommand cmd = new AddConvergenceMateCommand(this);
                cmd.OnCommandCancel = () => { AddConvergenceMate(); };
                ExecuteCommand(cmd);
            };
            frm.AddConvergenceMateByTunnelCallBack = () =>
            {
                // When the renderer reports fewer than one drawn tunnel, tunnel sections are
                // fitted first so a tunnel is drawn before the waist convergences are added.
                if (this.renderView.GetHaveDrawedTunnel() < 1)
                {
                    this.FitAllSection(false, FitType.Tunnel);
                }
                var convs = BLL.AddTunnelWaistConvergences();

                convs.ForEach(c =>
                {
                    DrawNewConvergenceLinesLine(c);
                });
                this.BLL.SpaceConvergence(false);
            };
            frm.Show();
        }

        /// <summary>
        /// Lets the user pick points and draws a red arrow from lines[0] along the direction
        /// lines[0] to lines[1] from MathTool.GetMajorBaseVector on the picked X and Y values.
        /// </summary>
        private void mi_pcaLineFitting_Click(object sender, RoutedEventArgs e)
        {
            PickupRandomPointsCommand cmd = new PickupRandomPointsCommand(this);
            cmd.FinishPickPoint = (pts) =>
            {

                var lines = MathTool.GetMajorBaseVector(pts.Select(t => t.X).ToArray(), pts.Select(t => t.Y).ToArray());

                // maxLen becomes the largest distance between any two picked points, checking
                // every ordered pair; with one point it is 0. The arrow is drawn with that length.
                double maxLen = double.MinValue;
                foreach (var p1 in pts)
                {
                    foreach (var p2 in pts)
                    {
                        double len = (p2 - p1).Length;
                        if (len > maxLen)
                            maxLen = len;
                    }
                }
                // Coordinate takes N first, so Y feeds N and X feeds E, matching the X to E and Y
                // to N mapping used elsewhere; the arrow lies at Z = 0.
                var pMax = VectorTool.GetCoordinateAlongVector(new Coordinate(lines[1].Y - lines[0].Y, lines[1].X - lines[0].X, 0), new Coordinate(lines[0].Y, lines[0].X, 0), maxLen);
                renderView.DrawArrow(new Coordinate(lines[0].Y, lines[0].X, 0), pMax, Colors.Red);
            };
            ExecuteCommand(cmd);
        }

        /// <summary>
        /// Fits a surface to the displayed non-control points. Nothing is done when no
        /// non-control point is displayed. Grid cells are sampled 50 by 50
        /// over the points.
        /// </summary>
        private void mi_surfaceFitting_Click(object sender, RoutedEventArgs e)
        {
            List<StudyPoint> studyPoints = this.BLL.SelectDisplayStudyPoints.Where(t => t.IsControlPoint == false).ToList();
            if (studyPoints.Count == 0)
                return;

            // The range of Z values is kept so the fitted surface can be clamped to it below.
            double maxZ = studyPoints.Max(t => t.Z);
            double minZ = studyPoints.Min(t => t.Z);

            double maxE = studyPoints.Max(t => t.E);
            double maxN = studyPoints.Max(t => t.N);
            double minE = studyPoints.Min(t => t.E);
            double minN = studyPoints.Min(t => t.N);

            double heightMeter = maxZ - minZ;
            double EMeter = maxE - minE;
            double NMeter = maxN - minN;


            TripleSurfaceFiitor tripleSurfaceFiitor = new TripleSurfaceFiitor();

            var fitRes = tripleSurfaceFiitor.GetSurfaceParmeter(studyPoints);
            if (!fitRes.IsSuccess)
            {
                return;
            }
            // The outline from Graham.GetOutLine is walked as a closed polygon, with j wrapping
            // from the last index to 0, and each edge is drawn in purple.
            var outlines = Graham.GetOutLine(studyPoints);
            // Reference point built from the fit's average values, with avgY as N and avgX as E.
            var global = new Coordinate(fitRes.Content.avgY, fitRes.Content.avgX);
            var coordVectorOfLines = new Dictionary<Coordinate, KeyValuePair<ICoordinate, ICoordinate>>();
            for (int i = 0; i < outlines.Count; i++)
            {
                var c1 = outlines[i].Src as ICoordinate;
                var j = i + 1;
                if (j == outlines.Count)
                    j = 0;
                var c2 = outlines[j].Src as ICoordinate;

                Coordinate p1 = new Coordinate(c1.N, c1.E);
                Coordinate p2 = new Coordinate(c2.N, c2.E);

                // Each edge is stored under the vector from its projection of the reference point
                // to the reference point, with the edge ends as the value.
                var lineVectPoint = global - MathTool.GetPointOnVectorProjection(global, p1, p2);

                coordVectorOfLines.Add(lineVectPoint, new KeyValuePair<ICoordinate, ICoordinate>(p1, p2));

                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(c1), VELVIVIK.Page.ConvertTool.GetPoint3D(c2), Colors.Purple);
            }

            // The surface is sampled on a 50 by 50 grid over the points; the callback gets plan
            // coordinates x and y and returns a height, with x read as E and y as N.
            this.renderView.DrawSurface(studyPoints, (x, y) =>
            {
                bool isOut = false;
                //判断是方格是否在空间包围内

                Coordinate coord = new Coordinate(y, x);
                foreach (var kv in coordVectorOfLines)
                {
                    var p1 = kv.Value.Key;
                    var p2 = kv.Value.Value;
                    var perpend = VectorTool.GetPointOnVectorProjection(coord, p1, p2);

                    var vectGlobal = coord - perpend;

                    //外向法向量
                    var normGlobalToOutside = VectorTool.DotProduct(vectGlobal, kv.Key);
                    if (normGlobalToOutside < 0)
                    {
                        isOut = true;
                        break;
                    }
                }


                // The fitted height is clamped to the measured Z range; for example with minZ 10
                // and maxZ 15 a fitted value of 16.2 becomes 15 and 8.7 becomes 10.
                double zvalue = fitRes.Content.GetZValue(x, y);
                if (zvalue > maxZ)
                {
                    zvalue = maxZ;
                }
                else if (zvalue < minZ)
                {
                    zvalue = minZ;
                }
                return zvalue;
            }, 50, 50);


        }
        /// <summary>
        /// Z值拟合后，计算单元方格梯度
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public double[,] FindGradientY(Point3D[,] data)
        {
            // GetUpperBound plus one gives each dimension's length, so rows and cols are the grid
            // size.
            int rows = data.GetUpperBound(0) + 1;
            int cols = data.GetUpperBound(1) + 1;
            double[,] grad = new double[rows, cols];

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    // Neighbour indices are clamped: row + 1 is used only while inside the array,
                    // and row - 1 or col - 1 only when greater than zero, otherwise the current
                    // index is used.
                    Point3D next_row = data[((row + 1) < rows) ? row + 1 : row, ((col - 1) > 0) ? col - 1 : col];
                    Point3D previous_row = data[((row - 1) > 0) ? row - 1 : row, ((col - 1) > 0) ? col - 1 : col];

                    Point3D next_col = data[((row + 1) < rows) ? row + 1 : row, ((col + 1) < cols) ? col + 1 : col];
                    Point3D previous_col = data[((row - 1) > 0) ? row - 1 : row, ((col + 1) < cols) ? col + 1 : col];

                    // The gradient is the Z change divided by the Y change between the next-row
                    // and previous-row samples. Example at (2,3): (data[3,2].Z - data[1,2].Z) /
                    // (data[3,2].Y - data[1,2].Y). Equal Y values make this division give infinity
                    // or NaN under double arithmetic.
                    double ydiff = next_row.Y - previous_row.Y;
                    double zdiff = next_row.Z - previous_row.Z;

                    grad[row, col] = zdiff / ydiff;
                }
            }

            return grad;
        }

        /// <summary>
        /// Starts the AddEllipseCommand2 variant of ellipse picking; it replaces the running
        /// command.
        /// </summary>
        private void mi_pickUpEllipse2_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommand(new AddEllipseCommand2(this));
        }
        /// <summary>
        /// Returns the renderer's nearest support point to the picked point, or null when the
        /// renderer finds none.
        /// </summary>
        public System.Nullable<System.Windows.Media.Media3D.Point3D> GetNearestSupportPoint(System.Windows.Media.Media3D.Point3D pickP)
        {

            return renderView.GetNearestSupportPoint(pickP);
        }


        /// <summary>
        /// Triangulates the displayed study points with Construction_TIN on their plan positions
        /// and draws every triangle's three edges in black. An edge shared by two triangles is
        /// drawn once per triangle.
        /// </summary>
        private void Mi_triangle_Click(object sender, RoutedEventArgs e)
        {
            List<TPoint> ps = new List<TPoint>();

            foreach (var p in this.BLL.SelectDisplayStudyPoints)
            {
                TPoint tp = new TPoint(p.N, p.E, p.Z);
                ps.Add(tp);
            }

            TriangleList<TPoint> triangleList = Construction_TIN.GetTriangleNet(ps);

            for (int i = 0; i < triangleList.Count; i++)
            {
                Triangle<TPoint> triangle = triangleList[i];
                // Edges are drawn with E as X and N as Y, matching the X and Y the TPoint
                // constructor gives the base point.
                DrawSupportLine(new Point3D(triangle.Edge1.pa.E, triangle.Edge1.pa.N, triangle.Edge1.pa.Z), new Point3D(triangle.Edge1.pb.E, triangle.Edge1.pb.N, triangle.Edge1.pb.Z), Colors.Black);
                DrawSupportLine(new Point3D(triangle.Edge2.pa.E, triangle.Edge2.pa.N, triangle.Edge2.pa.Z), new Point3D(triangle.Edge2.pb.E, triangle.Edge2.pb.N, triangle.Edge2.pb.Z), Colors.Black);
                DrawSupportLine(new Point3D(triangle.Edge3.pa.E, triangle.Edge3.pa.N, triangle.Edge3.pa.Z), new Point3D(triangle.Edge3.pb.E, triangle.Edge3.pb.N, triangle.Edge3.pb.Z), Colors.Black);
            }

        }

        /// <summary>
        /// Triangulation point that keeps the survey N, E and Z and feeds the base Point with X = E
        /// and Y = N. Z is not passed to the base, so the triangulation works in plan view.
        /// </summary>
        class TPoint : QuariLor.TIN.Point
        {
            public readonly double N, E, Z;
            public TPoint()
            {
            }

            public TPoint(double n, double e, double z)
            {
                N = n;
                E = e;
                Z = z;
                base.X = e;
                base.Y = n;
            }
        }

        /// <summary>
        /// Returns the renderer's handle for the drawn point, which callers can later pass to
        /// Remove.
        /// </summary>
        public object DrawSupportPoint(Point3D point, Brush brush)
        {
            return renderView.DrawSupportPoint(point, brush);
        }

        public void DrawSupportText(Point3D point, string txt, Brush brush)
        {
            renderView.DrawSupportText(point, txt, brush);
        }

        /// <summary>
        /// Draws a line for each convergence in the BLL; pairs whose points are not displayed are
        /// skipped by DrawNewConvergenceLinesLine.
        /// </summary>
        public void DrawConvergenceLinesLine()
        {
            foreach (var item in this.BLL.Convergences)
            {
                this.DrawNewConvergenceLinesLine(item);
            }
        }
        /// <summary>
        /// 绘制两个所选点连线
        /// </summary>
        /// <param name="cv"></param>
        internal void DrawNewConvergenceLinesLine(ConvergenceMate cv)
        {
            // Both point ids are looked up among the displayed study points only; if either is
            // missing, nothing is drawn and the pair's points are left unchanged.
            StudyPoint p1 = this.BLL.SelectDisplayStudyPoints.FirstOrDefault(p => p.ID == cv.Point1Id);
            StudyPoint p2 = this.BLL.SelectDisplayStudyPoints.FirstOrDefault(p => p.ID == cv.Point2Id);

            if (p1 == null || p2 == null)
                return;
            // The resolved points are stored on the pair before drawing, since the renderer draws
            // the line from the pair.
            cv.Point1 = p1;
            cv.Point2 = p2;

            renderView.DrawConvergenceLinesLine(cv);
        }

        /// <summary>
        /// Select mode is started with the current display list, so points added afterwards are not
        /// in it until it is started again.
        /// </summary>
        public void UseSelectMode()
        {
            this.renderView.UseSelectMode(this.BLL.SelectDisplayStudyPoints);
        }

        public void HightLigthPoint(Point3D coordinate)
        {
            this.renderView.HightLightPoint(coordinate);
        }

        public void ExitSelectMode()
        {
            this.renderView.ExitSelectMode();
        }

        /// <summary>
        /// Draws a 3D ellipse: a red centre, long-axis ends and line in red, short-axis ends and
        /// line in blue, and a label at the first end of each axis. The outline joins
        /// SimulatePoints in list order with the given colour and closes from the last point back
        /// to the first. An empty list draws no outline.
        /// </summary>
        public void DrawSupportEllipse(Ellipse3D ellipse, System.Windows.Media.Color samplePointColor)
        {
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.Center), Brushes.Red);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), Frm_Main.EllipseShortAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2), Frm_Main.EllipseShortAxisBrush);

            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2), Colors.Red);
            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2), Colors.Blue);

            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), FormatHelper.GetWord("LongAxis"), Frm_Main.EllipseLongAxisBrush);
            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), FormatHelper.GetWord("ShortAxis"), Frm_Main.EllipseShortAxisBrush);


            for (int i = 0; i < ellipse.SimulatePoints.Count; i++)
            {
                if (i < ellipse.SimulatePoints.Count - 1)
                {
                    DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i]), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i + 1]), samplePointColor);
                }
                else
                {
                    DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i]), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[0]), samplePointColor);
                }
            }
        }
        /// <summary>
        /// Draws the same centre, axis points, axis lines and labels as DrawSupportEllipse, but
        /// builds its outline from samples instead of SimulatePoints.
        /// </summary>
        public void DrawSupportEllipse2(Ellipse3D ellipse, System.Windows.Media.Color samplePointColor)
        {
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.Center), Brushes.Red);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), Frm_Main.EllipseShortAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2), Frm_Main.EllipseShortAxisBrush);

            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2), Colors.Red);
            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2), Colors.Blue);

            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1), FormatHelper.GetWord("LongAxis"), Frm_Main.EllipseLongAxisBrush);
            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1), FormatHelper.GetWord("ShortAxis"), Frm_Main.EllipseShortAxisBrush);

            // Samples start with the four axis ends, then take whatever GetPointOnEllipse returns
            // for each i from 0 to 180, 181 calls in all.
            List<Coordinate> samples = new List<Coordinate>(300) { ellipse.LongAxisP1, ellipse.LongAxisP2, ellipse.ShortAxisP1, ellipse.ShortAxisP2 };
            for (int i = 0; i <= 180; i++)
            {
                samples.AddRange(ellipse.GetPointOnEllipse(i));
            }

            // A local system from the centre, the first long-axis end and the first short-axis end
            // lets every sample be sorted by its azimuth around the centre, so the outline runs
            // around the ellipse in order.
            TMOSCoorsSys localCoordSys = new TMOSCoorsSys(ellipse.Center.ToXYZ(), ellipse.LongAxisP1.ToXYZ(), ellipse.ShortAxisP1.ToXYZ());

            samples = samples.OrderBy(t =>
            {
                var coordInLocalCoord = t.ToXYZ().GetLocalCoord(localCoordSys);
                return AngCoordCaculater.GetAzimuth(0, 0, coordInLocalCoord.Y, coordInLocalCoord.X);
            }).ToList();

            // Joins each sample to the next in orange; the modulo closes the loop, so for three
            // samples the lines are 0 to 1, 1 to 2 and 2 to 0.
            for (int i = 1; i <= samples.Count; i++)
            {
                DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(samples[(i - 1) % samples.Count]), VELVIVIK.Page.ConvertTool.GetPoint3D(samples[i % samples.Count]), Colors.Orange);
            }


        }
        /// <summary>
        /// Draws a 2D ellipse at height Z with the same points, axis lines and labels as the 3D
        /// version; its SimulatePoints outline is drawn in orange and closed from last back to
        /// first.
        /// </summary>
        public void DrawSupportEllipse(Ellipse2D ellipse, double Z)
        {
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.Center, Z), Brushes.Red);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1, Z), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2, Z), Frm_Main.EllipseLongAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1, Z), Frm_Main.EllipseShortAxisBrush);
            DrawSupportPoint(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2, Z), Frm_Main.EllipseShortAxisBrush);

            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1, Z), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP2, Z), Colors.Red);
            DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1, Z), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP2, Z), Colors.Blue);

            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.LongAxisP1, Z), FormatHelper.GetWord("LongAxis"), Frm_Main.EllipseLongAxisBrush);
            DrawSupportText(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.ShortAxisP1, Z), FormatHelper.GetWord("ShortAxis"), Frm_Main.EllipseShortAxisBrush);


            for (int i = 0; i < ellipse.SimulatePoints.Count; i++)
            {
                if (i < ellipse.SimulatePoints.Count - 1)
                {
                    DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i], Z), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i + 1], Z), Colors.Orange);
                }
                else
                {
                    DrawSupportLine(VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[i], Z), VELVIVIK.Page.ConvertTool.GetPoint3D(ellipse.SimulatePoints[0], Z), Colors.Orange);
                }
            }

        }

        /// <summary>
        /// Draws each 3D projection section held by the BLL through the renderer.
        /// </summary>
        public void DrawThreedDProjectionLine()
        {
            foreach (var item in this.BLL.SectionThreeDs)
            {
                this.renderView.DrawProjectLine(item);
            }
        }

        internal void DrawProjectLine(SectionThreeD p)
        {
            this.renderView.DrawProjectLine(p);
        }

        public void DrawSupportLine(Point3D p1, Point3D p2, Color brush)
        {
            renderView.DrawSupportLine(p1, p2, brush);
        }

        /// <summary>
        /// Converts both ends with X as E, Y as N and Z as Z before the renderer draws the tunnel
        /// with the given radius.
        /// </summary>
        public void DrawTunnel(Point3D p1, Point3D p2, double radius)
        {
            renderView.DrawTunnel(new Coordinate { N = p1.Y, E = p1.X, Z = p1.Z }, new Coordinate { N = p2.Y, E = p2.X, Z = p2.Z }, radius);
        }

        public void DrawTunnel(Coordinate p1, Coordinate p2, double radius)
        {
            renderView.DrawTunnel(p1, p2, radius);
        }
    }
}
