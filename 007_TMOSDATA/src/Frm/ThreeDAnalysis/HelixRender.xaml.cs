/*
 * A WPF control that shows survey geometry in a Helix 3D viewport. Study points, their labels,
 * support lines, faces, texts, overlay points and arrows are drawn through renderView and kept in
 * inherited collections, so later calls can find, hide or remove them by matching geometry or ID.
 * The protected overrides are the drawing primitives the base class calls, and the public methods
 * serve the surrounding view. Select mode puts marker balls into SupportFaces, and ExitSelectMode
 * clears that list. Line highlighting moves one shared colour animation from line to line.
 */
using JalvoNo;
using HelixToolkit.Wpf;
using MyUiLibrary;
using QuariLor;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using VELVIVIK.Page;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public partial class HelixRender : BaseHelixRender, IRenderView, IRender
    {
        /// <summary>
        /// Created once in the constructor. Every draw and remove in this class goes through it,
        /// and it is also the control's whole content.
        /// </summary>
        public HelixViewport3DExt renderView { get; private set; }
        /// <summary>
        /// The line currently carrying the flashing animation, or null before the first highlight;
        /// HighLightLine uses it to stop the previous flash.
        /// </summary>
        Visual3D highLinghtLine = null;

        /// <summary>
        /// Read only by the DrawLines override.
        /// </summary>
        double lineThickness { get; set; } = 1.0;

        /// <summary>
        /// Shared by every highlighted line: it takes the colour to red over one second, reverses
        /// and repeats without end.
        /// </summary>
        static ColorAnimation heightLightColorAnimation = new ColorAnimation()
        {
            To = System.Windows.Media.Colors.Red,
            Duration = new System.Windows.Duration(new TimeSpan(0,0,1)),
            AutoReverse =true,
            RepeatBehavior= RepeatBehavior.Forever
        };

        /// <summary>
        /// Half-transparent select-mode ball brushes: blue for study and overlay points, red
        /// (cpDefBrush) for control points.
        /// </summary>
        static SolidColorBrush spDefBrush = new SolidColorBrush(Colors.Blue) { Opacity=0.5 };
        static SolidColorBrush cpDefBrush = new SolidColorBrush(Colors.Red) { Opacity=0.5 };

        public HelixRender()
        {
            InitializeComponent();
            renderView = new HelixViewport3DExt();
            renderView.SetParmeterAsGisVersion();

            // Re-raises a picked viewport point with this control as sender and the point as a
            // double array, so subscribers need no Helix types.
            renderView.GetPointEvent += (HelixViewport3DExt sender, Point3D pt) =>
            {
                GetPointEvent?.Invoke(this, pt.ToXYZArray());
            };

            // A vertical gradient from white at the top to light cyan at the middle; below 0.5 the
            // last stop's colour continues, as WPF pads by default.
            var backgroundBrush = new LinearGradientBrush() { StartPoint = new System.Windows.Point(0.5, 0), EndPoint = new System.Windows.Point(0.5, 1) };
            backgroundBrush.GradientStops.Add(new GradientStop() { Offset = 0.0, Color = Colors.White });
            backgroundBrush.GradientStops.Add(new GradientStop() { Offset = 0.5, Color = System.Windows.Media.Color.FromRgb(224, 255, 255) });
            renderView.Background = backgroundBrush;
            Content = renderView;
        }

        public event Action<IRenderView, double[]> GetPointEvent;

        public void ZoomExtents()
        {
            renderView.ZoomExtents();
        }

        /// <summary>
        /// Returns silently if no support line was drawn for an equal section. Otherwise it zooms
        /// to a cube centred on the section's centre with the section length as its edge; with
        /// length 10 and centre (0,0,0) that is Location (-5,-5,-5) and size 10.
        /// </summary>
        public void HighLineSectionThreeD(SectionThreeD sectionThreeD)
        {
            var res = SupportLines.Find(s => s is FmosActor<Visual3D, SectionThreeD> && (s as FmosActor<Visual3D, SectionThreeD>).Geometry.Equals(sectionThreeD));
            if (res == null) { return; }
            HighLightLine(res.ActorVisual);
            var lenght = sectionThreeD.GetLenght();
            renderView.ZoomExtents(new Rect3D() { Location = sectionThreeD.GetCenter().GetPoint3D() - new Vector3D(lenght / 2, lenght / 2, lenght / 2), SizeX = lenght, SizeY = lenght, SizeZ = lenght });
        }

        public void HighLineConvergenceLine(ConvergenceMate convergence)
        {
            var res = SupportLines.Find(s => s is FmosActor<Visual3D, ConvergenceMate> && (s as FmosActor<Visual3D, ConvergenceMate>).Geometry.Equals(convergence));
            if (res == null) { return; }
            // A mate that is missing an endpoint is neither highlighted nor zoomed.
            if (convergence.Point1 == null || convergence.Point2 == null) { return; }
            HighLightLine(res.ActorVisual);
            var lenght = (convergence.Point1.GetCoordinate() - convergence.Point2.GetCoordinate()).GetLenght();
            // A cube with the line length as its edge is centred on the midpoint of the two
            // points.
            var center = 0.5 * (convergence.Point1.GetCoordinate() + convergence.Point2.GetCoordinate());
            renderView.ZoomExtents(new Rect3D() { Location=center.GetPoint3D() - new Vector3D(lenght / 2, lenght / 2, lenght / 2),SizeX=lenght,SizeY=lenght,SizeZ=lenght });
        }

        /// <summary>
        /// Starting an empty ColorAnimation on the previous line replaces its running flash, so
        /// only one line flashes at a time.
        /// </summary>
        void HighLightLine(Visual3D line)
        {
            if (highLinghtLine!= null)
            {
                highLinghtLine.BeginAnimation(ScreenSpaceVisual3D.ColorProperty, new ColorAnimation());
            }
            line.BeginAnimation(ScreenSpaceVisual3D.ColorProperty, heightLightColorAnimation);
            highLinghtLine = line;
        }

        /// <summary>
        /// Each requested point is shown first, and any cached point whose ID is absent from
        /// studyPoints is then removed. studyPoints is enumerated again for each cached point, so
        /// it must be a sequence that can be enumerated more than once.
        /// </summary>
        public void SetPointsDisplay(IEnumerable<StudyPoint> studyPoints)
        {
            foreach (var item in studyPoints)
            {
                setPointDisplay(item);
            }
            // IDs are gathered first because the Points dictionary cannot be changed while it is
            // being enumerated.
            var removeid = new List<long>();
          
            foreach (var item in Points)
            {
                var sp = studyPoints.FirstOrDefault(s => s.ID == item.Key);
                if (sp == null)
                {
                    removeid.Add(item.Key);
                }
            }
            foreach (var id in removeid)
            {
                renderView.Remove(Points[id]);
                renderView.Remove(PointNames[id]);
                Points.Remove(id);
                PointNames.Remove(id);
            }
        }
        /// <summary>
        /// A cached point has its existing visuals added again. A new point gets a dot and a label
        /// drawn in red for control points and blue otherwise.
        /// </summary>
        void setPointDisplay(StudyPoint coordv)
        {
            if (Points.ContainsKey(coordv.ID)) 
            {
                renderView.Add(Points[coordv.ID]);
                renderView.Add(PointNames[coordv.ID]);
            }
            else
            {
                var point3D = coordv.GetCoordinate().GetPoint3D();
                Points.Add(coordv.ID, renderView.DrawPoint(point3D, pointSize, coordv.IsControlPoint ? Brushes.Red : Brushes.Blue));
                // Point3D is a struct, so raising Z by 0.5 moves only the label above the dot that
                // is already drawn.
                point3D.Z += 0.5;
                PointNames.Add(coordv.ID, renderView.DrawText(point3D, coordv.POINT_NAME, commonFontSize, coordv.IsControlPoint ? Brushes.Red : Brushes.Blue));
            }         
        }

        /// <summary>
        /// Draws the yellow line only if no actor with an equal mate exists, so repeated calls do
        /// not stack duplicates.
        /// </summary>
        public void DrawConvergenceLinesLine(ConvergenceMate cv)
        {
            if (!SupportLines.Exists(t=> t is FmosActor<Visual3D, ConvergenceMate> && (t as FmosActor<Visual3D, ConvergenceMate>).Geometry.Equals(cv))) 
            {
                var l = renderView.DrawLines(new Point3D[] { cv.Point1.GetPoint3D(), cv.Point2.GetPoint3D() }, Colors.Yellow);
                SupportLines.Add(new FmosActor<Visual3D, ConvergenceMate>(l, cv));
            }
        }


        /// <summary>
        /// Matching uses the exact actor type FmosActor&lt;Visual3D,T&gt;, so T must be the type
        /// used when the line was added; a ConvergenceMate finds only lines from
        /// DrawConvergenceLinesLine. Null input does nothing, and only the first match is removed.
        /// </summary>
        public void RemoveSupportLine<T>(T geo)
        {
            if (geo==null) { return; }
            var line=SupportLines.Find(s=>s is FmosActor<Visual3D,T>&&(s as FmosActor<Visual3D, T>).Geometry.Equals(geo));
            if (line!=null)
            {
                renderView.Remove(new Visual3D[] { line.ActorVisual });
                SupportLines.Remove(line);
            }
        }

        /// <summary>
        /// Lines drawn here are keyed by their endpoint pair and are not checked for duplicates.
        /// </summary>
        public void DrawSupportLine(Point3D p1,Point3D p2,Color brush)
        {
            var ld=renderView.DrawLines(new Point3D[] { p1 , p2 }, brush);
            SupportLines.Add(new FmosActor<Visual3D, KeyValuePair<Point3D, Point3D>>(ld, new KeyValuePair<Point3D, Point3D>(p1, p2)));
        }

        /// <summary>
        /// Removes the grid and every support visual, then empties the lists. Study points, their
        /// labels and arrows stay shown.
        /// </summary>
        public void ClearSupportShape()
        {
            renderView.RemoveGrid();
            SupportLines.ForEach(t=>renderView.Remove(new Visual3D[] { t.ActorVisual }));
            SupportTexts.ForEach(t => renderView.Remove(t));
            SupportPoints.ForEach(t => renderView.Remove(t));
            SupportFaces.ForEach(t => renderView.Remove(new Visual3D[] { t.ActorVisual }));
            SupportTexts.Clear();
            SupportLines.Clear();
            SupportPoints.Clear();
            SupportFaces.Clear();
        }

        /// <summary>
        /// Draws a light green rectangle at 0.8 opacity around RectangleCenter. It then adds a
        /// normal arrow sized at a tenth of the long edge, and a yellow line along the normal with
        /// a distance argument of a fifth; a 20-unit edge gives 2 and 4.
        /// </summary>
        public void DrawPlane(Plane plane)
        {
            var modelUIElement3D = renderView.DrawRectangle(plane.NormalVector.GetPoint3D(),
                plane.RectangleCenter.GetPoint3D(),
                (plane.LongEdgePoint1 - plane.LongEdgePoint2).GetPoint3D(),
                (plane.DiagonalPoint1 - plane.CornerPoint2).GetLenght(), (new SolidColorBrush(Color.FromRgb(144, 238, 144)) { Opacity = 0.8 }));
            SupportFaces.Add(new FmosActor<Visual3D, Plane>(modelUIElement3D, plane));
            RenderTool.DrawNormalVector(this, plane.NormalVector, plane.RectangleCenter, (plane.LongEdgePoint1 - plane.LongEdgePoint2).GetLenght() / 10);

            var pps = VectorTool.GetCoordinatesAlongVector(plane.NormalVector,plane.RectangleCenter, ((plane.LongEdgePoint1 - plane.LongEdgePoint2).GetLenght()/5));
            DrawSupportLine(pps[0].GetPoint3D(),pps[1].GetPoint3D(), Colors.Yellow);
        }

        /// <summary>
        /// Uses the same cube zoom as the section highlight, built from the group's centre and
        /// length.
        /// </summary>
        public void Zoom(ThreeDPointGroup s)
        {
            var lenght = s.GetLenght();
            renderView.ZoomExtents(new Rect3D() { Location = s.GetCenter().GetPoint3D() - new Vector3D(lenght / 2, lenght / 2, lenght / 2), SizeX = lenght, SizeY = lenght, SizeZ = lenght });
        }

        public void SetCursor(Cursor cursor)
        {
            renderView.Cursor = cursor;
        }

        /// <summary>
        /// Only FrameworkElements, such as the ellipse DrawSupportPoint returns, are removed; any
        /// other object is ignored.
        /// </summary>
        public void Remove(object shape)
        {
            var se = shape as FrameworkElement;
            if (se != null)
            {
                renderView.Remove(se);
            }
        }

        public void RemoveGrid()
        {
            renderView.RemoveGrid();
        }

        public void DrawGrid(IEnumerable<Point3D> point3Ds)
        {
            renderView.DrawGrid(point3Ds);
        }

        public Action<string> OnTips { get; set; }

        /// <summary>
        /// Each arrow is shown if its study point is in the list, and its label is created only if
        /// missing. A hidden arrow also loses its label entry, so the label is rebuilt the next
        /// time the arrow is shown.
        /// </summary>
        public void UpdateArrowVisibility(IEnumerable<StudyPoint> studyPoints)
        {
            foreach (var arrow in arrows)
            {
                var relatedSp = studyPoints.FirstOrDefault(s => s.ID == arrow.Key.StudyPoint.ID);
                if (relatedSp != null)
                {
                    
                    renderView.Add(arrow.Value.ActorVisual);
                    if (!arrowTextBlocks.ContainsKey(arrow.Key))
                    {
                        DrawArrowTextBlock(arrow.Key);
                    }                    
                }
                else 
                {
                    renderView.Remove(new Visual3D[] { arrow.Value.ActorVisual });
                    if (arrowTextBlocks.ContainsKey(arrow.Key)) 
                    {
                        renderView.Remove(arrowTextBlocks[arrow.Key]);
                        arrowTextBlocks.Remove(arrow.Key);
                    }
                }
            }
        }

        public void DrawSupportText(Point3D point, string txt,Brush brush)
        {
            var te = renderView.DrawText(point, txt,commonFontSize, brush);
            SupportTexts.Add(te);
        }

        /// <summary>
        /// The ellipse is returned so the caller can later pass it to Remove.
        /// </summary>
        public object DrawSupportPoint(Point3D point, Brush brush)
        {
            var ellipse= renderView.DrawPoint(point, pointSize, brush);
            SupportPoints.Add(ellipse);
            return ellipse;
        }

        /// <summary>
        /// Returns the closest overlay point strictly within matchRange, or null if there is none.
        /// With matchRange 1 and points at 0.8 and 0.5, the one at 0.5 wins.
        /// </summary>
        public Point3D? GetNearestSupportPoint(Point3D pickP)
        {
            Point3D? result = null;
            double minLenght = double.MaxValue;
            foreach (var item in SupportPoints)
            {
                var pos = Overlay.GetPosition3D(item);
                var len = (pickP - pos).Length;
                if (len < matchRange && len < minLenght)
                {
                    result = pos;
                    minLenght = len;
                }
            }
            return result;
        }

        /// <summary>
        /// The fit's Y, X and Z values are passed to Coordinate in that order.
        /// </summary>
        public void DrawLine(FitLineResult l)
        {
            var p1 = new Coordinate(l.Y1, l.X1, l.Z1);
            var p2 = new Coordinate(l.Y2, l.X2, l.Z2);
            var dirVector = p2 - p1;
            var dirVector2 = p1 - p2;

            // Each endpoint is moved along the direction pointing away from the other, with a
            // distance of a tenth of the line length, so the drawn line extends past the fitted
            // segment.
            var lenght = dirVector2.GetLenght();
            p1 = VectorTool.GetCoordinateAlongVector(dirVector2, p1, lenght / 10);
            p2 = VectorTool.GetCoordinateAlongVector(dirVector, p2, lenght / 10);

            var ld = renderView.DrawLines(new Point3D[] { p1.GetPoint3D(), p2.GetPoint3D() },Colors.Black);
            SupportLines.Add(new FmosActor<Visual3D, FitLineResult>(ld, l));

            // The direction arrow starts at whichever moved endpoint has the lower Z.
            RenderTool.DrawNormalVector(this, dirVector, p1.Z>p2.Z?p2:p1, lenght / 10);
        }

        /// <summary>
        /// Draws only a yellow line along the normal and a normal arrow, not the ellipse outline.
        /// </summary>
        public void DrawEllipse(Ellipse3D ellipse)
        {
            var pps = VectorTool.GetCoordinatesAlongVector(ellipse.NormalVector, ellipse.Center, ellipse.LongAxisLenght / 2);
            DrawSupportLine(pps[0].GetPoint3D(), pps[1].GetPoint3D(), Colors.Yellow);
            RenderTool.DrawNormalVector(this, ellipse.NormalVector, ellipse.Center, ellipse.LongAxisLenght / 10);
        }

        /// <summary>
        /// Stores a Tunnel with the midpoint of the two centres as Start and centerP1 minus
        /// centerP2 as its direction; GetHaveDrawedTunnel counts these entries.
        /// </summary>
        public void DrawTunnel(Coordinate centerP1, Coordinate centerP2, double Radius)
        {
            SupportFaces.Add(new FmosActor<Visual3D, Tunnel>(renderView.DrawPipe(centerP1.GetPoint3D(), centerP2.GetPoint3D(), Radius, 0.1),
            new Tunnel() 
            {
                Start=(centerP1+centerP2)/2,
                Radius=Radius,
                DirectionVector=centerP1-centerP2
            }));
            DrawSupportLine(centerP1.GetPoint3D(), centerP2.GetPoint3D(), Colors.Yellow);
        }

        protected override Visual3D DrawArrow(ICoordinate p1, ICoordinate p2, System.Windows.Media.Color color,CoordinateVector coordinateVer)
        {
            var arrow= renderView.DrawArrow(p1.GetPoint3D(), p2.GetPoint3D(), new SolidColorBrush(color),0.1);
            // Clicking the arrow sends OnTips three lines: the point name, the variation length
            // and the projection length, each in mm with two decimals.
            arrow.MouseDown += (s, e) => 
            {
                OnTips?.Invoke(String.Join("\r\n", new string[] {
                            coordinateVer.POINT_NAME,
                            $"{FormatHelper.GetWord("Variation")}:{coordinateVer.VerVector.GetLenght():F2}mm",
                            $"{FormatHelper.GetWord("ProjectionComponent") }/{FormatHelper.GetWord("Convergence")}:{coordinateVer.ProjectVector.GetLenght():F2}mm"
                }));
            };
            return arrow;
        }

        /// <summary>
        /// Puts one ball of size matchRange*0.5 at each selectable study point and at each overlay
        /// point. All of them go into SupportFaces, which ExitSelectMode later empties.
        /// </summary>
        public void UseSelectMode(IEnumerable<StudyPoint> selectableSps)
        {
            foreach (var item in selectableSps)
            {
                var point3D = item.GetPoint3D();
                var shape=renderView.DrawBall(point3D, matchRange * 0.5, item.IsControlPoint ? cpDefBrush : spDefBrush);
                SupportFaces.Add(new FmosActor<Visual3D, StudyPoint>(shape, item));
            }
            foreach (var item in SupportPoints)
            {
                Point3D point3D = Overlay.GetPosition3D(item);
                var shape=renderView.DrawBall(point3D, matchRange * 0.5, spDefBrush);
                SupportFaces.Add(new FmosActor<Visual3D, Ellipse>(shape,item));
            }
        }

        /// <summary>
        /// Replaces the first study-point ball within matchRange (inclusive) with a yellow ball;
        /// overlay-point balls are never matched.
        /// </summary>
        public void HightLightPoint(Point3D coordinate)
        {
            foreach (var item in SupportFaces)
            {
                if (item is FmosActor<Visual3D, StudyPoint>)
                {
                    var sp = (item as FmosActor<Visual3D, StudyPoint>).Geometry;
                    var len = (sp.GetPoint3D() - coordinate).Length;
                    if (len<=matchRange)
                    {
                        var shape = renderView.DrawBall(sp.GetPoint3D(), matchRange * 0.5, Brushes.Yellow);
                        SupportFaces.Add(new FmosActor<Visual3D, StudyPoint>(shape,sp));
                        SupportFaces.Remove(item);
                        renderView.Remove(new Visual3D[] {item.ActorVisual });
                        // The break is required because SupportFaces was just changed, and
                        // continuing the foreach would throw.
                        break;
                    }
                }
               
            }
        }

        /// <summary>
        /// Clears every SupportFaces entry, not only select balls, so planes, tunnels and surfaces
        /// drawn earlier are removed too.
        /// </summary>
        public void ExitSelectMode()
        {
            foreach (var item in SupportFaces)
            {
                renderView.Remove(new Visual3D[] { item.ActorVisual });
            }
            SupportFaces.Clear();
        }

        public void DrawAngleText(Point3D point3D, string text, Color brush)
        {
            // Uses the control's FontSize, while DrawSupportText uses commonFontSize.
            var te = renderView.DrawText(point3D, text, FontSize,new SolidColorBrush(brush));
            SupportTexts.Add(te);
        }

        public int GetHaveDrawedTunnel() => SupportFaces.Where(s => s is FmosActor<Visual3D, Tunnel>).Count();

        /// <summary>
        /// Samples the fit function on a grid of row by column cells, 90 by 90 by default, and
        /// colours it with a red, white and blue gradient.
        /// </summary>
        public void DrawSurface(IEnumerable<ICoordinate> coordinates, Func<double, double, double> getFitingZFunc, int row = 90, int column = 90)
        {
            var surface = renderView.DrawSurface(coordinates.Select(t=>t.GetPoint3D()), getFitingZFunc,
                getColorValues: null, brush:BrushHelper.CreateGradientBrush(new Color[] { Colors.Red, Colors.White, Colors.Blue }), rows:row, columns:column);
            SupportFaces.Add(new FmosActor<Visual3D, IEnumerable<ICoordinate>>(surface,coordinates));
        }

        protected override void Remove(Visual3D visual)
        {
            renderView.Remove(new Visual3D[] { visual });
        }

        protected override void Remove(TextBlock visual)
        {
            renderView.Remove(visual);
        }

        /// <summary>
        /// Each array must hold at least three values, read as X, Y and Z; any extra values are
        /// ignored.
        /// </summary>
        protected override Visual3D DrawLines(IEnumerable<double[]> points, Color color)
        {
            var p3s = new List<Point3D>();
            foreach (var item in points)
            {
                p3s.Add(new Point3D(item[0], item[1], item[2]));
            }

            var ld = renderView.DrawLines(p3s, color);
            ld.Thickness = lineThickness;
            return ld;
        }

        /// <summary>
        /// Text from the base class also uses the control's FontSize.
        /// </summary>
        protected override TextBlock DrawText(ICoordinate coordinate, string text, Color color)
        {
            return renderView.DrawText(coordinate.GetPoint3D(), text, FontSize, new SolidColorBrush(color));
        }

        protected override Visual3D drawArrow(ICoordinate p1, ICoordinate p2, Color color)
        {
            return renderView.DrawArrow(p1.GetPoint3D(), p2.GetPoint3D(), new SolidColorBrush(color),0.1);
        }

        /// <summary>
        /// Returns a 2D overlay ellipse at the projected point rather than a 3D visual.
        /// </summary>
        protected override Ellipse DrawPlanePoint(ICoordinate p, double size, Color color)
        {
            return renderView.DrawPoint(p.GetPoint3D(), size, new SolidColorBrush(color));
        }

        protected override Visual3D DrawFace(IEnumerable<ICoordinate> coordinates, System.Windows.Media.Color brush)
        {
            return renderView.DrawFace(coordinates.Select(t=>t.GetPoint3D()), new SolidColorBrush(brush));
        }
    }
}
