/*
 * A window for defining convergence pairs between study points on a map and displaying them. On
 * load it draws every study point, red for control points and orange for the rest, then a
 * light-green line for each stored pair whose two points are found by ID. Adding a pair runs
 * AddConvergenceMateCommand, snaps each pick to a study point, asks for a name and draws the pair
 * if SpaceConvergenceBLL accepts it. Selection flows both ways: clicking a line sets
 * BLL.SelectedConvergence, and that property's change notification makes the line and its
 * endpoints blink red. The two dictionaries map model objects to their drawn shapes, and lookups,
 * highlighting and removal all depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using QuariLor;
using VELVIVIK.Page.Map;
using TMOS_BLL.DataBrowseBLL.ThreeDAnalyse;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SpaceConvergence
{
    /// <summary>
    /// Frm_SpaceConvergence.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SpaceConvergence : Window
    {
        public SpaceConvergenceBLL BLL { get; set; }
        /// <summary>
        /// Drawn line for each pair; only DrawConvergences fills it, and it turns a selected line
        /// back into its model object.
        /// </summary>
        Dictionary<ConvergenceMate, Line> ConvergenceMates { get; } = new Dictionary<ConvergenceMate, Line>();
        /// <summary>
        /// Marker shape for each study point, filled in TS_Loaded; indexing it with a point that
        /// was never drawn throws KeyNotFoundException.
        /// </summary>
        Dictionary<StudyPoint, Shape> Points { get; } = new Dictionary<StudyPoint, Shape>();
        /// <summary>
        /// The line and endpoints currently highlighted, kept so the next HightLight call can
        /// return them to their normal look.
        /// </summary>
        Line heightLightLine;
        StudyPoint p1, p2;
        /// <summary>
        /// Creates the business layer from the project and task, then subscribes to map selection
        /// and to the BLL property and message events.
        /// </summary>
        public Frm_SpaceConvergence(TMOSProject fmosProject, TMOSTask task)
        {
            BLL = new SpaceConvergenceBLL(fmosProject, task);
            InitializeComponent();

            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            Map.SelectionChanged += Map_SelectionChanged;
            BLL.PropertyChanged += BLL_PropertyChanged;
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
        }

        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            // Shows each broadcast message text in the window's message box; the second argument
            // is not used.
            this.msgbox.MessageShow(arg1, 10);
        }

        private void BLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(BLL.SelectedConvergence):
                    if (BLL.SelectedConvergence != null)
                    {
                        HightLight(BLL.SelectedConvergence);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the first Line in the selection is considered: the loop stops after it whether or
        /// not it belongs to a pair, and non-line elements before it are skipped.
        /// </summary>
        private void Map_SelectionChanged(List<FrameworkElement> obj)
        {
            foreach (var item in obj)
            {
                if (item is Line)
                {
                    foreach (var kv in ConvergenceMates)
                    {
                        if (kv.Value == item)
                        {
                            BLL.SelectedConvergence = kv.Key;
                            break;
                        }
                    }
                    break;

                }
            }
        }
        /// <summary>
        /// Only builds the XAML content; it creates no BLL and wires no events.
        /// </summary>
        public Frm_SpaceConvergence()
        {
            InitializeComponent();
        }

        private void btn_AddConvergenceMate_Click(object sender, RoutedEventArgs e)
        {
            Map.ExecuteCmd(new AddConvergenceMateCommand(Map)
            {
                FinishCmdCallBack = (p1, p2) =>
                {
                    // Each click snaps to the closest study point within 0.5 map units; if either
                    // click has no such point, the pick is silently dropped.
                    StudyPoint nearestPoint1 = getNearestPoint(p1);
                    StudyPoint nearestPoint2 = getNearestPoint(p2);

                    if (nearestPoint1 == null || nearestPoint2 == null)
                    {

                    }
                    else
                    {
                        // The name dialog starts with both point names separated by a space;
                        // cancelling it adds nothing.
                        Frm_InputString frm_InputString = new Frm_InputString() { InputString = nearestPoint1.POINT_NAME + " " + nearestPoint2.POINT_NAME };
                        if (!frm_InputString.ShowDialog().GetValueOrDefault())
                            return;
                        if (BLL.AddConvergenceMate(frm_InputString.InputString, nearestPoint1, nearestPoint2))
                        {
                            // The new pair is taken to be the last entry of BLL.Convergences when
                            // it is drawn.
                            DrawConvergences(BLL.Convergences[BLL.Convergences.Count - 1], nearestPoint1, nearestPoint2);
                        }

                    }
                }
            });
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            // If the map fails to initialise with the study points, nothing is drawn.
            if (!Map.Initial(BLL.StudyPoints.ToList<ICoordinate>()))
            {

            }
            else
            {
                foreach (var item in BLL.StudyPoints)
                {
                    // Control points get the Stand shape in red and all others a circle in orange;
                    // each name is drawn in black at the same position.
                    var shape = Map.DrawPoint(item.E, item.N, null, item.IsControlPoint ? ShapeType.Stand : ShapeType.Circle);
                    shape.Fill = item.IsControlPoint
                        ? Brushes.Red
                        : Brushes.Orange;
                    var text = Map.DrawText(item.E, item.N, item.POINT_NAME, Brushes.Black);
                    Points.Add(item, shape);
                }

                // Stored pairs whose IDs match no study point are skipped and get no line.
                foreach (var item in BLL.Convergences)
                {
                   var sp1 = BLL.StudyPoints.Find(s => s.ID == item.Point1Id);
                    var sp2 = BLL.StudyPoints.Find(s => s.ID == item.Point2Id);
                    if (sp1 != null && sp2 != null)
                    {
                        DrawConvergences(item, sp1, sp2);
                    }

                }

            }
        }

        /// <summary>
        /// 画出收敛线
        /// </summary>
        /// <param name="conv"></param>
        /// <param name="nearestPoint1"></param>
        /// <param name="nearestPoint2"></param>
        private void DrawConvergences(ConvergenceMate conv, StudyPoint nearestPoint1, StudyPoint nearestPoint2)
        {
            // Both endpoints must already be in Points, and adding the same pair twice throws,
            // because Dictionary.Add rejects a duplicate key.
            Points[nearestPoint1].Fill = Brushes.LightGreen;
            Points[nearestPoint2].Fill = Brushes.LightGreen;
           
            ConvergenceMates.Add(conv, Map.DrawLine(nearestPoint1.E, nearestPoint1.N, nearestPoint2.E, nearestPoint2.N, Brushes.LightGreen));
        }

        /// <summary>
        /// Returns the study point nearest the coordinate by plain distance over E and N, but only
        /// within 0.5 units: distances of 0.3 and 0.4 give the 0.3 point, while 0.6 and 0.9 give
        /// null.
        /// </summary>
        StudyPoint getNearestPoint(ICoordinate coordinate)
        {
            var minDis = double.MaxValue;
            StudyPoint result = null;
            foreach (var item in BLL.StudyPoints)
            {
                double dN = item.N - coordinate.N;
                double dE = item.E - coordinate.E;
                double dis = Math.Sqrt(dN * dN + dE * dE);
                if (dis < minDis && dis < 0.5)
                {
                    minDis = dis;
                    result = item;
                }
            }
            return result;
        }

        private void btn_RemoveConvergenceMate_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.SelectedConvergence == null)
            {
                return;
            }
           ConvergenceMate conv= BLL.SelectedConvergence;
                // The map and dictionaries change only when the business layer reports that the
                // removal succeeded.
                if (BLL.RemoveConvergenceMate())
                {
                    Map.Remove(ConvergenceMates[conv]);
                ConvergenceMates.Remove(conv);
                var sp1 = BLL.StudyPoints.Find(s => s.ID == conv.Point1Id);
                var sp2 = BLL.StudyPoints.Find(s => s.ID == conv.Point2Id);
                 if(sp1!=null&&sp2!=null)
                    {
                        // Endpoints return to their role colours, and normalAnimation replaces any
                        // running blink with a constant opacity of 1.
                        Points[sp1].Fill = sp1.IsControlPoint
                            ? Brushes.Red
                            : Brushes.Orange;

                        Points[sp2].Fill = sp2.IsControlPoint
                       ? Brushes.Red
                       : Brushes.Orange;
                    Points[sp1].BeginAnimation(UIElement.OpacityProperty, normalAnimation);
                    Points[sp2].BeginAnimation(UIElement.OpacityProperty, normalAnimation);


                }
                }
        }

        private void list_convs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (BLL.SelectedConvergence == null)
            {
                return;
            }
            // Besides highlighting, it zooms the map to the span of the pair's two endpoints when
            // both are found.
            HightLight(BLL.SelectedConvergence);
          
            var sp1 = BLL.StudyPoints.Find(s => s.ID == BLL.SelectedConvergence.Point1Id);
            var sp2 = BLL.StudyPoints.Find(s => s.ID == BLL.SelectedConvergence.Point2Id);
            if (sp1 != null && sp2 != null)
            {
                Map.Zoom(sp1.E, sp1.N, sp2.E, sp2.N);
            }
        }

        /// <summary>
        /// Restores the previously highlighted line and endpoints, then makes the given pair blink
        /// red; if conv has no drawn line, only the restore is done.
        /// </summary>
        void HightLight(ConvergenceMate conv)
        {
            // The previous line goes back to light green and stops blinking; null here means
            // nothing has been highlighted yet.
            if (heightLightLine!=null)
            {
                heightLightLine.Stroke=Brushes.LightGreen;

                heightLightLine.BeginAnimation(UIElement.OpacityProperty, normalAnimation);
            }
          
            if (p1!=null&& Points.Keys.Contains(p1))
            {
                Points[p1].Fill = Brushes.LightGreen; 
                Points[p1].BeginAnimation(UIElement.OpacityProperty, normalAnimation);
            }
            if (p2 != null && Points.Keys.Contains(p1))
            {
                Points[p2].Fill = Brushes.LightGreen;
                Points[p2].BeginAnimation(UIElement.OpacityProperty, normalAnimation);
            }

            if (!ConvergenceMates.ContainsKey(conv))
            {
                return;
            }
                ConvergenceMates[conv].BeginAnimation(UIElement.OpacityProperty, hightLightAnimation);
            heightLightLine = ConvergenceMates[conv];
            heightLightLine.Stroke = Brushes.Red;
            var sp1 = BLL.StudyPoints.Find(s => s.ID == BLL.SelectedConvergence.Point1Id);
            var sp2 = BLL.StudyPoints.Find(s => s.ID == BLL.SelectedConvergence.Point2Id);
            if(sp1!=null&&sp2!=null)
            {
                // Endpoints are stored only when both are found; otherwise p1 and p2 keep the
                // previous pair.
                p1 = sp1;
                p2 = sp2;
                Points[p1].BeginAnimation(UIElement.OpacityProperty, hightLightAnimation);
                Points[p2].BeginAnimation(UIElement.OpacityProperty, hightLightAnimation);
                Points[p1].Fill = Brushes.Red;
                Points[p2].Fill = Brushes.Red;
            }
        }

      /// <summary>
      /// The blink raises opacity from 0 to 1 over one second and then lowers it again, repeating
      /// forever, so one full cycle takes two seconds.
      /// </summary>
      static DoubleAnimation hightLightAnimation = new DoubleAnimation()
        {
            From = 0,
            To = 1,
            Duration = new Duration(TimeSpan.FromSeconds(1)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever
        };
       /// <summary>
       /// With From and To both 1, it pins opacity at full visibility and, applied to the same
       /// property, replaces a running blink.
       /// </summary>
       static DoubleAnimation normalAnimation = new DoubleAnimation()
        {
            From = 1,
            To = 1,
            AutoReverse = false
        };

    }
}
