/*
 * Hosts a drawing ActiveX control inside a WinForms user control and draws survey points,
 * observation lines, arrow lines, pushpins, hatched polygons and text on it. It also reports the
 * cursor position and a live measured length through property-change notifications. The
 * constructor configures the control and creates the named layers. Almost every drawing method
 * first sets the control's layer name, draw color and line width, because the control draws each
 * entity with whatever values were set last. Entity ids returned by the control are stored on
 * MyDrawPoint, MyDrawLine and pushpin objects, so those entities can later be erased, redrawn,
 * selected or merged into a block.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using AlveTix.CadClass;
using QuariLor;

namespace TraverseMxCadEditor
{
    /// <summary>
    /// CAD画图控件
    /// </summary>
    public class Editor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Layers that AddLayerWhileNoExisted searches by name before it creates a new one; the
        /// constructor adds the study-point, control-point, station and observation-direction
        /// layers.
        /// </summary>
        private List<Layer> innerLayers = new List<Layer>();
        /// <summary>
        /// 公共点图层
        /// </summary>
        [Description("公共点图层")]
        public Layer PbLayer { get; private set; }
        public Layer TraverseDirLayer { get; private set; }
        public Layer PushpinLayer { get; private set; }

        Timer calltimerpan;
        Timer cmdTimer;

        /// <summary>
        /// Custom command id: GetTwoPoint passes it to DoCommand, and
        /// AxMxDrawX_ImplementCommandEvent matches it to run the two-point pick.
        /// </summary>
        public const short CMD_GETTWOPOINT = 10266;

        /// <summary>
        /// First point of a two-point pick in progress, and null at all other times; the mouse
        /// handler measures the live ruler length from it.
        /// </summary>
        private MxDrawXLib.MxDrawPoint workingPoint1;
        /// <summary>
        /// Last measured distance; it starts at 0 and is only ever replaced by non-null values.
        /// </summary>
        private double? rulerLenght = 0;
        private bool isDrawingMsLine = false;

        /// <summary>
        /// Base size unit for point symbols, labels, pushpins, arrow heads and block-name text, all
        /// of which scale from it.
        /// </summary>
        private double spWidth = 2;
        private double lineWidth = 0.1;
        private double mouseMapPostionX;
        private double mouseMapPostionY;

        /// <summary>
        /// Callback and prompts saved by GetTwoPoint and read later, when the control raises the
        /// command event; each GetTwoPoint call overwrites them.
        /// </summary>
        private Action<Point, Point, bool> getTwoPointCallBack;
        private string getFirstPointTip;
        private string getSecondPointTip;

        private AxMxDrawXLib.AxMxDrawX axMxDrawX;
        private IContainer components = null;

        public Editor()
        {
            // Both timers start disabled and stop themselves on their first tick, so each Start
            // gives one delayed action.
            calltimerpan = new Timer() { Interval = 100, Enabled = false };
            cmdTimer = new Timer() { Interval = 100, Enabled = false };
            cmdTimer.Tick += cmdTimer_Tick;
            calltimerpan.Tick += calltimerpan_Tick;
            InitializeComponent();

            axMxDrawX.EnableIntelliSelect = true;
            axMxDrawX.EditGripPoint = false;
            axMxDrawX.EnableGripPoint(true);
            AxMxDrawX.EnableUndo = true;
            axMxDrawX.ShowCommandWindow = false;
            axMxDrawX.ShowMenuBar = false;
            axMxDrawX.ShowModelBar = false;
            axMxDrawX.ShowPropertyWindow = false;
            axMxDrawX.ShowRulerWindow = false;
            axMxDrawX.ShowStatusBar = false;
            axMxDrawX.ShowToolBars = false;
            axMxDrawX.UserName = "示例测量有限公司";
            axMxDrawX.UserPhone = "000-0000-0000";
            axMxDrawX.UserSoftwareName = "TMOS";
            axMxDrawX.UserData = "YOUR_MXDRAW_USER_DATA";

            // 画笔颜色
            axMxDrawX.DrawColor = DrawColor;
            // The static DrawColor and ViewColor are read only here, so changing them affects only
            // editors constructed afterwards.
            axMxDrawX.ViewColor = ViewColor; //编辑器窗口背景色

            // The handler resizes the hosted control to match this control's size.
            this.SizeChanged += Editor_SizeChanged;
            AxMxDrawX.ImplementCommandEvent += AxMxDrawX_ImplementCommandEvent;
            AxMxDrawX.MouseEvent += axMxDrawX_MouseEvent;

            // Each layer is created in the control under its display name, and the static SpColor
            // and CpColor are read at this moment; SetLayer later reapplies SpColor and PbColor on
            // every point drawn on those layers.
            SpLayer = new Layer(axMxDrawX.AddLayer("学习点"), "学习点") { LayerColor = SpColor};
            CpLayer = new Layer(axMxDrawX.AddLayer("控制点"), "控制点") { LayerColor = CpColor };
            StLayer = new Layer(axMxDrawX.AddLayer("测站"), "测站") { LayerColor = Color.Orange };
            PbLayer = new Layer(axMxDrawX.AddLayer("公共点"), "公共点") { LayerColor = Color.Blue };
            TraverseDirLayer = new Layer(axMxDrawX.AddLayer("观测方向"), "观测方向") { LayerColor = Color.LightGreen }; //浅绿色
            PushpinLayer = new Layer(axMxDrawX.AddLayer("图钉"), "图钉") { LayerColor = Color.Red }; //红色
            innerLayers.Add(SpLayer);
            innerLayers.Add(CpLayer);
            innerLayers.Add(StLayer);
            innerLayers.Add(TraverseDirLayer);
        }

        [Description("点击夹点，拖动物体变形后，触发")]
        private void AxMxDrawX_ObjectGripEdit(object sender, AxMxDrawXLib._DMxDrawXEvents_ObjectGripEditEvent e)
        {

        }

        public void SetBackGround(Color color)
        {
            axMxDrawX.ViewColor = color; //编辑器窗口背景色
            axMxDrawX.Refresh();
        }

        /// <summary>
        /// Setting this property raises PropertyChanged every time, even when the value has not
        /// changed.
        /// </summary>
        public MxDrawXLib.MxDrawPoint WorkingPoint1
        {
            get
            {
                return workingPoint1;
            }
            set
            {
                workingPoint1 = value;
                risPropertyChanged(nameof(WorkingPoint1));
            }
        }

        public double? RulerLenght
        {
            get
            {
                return rulerLenght;
            }
            set
            {
                // A null value is ignored, so the previous length stays in place and no
                // notification is raised.
                if (value != null)
                {
                    rulerLenght = value;
                    risPropertyChanged(nameof(RulerLenght));
                }
            }
        }

        [Description("鼠标事件")]
        void axMxDrawX_MouseEvent(object sender, AxMxDrawXLib._DMxDrawXEvents_MouseEventEvent e)
        {
            // Only events with lType 1 are handled; every other mouse event type is ignored.
            if (e.lType == 1)
            {
                // Measures only while CallRuler is active and the first point has been picked.
                // Example: a first point at (1,2) and the cursor at (4,6) give dx 3 and dy 4, so
                // the length is 5.
                if (isDrawingMsLine && WorkingPoint1 != null)
                {
                    //计算距离
                    double dx = e.dX - WorkingPoint1.x;
                    double dy = e.dY - WorkingPoint1.y;

                    RulerLenght = Math.Sqrt(dx * dx + dy * dy);
                }
                else
                {
                    RulerLenght = null;
                }

                // Both coordinate setters raise PropertyChanged, so each handled mouse event sends
                // two notifications.
                MouseMapPostionX = e.dX;
                MouseMapPostionY = e.dY;
            }
        }

        public double MouseMapPostionX
        {
            get
            {
                return mouseMapPostionX;
            }
            set
            {
                mouseMapPostionX = value;
                risPropertyChanged(nameof(MouseMapPostionX));
            }
        }

        public double MouseMapPostionY
        {
            get
            {
                return mouseMapPostionY;
            }
            set
            {
                mouseMapPostionY = value;
                risPropertyChanged(nameof(MouseMapPostionY));
            }
        }

        void AxMxDrawX_ImplementCommandEvent(object sender, AxMxDrawXLib._DMxDrawXEvents_ImplementCommandEventEvent e)
        {
            // Runs when the control executes a command issued through DoCommand; only
            // CMD_GETTWOPOINT is acted on.
            switch (e.iCommandId)
            {
                case CMD_GETTWOPOINT:
                    // The first point is picked interactively, using the caller's prompt or a
                    // default one when the prompt is null or empty.
                    MxDrawXLib.MxDrawUtility utility = new MxDrawXLib.MxDrawUtility();
                    MxDrawXLib.MxDrawPoint pt = utility.GetPoint(null, string.IsNullOrEmpty(this.getFirstPointTip) ? "点取第一点:" : this.getFirstPointTip);
                    // When no first point is returned, the callback receives two nulls and false,
                    // and the second pick is skipped.
                    if (pt == null)
                    {
                        if (getTwoPointCallBack != null) getTwoPointCallBack(null, null, false);
                        return;
                    }
                    else
                    {
                        // The first point is stored before the second pick, so the mouse handler
                        // can show the live distance while the user picks the second point.
                        WorkingPoint1 = pt;
                    }

                    // The first point is passed as the base point for the second pick.
                    MxDrawXLib.MxDrawPoint pt2 = utility.GetPoint(pt, string.IsNullOrEmpty(this.getSecondPointTip) ? "点取第二点:" : this.getSecondPointTip);
                    // On a cancelled second pick, WorkingPoint1 is cleared after the callback
                    // runs, so the callback can still read it.
                    if (pt2 == null)
                    {
                        if (getTwoPointCallBack != null) getTwoPointCallBack(null, null, false);
                        WorkingPoint1 = null;
                        return;
                    }
                    // Point here is this namespace's own class, not System.Drawing.Point, because
                    // a type in the enclosing namespace takes precedence over the using imports.
                    if (getTwoPointCallBack != null) getTwoPointCallBack(new Point() { X = pt.x, Y = pt.y }, new Point() { X = pt2.x, Y = pt2.y }, true);
                    WorkingPoint1 = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取Cad上的两个点，点击esc /右键 取消绘制，进行回调；如何没有点，就调取dll里面获取两次点取点，再进行回调
        /// </summary>
        /// <param name="getTwoPointCallBack"></param>
        /// <param name="getFirstPointTip"></param>
        /// <param name="getSecondPointTip"></param>
        public void GetTwoPoint(Action<Point, Point, bool> getTwoPointCallBack, string getFirstPointTip = null,
            string getSecondPointTip = null)
        {
            // The callback and prompts must be stored before DoCommand, because the command event
            // handler reads them.
            this.getTwoPointCallBack = getTwoPointCallBack;
            this.getFirstPointTip = getFirstPointTip;
            this.getSecondPointTip = getSecondPointTip;
            // Picking happens later, inside AxMxDrawX_ImplementCommandEvent; this method does not
            // wait for a result.
            this.AxMxDrawX.DoCommand(CMD_GETTWOPOINT);
        }

        /// <summary>
        /// 显示量算窗口
        /// </summary>
        public void CallRuler()
        {
            // Turns on live length measurement in the mouse handler for the duration of the pick.
            isDrawingMsLine = true;
            GetTwoPoint((p1, p2, success) =>
            {
                // The flag is reset whether the pick succeeded or was cancelled; the measured
                // length stays in RulerLenght.
                isDrawingMsLine = false;
            });
        }

        /// <summary>
        /// Keeps the hosted control the same size as this user control.
        /// </summary>
        void Editor_SizeChanged(object sender, EventArgs e)
        {
            this.axMxDrawX.Size = this.Size;
        }

        private void cmdTimer_Tick(object sender, EventArgs e)
        {
            // The timer stops before the command is sent, so each Start gives a single send of the
            // string held in Tag.
            cmdTimer.Stop();
            this.axMxDrawX.SendStringToExecute(cmdTimer.Tag as string);
        }

        /// <summary>
        /// Start has no effect while the timer is already running, so several calls within 100 ms
        /// result in one tick.
        /// </summary>
        public void Span() 
        {
            //100毫秒后调用一下平移,避免一次性执行太多.
            this.calltimerpan.Start();
        }

        /// <summary>
        /// CAD
        /// </summary>
        public AxMxDrawXLib.AxMxDrawX AxMxDrawX
        {
            get
            {
                return this.axMxDrawX;
            }
        }

        /// <summary>
        /// 背影颜色
        /// </summary>
        public static Color AxMxDrawBackGround { get; set; }

        /// <summary>
        /// 学习点图层
        /// </summary>
        public Layer SpLayer
        {
            get;
            private set;
        }
        /// <summary>
        /// 控制点图层
        /// </summary>
        public Layer CpLayer
        {
            get;
            private set;
        }

        /// <summary>
        /// 测站图层
        /// </summary>
        public Layer StLayer
        {
            get;
            private set;
        }
        /// <summary>
        /// These static colors are shared by all editors; SetLayer reapplies SpColor and PbColor
        /// each time a point is drawn.
        /// </summary>
        public static Color SpColor { get; set; } = Color.Gray;
        public static Color CpColor { get; set; } = Color.Red;
        public static Color PbColor { get; set; } = Color.Blue;
        //界面背景颜色
        public static Color ViewColor { get; set; } = Color.White;
        //画笔颜色
        public static Color DrawColor { get; set; } = Color.White;

        /// <summary>
        /// Runs on Load and sets the initial view to the window from (0,0) to (50,50).
        /// </summary>
        private void CadEditor_Load(object sender, EventArgs e)
        {
            axMxDrawX.ZoomWindow(0, 0, 50, 50);
        }

        /// <summary>
        /// 学习点线宽
        /// </summary>
        public double SpWidth
        {
            get { return spWidth; }
            set { spWidth = value; }
        }

        /// <summary>
        /// 线宽
        /// </summary>
        public double LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }

        #region 缩放
        /// <summary>
        /// 适应屏幕
        /// </summary>
        [Description("适应屏幕")]
        public void ZoomAll()
        {
            axMxDrawX.ZoomAll();
        }

        /// <summary>
        /// 缩放到窗口，左下和右上
        /// </summary>
        /// <param name="dLBx"></param>
        /// <param name="dLBy"></param>
        /// <param name="dRTx"></param>
        /// <param name="dRTy"></param>
        [Description("缩放到窗口，左下和右上")]
        public void ZoomAt(double dLBx, double dLBy, double dRTx, double dRTy)
        {
            axMxDrawX.ZoomWindow(dLBx, dLBy, dRTx, dRTy);
        }

        /// <summary>
        /// 获取视区坐标
        /// </summary>
        /// <param name="pLbx"></param>
        /// <param name="pLby"></param>
        /// <param name="pRtx"></param>
        /// <param name="pRty"></param>
        [Description("获取视区坐标")]
        public void GetViewDocCoord(ref double pLbx, ref double pLby, ref double pRtx, ref double pRty)
        {
            axMxDrawX.GetViewDocCoord(ref pLbx, ref pLby, ref pRtx, ref pRty);
        }
        #endregion

        /// <summary>
        /// 变大，点宽度放大1.2倍
        /// </summary>
        public void PointSizeAdd()
        {
            // Only points drawn afterwards use the new size. Example: 2 grows to 2.4, and
            // shrinking it again gives 1.92, not 2.
            this.SpWidth = this.SpWidth * 1.2;
        }
        /// <summary>
        /// 变小
        /// </summary>
        public void PointSizeRe()
        {
            this.SpWidth = this.SpWidth * 0.8;
        }

        /// <summary>
        /// 画点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool DrawPoint(ICsPoint msp, out MyDrawPoint point)
        {
            // Returns false with a null point when msp is null; otherwise it wraps msp, assigns a
            // layer and draws it.
            point = null;
            if (msp == null)
            {
                return false;
            }
            // The new MyDrawPoint receives its entity ids from DrawPoint(MyDrawPoint).
            point = new MyDrawPoint(msp);
            SetLayer(msp, point);
            DrawPoint(point);
            return true;
        }

        /// <summary>
        /// 绘制一个点，指定颜色
        /// </summary>
        /// <param name="msp"></param>
        /// <param name="point"></param>
        /// <param name="color">如果传入颜色，将会修改图层的默认颜色</param>
        /// <returns></returns>
        public bool DrawPoint(ICsPoint msp, out MyDrawPoint point, Color? color = null)
        {
            point = null;
            if (msp == null)
            {
                return false;
            }
            point = new MyDrawPoint(msp);
            SetLayer(msp, point);
            // The color is written onto the shared layer, so later points on the control-point or
            // station layer keep it; the study-point and public-point layers are reset by SetLayer
            // on their next point.
            if (color != null && point.Layer != null)
            {
                point.Layer.LayerColor = color.Value;
            }
            DrawPoint(point);
            return true;
        }

        /// <summary>
        /// Erases the symbol and the label by their stored ids, then assigns the layer again from
        /// the point's current flags and draws it; a point whose kind has changed therefore moves
        /// to the matching layer.
        /// </summary>
        public void ReDrawPoint(MyDrawPoint point)
        {
            axMxDrawX.Erase(point.MxID);
            axMxDrawX.Erase(point.MxTextID);
            // SetLayer is called again here so the redrawn point uses the layer and color that
            // match its current flags.
            SetLayer(point.Point, point);
            DrawPoint(point);
        }

        internal void SetLayer(ICsPoint msp,MyDrawPoint point)
        {
            // The checks run in this order, so a point flagged as both control point and station
            // goes to the control-point layer; a point with none of the three flags goes to the
            // study-point layer.
            if (msp.IsControlPoint)
            {
                point.Layer = CpLayer;
                SetCurrentLayer(CpLayer);
            }           
            else if (msp.IsStation)
            {
                point.Layer = StLayer;
                SetCurrentLayer(StLayer);
            }
            else if (msp.IsPublicPoint)
            {
                point.Layer = PbLayer;
                SetCurrentLayer(PbLayer);
                point.Layer.LayerColor = PbColor;
            }
            else
            {
                point.Layer = SpLayer;
                SetCurrentLayer(SpLayer);
                point.Layer.LayerColor = SpColor;
            }
        }

        /// <summary>
        /// Needs point.Layer to be set already, normally by SetLayer. Draws the symbol and then the
        /// label, and stores both entity ids on the point.
        /// </summary>
        public void DrawPoint(MyDrawPoint point)
        {
            //设置图层
            axMxDrawX.LayerName = point.Layer.LayName;
            //设置颜色
            axMxDrawX.DrawColor = point.Layer.LayerColor;
            //绘制点
            if (point.Point.IsControlPoint)
            {
                //如果是控制点
                var xLength = SpWidth * 2;
                // Draws an equilateral triangle with side xLength whose centroid sits on the
                // point. Example: SpWidth 2 gives side 4 and height about 3.464, so the base lies
                // at Y-1.155 and the apex at Y+2.309.
                var yLength = Math.Sqrt(3) / 2 * xLength;

                // The base is lowered by one third of the triangle's height, which is √3/6 of the
                // side, so the centroid falls on the surveyed point.
                var numY = point.Point.Y - (Math.Sqrt(3) / 6 * xLength);
                // The segment starting at the base vertex tapers in width from xLength to 0 as it
                // reaches the apex, which produces the filled triangle.
                axMxDrawX.PathLineToEx(point.Point.X, numY, xLength, 0, 0);
                axMxDrawX.PathLineTo(point.Point.X, numY + yLength);

                var polylineId = axMxDrawX.DrawPathToPolyline();
                point.MxID = polylineId;
            }
            else
            {
                // Points that are not control points get a circle with radius SpWidth/2, drawn
                // with line width SpWidth; the label then goes at (X+SpWidth, Y+SpWidth) with text
                // height SpWidth.
                axMxDrawX.LineWidth = SpWidth;
                var mxID = axMxDrawX.DrawCircle(point.Point.X, point.Point.Y, SpWidth / 2);
                point.MxID = mxID;
            }
            //绘制点名称
            point.MxTextID = axMxDrawX.DrawText(point.Point.X + SpWidth, point.Point.Y + SpWidth, point.Point.POINT_NAME, SpWidth, SpWidth, 0, 0);
        }

        /// <summary>
        /// Draws a circle with line width equal to the diameter and radius half the diameter, on
        /// whatever layer is current.
        /// </summary>
        public long DrawCircle(double x, double y, double diameter,Color color) 
        {
            axMxDrawX.LineWidth = diameter;
            axMxDrawX.DrawColor = color;
            return axMxDrawX.DrawCircle(x, y, diameter / 2);
        }

        /// <summary>
        /// Sets only the color; the layer stays whatever was current.
        /// </summary>
        public long DrawPoint(double x, double y,Color color) 
        {
            axMxDrawX.DrawColor = color;
            return axMxDrawX.DrawPoint(x, y);
        }

        /// <summary>
        /// When size is null the text height is SpWidth, and the color is changed before drawing.
        /// </summary>
        public long DrawText(double X, double Y, string Text, System.Drawing.Color color, double? size = null)
        {
            axMxDrawX.DrawColor = color;
            var realSize = size.HasValue ? size.Value : SpWidth;
            return axMxDrawX.DrawText(X, Y, Text, realSize, realSize, 0, 0);
        }

        /// <summary>
        /// Uses the draw color and layer that are already set on the control.
        /// </summary>
        public long DrawText(double X, double Y, string Text,double? size = null)
        {
            var realSize = size.HasValue ? size.Value : SpWidth;
            return axMxDrawX.DrawText(X, Y, Text, realSize, realSize, 0, 0);
        }

        /// <summary>
        /// 绘制观测方向线
        /// </summary>
        /// <param name="Line"></param>
        /// <returns></returns>
        public bool DrawLine(MyDrawLine Line)
        {
            return DrawLine(Line, TraverseDirLayer);
        }

        /// <summary>
        /// Sets the layer and line width before drawing, and stores both the layer and the entity
        /// id on the line.
        /// </summary>
        public bool DrawLine(MyDrawLine Line, Layer layer)
        {   
            SetCurrentLayer(layer);
            axMxDrawX.LineWidth = LineWidth;
            Line.Layer = layer;
            Line.MxID = axMxDrawX.DrawLine(Line.Point1Coord.Point.X, Line.Point1Coord.Point.Y, Line.Point2Coord.Point.X, Line.Point2Coord.Point.Y);
            return true;
        }

        public long DrawLine(double x1, double y1, double x2, double y2)
        {
            return DrawLine(x1, y1, x2, y2, TraverseDirLayer);
        }

        /// <summary>
        /// Changes the color and width but not the layer, so the line goes on the current layer.
        /// </summary>
        public long DrawLine(double x1, double y1, double x2, double y2,Color color,double lineWidth = 0.1)
        {
            axMxDrawX.LineWidth = lineWidth;
            axMxDrawX.DrawColor = color;
            return axMxDrawX.DrawLine(x1, y1, x2, y2);
        }

        /// <summary>
        /// Uses the line width the control was last given.
        /// </summary>
        public long DrawLine(double x1, double y1, double x2, double y2, Layer layer)
        {
            SetCurrentLayer(layer);
            return axMxDrawX.DrawLine(x1, y1, x2, y2);
        }

        /// <summary>
        /// Wraps the bound object and its position in a new pushpin, draws it, and returns it with
        /// its entity ids filled in.
        /// </summary>
        public MxPushpin<T> DrawPushPin<T>(T t, double x, double y, string text, Color? color = null)
        {
            var pushpin = new MxPushpin<T>(x, y) { BindingObj = t, Text = text };
            DrawPushPin(pushpin, color);
            return pushpin;
        }

        /// <summary>
        /// xs and ys are paired by index, with xs setting the vertex count. The path is closed and
        /// turned into a hatch on the pushpin layer, and the hatch id is returned.
        /// </summary>
        public long DrawPolygon(double[] xs,double[] ys,Color color)
        {
            SetCurrentLayer(PushpinLayer);
            axMxDrawX.DrawColor = color;
            for (int i = 0; i < xs.Length; i++)
            {
                axMxDrawX.PathLineTo(xs[i], ys[i]);
            }
            axMxDrawX.PathMakeClosed();
            return axMxDrawX.DrawPathToHatch(1);
        }

        /// <summary>
        /// Draws a map-pin shape with its tip at (x, y): a semicircular cap of radius SpWidth/2 on
        /// top of a triangle.
        /// </summary>
        private void DrawPushPin(MxPushpin pushpin, Color? color = null)
        {
            double x = pushpin.X;
            double y = pushpin.Y;
            SetCurrentLayer(PushpinLayer);
            if (color != null) 
            {
                axMxDrawX.DrawColor = color.Value;
            }
            // Example: SpWidth 2 gives height about 1.732 and r 1, so the cap is centred at (x,
            // y+1.732).
            double height = Math.Sqrt(3) * SpWidth / 2;
            double r = SpWidth / 2;
            double xNew = (x);
            double yNew = (y + height);
            // At degree 0 the arc starts at x-r, at 90 it reaches the top at y+height+r, and at
            // 180 it ends at x+r, giving 181 vertices.
            for (int degree = 0; degree <= 180; degree++)
            {
                axMxDrawX.PathLineTo(xNew - r * Math.Cos(((double)degree / 180) * Math.PI), yNew + r * Math.Sin((((double)degree / 180) * Math.PI)));
            }
            // The two side edges from the cap's ends down to the tip each have length 2r, which is
            // SpWidth, so the lower part is an equilateral triangle.
            axMxDrawX.PathLineTo(x, y);
            axMxDrawX.PathMakeClosed();

            // The hatch id and the label id are stored on the pushpin so that RemovePushpin can
            // erase both.
            var hatchId = axMxDrawX.DrawPathToHatch(1);
            pushpin.MxID = hatchId;
            // The label goes above the cap, 1.5·r higher than its centre, using the default text
            // height SpWidth.
            pushpin.MxTextID = DrawText(x - SpWidth / 2, yNew + r * 1.5, pushpin.Text);
        }

        /// <summary>
        /// An id of -1 is treated as not drawn and is skipped.
        /// </summary>
        public void RemovePushpin(MxPushpin pushpin)
        {
            if (pushpin.MxID != -1)
            {
                axMxDrawX.Erase(pushpin.MxID);
            }
            if (pushpin.MxTextID != -1) 
            {
                axMxDrawX.Erase(pushpin.MxTextID);
            }
        }

        /// <summary>
        /// Erases the pushpin and draws it again at its current X and Y, with the new color if one
        /// is given.
        /// </summary>
        public void ReDrawPushpin(MxPushpin pushpin, Color? color = null)
        {
            RemovePushpin(pushpin);
            DrawPushPin(pushpin, color);
        }

        public void UpdateDisplay()
        {
            axMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// 绘制观测方向线，带箭头
        /// </summary>
        /// <param name="Line"></param>
        /// <returns></returns>
        public bool DrawArrowLine(MyDrawLine Line)
        {
            return DrawArrowLine(Line, TraverseDirLayer);
        }

        /// <summary>
        /// Draws the line as one polyline from Point1 to Point2 whose last segment tapers into an
        /// arrow head ending at Point2.
        /// </summary>
        public bool DrawArrowLine(MyDrawLine Line, Layer layer)
        {
            SetCurrentLayer(layer);

            Line.Layer = layer;
            axMxDrawX.LineWidth = LineWidth;
            // (dbx, dby) is the base of the arrow head, placed on the line back from Point2 toward
            // Point1.
            double dbx = 0, dby = 0;
            if (Math.Abs(Line.Point1Coord.Point.X - Line.Point2Coord.Point.X) > 0.0001)
            {
                //不是垂直的线时
                double a = 0, b = 0;
                //获取斜率
                MathTool.GetAB(Line.Point1Coord.Point.X, Line.Point1Coord.Point.Y, Line.Point2Coord.Point.X, Line.Point2Coord.Point.Y, out a, out b);

                //勾股定理
                double dbx2 = Math.Sqrt(SpWidth * SpWidth - (SpWidth / 2) * (SpWidth / 2));
                // dbx2 equals SpWidth·√3/2. Dividing by √(1+a²) turns that distance along the line
                // into an x offset. Example: SpWidth 2 on a horizontal line gives about 1.732.
                double dx = Math.Sqrt((dbx2 * dbx2) / (1 + a * a));
                // Steps back toward Point1. Example: a line from (0,0) to (10,0) with SpWidth 2
                // puts the base at x 8.268.
                dbx = Line.Point2Coord.Point.X - ((Line.Point1Coord.Point.X < Line.Point2Coord.Point.X) ? dx : (-1 * dx));//X坐标结果，取大的值
                // The base's y comes from the line equation y = a·x + b returned by
                // MathTool.GetAB.
                dby = a * dbx + b;
            }
            else
            {
                //当线是垂直的x，y只会有一个差值
                dbx = Line.Point1Coord.Point.X;
                // For a vertical line, the arrow base is set √3·SpWidth from Point2 toward Point1:
                // below Point2 when Point2 is higher, above it otherwise.
                if (Line.Point2Coord.Point.Y > Line.Point1Coord.Point.Y)
                {
                    //向下画线
                    dby = Line.Point2Coord.Point.Y - Math.Sqrt(3) * SpWidth;
                }
                else
                {
                    dby = Line.Point2Coord.Point.Y + Math.Sqrt(3) * SpWidth;
                }
            }

            // The arrow base is kept on the line, as ArrowTip, for later use.
            Line.ArrowTip = new MyDrawPoint(new BaseCsPoint() { X = dbx, Y = dby });
            // The shaft from Point1 to the arrow base has constant width LineWidth.
            axMxDrawX.PathMoveToEx(Line.Point1Coord.Point.X, Line.Point1Coord.Point.Y, LineWidth, LineWidth, 0);
            // From the base vertex, the segment tapers from SpWidth to 0 at Point2, which forms
            // the arrow head.
            axMxDrawX.PathLineToEx(dbx, dby, SpWidth, 0, 0);

            axMxDrawX.PathLineTo(Line.Point2Coord.Point.X, Line.Point2Coord.Point.Y);
            Line.MxID = axMxDrawX.DrawPathToPolyline();
            return true;
        }

        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="dPosX">图片左下角x</param>
        /// <param name="dPosY">图片左下角y</param>
        /// <param name="dScale">图片比例</param>
        /// <param name="dAng">偏移角度</param>
        /// <param name="pszFilePath">图片路径</param>
        /// <returns></returns>
        public long AddPicture(double dPosX, double dPosY, double dScale, double dAng, string pszFilePath)
        {
            return axMxDrawX.DrawImage(dPosX, dPosY, dScale, dAng, pszFilePath);
        }

        /// <summary>
        /// 设置当前的图层
        /// </summary>
        /// <param name="layer"></param>
        [Description("设置当前的图层，返回实际使用的图层")]
        void SetCurrentLayer(Layer layer)
        {
            axMxDrawX.LayerName = layer.LayName;
            axMxDrawX.DrawColor = layer.LayerColor;
        }

        /// <summary>
        /// Reuses the first layer in innerLayers with this name, or creates one in the control.
        /// Either way, the given color overwrites the layer's color.
        /// </summary>
        public Layer AddLayerWhileNoExisted(string layerName, Color color)
        {
            Layer layer;
            if (innerLayers.Exists(l => l.LayName == layerName))
            {
                layer = innerLayers.Find(l => l.LayName == layerName);
            }
            else
            {
                layer = new Layer(axMxDrawX.AddLayer(layerName), layerName);
            }
            layer.LayerColor = color;
            innerLayers.Add(layer);
            return layer;
        }

        /// <summary>
        /// 将一些图形实体图元Ａ合成为一个整体块元Ｂ。
        /// </summary>
        /// <param name="blockName">块名称</param>
        /// <param name="ShowblockName">显示块名称</param>
        /// <param name="aryId">实体ＩＤ数组</param>
        /// <returns></returns>
        public long MakeEntitysToBlock(string blockName, bool ShowblockName, params long[] aryId)
        {
            // Returns 0 without any change when the name is empty or no ids are given.
            if (string.IsNullOrEmpty(blockName)) { return 0; }
            if (aryId.Length < 1) { return 0; }
            MxDrawXLib.MxDrawDatabase database = this.AxMxDrawX.GetDatabase() as MxDrawXLib.MxDrawDatabase;

            //获取矩形框
            double minX = 0.0;
            double minY = 0.0;
            double maxX = 0.0;
            double maxY = 0.0;
            bool first = true;
            // Builds the union of the bounding boxes of all ids that resolve to entities. Ids that
            // are unknown, are not entities, or have no box are skipped.
            for (int i = 0; i < aryId.Length; i++)
            {
                MxDrawXLib.MxDrawMcDbObject obj = database.ObjectIdToObject(aryId[i]);
                if (obj == null) { continue; }
                MxDrawXLib.MxDrawEntity ent = obj as MxDrawXLib.MxDrawEntity;
                if (ent != null)
                {
                    MxDrawXLib.MxDrawPoint minPt;
                    MxDrawXLib.MxDrawPoint maxPt;
                    ent.GetBoundingBox(out minPt, out maxPt);
                    MxDrawXLib.MxDrawPoint point = minPt;
                    MxDrawXLib.MxDrawPoint point2 = maxPt;
                    if (point != null && point2 != null)
                    {
                        // The first valid box seeds all four bounds; later boxes only widen them.
                        // Example: boxes (0,0)-(2,2) and (4,1)-(6,3) give (0,0)-(6,3).
                        if (first)
                        {
                            minX = point.x;
                            minY = point.y;
                            maxX = point2.x;
                            maxY = point2.y;
                            first = false;
                            continue;
                        }
                        if (minX > point.x) minX = point.x;
                        if (minY > point.y) minY = point.y;
                        if (maxX < point2.x) maxX = point2.x;
                        if (maxY < point2.y) maxY = point2.y;
                    }
                }
            }

            // When no id gave a usable box, nothing is changed and 0 is returned.
            if (first == true) { return 0; }
            // The block's origin and insertion point are the centre of the union box; in the
            // example above this is (3,1.5).
            MxDrawXLib.MxDrawPoint blockPt = new MxDrawXLib.MxDrawPoint();//内插点
            blockPt.x = minX + (maxX - minX) / 2;
            blockPt.y = minY + (maxY - minY) / 2;
            MxDrawXLib.MxDrawBlockTable blockTable = database.GetBlockTable();

            // The block record is named with a new GUID; blockName is used only as the visible
            // attribute text.
            MxDrawXLib.MxDrawBlockTableRecord modelSpace = database.CurrentSpace();
            //插入块
            MxDrawXLib.MxDrawBlockTableRecord blockTableRecord = blockTable.Add(Guid.NewGuid().ToString());
            string blockTableRecordName = blockTableRecord.Name;
            blockTableRecord.Origin = blockPt;
            //添壳内容到Block内
            for (int i = 0; i < aryId.Length; i++)
            {
                // Each entity is cloned into the block and then erased from the drawing, so the
                // originals are replaced by the single block reference.
                blockTableRecord.AddCloneEntity(aryId[i]);

                MxDrawXLib.MxDrawMcDbObject deleteobj = database.ObjectIdToObject(aryId[i]);
                if (deleteobj == null) { continue; }
                deleteobj.Erase();
            }
            if (blockTableRecord != null)
            {
                //插入
                MxDrawXLib.MxDrawBlockReference blockRef = modelSpace.InsertBlock(blockPt.x, blockPt.y, blockTableRecordName, 1, 0);
                // The name attribute is red and placed at the block centre, with height SpWidth·5.
                if (ShowblockName)
                {
                    //显示块名
                    MxDrawXLib.MxDrawAttribute blockAttribute = blockRef.AppendAttribute();
                    blockAttribute.Position = blockPt;
                    blockAttribute.AlignmentPoint = blockPt;
                    blockAttribute.Oblique = 0;
                    blockAttribute.Rotation = 0;
                    //允许显示块名时候,使用比单个点大5倍的尺寸
                    blockAttribute.Height = SpWidth * 5;
                    blockAttribute.TrueColor.SetRGB(255, 0, 0);
                    blockAttribute.TextString = blockName;
                    blockAttribute.IsInvisible = false;
                    blockRef.Position = blockRef.Position;
                }
                // Returns the id of the inserted block reference.
                return blockRef.ObjectID;
            }

            return 0;
        }

        #region 选择
        /// <summary>
        /// 请空选择
        /// </summary>
        [Description("请空选择")]
        public void ClearSelections()
        {
            axMxDrawX.ClearCurrentSelect();
        }

        /// <summary>
        /// 选择一个物体
        /// </summary>
        /// <param name="Id"></param>
        [Description("选择一个物体")]
        public void Select(long Id)
        {
            axMxDrawX.AddCurrentSelect(Id, true, true);
        }
        public bool SingleSelection
        {
            get { return axMxDrawX.SingleSelection; }
            set { axMxDrawX.SingleSelection = value; }
        }
        /// <summary>
        /// 获取所选物体的ID
        /// </summary>
        [Description("删除所选物体")]
        public List<long> GetSelectedItemIds()
        {
            // Reads the control's current selection into a new selection set and collects the ids,
            // skipping null items.
            MxDrawXLib.IMxDrawSelectionSet sel = (this.axMxDrawX.NewSelectionSet() as MxDrawXLib.IMxDrawSelectionSet);
            MxDrawXLib.MxDrawResbuf resbuf = (this.axMxDrawX.NewResbuf() as MxDrawXLib.MxDrawResbuf);
            sel.CurrentSelect(resbuf);
            List<long> ids = new List<long>();
            for (int i = 0; i < sel.Count; i++)
            {
                MxDrawXLib.MxDrawEntity ent = sel.Item(i);
                if (ent == null)
                    continue;
                ids.Add(ent.ObjectID);
            }
            return ids;
        }

        /// <summary>
        /// Collects the ids of the entities found at the given drawing coordinate, using the same
        /// loop as the overload above.
        /// </summary>
        public List<long> GetSelectedItemIds(double x,double y)
        {
            MxDrawXLib.IMxDrawSelectionSet sel = (this.axMxDrawX.NewSelectionSet() as MxDrawXLib.IMxDrawSelectionSet);
            MxDrawXLib.MxDrawResbuf resbuf = (this.axMxDrawX.NewResbuf() as MxDrawXLib.MxDrawResbuf);
            MxDrawXLib.MxDrawPoint selectPt = new MxDrawXLib.MxDrawPoint();
            selectPt.x = x;
            selectPt.y = y;
            sel.SelectAtPoint(selectPt, resbuf);
            List<long> ids = new List<long>();
            for (int i = 0; i < sel.Count; i++)
            {
                MxDrawXLib.MxDrawEntity ent = sel.Item(i);
                if (ent == null)
                    continue;
                ids.Add(ent.ObjectID);
            }
            return ids;
        }

        /// <summary>
        /// 清除废点 只是清除cad上的点 测量数据上的点不会清除
        /// </summary>
        /// <param name="points"></param>
        public void ClearPoints(params MyDrawPoint[] points)
        {
            // Erases the symbol and the label of each point but does not refresh the display.
            foreach (var pt in points)
            {
                axMxDrawX.Erase(pt.MxID);
                axMxDrawX.Erase(pt.MxTextID);
            }
        }

        /// <summary>
        /// 清除废线
        /// </summary>
        /// <param name="Ids"></param>
        public void Clear(params long[] Ids)
        {
            // Erases each id, then refreshes the display once.
            foreach (var pt in Ids)
            {
                axMxDrawX.Erase(pt);
            }
            axMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// 清除显示缓存
        /// </summary>
        public void ClearDisplayBuffer()
        {
            axMxDrawX.ClearDisplayBuffer();
            axMxDrawX.UpdateDisplay();
        }

        #endregion

        /// <summary>
        /// 属性变更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性变更
        /// </summary>
        /// <param name="propertyName"></param>
        void risPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 输出dwg图档
        /// </summary>
        /// <param name="fileName"></param>
        public void OutputDwg(string fileName)
        {
            this.AxMxDrawX.SaveDwgFile(fileName);
        }

        /// <summary>
        /// 输入dwg图档作为背影
        /// </summary>
        /// <param name="file"></param>
        public void InputDwgAsBackGround(string file)
        {
            // Opens the file as a background drawing rather than as the editable document.
            AxMxDrawX.OpenBackgroundFile(file, true, 0, true, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and anchors the hosted control; if its saved state cannot be read from
        /// resources, the error is ignored and the control keeps its defaults.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Editor));
            this.axMxDrawX = new AxMxDrawXLib.AxMxDrawX();
            ((ISupportInitialize)(this.axMxDrawX)).BeginInit();
            this.SuspendLayout();
            // 
            // axMxDrawX
            // 
            this.axMxDrawX.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.axMxDrawX.Enabled = true;
            this.axMxDrawX.Location = new System.Drawing.Point(0, 0);
            this.axMxDrawX.Margin = new Padding(0);
            this.axMxDrawX.Name = "axMxDrawX";
            try
            {
                this.axMxDrawX.OcxState = ((AxHost.State)(resources.GetObject("axMxDrawX.OcxState")));
            }
            catch
            {
            }
            this.axMxDrawX.Size = new System.Drawing.Size(1429, 781);
            this.axMxDrawX.TabIndex = 42;
            // 
            // Editor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.axMxDrawX);
            this.Margin = new Padding(0);
            this.Name = "Editor";
            this.Size = new System.Drawing.Size(1143, 625);
            this.Load += new EventHandler(this.CadEditor_Load);
            ((ISupportInitialize)(this.axMxDrawX)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stops the timer on its first tick, so each Span call sends the command only once.
        /// </summary>
        protected void calltimerpan_Tick(object sender, EventArgs e)
        {
            (sender as Timer).Stop();
            axMxDrawX.SendStringToExecute("P");
        }
    }

    /// <summary>
    /// Simple X/Y pair implementing IXY; GetTwoPoint hands the two picked points to its callback in
    /// this type.
    /// </summary>
    public class Point : IXY
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

}
