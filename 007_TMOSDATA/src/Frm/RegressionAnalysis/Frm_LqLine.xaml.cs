/*
 * Shows regression charts for a project task. The window builds a DataProviderBLL, embeds a
 * MicrosoftChartViewer in ChartView, and redraws whenever the BLL reports a SearchResult change.
 * For each of three result columns it plots the measured values against CYC, then overlays
 * ThreePowerCurve fits of degree 1, 2 and 3, each extended past the data by addPredictLine.
 * NeuralNetworkTest is a separate parameter search that plots trial NeuralNetwork fits through the
 * window's Dispatcher.
 */
using MyUiLibrary.WPF;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model;

namespace TMOS_DATA.Frm.RegressionAnalysis
{
    /// <summary>
    /// Frm_LqLine.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_LqLine : Window
    {


        private TMOS_BLL.DataBrowseBLL.RegressionAnalysis.DataProviderBLL bLL;



        /// <summary>
        /// Assigned in the constructor before DataContext, so bindings and the PropertyChanged
        /// handler use the same instance.
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.RegressionAnalysis.DataProviderBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }

        private MyUiLibrary.MicrosoftChartViewer chartViewer;

        /// <summary>
        /// SearchResult column names to chart, one chart area each; each name is also the key into
        /// ColumnString.Columns for its label.
        /// </summary>
        private string[] columns = new string[] { "Ac_dN", "Ac_dE", "Ac_dZ" };

        private int regressionMethod = 0;

        public Frm_LqLine(TMOSProject proj, TMOSTask task)
        {
            BLL = new TMOS_BLL.DataBrowseBLL.RegressionAnalysis.DataProviderBLL(proj,task);
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            // TopLevel is false so the viewer can be embedded as the Child of ChartView.
            chartViewer.TopLevel = false;
            ChartView.Child = chartViewer;
            BLL.PropertyChanged += BLL_PropertyChanged;
            // the point chosen in the list (BLL.Points) becomes BLL.SelectPoint, which loads its data
            DataContext = BLL;
        }



        /// <summary>
        /// Leaves BLL and chartViewer unset; the chart methods need the other constructor.
        /// </summary>
        public Frm_LqLine()
        {
            InitializeComponent();  
        }

        public int RegressionMethod
        {
            get { return regressionMethod; }
            set { regressionMethod = value; }
        }

        /// <summary>
        /// 属性更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SearchResult":
                    // The chart is cleared before the row check, so an empty result leaves a blank
                    // chart rather than the previous plots.
                    chartViewer.ClearALL();

                    if (BLL.SearchResult.Rows.Count < 1) break;


                    foreach (var column in columns)
                    {
                        double[] CYC = new double[BLL.SearchResult.Rows.Count];
                        double[] y = new double[BLL.SearchResult.Rows.Count];
                        double[] days = new double[BLL.SearchResult.Rows.Count];//周期和天数

                        // The first row's Time is the origin, so that row gets 0 in days.
                        DateTime MinData = Convert.ToDateTime(BLL.SearchResult.Rows[0]["Time"]);

                        for (int i = 0; i < BLL.SearchResult.Rows.Count; i++)
                        {
                            y[i] = Convert.ToDouble(BLL.SearchResult.Rows[i][column]);

                            CYC[i] = Convert.ToDouble(BLL.SearchResult.Rows[i]["CYC"]);

                            // Elapsed hours from the origin: a row 36 hours after the first gives
                            // 36. The fits use these values, while CYC is the plotted x.
                            days[i] = (Convert.ToDateTime(BLL.SearchResult.Rows[i]["Time"]) - MinData).TotalHours;
                        }

                        chartViewer.AddCharArea(column, FormatHelper.GetWord("Period"), ColumnString.Columns[column], true);
                        chartViewer.AddSeries(CYC, y, ColumnString.Columns[column]);
                        chartViewer.SetSeriesColor(System.Drawing.Color.Blue);

                        // A third more slots than rows, by integer division: 9 rows give 12 slots,
                        // 2 rows give 2.
                        double[] Ypredict = new double[BLL.SearchResult.Rows.Count + BLL.SearchResult.Rows.Count / 3];
                        // The same Ypredict array is refilled for degrees 1, 2 and 3, and each
                        // fill is plotted before the next call overwrites it.
                        BLL.ThreePowerCurve(days, y, ref Ypredict, 1);
                        addPredictLine(CYC, Ypredict, FormatHelper.GetFormatString("RegressionCurveFormat", 1, ColumnString.Columns[column]));
                        chartViewer.SetSeriesColor(System.Drawing.Color.Red);

                        BLL.ThreePowerCurve(days, y, ref Ypredict, 2);
                        addPredictLine(CYC, Ypredict, FormatHelper.GetFormatString("RegressionCurveFormat", 2, ColumnString.Columns[column]));
                        chartViewer.SetSeriesColor(System.Drawing.Color.Orange);

                        BLL.ThreePowerCurve(days, y, ref Ypredict, 3);
                        addPredictLine(CYC, Ypredict, FormatHelper.GetFormatString("RegressionCurveFormat", 3, ColumnString.Columns[column]));
                        chartViewer.SetSeriesColor(System.Drawing.Color.Yellow);
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Bundles the inputs for NeuralNetworkTest, which takes a single object argument.
        /// </summary>
        class param
        {
            public string c;

            public double[] x;

            public double[] y;
            public double[] days;
        }

        private void NeuralNetworkTest(object par)
        {
            bool suc = false;
            var p = (param)par;
            var c = p.c;
            double[] x = p.x;
            double[] y = p.y;
            double[] days = p.days;
            double[] Ypredict = new double[x.Length + x.Length / 3];

            // Grid search with n from 100 to 127 and i from 300 to 1499. The first NeuralNetwork
            // call that returns true ends both loops, and its curve stays on the chart.
            for (int n = 100; n < 128; n++)
            {
                int j = 0;
                for (int i = 300; i < 1500; i++)
                {
                    double loss = 0;
                    suc = BLL.NeuralNetwork(days, y, ref Ypredict, i, n, out loss);

                    // Invoke waits for the delegate, so j is already incremented when the check
                    // below runs.
                    this.Dispatcher.Invoke(() =>
                    {
                        addPredictLine(x, Ypredict, string.Format("n={0},i={1},loss={2:F1}", n, i, loss));
                        chartViewer.SetSeriesColor(System.Drawing.Color.Black);
                        j++;
                    });

                    if (suc) break;

                    // After ten plotted trials, the last ten series are removed and j returns to
                    // 0. This keeps unsuccessful curves from piling up.
                    if (j >= 10)
                    {
                        while (j > 0)
                        {
                            j--;
                            this.Dispatcher.Invoke(() =>
                            {
                                chartViewer.RemoveLastSerie();

                            });
                        }

                    }

                }
                if (suc) break;
            }
        }

        /// <summary>
        /// 增加预测曲线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="Ypredict"></param>
        private void addPredictLine(double[] x, double[] Ypredict, string title)
        {
            // Ypredict must be at least as long as x, or the copy below runs past xi.
            double[] xi = new double[Ypredict.Length];
            for (int i = 0; i < x.Length; i++)
            {
                xi[i] = x[i];
            }

            // Points past the data continue from the last x in steps of 1. For example, x =
            // [5,6,7] with 4 predictions gives xi = [5,6,7,8].
            for (int i = x.Length, j = 1; i < xi.Length; i++, j++)
            {
                xi[i] = x[x.Length - 1] + j;
            }

            chartViewer.AddSeries(xi, Ypredict, title);

        }
    }
}
