// Stand-in for the MxDraw CAD ActiveX control (AxMxDrawXLib, not served). A CAD host: a plain Windows Forms control
// that keeps every entity drawn on it (with layer, colour and width), its layers, view window and selection, and
// raises the command and mouse events; nothing is rendered. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MxDrawXLib;

namespace AxMxDrawXLib
{
    public class _DMxDrawXEvents_MouseEventEvent
    {
        public _DMxDrawXEvents_MouseEventEvent(int lType, double dX, double dY)
        {
            this.lType = lType;
            this.dX = dX;
            this.dY = dY;
        }

        /// <summary>
        /// 1 mouse move, 2 left button up.
        /// </summary>
        public int lType;
        public double dX;
        public double dY;
    }

    public class _DMxDrawXEvents_ImplementCommandEventEvent
    {
        public _DMxDrawXEvents_ImplementCommandEventEvent(short iCommandId)
        {
            this.iCommandId = iCommandId;
        }

        public short iCommandId;
    }

    public class _DMxDrawXEvents_ObjectGripEditEvent
    {
        public object pObj;
    }

    public delegate void _DMxDrawXEvents_MouseEventEventHandler(object sender, _DMxDrawXEvents_MouseEventEvent e);
    public delegate void _DMxDrawXEvents_ImplementCommandEventEventHandler(object sender, _DMxDrawXEvents_ImplementCommandEventEvent e);

    public class AxMxDrawX : Control, ISupportInitialize
    {
        private readonly MxDrawDatabase database = new MxDrawDatabase();
        private readonly Dictionary<string, long> layers = new Dictionary<string, long>();
        private readonly List<MxDrawPoint> path = new List<MxDrawPoint>();
        private double viewLbx = 0, viewLby = 0, viewRtx = 100, viewRty = 100;

        public event _DMxDrawXEvents_MouseEventEventHandler MouseEvent;
        public event _DMxDrawXEvents_ImplementCommandEventEventHandler ImplementCommandEvent;

        #region settings kept as set
        public bool EnableIntelliSelect { get; set; }
        public bool EditGripPoint { get; set; }
        public bool GripPointEnabled { get; private set; }
        public bool EnableUndo { get; set; }
        public bool EnableDeleteKey { get; set; } = true;
        public bool ShowCommandWindow { get; set; }
        public bool ShowMenuBar { get; set; }
        public bool ShowModelBar { get; set; }
        public bool ShowPropertyWindow { get; set; }
        public bool ShowRulerWindow { get; set; }
        public bool ShowStatusBar { get; set; }
        public bool ShowToolBars { get; set; }
        public string UserName { get; set; }
        public string UserPhone { get; set; }
        public string UserSoftwareName { get; set; }
        public string UserData { get; set; }
        public Color DrawColor { get; set; } = Color.White;
        public Color ViewColor { get; set; } = Color.Black;
        public string LayerName { get; set; } = "0";
        public double LineWidth { get; set; }
        public bool SingleSelection { get; set; }
        /// <summary>
        /// Kept as set and never applied, since this class derives from Control rather than AxHost;
        /// an AxHost wrapper uses this state to restore the ActiveX control's saved properties.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>
        /// The last command string sent with SendStringToExecute.
        /// </summary>
        public string LastCommandString { get; private set; }

        public void EnableGripPoint(bool isEnable)
        {
            GripPointEnabled = isEnable;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
        #endregion

        /// <summary>
        /// The drawing kept by the control.
        /// </summary>
        public object GetDatabase()
        {
            return database;
        }

        public IEnumerable<MxDrawEntity> Entities => database.Entities;

        public IReadOnlyDictionary<string, long> Layers => layers;

        public long AddLayer(string pszName)
        {
            if (!layers.TryGetValue(pszName, out long id))
            {
                id = layers.Count + 1;
                layers.Add(pszName, id);
            }
            return id;
        }

        #region drawing
        private long Add(string objectName, double radius, params MxDrawPoint[] points)
        {
            var entity = new MxDrawEntity { ObjectName = objectName, Layer = LayerName, Color = DrawColor, LineWidth = LineWidth, Radius = radius };
            entity.Points.AddRange(points);
            var id = database.Add(entity);
            Invalidate();
            return id;
        }

        private static MxDrawPoint P(double x, double y)
        {
            return new MxDrawPoint { x = x, y = y };
        }

        public long DrawLine(double dX1, double dY1, double dX2, double dY2)
        {
            return Add("McDbLine", 0, P(dX1, dY1), P(dX2, dY2));
        }

        public long DrawCircle(double dCenX, double dCenY, double dRadius)
        {
            return Add("McDbCircle", dRadius, P(dCenX, dCenY));
        }

        public long DrawPoint(double dX, double dY)
        {
            return Add("McDbPoint", 0, P(dX, dY));
        }

        /// <summary>
        /// dAng, horizontalMode and verticalMode are ignored in this stub, so a text entity keeps
        /// only its position, string and height; the control itself applies the angle and the
        /// alignment modes to the text it draws.
        /// </summary>
        public long DrawText(double dPosX, double dPosY, string pszText, double dHeight, double dAng, short horizontalMode, short verticalMode)
        {
            var id = Add("McDbText", 0, P(dPosX, dPosY));
            var entity = (MxDrawEntity)database.ObjectIdToObject(id);
            entity.Text = pszText;
            entity.TextHeight = dHeight;
            return id;
        }

        /// <summary>
        /// dScale and dAng are ignored in this stub, so only the position and the file path are
        /// kept with the entity; the control places the image scaled and rotated by them.
        /// </summary>
        public long DrawImage(double dPosX, double dPosY, double dScale, double dAng, string pszFilePath)
        {
            var id = Add("McDbRasterImage", 0, P(dPosX, dPosY));
            ((MxDrawEntity)database.ObjectIdToObject(id)).FileName = pszFilePath;
            return id;
        }

        /// <summary>
        /// The start and end widths and the bulge are ignored in this stub, as they are in
        /// PathLineToEx, so every path segment is stored as a straight line between points; with
        /// the control, a nonzero bulge makes the segment an arc and the widths taper it.
        /// </summary>
        public void PathMoveToEx(double dX, double dY, double dStartWidth, double dEndWidth, double dBulge)
        {
            path.Clear();
            path.Add(P(dX, dY));
        }

        public void PathLineTo(double dX, double dY)
        {
            path.Add(P(dX, dY));
        }

        public void PathLineToEx(double dX, double dY, double dStartWidth, double dEndWidth, double dBulge)
        {
            path.Add(P(dX, dY));
        }

        public void PathMakeClosed()
        {
            if (path.Count > 1)
            {
                path.Add(P(path[0].x, path[0].y));
            }
        }

        /// <summary>
        /// Makes a polyline of the path drawn so far and starts a new path.
        /// </summary>
        public long DrawPathToPolyline()
        {
            var id = Add("McDbPolyline", 0, path.ToArray());
            path.Clear();
            return id;
        }

        /// <summary>
        /// The pattern scale is ignored in this stub, so the hatch is stored as the path's points
        /// only; the control scales its fill pattern by it.
        /// </summary>
        public long DrawPathToHatch(double dPatternScale)
        {
            var id = Add("McDbHatch", 0, path.ToArray());
            path.Clear();
            return id;
        }

        public bool Erase(long lId)
        {
            var erased = database.Remove(lId);
            Invalidate();
            return erased;
        }
        #endregion

        #region view
        public void UpdateDisplay()
        {
            Invalidate();
        }

        public void ReDraw()
        {
            Invalidate();
        }

        public void ClearDisplayBuffer()
        {
            Invalidate();
        }

        public void ZoomWindow(double dLbx, double dLby, double dRtx, double dRty)
        {
            viewLbx = Math.Min(dLbx, dRtx);
            viewLby = Math.Min(dLby, dRty);
            viewRtx = Math.Max(dLbx, dRtx);
            viewRty = Math.Max(dLby, dRty);
        }

        /// <summary>
        /// Fits the view to the extent of all entities.
        /// </summary>
        public void ZoomAll()
        {
            bool first = true;
            double minX = 0, minY = 0, maxX = 0, maxY = 0;
            foreach (var entity in database.Entities)
            {
                entity.GetBoundingBox(out var p1, out var p2);
                if (p1 == null) continue;
                if (first || p1.x < minX) minX = p1.x;
                if (first || p1.y < minY) minY = p1.y;
                if (first || p2.x > maxX) maxX = p2.x;
                if (first || p2.y > maxY) maxY = p2.y;
                first = false;
            }
            if (!first)
            {
                ZoomWindow(minX, minY, maxX, maxY);
            }
        }

        public void GetViewDocCoord(ref double pLbx, ref double pLby, ref double pRtx, ref double pRty)
        {
            pLbx = viewLbx;
            pLby = viewLby;
            pRtx = viewRtx;
            pRty = viewRty;
        }

        private MxDrawPoint ToDoc(int px, int py)
        {
            double w = Math.Max(Width, 1), h = Math.Max(Height, 1);
            return P(viewLbx + px / w * (viewRtx - viewLbx), viewRty - py / h * (viewRty - viewLby));
        }
        #endregion

        #region selection
        public void ClearCurrentSelect()
        {
            database.CurrentSelection.Clear();
        }

        public void AddCurrentSelect(long lId, bool isDisplayGrip, bool isUpdate)
        {
            if (SingleSelection)
            {
                database.CurrentSelection.Clear();
            }
            if (database.ObjectIdToObject(lId) != null && !database.CurrentSelection.Contains(lId))
            {
                database.CurrentSelection.Add(lId);
            }
        }

        public object NewSelectionSet()
        {
            return new MxDrawSelectionSet(database);
        }

        public object NewResbuf()
        {
            return new MxDrawResbuf();
        }
        #endregion

        #region commands and files
        /// <summary>
        /// Runs a user command: ImplementCommandEvent is raised with its id; points asked for meanwhile
        /// (MxDrawUtility.GetPoint) are picked on this control.
        /// </summary>
        public void DoCommand(short iCommandId)
        {
            var previous = MxDrawUtility.PointInput;
            MxDrawUtility.PointInput = WaitForPick;
            try
            {
                ImplementCommandEvent?.Invoke(this, new _DMxDrawXEvents_ImplementCommandEventEvent(iCommandId));
            }
            finally
            {
                MxDrawUtility.PointInput = previous;
            }
        }

        /// <summary>
        /// In this stub the string is only recorded and no command runs; the control executes it as
        /// if it were typed at its command line.
        /// </summary>
        public void SendStringToExecute(string pszString)
        {
            LastCommandString = pszString;
        }

        /// <summary>
        /// No DWG writer stands behind this control: nothing is saved.
        /// </summary>
        public bool SaveDwgFile(string pszFileName)
        {
            return false;
        }

        /// <summary>
        /// No DWG reader stands behind this control: no background is opened.
        /// </summary>
        public bool OpenBackgroundFile(string pszFileName, bool isPromptPasswordError, int passwordCount, bool isOnlyLoadModelSpace, bool isUpdateBackground)
        {
            return false;
        }
        #endregion

        #region user input
        private MxDrawPoint pickedPoint;
        private bool pickEnded;
        private bool waitingForPick;

        /// <summary>
        /// Waits for a left click on the control (the point picked) or for Esc / the right button
        /// (cancelled, null). Without a visible window no pick can come, so null is returned at once.
        /// </summary>
        private MxDrawPoint WaitForPick(MxDrawPoint basePoint, string prompt)
        {
            if (!IsHandleCreated || !Visible)
            {
                return null;
            }
            pickedPoint = null;
            pickEnded = false;
            waitingForPick = true;
            try
            {
                while (!pickEnded && !IsDisposed && Visible)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            finally
            {
                waitingForPick = false;
            }
            return pickedPoint;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var pt = ToDoc(e.X, e.Y);
            MouseEvent?.Invoke(this, new _DMxDrawXEvents_MouseEventEvent(1, pt.x, pt.y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var pt = ToDoc(e.X, e.Y);
            if (e.Button == MouseButtons.Left)
            {
                if (waitingForPick)
                {
                    pickedPoint = pt;
                    pickEnded = true;
                }
                MouseEvent?.Invoke(this, new _DMxDrawXEvents_MouseEventEvent(2, pt.x, pt.y));
            }
            else if (e.Button == MouseButtons.Right && waitingForPick)
            {
                pickEnded = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape && waitingForPick)
            {
                pickEnded = true;
            }
        }
        #endregion
    }
}
