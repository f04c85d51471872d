/*
 * Loads chart views from an assembly at run time and shows one of them at a time inside a WPF grid
 * that a subclass supplies. Construction calls LoadChartViews, which creates each type
 * implementing IChartViews, hands it the current BLL, sends its messages to a message box and
 * records it with its name. Selecting a name, or a view directly, puts that view in the grid and
 * copies its flags, chart type and tip into this control's properties. Each of those properties
 * raises PropertyChanged, so bound controls follow the active view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_BLL.Model;

namespace TMOS_DATA.Page
{
    public abstract class BaseReportMainView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Read only inside LoadChartViews, where each created view gets the value current at that
        /// moment; assigning BLL afterwards does not reach views already loaded.
        /// </summary>
        public ReportBLL BLL { get; set; }

        /// <summary>
        /// ChartViews and ChartViewNames are appended together, so the name at an index belongs to
        /// the view at the same index; nothing clears them, so another LoadChartViews call appends
        /// a second set.
        /// </summary>
        public ObservableCollection<IChartViews> ChartViews { get; } = new ObservableCollection<IChartViews>();

        public ObservableCollection<string> ChartViewNames { get; } = new ObservableCollection<string>();

        private string selectedChartViewName;

        private IChartViews selectedChartView;

        private string tips = "";

        private bool needSelectSinglePoint = false;

        private bool needSelectMulPoint = false;

        private bool needSelectSingleCyc = false;

        private bool canSetChartType = false;

        /// <summary>
        /// 曲线形状类型
        /// </summary>
        private SeriesChartType seriesChartType = SeriesChartType.Line;

        /// <summary>
        /// BLL is still null when LoadChartViews runs here, so every view this constructor loads
        /// receives a null BLL. AppName is read during base construction, before a subclass
        /// constructor body runs, so it must not depend on state that body sets.
        /// </summary>
        public BaseReportMainView()
        {
            LoadChartViews();
        }

        public List<string> CalMethods => ColumnString.CalMethods;

        public string SelectedChartViewName
        {
            get
            {
                return this.selectedChartViewName;
            }
            set
            {
                this.selectedChartViewName = value;
                // First throws InvalidOperationException when no loaded view has this name; when
                // two views share a name, the earlier-loaded one wins. Setting SelectedChartView
                // directly leaves this name unchanged.
                SelectedChartView = ChartViews.First(c => c.ChartViewName == value);
            }
        }

        /// <summary>
        /// 当前选中的图表
        /// </summary>
        public IChartViews SelectedChartView
        {
            get
            {
                return this.selectedChartView;
            }
            set
            {
                // A null assignment is ignored, so the previous view stays selected and shown.
                if (value != null)
                {
                    this.selectedChartView = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedChartView)));

                    // Clearing first keeps exactly one view in the grid; the view is added through
                    // a cast to UserControl, so it must derive from UserControl to be displayed.
                    this.ChartGrid.Children.Clear();
                    this.ChartGrid.Children.Add(value as UserControl);

                    // Copied through the public setters so each one raises PropertyChanged, which
                    // they do even when the value is unchanged.
                    this.NeedSelectSingleCyc = value.NeedSelectSingleCyc;
                    this.NeedSelectMulPoint = value.NeedSelectMulPoint;
                    this.NeedSelectSinglePoint = value.NeedSelectSinglePoint;
                    this.CanSetChartType = value.CanSetChartType;
                    this.SeriesChartType = value.SeriesChartType;
                    this.Tips = value.Tip;
                }
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Tips
        {
            get
            {
                return tips;
            }
            set
            {
                tips = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Tips)));
            }
        }

        /// <summary>
        /// 是否需要选择单点
        /// </summary>
        public bool NeedSelectSinglePoint
        {
            get
            {
                return needSelectSinglePoint;
            }
            set
            {
                needSelectSinglePoint = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NeedSelectSinglePoint)));
            }
        }

        /// <summary>
        /// 是否需要选择多点
        /// </summary>
        public bool NeedSelectMulPoint
        {
            get
            {
                return needSelectMulPoint;
            }
            set
            {
                needSelectMulPoint = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NeedSelectMulPoint)));

            }
        }

        /// <summary>
        /// 是否需要选择单期
        /// </summary>
        public bool NeedSelectSingleCyc
        {
            get
            {
                return needSelectSingleCyc;
            }
            set
            {
                needSelectSingleCyc = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NeedSelectSingleCyc)));
            }
        }

        /// <summary>
        /// 是否可以设置绘图类型
        /// </summary>
        public bool CanSetChartType
        {
            get
            {
                return canSetChartType;
            }
            set
            {
                canSetChartType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanSetChartType)));

            }
        }

        /// <summary>
        /// 曲线形状类型
        /// </summary>
        public SeriesChartType SeriesChartType
        {
            get
            {
                return seriesChartType;
            }
            set
            {
                seriesChartType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SeriesChartType)));
            }
        }

        protected abstract System.Windows.Controls.Grid ChartGrid
        {
            get;
        }

        protected abstract string AppName
        {
            get;
        }

        /// <summary>
        /// Shared handler for every loaded view's MsgBroadCastEvent; only the text is shown, the
        /// sender is not used.
        /// </summary>
        private void MulPointMainView_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }

        protected void LoadChartViews()
        {
            //排除掉非图表类型
            Type[] types = null;
            try
            {
                // AppName is a file name resolved against the application's base directory; if
                // loading it or listing its types throws, the message goes to the console and both
                // collections stay empty.
                types = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppName)).GetTypes();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            foreach (var type in types)
            {
                // Each type is tried on its own: one that cannot be created, such as an abstract
                // class or one without a parameterless constructor, is dropped silently and the
                // remaining types are still loaded.
                try
                {
                    //不等于null就是实现了这个接口
                    if (type.GetInterface(nameof(IChartViews)) != null)
                    {
                        //实例化
                        var res = Activator.CreateInstance(type);
                        //转换为IChartViews
                        var one = res as IChartViews;
                        one.BLL = BLL;

                        one.MsgBroadCastEvent += MulPointMainView_MsgBroadCastEvent;
                        ChartViews.Add(one);
                        ChartViewNames.Add(one.ChartViewName);
                    }


                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// BLL is assigned before LoadChartViews so the loaded views receive reportBLL instead of
        /// null.
        /// </summary>
        public BaseReportMainView(ReportBLL reportBLL)
        {
            BLL = reportBLL;
            LoadChartViews();
        }
    }
}
