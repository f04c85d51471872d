/*
 * Shows study points and sections in a Helix 3D viewport and lets the user add a section by
 * clicking two points. The view stays in step with SetSectionBLL through the CollectionChanged
 * events of SectionList and StudyPoints. TS_Loaded draws what already exists, and later Add and
 * Remove notifications draw or remove single items. Picking is a small state machine held in
 * IsPickingSection, Point1, Point1Shape and helpRect. The first click fixes a start point, mouse
 * moves stretch a translucent guide, and the second click hands both ends to BLL.Add. Clicking a
 * section's arrows makes it BLL.SelectSection.
 */
using JalvoNo;
using HelixToolkit.Wpf;
using MyUiLibrary;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using VELVIVIK.Page;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;
using ViewPort = JalvoNo.HelixViewport3DExt;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Frm_SetSectionByViewport3D.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetSectionByViewport3D : Window
    {
        private SetSectionBLL bLL;
        private ViewPort renderView;

        public SetSectionBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }


        /// <summary>
        /// Shapes kept for each drawn study point: two ellipses (one at its real height, one
        /// projected to Z=0), one label and one vertical line.
        /// </summary>
        private List<Ellipse> studyPoints = new();
        private List<TextBlock> textBlocks = new();
        private List<LinesVisual3D> helpLines = new();
        /// <summary>
        /// Size of the yellow marker shown on the first picked point.
        /// </summary>
        private double pointSize = 12;
        private double tunnelWidth = 2;
        private double fontSize = 12;

        /// <summary>
        /// One entry per drawn section, used to find and remove its two arrows when the section
        /// leaves SectionList.
        /// </summary>
        private List<SectionVisual3D> sectionVisual3Ds { get; } = new List<SectionVisual3D>();

        private bool isPickingSection = false;

        public Frm_SetSectionByViewport3D(SetSectionBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();

            this.SetRenderMode();

            // renderView must exist before the collection events are hooked below, since both
            // handlers draw into it.
            renderView = new ViewPort();

            renderView.SetParmeterAsGisVersion();
            // Vertical gradient from white at the top to a pale cyan at the middle; below the last
            // stop WPF keeps that stop's colour.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush()
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1)
            };
            linearGradientBrush.GradientStops.Add(new GradientStop()
            {
                Offset = 0,
                Color = Colors.White
            });

            linearGradientBrush.GradientStops.Add(new GradientStop()
            {
                Offset = 0.5,
                Color = Color.FromRgb(224, 255, 255),
            });


            renderView.Background = linearGradientBrush;

            // GetPointEvent delivers clicks and OnMouseMoveII delivers cursor positions; both
            // handlers return at once unless IsPickingSection is true.
            renderView.GetPointEvent += RenderView_GetPointEvent;
            renderView.OnMouseMoveII += RenderView_OnMouseMoveII;

            grid_3DView.Children.Add(renderView);


            bLL.SectionList.CollectionChanged += SectionList_CollectionChanged;
            bLL.StudyPoints.CollectionChanged += StudyPoints_CollectionChanged;

        }

        public Frm_SetSectionByViewport3D()
        {
            InitializeComponent();
        }

        private void StudyPoints_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled here, and they read NewItems.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Only NewItems[0] is drawn; any further items in the same notification get no
                // shapes.
                DrawStudyPoint(e.NewItems[0] as StudyPoint);
            }
        }

        /// <summary>
        /// Translucent guide drawn from Point1 to the cursor while picking; null when no pick is in
        /// progress.
        /// </summary>
        private PipeVisual3D helpRect;//辅助矩形

        /// <summary>
        /// Needs both a cursor position and a first point. The guide is drawn only when
        /// BLL.AutoMatchSp is set and BLL.MatchDis is positive, with MatchDis passed to DrawPipe as
        /// its third argument.
        /// </summary>
        private void RenderView_OnMouseMoveII(ViewPort arg1, Point3D? arg2)
        {
            if (!IsPickingSection) { return; }

            if (!arg2.HasValue || !Point1.HasValue) { return; }

            if (BLL.MatchDis > 0 && BLL.AutoMatchSp) 
            {

                if (helpRect != null)
                {
                    // The existing pipe is removed, given new ends and added again rather than
                    // rebuilt; its far end is flattened to Z=0.
                    renderView.Remove(helpRect);
                    helpRect.Point1 = Point1.Value;
                    helpRect.Point2 = new Point3D(arg2.Value.X, arg2.Value.Y, 0);
                    renderView.Add(helpRect);
                }
                else
                {
                    // The first move after the start click creates the pipe; later moves reuse it.
                    helpRect = renderView.DrawPipe(Point1.Value, arg2.Value, BLL.MatchDis);

                    helpRect.Fill = new SolidColorBrush(Colors.LightGray)
                    {
                        Opacity = 0.1
                    };
                }
            }
        }

        /// <summary>
        /// First click: snap to a nearby study point, mark it in yellow and copy it into the BLL's
        /// start and base coordinates, N from Y and E from X. Second click: snap the end point,
        /// pass start N/E and end N/E to BLL.Add, then leave picking mode, which clears the marker,
        /// the guide and Point1.
        /// </summary>
        private void RenderView_GetPointEvent(ViewPort arg1, Point3D arg2)
        {
            if (IsPickingSection == false) { return; }
            if (Point1 == null)
            {
                Point1 = GetNearestPoint(arg2);

                Point1Shape = renderView.DrawPoint(Point1.Value, pointSize, Brushes.Yellow);

                BLL.StartN =  BLL.BaseN =  Point1.Value.Y;
                BLL.StartE = BLL.BaseE =  Point1.Value.X;
            }
            else
            {
                Point3D p = GetNearestPoint(arg2);

                BLL.Add(Point1.Value.Y, Point1.Value.X, p.Y, p.X);

                IsPickingSection = false;
            }
        }

        /// <summary>
        /// Walks StudyPoints in order and returns the first one whose GetHD value to the click is
        /// under 0.2, announcing its name. The snapped point keeps Z at 0. With no match, the click
        /// is returned unchanged, Z included.
        /// </summary>
        private Point3D GetNearestPoint(Point3D point)
        {
            foreach (StudyPoint studyPoint in BLL.StudyPoints)
            {
                double hd = AngCoordCaculater.GetHD(studyPoint.N, studyPoint.E, point.Y, point.X);

                if (hd < 0.2)
                {
                    msg_Box.MessageShow(FormatHelper.GetWord("Pick") + studyPoint.POINT_NAME, 10);
                    return new Point3D()
                    {
                        Y = studyPoint.N,
                        X = studyPoint.E
                    };
                }
            }
            return point;
        }

        private void SectionList_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // Remove finds the visual whose Section equals the old item by ==, takes both
                // arrows off the view and drops the entry. Add draws the new item. Only the first
                // item of each list is used, and other actions such as Reset are ignored.
                SectionVisual3D sectionVisual3D = sectionVisual3Ds.Find(s => s.Section == (e.OldItems[0] as Section));

                renderView.Remove(sectionVisual3D.XAxis);
                renderView.Remove(sectionVisual3D.YAxis);

                sectionVisual3Ds.Remove(sectionVisual3D);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                DrawSection(e.NewItems[0] as Section);
            }
        }

        /// <summary>
        /// Draws everything present at load in this order: points, a grid over all study point
        /// positions, then sections, and finally zooms to fit.
        /// </summary>
        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            //画点
            foreach (StudyPoint item in bLL.StudyPoints)
            {
                DrawStudyPoint(item);
            }

            //画网格
            renderView.DrawGrid(BLL.StudyPoints.Select(s => s.GetPoint3D()).ToList());

            //绘制剖面线
            foreach (Section item in bLL.SectionList)
            {
                DrawSection(item);
            }

            renderView.ZoomExtents();

        }

        /// <summary>
        /// Each point is drawn twice: in orange at its real height with its name 0.5 above it, and
        /// in gray on the Z=0 plane, joined by a gray line that shows its height. Each ellipse's
        /// Tag holds its position, and fontSize is the size passed for both ellipses and the label.
        /// </summary>
        private void DrawStudyPoint(StudyPoint p)
        {
            Point3D point3D = ConvertTool.GetPoint3D(p.GetCoordinate());
            var p1 = renderView.DrawPoint(point3D, fontSize, Brushes.Orange);
            p1.Tag = point3D;
            studyPoints.Add(p1);
            textBlocks.Add(renderView.DrawText(new Point3D(point3D.X, point3D.Y, point3D.Z + 0.5), p.POINT_NAME, fontSize,Brushes.Orange));

            Point3D point3DInZero = ConvertTool.GetPoint3D(p.GetCoordinate());
            point3DInZero.Z = 0;
            var p2 = renderView.DrawPoint(point3DInZero, fontSize,Brushes.Gray);
            p2.Tag = point3DInZero;

            studyPoints.Add(p2);
            var l = renderView.DrawLines(new Point3D[] { point3D, point3DInZero }, Colors.Gray);
            helpLines.Add(l);
        }

        /// <summary>
        /// A section is shown as two red arrows from its begin point: YAxis points to its end
        /// point, and XAxis points to the coordinate from SectionEx.GetCoordinateOfXAxis. Both lie
        /// at Z=0.
        /// </summary>
        private void DrawSection(Section section)
        {
            TwoDimCoordinate y = SectionEx.GetCoordinateOfXAxis(section);
            // Assigning XAxis and YAxis goes through their setters, which hook each arrow's
            // MouseDown, so clicking either arrow selects the section.
            SectionVisual3D sectionVisual3D = new()
            {
                Section = section,
                YAxis = renderView.DrawArrow(new Point3D()
                {
                    Y = section.BeginN,
                    X = section.BeginE
                }, new Point3D()
                {
                    Y = section.EndN,
                    X = section.EndE
                }, Colors.Red, 0.1),
                XAxis = renderView.DrawArrow(new Point3D()
                {
                    Y = section.BeginN,
                    X = section.BeginE
                }, new Point3D()
                {
                    Y = y.N,
                    X = y.E
                }, Colors.Red, 0.1)

            };
            //选中剖面事件
            sectionVisual3D.OnSelected += (SectionVisual3D s) =>
            {
                // Turns the previously selected section's arrows gray before storing the new one
                // and making its Section the BLL's SelectSection.
                if (selectedSection != null)
                {
                    selectedSection.Refresh();
                }
                selectedSection = s;
                BLL.SelectSection = s.Section;
            };
            sectionVisual3Ds.Add(sectionVisual3D);
        }

        private async void btn_DeleteSection_Click(object sender, RoutedEventArgs e)
        {
            // The BLL performs the delete; the arrows come off the view only through the
            // SectionList Remove handler.
            await BLL.Delete();
        }

        /// <summary>
        /// Turning picking on sets a cross cursor and enables CalculateCursorPosition on the view.
        /// Turning it off restores the arrow cursor and clears the guide, the start marker and
        /// Point1, so the next pick starts from scratch. It is turned off after a finished pick and
        /// on any key press.
        /// </summary>
        public bool IsPickingSection
        {
            get { return isPickingSection; }
            set
            {
                isPickingSection = value;
                if (value)
                {
                    renderView.Cursor = Cursors.Cross;
                    renderView.CalculateCursorPosition = true;

                }
                else
                {
                    renderView.Cursor = Cursors.Arrow;
                    renderView.CalculateCursorPosition = false;

                    if (helpRect!=null)
                    {
                        renderView.Remove(helpRect);
                        helpRect = null;
                    }

                    if (Point1Shape != null)
                    {
                        renderView.Remove(Point1Shape);
                        Point1Shape = null;
                    }
                    Point1 = null;

                }
            }
        }
        private void btn_AddSection_Click(object sender, RoutedEventArgs e)
        {
            if (new Frm_AddSectionSet(BLL).ShowDialog() == true)
            {
                msg_Box.MessageShow(FormatHelper.GetWord("PickFirstPointByMouseTips"), 10);
                // Only a confirmed dialog starts picking; the user then clicks the two points in
                // the view.
                IsPickingSection = true;
            }
        }

        /// <summary>
        /// Start point of the pick in progress; null means the next click is treated as the first.
        /// </summary>
        private Point3D? Point1;
        private Ellipse Point1Shape;
        /// <summary>
        /// Visual clicked most recently, kept so its arrows can be turned gray when another section
        /// is selected.
        /// </summary>
        private SectionVisual3D? selectedSection;

        private void btn_AppendMoreSp_Click(object sender, RoutedEventArgs e)
        {
            List<StudyPoint> studyPoints = BLL.AppendMoreStudyPoint();

        }

        private void btn_AutoSetTunnelSection_Click(object sender, RoutedEventArgs e)
        {
            Frm_InputString inputString = new Frm_InputString()
            {
                Title = FormatHelper.GetWord("SectionDiameter"),
                InputString = "6"
            };

            if (inputString.ShowDialog() == true)
            {
                if (double.TryParse(inputString.InputString, out double dia))
                {
                    // No redraw is made here; sections reach the view only through DrawSection,
                    // called at load and from the SectionList Add handler.
                    BLL.AutoSetTunnelSection(dia);
                }
            }
        }

        private void TS_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key cancels a pick in progress; with none active it still resets the cursor and
            // the picking state.
            IsPickingSection = false;
        }

        private void btn_AutoSetFundSection_Click(object sender, RoutedEventArgs e)
        {
            BLL.AutoSetFoundationPitSection();
        }

        /// <summary>
        /// Pairs a Section with its two arrow elements and reports a click on either arrow through
        /// OnSelected.
        /// </summary>
        private class SectionVisual3D
        {


            private ModelUIElement3D xAxis;
            private ModelUIElement3D yAxis;

            public ModelUIElement3D XAxis
            {
                get { return xAxis; }
                set
                {
                    xAxis = value;
                    value.MouseDown += Value_MouseDown;
                }
            }
            public ModelUIElement3D YAxis
            {
                get { return yAxis; }
                set
                {
                    yAxis = value;
                    value.MouseDown += Value_MouseDown;
                }
            }



            public Section Section { get; set; }

            /// <summary>
            /// Colours both arrows red, then raises OnSelected; the form's handler grays the
            /// previous selection.
            /// </summary>
            private void Value_MouseDown(object sender, MouseButtonEventArgs e)
            {
                (XAxis.Model as GeometryModel3D).Material = Materials.Red;
                (YAxis.Model as GeometryModel3D).Material = Materials.Red;

                //选中剖面
                OnSelected?.Invoke(this);
            }

            public event Action<SectionVisual3D> OnSelected;

            /// <summary>
            /// Sets both arrows gray; the form calls it on the previously selected section when a
            /// new one is chosen.
            /// </summary>
            public void Refresh()
            {
                (XAxis.Model as GeometryModel3D).Material = Materials.Gray;
                (YAxis.Model as GeometryModel3D).Material = Materials.Gray;
            }
        }
    }
}
