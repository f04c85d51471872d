/*
 * Hosts a CAD drawing control, reached through the Editor control, that shows survey points and
 * the measurement paths between them, and lets the user add, move, link, pick and delete them with
 * the mouse. Each interactive public method (AddCsp, AddMsLine, AddTwoWayMsLine, MovePoint,
 * PickUpTowPoint, PickPoint) stores the caller's callbacks and then calls DoCommand with a command
 * number. The control answers with ImplementCommandEvent, whose handler prompts for points, snaps
 * them to the nearest drawn point, asks the callback, and only then draws and records the result.
 * drawPoints and drawLines keep each drawn item together with its CAD entity ids, so that erasing,
 * redrawing and deleting stay in step with the drawing. isDrawingMsLine and MsLineBeginPoint carry
 * the first pick of a command into the mouse-move handler, which publishes the live LineLenght.
 */
using AxMxDrawXLib;
using MxDrawXLib;
using AlveTix.CadClass;
using QuariLor;
using QuariLor.TIN;
using QuariLor.TraverseNet.AdjustDataSimulator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TraverseMxCadEditor
{
    /// <summary>
    /// 可用于设站的CAD编辑器。已经被验证的路线路数据和控制点数据可以呈现到CAD上，然后机试切换测站。而建议路线可以在Cad上进行手绘。
    /// </summary>
    public partial class Frm_CadEditor : Form, INotifyPropertyChanged
    {
        /// <summary>
        /// The property name passed in PropertyChanged whenever LineLenght changes, so listeners
        /// can compare the event's name against it.
        /// </summary>
        public const string LINE_LENGHT = nameof(LineLenght);
        /// <summary>
        /// Every draw, erase, command and refresh call in this form goes through this control. It
        /// is taken from the editor created in the designer code.
        /// </summary>
        private AxMxDrawX axMxDrawX;
        public Frm_CadEditor()
        {
            // Must run first, because it creates editor, whose control is captured on the next
            // line.
            InitializeComponent();
            axMxDrawX = editor.AxMxDrawX;
            SizeChanged += Frm_CadEditor_SizeChanged;
            axMxDrawX.ImplementCommandEvent += axMxDrawX1_ImplementCommandEvent;
            axMxDrawX.MouseEvent += axMxDrawX_MouseEvent;
            axMxDrawX.PreviewKeyDown += axMxDrawX_PreviewKeyDown;
            // While a mark is in drawPoints, any property change on its point redraws that mark
            // and its attached lines. Removing the mark detaches the hook. Only the first new or
            // old item is handled, which matches the single-item Add and Remove calls in this
            // class. A Reset, as raised by drawPoints.Clear, takes neither branch.
            drawPoints.CollectionChanged += (s, e) =>
              {
                  if (e.Action == NotifyCollectionChangedAction.Add)
                  {
                      MyDrawPoint p = (MyDrawPoint)(e.NewItems[0]);
                      p.Point.OnPropertyChanged = () => { ReDrawPoint(p); };
                  }
                  else if (e.Action == NotifyCollectionChangedAction.Remove)
                  {
                      MyDrawPoint f = (MyDrawPoint)(e.OldItems[0]);
                      f.Point.OnPropertyChanged = null;
                  }
              };
        }


        /// <summary>
        /// Keeps the CAD control the same size as the borderless form.
        /// </summary>
        private void Frm_CadEditor_SizeChanged(object sender, EventArgs e)
        {
            axMxDrawX.Size = this.Size;

        }

        #region EditCommand

        //添加测站,添加点,添加两点(点线),移动点,选择物体(多个,用于形成点线)
        /// <summary>
        /// 点击一个点后发生改变 行参（TraverseNetManager.RemoveStationPoint）
        /// </summary>
        public Action<List<ICsPoint>> DeletePointsCallBack { get; set; }
        public Action<List<IMeasurePath>> DeleteLinesCallBack { get; set; }
        /// <summary>
        /// The Delete key erases the selected marks and lines and drops them from the lists. It
        /// then passes the removed points and paths to the owner so its data can follow. Both
        /// callbacks run even when the lists are empty.
        /// </summary>
        private void axMxDrawX_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedPointsAndLines(out List<ICsPoint> cps, out List<IMeasurePath> lps);// 会改变 Drawpoints
                DeletePointsCallBack?.Invoke(cps);
                DeleteLinesCallBack?.Invoke(lps);
            }
        }

        /// <summary>
        /// True only between the first and second pick of a line-drawing or two-point pick command.
        /// The mouse-move handler reads it together with MsLineBeginPoint.
        /// </summary>
        private bool isDrawingMsLine = false;
        private MxDrawPoint MsLineBeginPoint = null;

        [Description("鼠标事件")]
        private void axMxDrawX_MouseEvent(object sender, _DMxDrawXEvents_MouseEventEvent e)
        {
            // 首先是, 鼠标移动时刷新 LineLenght
            switch (e.lType)
            {
                // On mouse move during a two-pick command, the value is the distance from the
                // first pick to the cursor. For example, a start at (0,0) and the cursor at (3,4)
                // give 5. Otherwise it is null, so bound displays clear.
                case 1://MOUSE_MOVE 
                    if (isDrawingMsLine && MsLineBeginPoint != null)
                    {
                        var tmpX = e.dX - MsLineBeginPoint.x;
                        var tmpY = e.dY - MsLineBeginPoint.y;
                        LineLenght = Math.Sqrt(tmpX * tmpX + tmpY * tmpY);
                    }
                    else
                    {
                        LineLenght = null;
                    }
                    break;
                // On left button up, the click is reported in document coordinates, whatever
                // command is active.
                case 2: //MOUSE_LUP 
                    OnUserClickMap?.Invoke(e.dX, e.dY);
                    break;
            }
        }
        public Action<double, double> OnUserClickMap { get; set; }


        /// <summary>
        /// 移除指定的 测站点
        /// </summary>
        public void DeletePoint(params ICsPoint[] csPoints)
        {
            // Marks are matched by reference to the given point, and points that are not drawn are
            // skipped. Both the symbol and the label entity are erased before the mark leaves the
            // list, which also detaches its redraw hook. The display is refreshed once, after the
            // whole loop.
            foreach (var csPoint in csPoints)
            {
                var markToDelete = drawPoints.FirstOrDefault(t => t.Point == csPoint);
                if (markToDelete != null)
                {
                    axMxDrawX.Erase(markToDelete.MxID);
                    axMxDrawX.Erase(markToDelete.MxTextID);
                    drawPoints.Remove(markToDelete);
                }
            }
            axMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// 删去已经现在已经被选择的控制点和线路
        /// </summary>
        public void DeleteSelectedPointsAndLines(out List<ICsPoint> selectPoints, out List<IMeasurePath> selectlines)
        {
            // Each selected id is checked first as a point and then as a line. A line removed
            // because one of its ends was deleted is no longer in drawLines when its own id comes
            // up, so no path is reported twice.
            List<long> Ids = Editor.GetSelectedItemIds();
            selectPoints = new List<ICsPoint>();
            selectlines = new List<IMeasurePath>();
            foreach (var Id in Ids)
            {
                MyDrawPoint point;
                if ((point = drawPoints.FirstOrDefault(p => p.MxID == Id)) != null)
                {
                    drawPoints.Remove(point);
                    selectPoints.Add(point.Point);
                    axMxDrawX.Erase(point.MxTextID);

                    // Attached lines are found by point name, not by reference, so lines built
                    // from other point objects with the same name also go.
                    var targetLines = drawLines.FindAll((l) =>
                         l.Point1Coord.Point.POINT_NAME == point.Point.POINT_NAME || l.Point2Coord.Point.POINT_NAME == point.Point.POINT_NAME);
                    foreach (var line in targetLines)
                    {
                        drawLines.Remove(line);
                        selectlines.Add(line.Path);
                        axMxDrawX.Erase(line.MxID);
                    }
                }


                MyDrawLine targectline2;
                if ((targectline2 = drawLines.Find(l => l.MxID == Id)) != null)
                {
                    drawLines.Remove(targectline2);
                    selectlines.Add(targectline2.Path);
                    axMxDrawX.Erase(targectline2.MxID);
                }
                // Erases the selected entity itself. For a point this is its symbol. Entities kept
                // in neither list, such as pushpins or text, are erased here too, without any
                // bookkeeping.
                axMxDrawX.Erase(Id);
            }
            axMxDrawX.UpdateDisplay();
        }


        public void ZoomAll()
        {
            Editor.ZoomAll();
        }

        public void ZoomAt(double dLBx, double dLBy, double dRTx, double dRTy)
        {
            Editor.ZoomAt(dLBx, dLBy, dRTx, dRTy);
        }

        /// <summary>
        /// 获取视区坐标
        /// </summary>
        [Description("获取视区坐标")]
        public void GetViewDocCoord(ref double pLbx, ref double pLby, ref double pRtx, ref double pRty)
        {
            Editor.GetViewDocCoord(ref pLbx, ref pLby, ref pRtx, ref pRty);
        }

        /// <summary>
        /// Returns the first selected id that belongs to a point, in the order the editor reports
        /// them, or null when no point is selected.
        /// </summary>
        public MyDrawPoint GetSelectedPoint()
        {
            var ids = Editor.GetSelectedItemIds();
            MyDrawPoint point;
            foreach (long id in ids)
            {
                if ((point = drawPoints.FirstOrDefault(p => p.MxID == id)) != null)
                {
                    return point;
                }
            }
            return null;
        }

        public List<MyDrawPoint> GetSelectedPoints()
        {
            // drawPoints.Count is an upper bound on how many selected points there can be.
            var selectedPoints = new List<MyDrawPoint>(drawPoints.Count);
            var ids = Editor.GetSelectedItemIds();
            MyDrawPoint point;
            foreach (long id in ids)
            {
                if ((point = drawPoints.FirstOrDefault(p => p.MxID == id)) != null)
                {
                    selectedPoints.Add(point);
                }
            }
            return selectedPoints;
        }

        /// <summary>
        /// 给定一个测站已经修改的测站点，重新将这个按钮按照绘制
        /// </summary>
        /// <param name="MyDrawPoint">已经被修改了的点</param>
        public void ReDrawPoint(MyDrawPoint MyDrawPoint)
        {
            // The old symbol and label are erased, and the layer is set again before the point is
            // redrawn, so a change such as the station flag can move it to another layer. Every
            // line that touches the point by name is then erased and drawn again, so its ends
            // follow the point.
            if (MyDrawPoint == null)
                return;

            axMxDrawX.Erase(MyDrawPoint.MxID);
            axMxDrawX.Erase(MyDrawPoint.MxTextID);

            Editor.SetLayer(MyDrawPoint.Point, MyDrawPoint);
            Editor.DrawPoint(MyDrawPoint);

            var RelatedMyDrawPoints = drawLines.FindAll(p => p.Point1Coord.Point.POINT_NAME == MyDrawPoint.Point.POINT_NAME || p.Point2Coord.Point.POINT_NAME == MyDrawPoint.Point.POINT_NAME);
            foreach (MyDrawLine line in RelatedMyDrawPoints)
            {
                axMxDrawX.Erase(line.MxID);
                DrawMeasurePath(line);
            }

            axMxDrawX.UpdateDisplay();
        }


        [Description("各种鼠标命令回调")]
        private void axMxDrawX1_ImplementCommandEvent(object sender, _DMxDrawXEvents_ImplementCommandEventEvent e)
        {
            // The numbers match the ones passed to DoCommand by the public methods. 38 adds a
            // one-way path, 39 adds a path both ways, 40 moves a point and 41 picks two points.
            switch (e.iCommandId)
            {
                case CMD_ADD_CSP:
                    AddAndDrawCsp();
                    break;
                case 38:
                    AddAndDrawTraverseLine();
                    break;
                case 39:
                    AddAndDrawTraverseLine(true);
                    break;
                case 40:
                    movePoint();
                    break;
                case 41:
                    pickUpTowPoint();
                    break;
                case CMD_COMMON_PICK_POINT:
                    // A cancelled pick returns null, and then no callback runs.
                    MxDrawPoint p = pickPoint();
                    if (p == null)
                        return;
                    OnCommonPickPoint?.Invoke(p.x, p.y);
                    break;
            }
        }

        /// <summary>
        /// 添加双向线路路线段
        /// </summary>
        public void AddTwoWayMsLine(Func<IMeasurePath, bool> addLineCallBack)
        {
            // The callback must be stored before DoCommand, because the command handler reads it.
            this.AddLineCallBack = addLineCallBack;
            axMxDrawX.DoCommand((short)39);
        }

        /// <summary>
        /// 尝试移除一个点的回调函数
        /// </summary>
        public Func<ICsPoint, bool> RemovePointCallBack { get; set; }
        /// <summary>
        /// 移动一个点
        /// </summary>
        public void MovePoint(Func<ICsPoint, bool> removePointCallBack)
        {
            // Stores the approval callback that movePoint calls after it has changed the
            // coordinates.
            RemovePointCallBack = removePointCallBack;
            axMxDrawX.DoCommand((short)40);
        }

        [Description("移动点")]
        private void movePoint()
        {
            // Without a callback, no move is done at all.
            if (RemovePointCallBack == null)
                return;


            MxDrawUtility utility = new MxDrawUtility();
            MxDrawPoint p1 = utility.GetPoint(null, "点取第一点:");//获取用户输入的第一个点
            if (p1 == null)
            {
                isDrawingMsLine = false;
                return;
            }

            // isDrawingMsLine stays false in this command, so the live length stays null while the
            // user picks the target.
            MsLineBeginPoint = p1;


            MxDrawPoint p2 = utility.GetPoint(p1, "点取第二点:");//获取用户输入的第二个点

            if (p2 == null)
            {
                isDrawingMsLine = false;
                return;
            }


            // The first pick must fall within 2 × SpWidth of a drawn point, or nothing moves. The
            // coordinates are set before the callback is asked, and they are kept even if it
            // returns false. Only the redraw depends on the callback's answer.
            if (FindNearestPoint(out MyDrawPoint mark1, p1.x, p1.y))
            {
                mark1.Point.X = p2.x;
                mark1.Point.Y = p2.y;

                if (RemovePointCallBack(mark1.Point))
                    this.ReDrawPoint(mark1);

            }
        }

        [Description("选择一个物体")]
        public void Select(long Id)
        {
            // Selects a CAD entity by its id through Editor.
            Editor.Select(Id);
        }

        /// <summary>
        /// 用鼠标同时是否可以选中多个元素
        /// </summary>
        public bool SingleSelection { get => axMxDrawX.SingleSelection; set { axMxDrawX.SingleSelection = value; } }
        /// <summary>
        /// Clears the current selection through Editor.
        /// </summary>
        public void ClearSelections()
        {
            Editor.ClearSelections();
        }
        #endregion

        #region SiteSimulated

        /// <summary>
        /// 路线添加成功前提下的回调
        /// </summary>
        public Func<IMeasurePath, bool> AddLineCallBack { get; set; }

        /// <summary>
        /// 添加路线
        /// </summary>
        /// <returns></returns>
        public void AddMsLine(Func<IMeasurePath, bool> addLineCallBack)
        {
            // Command 38 runs AddAndDrawTraverseLine without the reverse path.
            this.AddLineCallBack = addLineCallBack;
            axMxDrawX.DoCommand((short)38);
        }
        /// <summary>
        /// Both picks are snapped to drawn points, and the path is named after their point names.
        /// The callback decides first. The line is drawn only if the callback accepts it, and it is
        /// recorded only if the drawing also succeeds. In two-way mode the reverse path goes
        /// through the same checks on its own, so one direction can be added without the other.
        /// </summary>
        private void AddAndDrawTraverseLine(bool TwoWay = false)
        {
            if (AddLineCallBack == null)
                return;

            // Set before the first prompt, so that once MsLineBeginPoint is known the mouse-move
            // handler shows the live length.
            isDrawingMsLine = true;
            MxDrawUtility utility = new MxDrawUtility();
            MxDrawPoint p1 = utility.GetPoint(null, "点取第一点:");//获取用户输入的第一个点
            if (p1 == null)
            {
                isDrawingMsLine = false;
                return;
            }
            MsLineBeginPoint = p1;


            MxDrawPoint p2 = utility.GetPoint(p1, "点取第二点:");//获取用户输入的第二个点

            if (p2 == null)
            {
                isDrawingMsLine = false;
                return;
            }

            // Cleared before snapping, so the length display stops after the second pick.
            isDrawingMsLine = false;
            if (FindNearestPoint(out MyDrawPoint mark1, p1.x, p1.y) && FindNearestPoint(out MyDrawPoint mark2, p2.x, p2.y))
            {
                MyDrawLine drawLine = new MyDrawLine
                {
                    Point1Coord = mark1,
                    Point2Coord = mark2,
                    Path = new MyMeasurePath
                    {
                        Point1 = mark1.Point.POINT_NAME,
                        Point2 = mark2.Point.POINT_NAME
                    },
                    Layer = Editor.TraverseDirLayer
                };
                // The && stops at the first false, so a path the callback rejects is never drawn.
                if (AddLineCallBack(drawLine.Path) && DrawMeasurePath(drawLine))
                    drawLines.Add(drawLine);

                if (TwoWay)
                {
                    drawLine = new MyDrawLine
                    {
                        Point1Coord = mark2,
                        Point2Coord = mark1,
                        Path = new MyMeasurePath
                        {
                            Point1 = mark2.Point.POINT_NAME,
                            Point2 = mark1.Point.POINT_NAME
                        },
                        Layer = Editor.TraverseDirLayer
                    };
                    if (AddLineCallBack(drawLine.Path) && DrawMeasurePath(drawLine))
                        drawLines.Add(drawLine);
                }


            }
            axMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// 找到最接近当前鼠标位置的点
        /// </summary>
        /// <param name="Point"></param>
        /// <param name="mouseX"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        private bool FindNearestPoint(out MyDrawPoint Point, double mouseX, double mouseY)
        {
            // Does a linear scan by straight-line distance. Because the test is a strict <, the
            // first of two equally near points wins. The match counts only if it is closer than 2
            // × SpWidth. With SpWidth 2 a pick 3.9 away snaps and one 4.0 away does not. An empty
            // list returns false.
            Point = null;
            double MinL = double.MaxValue;

            foreach (MyDrawPoint p in drawPoints)
            {
                double dx = p.Point.X - mouseX;
                double dy = p.Point.Y - mouseY;
                double TmpDistance = Math.Sqrt(dx * dx + dy * dy);
                if (TmpDistance < MinL)
                {
                    Point = p;
                    MinL = TmpDistance;
                }
            }

            if (Point != null && MinL < this.SpWidth * 2)
                return true;
            return false;

        }

        /// <summary>
        /// 拾取曲线状态下的，拾取点回调函数。如果拾取点成功，将调用这个回调函数。
        /// </summary>
        public Action<ICsPoint, ICsPoint> PickupPointCallBack { get; set; }
        /// <summary>
        /// Stores the callback, then runs command 41, which is handled by pickUpTowPoint.
        /// </summary>
        public void PickUpTowPoint(Action<ICsPoint, ICsPoint> pickupPointCallBack)
        {
            PickupPointCallBack = pickupPointCallBack;
            axMxDrawX.DoCommand((short)41);
        }

        /// <summary>
        /// Uses the same two-pick flow as line drawing but changes nothing. Both picks must snap
        /// before the two points are reported.
        /// </summary>
        private void pickUpTowPoint()
        {
            isDrawingMsLine = true;
            MxDrawUtility utility = new MxDrawUtility();
            MxDrawPoint p1 = utility.GetPoint(null, "点取第一点:");//获取用户输入的第一个点
            if (p1 == null)
            {
                isDrawingMsLine = false;
                return;
            }
            MsLineBeginPoint = p1;


            MxDrawPoint p2 = utility.GetPoint(p1, "点取第二点:");//获取用户输入的第二个点

            if (p2 == null)
            {
                isDrawingMsLine = false;
                return;
            }
            isDrawingMsLine = false;

            if (FindNearestPoint(out MyDrawPoint markstart, p1.x, p1.y) && FindNearestPoint(out MyDrawPoint markend, p2.x, p2.y))
            {
                PickupPointCallBack?.Invoke(markstart.Point, markend.Point);
            }
        }


        /// <summary>
        /// 满足可以添加，初始化测站点成功的情况下回调的委托
        /// </summary>
        public Func<ICsPoint, bool> AddPointCallBack { get; set; }

        /// <summary>
        /// 初始化测站点
        /// </summary>
        public Func<double, double, ICsPoint> InitialCspCallBack { get; set; }

        /// <summary>
        /// 添加一个测站点
        /// </summary>
        public void AddCsp(Func<double, double, ICsPoint> initialCspCallBack, Func<ICsPoint, bool> addPointCallBack)
        {
            // Both callbacks are stored before command 36 runs, because AddAndDrawCsp returns
            // early if either one is missing.
            InitialCspCallBack = initialCspCallBack;
            AddPointCallBack = addPointCallBack;
            axMxDrawX.DoCommand(CMD_ADD_CSP);
        }
        /// <summary>
        /// Takes one pick without snapping. InitialCspCallBack builds a point from the coordinates,
        /// and a null result cancels. The mark is recorded only if AddPointCallBack accepts the
        /// point and Editor manages to draw it. Adding it to drawPoints attaches the redraw hook.
        /// </summary>
        private void AddAndDrawCsp()
        {
            if (AddPointCallBack == null)
                return;
            if (InitialCspCallBack == null)
                return;

            MxDrawPoint p = pickPoint();

            if (p == null)
            {
                return;
            }
            ICsPoint newStationPoint = InitialCspCallBack.Invoke(p.x, p.y);

            if (newStationPoint == null)
                return;


            if (AddPointCallBack(newStationPoint) && Editor.DrawPoint(newStationPoint, out MyDrawPoint MyDrawPoint))
                drawPoints.Add(MyDrawPoint);
            axMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// 拾取一个点
        /// </summary>
        /// <returns></returns>
        private MxDrawPoint pickPoint()
        {
            // Returns null when the user cancels, and every caller checks for that.
            MxDrawUtility utility = new MxDrawUtility();
            return utility.GetPoint(null, "点取一点");
        }

        /// <summary>
        /// 拾取点普通回调函数
        /// </summary>
        private Action<double, double> OnCommonPickPoint { get; set; }
        /// <summary>
        /// 拾取一个点
        /// </summary>
        /// <param name="onCommonPickPoint"></param>
        public void PickPoint(Action<double, double> onCommonPickPoint)
        {
            // Command 37 prompts once and passes the raw coordinates to this callback.
            OnCommonPickPoint = onCommonPickPoint;
            axMxDrawX.DoCommand(CMD_COMMON_PICK_POINT);
        }

        #endregion

        public bool InputDwgAsBackGround(string file)
        {
            // Opens the file as a background drawing with the given flags and returns the
            // control's result.
            return axMxDrawX.OpenBackgroundFile(file, true, 0, true, true);
        }

        /// <summary>
        /// 将图调整到合适的比例
        /// </summary>
        public void Span()
        {
            // Delegates to editor.Span.
            editor.Span();
        }

        /// <summary>
        /// 清除控制测量界面上的所有点信息以及线路信息
        /// </summary>
        protected void Clear()
        {
            // Erases all point entities through Editor and all line entities here, then empties
            // both lists and the display buffer. drawPoints.Clear raises Reset, so the redraw
            // hooks of the points are not detached.
            Editor.ClearPoints(drawPoints.ToArray());
            foreach (var d in drawLines)
            {
                axMxDrawX.Erase(d.MxID);
            }
            drawLines.Clear();
            drawPoints.Clear();
            Editor.ClearDisplayBuffer();
        }
        
        /// <summary>
        /// Draws a line that ends in a tapered head as one polyline and returns its id.
        /// </summary>
        public long DrawArrow(double x1, double y1,
                                  double x2, double y2,
                              double lineWidth,
                                  double arrowWidth,
                                  Color color)
        {

            double x, y;

            // k and b are used as slope and intercept, since the base of the head is placed at y =
            // k·x + b.
            MathTool.GetAB(x1, y1, x2, y2, out double k, out double b);
            // sqrt(w² − (w/2)²) = w·√3/2, the height of an equilateral triangle with side w. For w
            // = 2 this gives about 1.732.
            double tmp = Math.Sqrt(arrowWidth * arrowWidth - arrowWidth / 2 * (arrowWidth / 2));
            // This is the x part of that height along the line. For k = 0 it equals the height, so
            // from (0,0) to (10,0) with w = 2 the head starts at x ≈ 8.268.
            double x_off = Math.Sqrt(tmp * tmp / (1 + k * k));
            // Steps back from the tip toward the start, whichever way along x the line runs.
            x = x2 - (x1 < x2 ? x_off : -1 * x_off);
            y = k * x + b;

            axMxDrawX.DrawColor = color;
            axMxDrawX = editor.AxMxDrawX;
            // The shaft runs at constant lineWidth. The head starts at arrowWidth and narrows to 0
            // at the tip.
            axMxDrawX.PathMoveToEx(x1, y1, lineWidth, lineWidth, 0);
            axMxDrawX.PathLineToEx(x, y, arrowWidth, 0, 0);
            axMxDrawX.PathLineTo(x2, y2);
            return axMxDrawX.DrawPathToPolyline();
        }

        /// <summary>
        /// The pushpin wraps the given item t together with its position and text, and Editor draws
        /// it.
        /// </summary>
        public MxPushpin<T> DrawPushPin<T>(T t, double x, double y, string text, Color? color = null)
        {
            return Editor.DrawPushPin<T>(t, x, y, text, color);
        }

        public long DrawPolygon(double[] xs, double[] ys, Color color)
        {
            return Editor.DrawPolygon(xs, ys, color);
        }

        /// <summary>
        /// Editor.DrawText takes color before size, so the order of the arguments is swapped here.
        /// </summary>
        public long DrawText(double x, double y, string test, double size, Color color)
        {
            return Editor.DrawText(x, y, test, color, size);
        }

        public void ReDrawPushpin(MxPushpin t, Color? color = null)
        {
            Editor.ReDrawPushpin(t, color);
        }

        public void RemovePushpin(MxPushpin pushpin)
        {
            Editor.RemovePushpin(pushpin);
        }

        /// <summary>
        /// SpWidth sets the point size, and the line width is a tenth of it, so 2 gives 0.2.
        /// Everything drawn before is cleared first. An empty dictionary only refreshes the
        /// display. Each key is a station, and each of its values is a point seen from it, drawn as
        /// a path from key to value.
        /// </summary>
        public void Display(Dictionary<ICsPoint, List<ICsPoint>> stPoints, double PointSize = 2, bool NeedZoomAll = true)
        {
            SpWidth = PointSize;
            this.Editor.LineWidth = PointSize / 10;
            Clear();

            if (stPoints.Count < 1)
            {
                axMxDrawX.UpdateDisplay();
                return;
            }
            List<ICsPoint> haveDrawPoints = new List<ICsPoint>();
            // Draws each distinct point once. It returns true when the point was already drawn or
            // has just been drawn, and false when drawing fails.
            Func<ICsPoint, bool> judegePoint = (csp) =>
            {
                if (!haveDrawPoints.Contains(csp))
                {
                    if (Editor.DrawPoint(csp, out MyDrawPoint mp))
                    {
                        drawPoints.Add(mp);
                        haveDrawPoints.Add(csp);
                        return true;
                    }
                    return false;
                }
                return true;
            };
            foreach (var stP in stPoints)
            {
                judegePoint(stP.Key);
                foreach (ICsPoint p in stP.Value)
                {
                    // A target that cannot be drawn gets no line.
                    if (!judegePoint(p))
                        continue;
                    // Marks are looked up by name. If the station itself failed to draw, p1 is
                    // null here.
                    MyDrawPoint p1 = drawPoints.FirstOrDefault(t => t.Point.POINT_NAME == stP.Key.POINT_NAME);
                    MyDrawPoint p2 = drawPoints.FirstOrDefault(t => t.Point.POINT_NAME == p.POINT_NAME);
                    var measurePath = new MyMeasurePath() { Point1 = stP.Key.POINT_NAME, Point2 = p.POINT_NAME };
                    MyDrawLine Line = new MyDrawLine(measurePath) { Point1Coord = p1, Point2Coord = p2 };
                    // The line is recorded even if DrawMeasurePath returns false.
                    drawLines.Add(Line);
                    DrawMeasurePath(Line);
                }
            }
            axMxDrawX.UpdateDisplay();
            if (NeedZoomAll)
            {
                axMxDrawX.ZoomAll();
            }
        }

        /// <summary>
        /// Regroups the sketch's paths by start point, drops duplicate targets, and draws them with
        /// the dictionary overload. For example, paths A→B and A→C become A: [B, C]. Every path's
        /// end names are expected in CsPoints. A missing start name gives a null key, which
        /// Dictionary.Add rejects.
        /// </summary>
        public void Display(BaseSketChInfo sketchData, double PointSize = 2, bool NeedZoomAll = true)
        {
            Dictionary<ICsPoint, List<ICsPoint>> stPoints = new Dictionary<ICsPoint, List<ICsPoint>>();
            foreach (var path in sketchData.MeasurePaths)
            {
                ICsPoint p = sketchData.CsPoints.Find(s => s.POINT_NAME == path.Point1);
                ICsPoint e = sketchData.CsPoints.Find(s => s.POINT_NAME == path.Point2);
                if (!stPoints.Keys.Contains(p))
                    stPoints.Add(p, new List<ICsPoint>());
                if (!stPoints[p].Contains(e))
                    stPoints[p].Add(e);
            }
            Display(stPoints, PointSize, NeedZoomAll);

            //将没有绘制的点绘制出来
            foreach (var p in sketchData.CsPoints)
            {
                // Points that are on no path are drawn afterwards, matched by Equals.
                if (drawPoints.FirstOrDefault(d => d.Point.Equals(p)) is MyDrawPoint)
                    continue;
                if (Editor.DrawPoint(p, out MyDrawPoint mp))
                {
                    drawPoints.Add(mp);
                }
            }
            // Guide lines come after every point is drawn, because they look up both of their ends
            // in drawPoints.
            DrawGuideLines(sketchData.GuideLines);


            //观测路线和测站信息已经绘制完成，将绘制结果矫正为数据文件中限指定的
            //不应该出现这样的情况，出现了矫正
            foreach (var d in drawLines)
            {
                string p1 = d.Path.Point1;
                string p2 = d.Path.Point2;
                // Matching is by direction, so A→B never takes the path object of B→A. Guide lines
                // are also in drawLines, and they take a sketch path too if one has the same ends.
                var sketchPath = sketchData.MeasurePaths.Find(p => p.Point1 == p1 && p.Point2 == p2);
                if (sketchPath != null)
                    d.Path = sketchPath;

            }
        }

        /// <summary>
        /// 绘制辅助线
        /// </summary>
        /// <param name="guidelines"></param>
        public void DrawGuideLines(IEnumerable<KeyValuePair<ICsPoint, ICsPoint>> guidelines)
        {
            //切换到对应的图层
            Layer GuideLineLayer = Editor.AddLayerWhileNoExisted("辅助线", Color.Red);
            // Both points of each pair must already be in drawPoints, or building the path fails.
            // Guide lines go into drawLines, so Clear erases them, and deleting one of their
            // points removes them.
            foreach (var pair in guidelines)
            {
                MyDrawPoint MyDrawPoint1 = drawPoints.FirstOrDefault(s => s.Point.Equals(pair.Key));
                MyDrawPoint MyDrawPoint2 = drawPoints.FirstOrDefault(s => s.Point.Equals(pair.Value));
                MyDrawLine line = new MyDrawLine()
                {
                    Layer = GuideLineLayer,
                    Point1Coord = MyDrawPoint1,
                    Point2Coord = MyDrawPoint2,
                    Path = new MyMeasurePath() { Point1 = MyDrawPoint1.Point.POINT_NAME, Point2 = MyDrawPoint2.Point.POINT_NAME }
                };
                drawLines.Add(line);
                Editor.DrawLine(line, GuideLineLayer);
            }
        }
        public long DrawLine(double x1, double y1, double x2, double y2, Color? color = null)
        {
            // Uses the shared layer, made if it is missing, with the given color or red.
            var layer = Editor.AddLayerWhileNoExisted("辅助线", color ?? Color.Red);
            return Editor.DrawLine(x1, y1, x2, y2, layer);
        }

        public long DrawLine(double x1, double y1, double x2, double y2, Color? color = null, double lineWidth = 0.01)
        {
            var layer = Editor.AddLayerWhileNoExisted("辅助线", color ?? Color.Red);
            // The width is set on both the editor and the control, and it stays in effect for
            // later drawing.
            Editor.LineWidth = lineWidth;
            axMxDrawX.LineWidth = lineWidth;
            return Editor.DrawLine(x1, y1, x2, y2, layer);
        }

        /// <summary>
        /// Draws from pa to pb.
        /// </summary>
        public long DrawLine<T>(Edge<T> line, Color? color = null, double lineWidth = 0.01) where T : IXY
        {
            return DrawLine(line.pa.X, line.pa.Y, line.pb.X, line.pb.Y, color, lineWidth);
        }
        public long[] DrawLines<T>(Edge<T>[] lines, Color? color = null, double lineWidth = 0.01) where T : IXY
        {
            // Each id sits at the same index as its edge in the input.
            long[] ids = new long[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                ids[i] = this.DrawLine(lines[i], color, lineWidth);
            }

            return ids;
        }

        #region 属性

        /// <summary>
        /// Gives callers the editor control itself for the calls this form does not wrap.
        /// </summary>
        public Editor Editor { get { return editor; } }

        /// <summary>
        /// 所有数据绘制待的点的集合
        /// </summary>
        public IEnumerable<MyDrawPoint> DrawPoints { get { return drawPoints; } }

        /// <summary>
        /// 逻辑上绘制点绘制线都是以这个错做宽度为准，一个测量点在Cad上的错做宽度由
        /// </summary>
        public double SpWidth
        {
            // This value is the point size and also the base of the snap radius of 2 × SpWidth in
            // FindNearestPoint.
            get => spWidth;
            set
            {
                spWidth = value;
                // The check only matters before InitializeComponent has created the editor.
                if (this.Editor != null)
                {
                    Editor.SpWidth = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SpWidth)));
            }
        }


        /// <summary>
        /// Each entry keeps its path, its two end marks and its CAD id, so it can be erased or
        /// redrawn later.
        /// </summary>
        protected List<MyDrawLine> drawLines = new List<MyDrawLine>();//已经绘制了的测站直接路线箭头
        /// <summary>
        /// Observable so that adding or removing a mark attaches or detaches its redraw hook.
        /// </summary>
        protected ObservableCollection<MyDrawPoint> drawPoints = new ObservableCollection<MyDrawPoint>();
        /// <summary>
        /// Starts at 2, the same SpWidth the designer gives the editor.
        /// </summary>
        private double spWidth = 2;

        /// <summary>
        /// 手绘长度
        /// </summary>
        public double? LineLenght
        {
            get => lineLenght;
            // Raises the change event on every set, even when the value is the same, and mouse
            // moves set it each time.
            private set { lineLenght = value; risPropertyChanged(LINE_LENGHT); }
        }
        /// <summary>
        /// Starts at 0.0 rather than null, until the first mouse move.
        /// </summary>
        private double? lineLenght = 0.0;

        /// <summary>
        /// These colors are static pass-throughs to Editor's static colors, so they are shared by
        /// all instances.
        /// </summary>
        public static Color SpColor { get => Editor.SpColor; set => Editor.SpColor = value; }
        public static Color CpColor { get => Editor.CpColor; set => Editor.CpColor = value; }


        public static Color AxMxDrawBackGround { get => Editor.AxMxDrawBackGround; set => Editor.AxMxDrawBackGround = value; }


        #endregion

        #region INotifyPropertyChanged成员
        /// <summary>
        /// 值发生改变触发事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when someone is subscribed.
        /// </summary>
        private void risPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// 得到一个点侠的图片大小
        /// </summary>
        /// <param name="sketchData"></param>
        /// <returns></returns>
        public double GetFitPointSize(BaseSketChInfo sketchData)
        {
            // Returns 1 when there are no points, or when no path can be resolved to two points.
            if (sketchData.CsPoints.Count<1)return 1;
            //计算所有路线可能出现的最短距离,最短路程的1/10做点距CAD上显示的距离
            List<double> distances = new List<double>();
            // Paths whose end names are not found in CsPoints are skipped.
            foreach (var path in sketchData.MeasurePaths)
            {
                ICsPoint csStation = sketchData.CsPoints.Find(p => p.POINT_NAME == path.Point1);
                ICsPoint csView = sketchData.CsPoints.Find(p => p.POINT_NAME == path.Point2);
                if (csStation!=null && csView != null)
                {
                    distances.Add(AngCoordCaculater.GetHD(csStation.X, csStation.Y, csView.X, csView.Y));
                }
            }
            if (distances.Count < 1) return 1;
            // A tenth of the shortest path distance from GetHD. For example, a shortest path of 50
            // gives 5.
            return distances.Min() / 10;
        }


        /// <summary>
        /// 绘制每一段路线的时候需要调用这个函数以获取是绘制Cad曲线还是Cad箭头。
        /// 选择根据是否为测站点来进行选择，如果是测站点线路为不像箭头
        /// </summary>
        /// <param name="Line"></param>
        /// <returns></returns>
        private bool DrawMeasurePath(MyDrawLine Line)
        {
            // A plain line is used only when both ends are drawn and neither one is a station. A
            // station at either end, or an end that is not drawn, gives an arrow. The result is
            // Editor's success flag.
            if (drawPoints.FirstOrDefault(p => p.Point.POINT_NAME == Line.Path.Point1 && !p.Point.IsStation) is MyDrawPoint
                && drawPoints.FirstOrDefault(p => p.Point.POINT_NAME == Line.Path.Point2 && !p.Point.IsStation) is MyDrawPoint)
            {
                return Editor.DrawLine(Line);
            }
            else
            {
                return Editor.DrawArrowLine(Line);
            }
        }

        /// <summary>
        /// 绘制点位误差椭圆
        /// </summary>
        /// <param name="p"></param>
        /// <param name="e"></param>
        /// <param name="f"></param>
        /// <param name="azimuth"></param>
        /// <returns></returns>
        public MyEllipse DrawEllipse(ICsPoint p, double e, double f, double azimuth)
        {
            // Every outline point becomes its own point entity, and its id is stored on the
            // ellipse point so it can be erased later.
            MyEllipse ellipse = new MyEllipse(p.X, p.Y, e, f, azimuth);
            foreach (var ellipsePoint in ellipse.EllipsePoints)
            {
                ellipsePoint.Id = this.axMxDrawX.DrawPoint(ellipsePoint.X, ellipsePoint.Y);
            }
            return ellipse;
        }

        /// <summary>
        /// 绘制点位误差圆
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="radius"></param>
        /// <param name="layerColor"></param>
        /// <returns></returns>
        public long DrawCircle(double x, double y, double radius, Color layerColor)
        {
            // Passes radius × 2 to editor.DrawCircle, so a radius of 0.5 is passed as 1.0.
            return editor.DrawCircle(x, y, radius * 2, layerColor);
        }

        /// <summary>
        /// 删除id满足要求的曲线
        /// </summary>
        /// <param name="ids"></param>
        public void Clear(params long[] ids)
        {
            // Erases only the given ids and leaves drawPoints and drawLines as they are.
            editor.Clear(ids);
        }

        public void ClearAll()
        {
            // Clears the display buffer but, unlike Clear, keeps the drawPoints and drawLines
            // entries.
            editor.ClearDisplayBuffer();
        }


        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="dPosX"></param>
        /// <param name="dPosY"></param>
        /// <param name="dScale"></param>
        /// <param name="dAng"></param>
        /// <param name="pszFilePath"></param>
        /// <returns></returns>
        public long AddPicture(double dPosX, double dPosY, double dScale, double dAng, string pszFilePath)
        {
            // Places an image from a file at the given position, scale and angle, and returns its
            // entity id.
            return axMxDrawX.DrawImage(dPosX, dPosY, dScale, dAng, pszFilePath);
        }
    }
}
