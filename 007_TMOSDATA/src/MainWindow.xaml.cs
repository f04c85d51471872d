/*
 * Main window of a WPF data browser. It builds the language and plug-in menus at construction,
 * then builds the shared TMOS_DATA_BLL on a worker thread once the window has loaded, and hands
 * each page view its part of that object. The toolbar buttons swap the page shown in Grid_content
 * and point the BLL's refresher at that page's part. Almost every menu handler opens a dialog with
 * the BLL's currently selected project and task. BLL progress and message events come back through
 * BLL_DisProcess and BLL_MsgBroadCastEvent, which update the status bar and message box.
 */
using FreeSql;
using MyUiLibrary;
using AlveTix.OtherModel;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TMOS;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.OutputExcel;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using TMOS_DATA.Frm;
using TMOS_DATA.Frm.OutPutExcel;

namespace TMOS_DATA
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until the Loaded handler's background construction finishes, so every handler
        /// that reads it assumes the window has already loaded.
        /// </summary>
        public TMOS_DATA_BLL BLL { get; set; }


        /// <summary>
        /// The five page views are created once in the Loaded handler and reused on every switch,
        /// so each keeps its own state while hidden.
        /// </summary>
        TMOS_DATA.Page.SumeryView.SumeryView SumeryView;
        TMOS_DATA.Page.ChView.CH_View Ch_View;
        TMOS_DATA.Page.CycView.CYC_View CYC_View;
        TMOS_DATA.Page.CycVerView.CycVer_View CycVer_View;
        TMOS_DATA.Page.ReportView.Report_View Report_View;

        public MainWindow()
        {
            // Must run first: loadLanguages and ScanAllPlugIn add items to Mi_Language and
            // Mi_PlugIn, which exist only after the XAML is loaded.
            InitializeComponent();

            // The language menu is filled before SetLanguage applies the configured language to
            // the window.
            loadLanguages();
            //设置语言
            TMOS.MainWindow.SetLanguage();
            //渲染质量设置
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            AllowDrop = true;
            // The auto-complete entry is hidden while a debugger is attached and shown otherwise;
            // the value is read once here and is not raised through PropertyChanged.
            IsAutoCompleteDataVs = Debugger.IsAttached ? Visibility.Collapsed : Visibility.Visible;
            //加载
            Loaded += async (_, __) =>
            {
                // The BLL is built on a thread-pool thread so its construction does not block the
                // UI; its progress and message events are wired there before any view uses it.
                await Task.Run(() =>
                {
                    BLL = new TMOS_BLL.DataBrowseBLL.TMOS_DATA_BLL();
                    BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
                    BLL.DisProcess += BLL_DisProcess;
                });
       
                // Raised after the await, back on the UI thread, so bindings to BLL re-read it now
                // that it exists.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BLL"));

                // Each view gets the BLL part that serves it; CycVer_View also reports progress
                // through the same status-bar handler as the BLL.
                Ch_View = new Page.ChView.CH_View(BLL.CHViewBLL);
                CYC_View = new Page.CycView.CYC_View(BLL.Cycbll, BLL.SpBLL);
                CycVer_View = new Page.CycVerView.CycVer_View(BLL.CycVbll)
                {
                    ProcessChangeEvent = BLL_DisProcess
                };
                Report_View = new Page.ReportView.Report_View(BLL.ReportBLL);
                SumeryView = new Page.SumeryView.SumeryView(BLL.SummyBLL);
                // The summary page is shown first and its part is made the active refresher, the
                // same pair of steps btn_Summy_Click performs.
                Display(SumeryView);
                await BLL.SetRefresherAsync(BLL.SummyBLL);

            };
           

            // Runs synchronously on the UI thread during construction, so plug-in assemblies are
            // loaded before the window first appears.
            ScanAllPlugIn();


            // Stored so the static tooltip handler can reach this window; it is null until this
            // line runs.
            mainWindow = this;
            this.Closed += MainWindow_Closed;

            //设置 - 查找所有插件缓存
            loadInterfaceImpl();

        }

        /// <summary>
        /// Starts a background load of IExcelReportHandler implementations and returns without
        /// waiting, so the constructor continues while the plug-ins are scanned.
        /// </summary>
        static void loadInterfaceImpl()
        {

            Task.Run(() =>
            {
                PlugInTool.LoadInterfaceImpl<IExcelReportHandler>(Config.PlugInDllDir, Config.CoreDllPatterns);
            });
        }


        /// <summary>
        /// Adds one menu item per entry in LanguageTool.Languages; clicking one saves it to
        /// Config.Language and applies it at once.
        /// </summary>
        void loadLanguages()
        {
            //加入语言 
            foreach (var language in LanguageTool.Languages)
            {
                var menu = new MenuItem()
                {
                    Header = language,
                };
                // A foreach variable is fresh on each pass, so each item's click handler keeps its
                // own language value.
                menu.Click += (object s, RoutedEventArgs e) =>
                {
                    Config.Language = language;
                    TMOS.MainWindow.SetLanguage();
                };
                Mi_Language.Items.Add(menu);
            }
        }

        /// <summary>
        /// Closing the main window ends the whole process with exit code 0, including any windows
        /// or background tasks still running.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        #region 公共属性

        /// <summary>
        /// 主按钮提示文字
        /// </summary>
        string ButtonToolTip
        {
            // Write-only; it just copies the text into the txt_Tip status text.
            set
            {
                txt_Tip.Text = value;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion

        #region 静态成员

        static MainWindow? mainWindow = null;

        /// <summary>
        /// Public static mouse handler that other controls can attach; it copies the sender's
        /// tooltip into the main window's tip text. It does nothing before the window exists, when
        /// the sender is not a FrameworkElement, or when it has no tooltip.
        /// </summary>
        public static void SetToolTipDisplayOnMainWindow(object sender, MouseEventArgs e)
        {
            var ele = sender as FrameworkElement;
            if (mainWindow != null && ele != null && ele.ToolTip != null)
            {
                // ToString gives the text for a string tooltip; for any other tooltip content it
                // gives that object's ToString result.
                mainWindow.ButtonToolTip = ele.ToolTip.ToString();
            }
        }

        #endregion
        /// <summary>
        /// Progress callback that may come from worker threads, so all UI work is done through
        /// Dispatcher.Invoke, which blocks the caller until the UI thread has run it.
        /// </summary>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            this.Dispatcher.Invoke(() =>
            {
                lab_ProcessTips.Text = DoingWhat;
                // With max 0 the ratio stays at 1, which hides the bar, so there is no division by
                // zero.
                double progress = 1;
                if (max != 0)
                {
                    progress = value * 1.0 / max;
                }

                // The bar shows only for a ratio strictly between 0 and 1. For example, value 5 of
                // max 10 gives 0.5 and shows it, while 0 of 10 or 10 of 10 hides it; the tip text
                // is set in every case.
                if (progress > 0 && progress < 1)
                {
                    Process.Value = progress;
                    Process.Visibility = Visibility.Visible;
                }
                else
                {
                    Process.Visibility = Visibility.Collapsed;
                }
            });
        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender = null)
        {
            // Every BLL broadcast goes to the message box with the argument 10; the sender is
            // ignored.
            msgbox.MessageShow(Msg, 10);

        }

        //点击概略图
        private async void btn_Summy_Click(object sender, RoutedEventArgs e)
        {
            Display(SumeryView);
            await BLL.SetRefresherAsync(BLL.SummyBLL);
        }

        /// <summary>
        /// Only one page is in the content grid at a time; the removed view is kept in its field,
        /// not disposed.
        /// </summary>
        void Display(UserControl view)
        {
            Grid_content.Children.Clear();
            Grid_content.Children.Add(view);
        }

        //点击点视图
        private async void btn_ChView_Click(object sender, RoutedEventArgs e)
        {
            Display(Ch_View);
            await BLL.SetRefresherAsync(BLL.CHViewBLL);
        }

        //点击坐标视图
        private async void btn_CyC_Click(object sender, RoutedEventArgs e)
        {
            Display(CYC_View);
            await BLL.SetRefresherAsync(BLL.Cycbll);
        }

        //点击变化视图
        async private void btn_CycVer_Click(object sender, RoutedEventArgs e)
        {
            Display(CycVer_View);
            await BLL.SetRefresherAsync(BLL.CycVbll);
        }

        private async void btn_Report_Click(object sender, RoutedEventArgs e)
        {
            Display(Report_View);
            // Displays the report page and makes CycVbll the active refresher.
            await BLL.SetRefresherAsync(BLL.CycVbll);
        }

        //点击自定义输出
        private void Mi_OutPutCustomizedExcel_Click(object sender, RoutedEventArgs e)
        {
            // These menu handlers pass SelectProj and Task straight to the dialog without a null
            // check, unlike the handlers further down that return first.
            var frm = new Frm_OutputExcelChoose(BLL.Task, BLL.SelectProj);
            frm.ShowDialog();
        }

        //点击设置观测基准
        private void Mi_CycBase_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.SetCycBase.Frm_SetCycBase(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        //点击设置观测基准
        private void Mi_DefaultBase_Click(object sender, RoutedEventArgs e)
        {
           var frm= new Frm.SetCycBase.Frm_SetDefaultBase(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        //任务计算设置
        private void Mi_TaskCalSet_Click(object sender, RoutedEventArgs e)
        {
            var frm= new Frm_TaskCalSet(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //设置截面
        private void Mi_SectionSet_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.SetSection.Frm_SetSection(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //设置小数位数
        private void Mi_DicimalSet_Click(object sender, RoutedEventArgs e)
        {
            // Needs only a project; with none selected the click does nothing.
            if (BLL.SelectProj == null)
                return;

            var frm = new Frm_SetDecimals(BLL.SelectProj);
            frm.ShowDialog();
        }

        //设置自定义基准
        private void Mi_SetQuasiSteadyBase_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.SetQusaiSteadyAdjust.Frm_SetCycReferCoord(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        //设置预警
        private void Mi_SetAlarmValue_Click(object sender, RoutedEventArgs e)
        {
            new Frm_SetAlarmValue(BLL.SelectProj, BLL.Task).ShowDialog();
        }

        //点击点位稳定性设置
        private void Mi_CheckCpByFixSd_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.CheckCp.Frm_CheckCpSet(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        /// <summary>
        /// Makes sure a temp folder exists under the application directory, then adds one Mi_PlugIn
        /// menu item per IPlugIn instance found in Config.PlugInDllDir.
        /// </summary>
        void ScanAllPlugIn()
        {

            // BaseDirectory normally ends with a separator, so this gives a doubled backslash,
            // which Windows path handling accepts.
            var temp = AppDomain.CurrentDomain.BaseDirectory + "\\temp";

            if (!System.IO.Directory.Exists(temp))
            {
                System.IO.Directory.CreateDirectory(temp);
            }

            var plugins = PlugInTool.GetInstances<IPlugIn>(Config.PlugInDllDir, Config.CoreDllPatterns);
            foreach (var plugin in plugins)
            {
                var mi = new MenuItem()
                {
                    Header = plugin.Name,
                    Tag = plugin
                };

                // The plug-in is read back from the item's Tag. Initial is called before Do on
                // every click, not only the first.
                mi.Click += (object sender, RoutedEventArgs e) =>
                {
                    var p = (sender as MenuItem)!.Tag as IPlugIn;
                    p!.Initial();
                    p.Do();
                };
                Mi_PlugIn.Items.Add(mi);
            }
        }

        //点击数据补全
        private void Mi_CompleteData_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.CompleteData.Frm_CompleteData(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点击数据补全缺省设置
        private void Mi_CompleteDataDefaultSet_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.CompleteData.Frm_CompleteDataDefaultSet(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        //点击卡方检验
        private void Mi_ChiSquare_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.HypothesisTest.Frm_ChiSquare(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点击Fisher检验
        private void Mi_Fisher_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.HypothesisTest.Frm_Fisher(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点击学生t检验
        private void Mi_StudentT_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.HypothesisTest.Frm_StudentT(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点击学生u检验
        private void Mi_StudentU_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.HypothesisTest.Frm_StudentU(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点位稳定性此项--hypothesis
        private void Mi_CheckCpByHypothesis_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.CheckCp.Frm_CheckCpHypothesisTestSet(BLL.SelectProj, BLL.Task);
            frm.ShowDialog(); 
        }

        private void Mi_CpCal_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.CheckCp.Frm_CpCalculateSet(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点位稳定性此项--向量
        private void Mi_CheckCpByVector_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.CheckCp.CheckByVecotor.Frm_CheckCpByVectorSet(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点位稳定性此项----线性代数
        private void Mi_CheckCpByLinearAlgebra_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.CheckCp.CheckByLinaerAlgerbra.Frm_CheckCpByLinaerAlgerbra(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //这个是全点线分析的
        private void Mi_LqLine_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.RegressionAnalysis.Frm_LqLine(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点平面分析
        private void Mi_PlaneAyls_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.PlaneAnalysis.Frm_PlaneAnalysis(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //二三维可视图
        private void Mi_Ver3DVisual_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.ThreeDAnalysis.Frm_Main(BLL.SelectProj,BLL.Task);
            frm.ShowDialog();
        }

        private void Mi_CheckCpAsStudyPoint_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.CheckCp.Frm_CpCalculate(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //点误差椭圆分析
        private void Mi_ErrorEllipse_Click(object sender, RoutedEventArgs e)
        {
            // Error-ellipse windows open modeless with Show, so the main window stays usable and
            // several can be open at once; the two entries differ only in the third argument, 0 or
            // 1.
            var frm = new Frm.ErrorEllipse.Frm_ErrorEllipse(BLL.SelectProj, BLL.Task, 0);
            frm.Show();
        }

        private void Mi_ErrorEllipseMxCad_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.ErrorEllipse.Frm_ErrorEllipse(BLL.SelectProj, BLL.Task, 1);
            frm.Show();
        }

        //空间收敛性分析
        private void Mi_SpaceConvergence_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm.SpaceConvergence.Frm_SpaceConvergence(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        //自定义原始数据EXCEL输出
        private void Mi_OrglDSelfDefExcel_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.SelectProj == null)
            {
                return;
            }
            // These exports dereference SelectProj, and Task for coordinates, so each returns when they are not selected.
            // They need a project, and for Cyc a task, to be selected.
            var bll = new OutPutSelfDefaultExcelBLL<OriginalData>(new OriginalDataBLL(BLL.SelectProj.DBName),BLL.SelectProj,BLL.Task);
            var frm=new Frm_OutputSelfDefExcel(bll);
            frm.ShowDialog();
        }

        private void Mi_ChDSelfDefExcel_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.SelectProj == null)
            {
                return;
            }
            // Like the original-data export, this needs only a project; the Cyc export below also
            // needs a task because CycBLL is built from the task's adjustor name.
            var bll = new OutPutSelfDefaultExcelBLL<TMOS_DAL.MODEL.Ch>(new ChBLL(BLL.SelectProj.DBName), BLL.SelectProj, BLL.Task);
            var frm = new Frm_OutputSelfDefExcel(bll); 
            frm.ShowDialog();
        }

        private void Mi_CycDSelfDefExcel_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.Task == null || BLL.SelectProj == null)
            {
                return;
            }
            var bll = new OutPutSelfDefaultExcelBLL<TMOS_DAL.MODEL.Cyc>(new CycBLL(BLL.Task.GetAdjustorName(), BLL.SelectProj.DBName), BLL.SelectProj, BLL.Task);
            var frm = new Frm_OutputSelfDefExcel(bll);
            frm.ShowDialog();
        }

        private void Mi_TestConnection_Click(object sender, RoutedEventArgs e)
        {
            // The dialog calls Enter with itself; the BLL is refreshed before that dialog is
            // closed.
            var frm = new TextConnectoin()
            {
                Enter = async (frm) =>
                {
                    await BLL.Refresh();
                    frm.Close();
                }

            };
            frm.ShowDialog();
        }

        //区间筛选
        private void Btn_searchByDate_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.Task==null||BLL.SelectProj==null)
            {
                return;
            }
            // Needs both a task and a project; the day picker offers the current year and the
            // dates the BLL reports as selectable.
            var daybase = BLL.GetTaskSelectableDates();
          
            var frm = new MyUiLibrary.WPF.Frm_SelectDay(DateTime.Now.Year,daybase);
            frm.OnSelectionsChanged += async (ss, days) =>
            {
                // An empty selection leaves the picker open and changes nothing.
                if (days.Count() == 0)
                {
                    return;
                }
                frm.Close();
                // The range runs from the first selected day to one minute before the day after
                // the last. For example, picking the 3rd and 5th at midnight gives the 3rd 00:00
                // to the 5th 23:59.
                await BLL.Refresh(days.Min(),days.Max().AddDays(1).AddMinutes(-1));
            };
            frm.ShowDialog();
        }

        //追加约束
        private void Mi_AppendConstrains_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.Task == null || BLL.SelectProj==null)
            {
                return;
            }
            var frm = new Frm_AppendContrian(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        private void Mi_hdvdharAppendCorrection_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.Task == null || BLL.SelectProj == null)
            {
                return;
            }
            var frm = new Frm_hdvdharCorrection(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        private void Mi_StudyPoints_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.SelectProj==null)
            {
                return;
            }
            var frm = new Frm.Frm_StudyPoint(BLL.SelectProj);
            // Messages from the study-point page's BLL go to the same message box as the main
            // BLL's messages.
            frm.StudyPointPage.SpBLL.MsgBroadCastEvent+= (string msg, object s) =>
            {
                msgbox.MessageShow(msg, 10);
            };
            frm.ShowDialog();

        }


        private void Mi_Teams_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.SelectProj==null)
            {
                return;
            }
            var frm = new Frm.Frm_Team(BLL.SelectProj);
            frm.TeamPage.BLL.MsgBroadCastEvent += (string msg, object s) =>
            {
                msgbox.MessageShow(msg, 10);
            };
            frm.ShowDialog();
        }


        private void Mi_Project_Click(object sender, RoutedEventArgs e)
        {
            var frm=new Frm.Frm_Prject();
            frm.ProjectPage.ProjBLL.MsgBroadCastEvent += (string msg, object s) =>
            {
                msgbox.MessageShow(msg, 10);
            };
            // Any progress report from the project page's BLL closes the project dialog through
            // the dispatcher, then forwards the numbers to the main status bar.
            frm.ProjectPage.ProjBLL.DisProcess += (int max, int value, string msg) =>
            {

                this.Dispatcher.Invoke(() => { frm.Close(); });
                BLL_DisProcess(max, value, msg);
            };
            frm.ShowDialog();

        }

        private void TS_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                return;
            }

            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

        }

        private void Mi_CpUpdateRecord_Click(object sender, RoutedEventArgs e)
        {
            new Frm.CheckCp.Frm_SpUpdateRecord(BLL.SelectProj, BLL.Task).ShowDialog();
        }

        private void Mi_centralCorrection_Click(object sender, RoutedEventArgs e)
        {
            new Frm_AddCentralCorr(BLL.SelectProj, BLL.Task).ShowDialog();
        }

        private void Mi_orglDReplacement_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.Task == null || BLL.SelectProj == null)
            {
                return;
            }
            // Receives the task's ID and the project's database name rather than the objects.
            new Frm_SetOrgldReplacement(BLL.Task.ID, BLL.SelectProj.DBName).ShowDialog();
        }

        public System.Windows.Visibility IsAutoCompleteDataVs { get; set; }


        private void Mi_AutoCompleteData_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.SelectProj==null||BLL.Task==null)
            {
                return;
            }
            // Receives the whole main BLL rather than the selected project and task.
            var frm = new Frm_AutoDataComplete(BLL);
            frm.ShowDialog();
        }

        private void Mi_AppSetting_Click(object sender, RoutedEventArgs e)
        {
            new Frm_AppSetting().ShowDialog();
        }

        private void Mi_CycFixCoordBase_Click(object sender, RoutedEventArgs e)
        {
              if (BLL.SelectProj == null || BLL.Task == null)
            {
                return;
            }
            new Frm.TaskCalSet.Frm_FixCoordinateBase(BLL.SelectProj, BLL.Task).ShowDialog();
         
        }

        private void Mi_CurvedSurfaceAyls_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.SelectProj == null || BLL.Task == null)
            {
                return;
            }
            // Also gets the point-view BLL, so it can work from what that part holds.
            new Frm.RegionalSettlementAnalysis.Frm_RegionalSettlementAnalysisMainWindow(BLL.SelectProj,BLL.Task,BLL.CHViewBLL).ShowDialog();
        }

        /// <summary>
        /// Each selection change makes the BLL switch the current project; the await runs on the UI
        /// thread and the handler returns at its first await.
        /// </summary>
        private async void cmb_SelectProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await BLL.SetSelectedProjectAsCurrentProjectAsyn();
        }

        private async void cmb_SelectTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern for the task combo: the BLL applies whatever task is now selected.
            await BLL.SetTaskAsync();
        }

        private async void num_SelectMinCyc_ValueChanged(object arg1, double arg2)
        {
            // The numeric value is cast to int, which truncates toward zero, so 3.7 becomes cycle
            // 3.
            await BLL.SetSelectMinCyc((int)arg2);
        }

        private async void num_SelectMaxyc_ValueChanged(object arg1, double arg2)
        {
            await BLL.SetSelectMaxCyc((int)arg2);
        }

        /// <summary>
        /// Needs a project and a task, and opens only while a debugger is attached or when the
        /// task's adjustor name equals the type name of TMOSQuasiSteadyAdjustorSigma.
        /// </summary>
        private void Mi_accVarAppendConst_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.SelectProj == null || BLL.Task == null)
            {
                return;
            }
            //加入调试模式
            if (!Debugger.IsAttached && BLL.Task.GetAdjustorName() != typeof(TMOSQuasiSteadyAdjustorSigma).Name)
            {
                return;
            }
            new TMOS_DATA.Frm.SetCycBase.Frm_AccVarAppend(BLL.SelectProj, BLL.Task).ShowDialog();
        }
    }
}
