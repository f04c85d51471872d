/*
 * ICadMap implementation that embeds a Frm_CadEditor form in mapContainer and draws study points
 * and error ellipses in it. Initial turns each StudyPoint key and its list of related points into
 * CsPoint objects and passes the dictionary to Display. DrawEllipse clears the earlier ellipses,
 * then draws one for each adjustment result that is not a control point, scaled by PointSize.
 */
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using TraverseMxCadEditor;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    /// <summary>
    /// MxCad.xaml 的交互逻辑
    /// </summary>
    public partial class MxCadMap : UserControl, ICadMap
    {
        public double PointSize { get => pointSize; set => pointSize = value; }

        //CAD编辑器窗口
        private Frm_CadEditor frm_TraverseEditor { get; set; }

        /// <summary>
        /// Every ellipse drawn by either DrawEllipse overload, kept so that the next result drawing
        /// can clear their points by Id.
        /// </summary>
        private List<MyEllipse> ellipseIds = new List<MyEllipse>();

        private double pointSize = 2;


        public MxCadMap()
        {
            InitializeComponent();
            frm_TraverseEditor = new Frm_CadEditor();
            // A Form must have TopLevel false before it can be hosted as a child control.
            frm_TraverseEditor.TopLevel = false;
            this.mapContainer.Child = frm_TraverseEditor;
        }



        /// <summary>
        /// Both Opera overloads report success without doing anything.
        /// </summary>
        public bool Opera(CsPoint Point, CsPointOpera Opera)
        {
            return true;
        }
        public bool Opera(QuariLor.TraverseNet.AdjustDataSimulator.MyMeasurePath Point, CsPointOpera Opera)
        {
            return true;
        }
        public CsPoint Initail(double X, double Y)
        {
            return new CsPoint { X = X, Y = Y };
        }

        public void Initial(ErrorEllipseBLL BLL)
        {
            Dictionary<ICsPoint, List<ICsPoint>> Dic = new Dictionary<ICsPoint, List<ICsPoint>>();

            foreach (KeyValuePair<StudyPoint, List<StudyPoint>> kv in BLL.StPoints)
            {
                // Keys and their value lists go through CloneTool.Clone into CsPoint, the type the
                // editor's ICsPoint dictionary takes.
                CsPoint c = CloneTool.Clone<CsPoint>(kv.Key);
                Dic.Add(c, new List<ICsPoint>());
                Dic[c].AddRange(kv.Value.Select(s => CloneTool.Clone<CsPoint>(s)));
            }
            // PointSize, 2 unless changed, sets the displayed point size.
            frm_TraverseEditor.Display(Dic, this.PointSize, true);
        }

        public void DrawEllipse(ErrorEllipseBLL BLL, List<QuariLor.TraverseNet.Adjust.BaseAdjResult> baseAdjResults)
        {
            ellipseIds.ForEach(ep => frm_TraverseEditor.Editor.Clear(ep.EllipsePoints.Select(p => p.Id).ToArray()));

            foreach (var p in baseAdjResults)
            {
                if (!p.IsControlPoint)
                {
                    // The first study point with the result's POINT_NAME gives the ellipse centre.
                    var sp = CloneTool.Clone<CsPoint>(BLL.StudyPoints.Find(t => t.POINT_NAME == p.POINT_NAME));
                    // The axes are scaled by PointSize times 4: with PointSize 2, an EllipseE of
                    // 0.5 is drawn as 4.
                    MyEllipse ep = frm_TraverseEditor.DrawEllipse(sp, p.EllipseE * PointSize * 4, p.EllipseF * PointSize * 4, p.EllipseAzimuth);

                    ellipseIds.Add(ep);
                }
            }
        }


        #region 操作方法 未实现
        public void AddDesignSp()
        {
        }

        public void AddDesignPath()
        {
        }

        public void DeleteDesignStudyPoint(List<DesignStudyPoint> p)
        {
        }

        public void DeleteDesignPath(List<DesignMeasurePath> p)
        {
        }
        #endregion

        // No design points or paths can be set on the CAD map (AddDesignSp/AddDesignPath do nothing).
        public List<DesignStudyPoint> GetDesignStudyPoints() => new List<DesignStudyPoint>();

        public List<DesignMeasurePath> GetDesignMeasurePaths() => new List<DesignMeasurePath>();

        #region 显示误差椭圆
        public void DrawEllipse(QuariLor.EllipseArgs args)
        {
            // The centre is the offset X and Y plus CenterX and CenterY. The fitted ellipse is
            // added to ellipseIds, so the next result drawing clears it too.
            ellipseIds.Add(frm_TraverseEditor.DrawEllipse(new CsPoint { X = args.X + args.CenterX, Y = args.Y + args.CenterY }, args.a, args.b, args.Angle));
        }

        public void DrawEllipse(double x, double y, double a, double b, double angle)
        {
        }


        #endregion
    }
}
