/*
 * Map control that draws survey data from an ErrorEllipseBLL: study points, station-to-point
 * arrows, design points, design paths and error ellipses. Initial must run before anything else;
 * it sets the map extent from all the points and draws them once, and later calls only replace the
 * BLL. Design points and paths are recorded in dictionaries from each object to its shapes.
 * Selection changes use these to recolour them, and the Get methods use them to turn selected
 * shapes back into design objects. The two Add methods start interactive map commands whose
 * callbacks add the item to the BLL and then draw it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using QuariLor;
using QuariLor.Geometry;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix.OtherModel;
using VELVIVIK.Page.Map;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    /// <summary>
    /// Map.xaml 的交互逻辑
    /// </summary>
    public partial class Map : UserControl, ICadMap
    {
        /// <summary>
        /// Set only when map.Initial succeeds, so a failed first attempt lets the next Initial call
        /// try again.
        /// </summary>
        private bool haveInitial { get; set; } = false;

        /// <summary>
        /// Shapes from the last DrawEllipse(BLL, results) call, removed from the map at the start
        /// of the next call.
        /// </summary>
        private List<Shape> ellipsies { get; } = new List<Shape>();
        private Dictionary<DesignStudyPoint, Shape> designStudyPoints { get; } = new Dictionary<DesignStudyPoint, Shape>();
        /// <summary>
        /// Each design path is drawn as an arrow of several lines, so selecting any one of them
        /// counts as selecting the whole path.
        /// </summary>
        private Dictionary<DesignMeasurePath, Line[]> designPaths { get; } = new Dictionary<DesignMeasurePath, Line[]>();
        /// <summary>
        /// Point-name labels, kept so that deleting a design point can also remove its label.
        /// </summary>
        private Dictionary<DesignStudyPoint, TextBlock> designStudyPointTxts { get; } = new Dictionary<DesignStudyPoint, TextBlock>();

        public Map()
        {
            InitializeComponent();
            this.map.SelectionChanged += Map_SelectionChanged;
        }

        /// <summary>
        /// Repaints all design shapes gray, then colours the selected ones light green. Points get
        /// only a green fill, and paths turn green on every line of the arrow. Study points and
        /// station arrows are not in the dictionaries, so selection never recolours them.
        /// </summary>
        private void Map_SelectionChanged(List<FrameworkElement> obj)
        {
            //清空选择的点线
            foreach (var item in designStudyPoints)
            {
                item.Value.Fill = Brushes.Gray;
                item.Value.Stroke = Brushes.Gray;
            }
            foreach (var item in designPaths)
            {
                foreach (var line in item.Value)
                {
                    line.Stroke = Brushes.Gray;
                }
            }
            //选择新的点线
            foreach (var item in obj)
            {
                //绘制选择的点
                foreach (var sd in designStudyPoints)
                {
                    // Reference comparison between the selected element and the stored shape.
                    if (sd.Value == item)
                    {
                        (item as Shape).Fill = Brushes.LightGreen;
                    }
                }
                //绘制选择的线
                foreach (var path in designPaths)
                {
                    if (path.Value.Contains(item))
                    {
                        foreach (var line in path.Value)
                        {
                            line.Stroke = Brushes.LightGreen;
                        }
                    }
                }
            }
        }

        public ErrorEllipseBLL BLL { get; set; }

        public void Initial(ErrorEllipseBLL BLL)
        {
            this.BLL = BLL;
            // On later calls only the BLL is swapped, and nothing already drawn is redrawn.
            if (haveInitial)
            {
                //无需绘制
                return;
            }
            else
            {
                //绘制点线和设计点线
                var pts = new List<ICoordinate>();
                pts.AddRange(BLL.StudyPoints);
                // The extent covers both survey points and design points.
                pts.AddRange(BLL.DesignSps);
                #region 如果点数小于2
                // Pads the list to two points. Example: a single point at E 500, N 200 gains one
                // at (600, 300), giving a 100 by 100 extent. With no points, the extent runs from
                // the origin to the control's current pixel size.
                if (pts.Count < 2)
                {
                    if (pts.Count == 0)
                    {
                        pts.Add(new Coordinate(0, 0, 0));
                        pts.Add(new Coordinate(this.ActualWidth, this.ActualHeight, 0));
                    }
                    else
                    {
                        pts.Add(new Coordinate(pts[0].E + 100, pts[0].N + 100, 0));
                    }
                }
                #endregion
                // If the map cannot initialise, nothing is drawn and haveInitial stays false.
                this.haveInitial = this.map.Initial(pts);
                if (!this.haveInitial)
                {
                    return;
                }

                foreach (var sp in BLL.StudyPoints)
                {
                    // Control points are drawn as triangles, all others as cells.
                    var shape = this.map.DrawPoint(sp.E, sp.N, null, sp.IsControlPoint ? ShapeType.Triangle : ShapeType.Cell);
                    //显示点号
                    this.map.DrawText(sp.E, sp.N, sp.POINT_NAME, Brushes.Gray);
                }
                // Each key is a station; a yellow arrow is drawn from it to each of its listed
                // points.
                foreach (var stpoint in BLL.StPoints)
                {
                    foreach (var sp in stpoint.Value)
                    {
                        var lines = this.map.DrawArrow(stpoint.Key.E, stpoint.Key.N, sp.E, sp.N);
                        foreach (var item in lines)
                        {
                            item.Stroke = Brushes.Yellow;
                        }
                    }
                }

                //绘制设计点
                foreach (var sp in BLL.DesignSps)
                {
                    DrawDesignPoint(sp);
                }
                //绘制设计路线
                foreach (var sp in BLL.DesignMeasurePaths)
                {
                    DrawDesignPath(sp);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the same path object is drawn twice.
        /// </summary>
        private void DrawDesignPath(DesignMeasurePath st)
        {
            var lines = this.map.DrawArrow(st.Point1.E, st.Point1.N, st.Point2.E, st.Point2.N);
            foreach (var line in lines)
            {
                line.Stroke = Brushes.Gray;
            }
            this.designPaths.Add(st, lines);
        }

        private void DrawDesignPoint(DesignStudyPoint s)
        {
            var shape = this.map.DrawPoint(s.E, s.N, null, s.IsControlPoint ? ShapeType.Triangle : ShapeType.Cell);
            shape.Fill = Brushes.Gray;
            var txt = this.map.DrawText(s.E, s.N, s.POINT_NAME, Brushes.Gray);
            this.designStudyPoints.Add(s, shape);
            this.designStudyPointTxts.Add(s, txt);
        }

        /// <summary>
        /// Clears the previous ellipses, then draws one ellipse per non-control result. Both
        /// semi-axes are scaled by MapShapeWidth × 10, e.g. EllipseE 0.002 with MapShapeWidth 5
        /// gives 0.1 on the map.
        /// </summary>
        public void DrawEllipse(ErrorEllipseBLL BLL, List<BaseAdjResult> baseAdjResults)
        {
            this.ellipsies.ForEach((ep) => this.map.Remove(ep));
            foreach (var sp in baseAdjResults)
            {
                if (!sp.IsControlPoint)
                {
                    //绘制点误差椭圆
                    var ellipse = this.map.DrawEllipse(sp.E, sp.N, sp.EllipseE * this.map.MapShapeWidth * 10, sp.EllipseF * this.map.MapShapeWidth * 10, sp.EllipseAzimuth);
                    this.ellipsies.Add(ellipse);
                }
            }
        }

        public void AddDesignSp()
        {
            this.map.ExecuteCmd(new AddDesignPointCommand(this.map)
            {
                FinishCommandCallBack = new Action<double, double>((double X, double Y) =>
                {
                    // When the BLL accepts the point, the last entry of DesignSps is drawn as the
                    // new one.
                    if (BLL.AddDesignStudyPoint(X, Y))
                    {
                        DrawDesignPoint(BLL.DesignSps[BLL.DesignSps.Count - 1]);
                    }
                })
            });
        }

        public void AddDesignPath()
        {
            this.map.ExecuteCmd(new AddDesignPathCommanad(this.map)
            {
                CommandFinsihCallBack = new Action<ICoordinate, ICoordinate>((ICoordinate p1, ICoordinate p2) =>
                {
                    // AddPath takes no arguments, so both endpoints are set on the BLL first. Each
                    // clicked position is resolved to a nearby existing point, using MapShapeWidth
                    // as the second argument.
                    BLL.SelectPoint1 = BLL.GetNearestPoint(p1, this.map.MapShapeWidth);
                    BLL.SelectPoint2 = BLL.GetNearestPoint(p2, this.map.MapShapeWidth);
                    if (BLL.AddPath())
                    {
                        DrawDesignPath(BLL.DesignMeasurePaths[BLL.DesignMeasurePaths.Count - 1]);
                    }
                })
            });
        }

        /// <summary>
        /// Removes only the map shapes; points this control never drew are skipped.
        /// </summary>
        public void DeleteDesignStudyPoint(List<DesignStudyPoint> ps)
        {
            foreach (var sp in ps)
            {
                if (this.designStudyPoints.ContainsKey(sp))
                {
                    this.map.Remove(this.designStudyPoints[sp]);
                    this.map.Remove(this.designStudyPointTxts[sp]);
                    this.designStudyPoints.Remove(sp);
                }
            }
        }

        public void DeleteDesignPath(List<DesignMeasurePath> paths)
        {
            foreach (var sp in paths)
            {
                if (this.designPaths.ContainsKey(sp))
                {
                    foreach (var item in this.designPaths[sp])
                    {
                        this.map.Remove(item);
                    }
                    this.designPaths.Remove(sp);
                }
            }
        }

        /// <summary>
        /// Maps the current map selection back to design points; selected shapes that are not
        /// design points are ignored.
        /// </summary>
        public List<DesignStudyPoint> GetDesignStudyPoints()
        {
            var selection = this.map.Selections;
            var ps = new List<DesignStudyPoint>();
            foreach (var item in selection)
            {
                foreach (var sp in designStudyPoints)
                {
                    if (sp.Value == item)
                    {
                        ps.Add(sp.Key);
                    }
                }
            }
            return ps;
        }

        /// <summary>
        /// A path is returned once for each of its lines that is selected, so it can appear more
        /// than once.
        /// </summary>
        public List<DesignMeasurePath> GetDesignMeasurePaths()
        {
            var selection = this.map.Selections;
            var ps = new List<DesignMeasurePath>();
            foreach (var item in selection)
            {
                foreach (var sp in designPaths)
                {
                    if (sp.Value.Contains(item))
                    {
                        ps.Add(sp.Key);
                    }
                }
            }
            return ps;
        }

        /// <summary>
        /// Draws an ellipse centred at X + CenterX, Y + CenterY, then each theoretical point
        /// labelled with its error to four decimals. These shapes are not stored in ellipsies, so
        /// the other DrawEllipse overload does not remove them. TheoryY and Errors must be at least
        /// as long as TheoryX.
        /// </summary>
        public void DrawEllipse(EllipseArgs args)
        {
            this.map.DrawEllipse(args.X+args.CenterX, args.Y + args.CenterY, args.a, args.b, args.Angle);
            for (int i = 0; i < args.TheoryX.Length; i++)
            {
                this.map.DrawPoint(args.TheoryX[i], args.TheoryY[i]);
                this.map.DrawText(args.TheoryX[i], args.TheoryY[i], args.Errors[i].ToString("F4"), Brushes.Gray);
            }
        }
    }
}
