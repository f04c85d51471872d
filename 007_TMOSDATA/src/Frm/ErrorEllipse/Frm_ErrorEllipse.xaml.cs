/*
 * Window that hosts a map control, computes error ellipses for a project task in the background
 * and shows them on the map and in dg_ellipse. It also lets the user add and delete design points
 * and paths. The constructor builds an ErrorEllipseBLL, chooses Map or MxCadMap and calls Initial
 * once that control has loaded. Deletion walks the map's selected design points and removes each
 * point's paths from the BLL and the map. It then removes the paths that were selected on their
 * own.
 */
using MyUiLibrary.WPF;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    /// <summary>
    /// Frm_ErrorEllipse.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ErrorEllipse : Window
    {

        /// <summary>
        /// Must also be a UserControl, because the constructor casts it to add it to grid_cad.
        /// </summary>
        private ICadMap cadMap;

        public Frm_ErrorEllipse()
        {
            InitializeComponent();
        }
        /// <summary>
        /// cadType 0 gives Map; any other value, for example 1, gives MxCadMap.
        /// </summary>
        public Frm_ErrorEllipse(TMOSProject project, TMOSTask task, int cadType)
        {
            // BLL is set before the map is created, so the Map initializer gets a non-null BLL.
            BLL = new ErrorEllipseBLL(project, task);

            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);

            if (cadType == 0)
            {
                this.cadMap = new Map { BLL = this.BLL };
            }
            else
            {
                this.cadMap = new MxCadMap();
            }
            this.grid_cad.Children.Add((this.cadMap as UserControl)!);
            (this.cadMap as UserControl)!.Loaded += Frm_ErrorEllipse_Loaded;
        }

        /// <summary>
        /// Initial runs on the control's Loaded event rather than in the constructor, so the map is
        /// set up only after it has loaded.
        /// </summary>
        private void Frm_ErrorEllipse_Loaded(object sender, RoutedEventArgs e)
        {
            this.cadMap.Initial(this.BLL);
        }

        public ErrorEllipseBLL BLL { get; set; }


        #region 椭圆误差
        //刷新误差椭圆
        public void RefreshErrorEllipse()
        {
            //调整计算
            BackgroundWorker bgWorker = new BackgroundWorker();
            // CulErrorEllipse runs on a worker thread, and RunWorkerCompleted then updates cadMap
            // and the grid.
            bgWorker.DoWork += (ss, ee) =>
              {
                  ee.Result = BLL.CulErrorEllipse();
              };
            bgWorker.RunWorkerCompleted += (ss, ee) =>
              {
                  // An exception, a result that is not a TotalAdjResultPackage, or an unsuccessful
                  // package all leave the earlier ellipses and list in place, and no message is
                  // shown.
                  if (ee.Error != null)
                  {
                      return;
                  }
                  var v = ee.Result as TotalAdjResultPackage;

                  if (v == null || !v.IsSuccess)
                  {
                      return;
                  }


                  //显示误差椭圆
                  cadMap.DrawEllipse(BLL, v.AdjResults);
                  //加载到结果列表
                  this.dg_ellipse.ItemsSource = v.AdjResults;
              };
            bgWorker.RunWorkerAsync();
        }
        private void btn_ReCalEllipseError_Click(object sender, RoutedEventArgs e)
        {
            RefreshErrorEllipse();
        }
        #endregion


        #region CAD操作
        //添加建学点
        private void btn_addPoint_Click(object sender, RoutedEventArgs e)
        {
            Frm_PointInfo frm = new Frm_PointInfo(BLL);
            if (frm.ShowDialog().GetValueOrDefault())
            {
                // The name in BLL.POINT_NAME is checked against both existing study points and
                // design points. A match shows PointNameAlreadyExists and adds nothing.
                if (BLL.StudyPoints.Exists(p => p.POINT_NAME == BLL.POINT_NAME) || BLL.DesignSps.Exists(s => s.POINT_NAME == BLL.POINT_NAME))
                {
                    this.magbox.MessageShow(FormatHelper.GetWord("PointNameAlreadyExists"), 10);
                    return;
                }


                this.cadMap.AddDesignSp();
            }
        }
        //添加路线
        private void btn_addPath_Click(object sender, RoutedEventArgs e)
        {
            this.cadMap.AddDesignPath();
        }
        //删除
        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            //需要删除的设计点
            List<DesignStudyPoint> designStudyPoints = this.cadMap.GetDesignStudyPoints();
            List<DesignStudyPoint> deletedStudyPoints = new List<DesignStudyPoint>();

            foreach (DesignStudyPoint sp in designStudyPoints)
            {
                //这个点相关路线
                List<DesignMeasurePath> designMeasurePaths = BLL.DesignMeasurePaths.Where(s => s.Point1 == sp || s.Point2 == sp).ToList();
                // Paths are removed only when the BLL deletes the point; a point it refuses stays,
                // along with its paths.
                if (BLL.DeleteDesignStudyPoint(sp))
                {
                    deletedStudyPoints.Add(sp);
                    designMeasurePaths.ForEach(s => BLL.DeleteDesignPath(s));
                    this.cadMap.DeleteDesignPath(designMeasurePaths);
                }
            }

            // The map drops all deleted points in one call after the loop.
            this.cadMap.DeleteDesignStudyPoint(deletedStudyPoints);

            //暂不放在一起
            var designMeasurePaths1 = this.cadMap.GetDesignMeasurePaths();

            // Paths selected directly on the map are deleted after the points. With MxCadMap both
            // getters return empty lists, so this handler removes nothing.
            designMeasurePaths1.ForEach(s => BLL.DeleteDesignPath(s));
            this.cadMap.DeleteDesignPath(designMeasurePaths1);
        }
        #endregion



        #region 测试拟合
        //测试椭圆拟合

        private void btn_testEllipseFit_Click(object sender, RoutedEventArgs e)
        {
            var designSps = BLL.DesignSps;

            // Fits an ellipse through the E and N values of every design point, and draws it only
            // when GetEllipseArgs returns true.
            if (EllipseFitter.GetEllipseArgs(designSps.Select(s => s.E).ToArray(), designSps.Select(s => s.N).ToArray(), out QuariLor.EllipseArgs ellipseArgs))
            {

                cadMap.DrawEllipse(ellipseArgs);
            }
        }


        #endregion
    }
}
