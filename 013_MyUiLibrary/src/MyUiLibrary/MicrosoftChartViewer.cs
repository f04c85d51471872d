/*
 * A borderless WinForms form that hosts one Microsoft Chart control and offers helpers that build
 * charts by name. Chart areas and series are created on first use: tryGetChartArea makes and
 * styles an area plus a matching title, and tryGetSeires makes a series of the current
 * SeriesChartType, so callers can add points without any setup. Overloads that take no area name
 * work on the last area in the collection and expect at least one to exist, while SetAxisInterval
 * works on the first area. Colors are read when an area is created, so they should be set before
 * the first points are added. Hovering a data point shows a tooltip with every series' value at
 * that index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
namespace MyUiLibrary
{
    public  class MicrosoftChartViewer : Form
    {
        /// <summary>
        /// Chart type given to series that tryGetSeires creates; changing it affects only series
        /// created afterwards, not existing ones.
        /// </summary>
        public SeriesChartType SeriesChartType { get { return seriesChartType; } set { seriesChartType = value; } }
        private SeriesChartType seriesChartType=SeriesChartType. Line;
        private IContainer components = null;
        /// <summary>
        /// Created in InitializeComponent with one legend and a line series named "Series1", which
        /// ClearALL removes.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Chart DefaultChart;
        /// <summary>
        /// Read by tryGetChartArea only when it builds a new area, so changing it later does not
        /// recolor existing grids.
        /// </summary>
        public Color ChartGridLineColor { get; set; } = Color.White;
        public MicrosoftChartViewer()
        {
            // Must run first: it creates DefaultChart, which the next subscriptions dereference.
            InitializeComponent();
            this.SizeChanged += MicrosoftChartViewer_SizeChanged;
            DefaultChart.GetToolTipText += DefaultChart_GetToolTipText;
            this.Enabled = true;
            // Sets a static DevExpress flag, so it takes effect for the whole process, not just
            // this form.
            DevExpress.Data.CurrencyDataController.DisableThreadingProblemsDetection = true;
        }

   

        /// <summary>
        /// The getter reads the form's color; the setter writes the same color to both the form and
        /// the chart.
        /// </summary>
        public Color ChartBackColor
        {
            get { return BackColor; }
            set { BackColor = DefaultChart.BackColor = value; }
        }

        /// <summary>
        /// Also colors titles, axis lines and labels of areas created afterwards; areas that
        /// already exist keep their colors.
        /// </summary>
        public Color ChartForeground
        {
            get { return ForeColor; }
            set { ForeColor = DefaultChart.ForeColor = value; }
        }

        /// <summary>
        /// Builds the tooltip for a hovered data point from the value at that point index in every
        /// series, one "name:value" line each with five decimals. Example: hovering index 3 with
        /// series A and B gives "A:1.25000" and "B:0.50000" on separate lines.
        /// </summary>
        private void DefaultChart_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Needs at least one series and at least one point in the first series; otherwise
            // e.Text is left unchanged.
            if (DefaultChart.Series.Count < 1 ||DefaultChart.Series[0].Points.Count<1) return;
            try
            {
                if (double.IsNaN(e.X))
                {
                    return;
                }
            }
            catch 
            {
                return;
            }

            HitTestResult ht;
            // A failing hit test is swallowed, so an unusable mouse position just yields no
            // tooltip.
            try
            {
                ht = DefaultChart.HitTest(e.X, e.Y, ChartElementType.DataPoint);
            }
            catch
            {
                return;
            }
            if (ht.ChartElementType == ChartElementType.DataPoint)
            {
                string value = "";
                int index = ht.PointIndex;
                foreach (var item in DefaultChart.Series)
                {
                    // The index comes from the hovered series; series too short to have that index
                    // are skipped instead of throwing.
                    if (index>=0 && index<= item.Points.Count - 1)
                    {
                        value += item.Name + ":" + item.Points[index].YValues[0].ToString("F5") + "\r\n";
                    }  
                }
                e.Text = value;
            }
        }

        /// <summary>
        /// Keeps the chart the same size as the form after every resize.
        /// </summary>
        private void MicrosoftChartViewer_SizeChanged(object sender, EventArgs e)
        {
            DefaultChart.Size = Size;
            Refresh();
        }
        /// <summary>
        /// Removes all series, areas and titles, including the designer's series, and disables the
        /// form; the next series created through AddSeries sets Enabled back to true.
        /// </summary>
        public void ClearALL()
        {
            DefaultChart.Series.Clear();
            DefaultChart.ChartAreas.Clear();
            DefaultChart.Titles.Clear();
            Enabled = false;
        }
        /// <summary>
        /// Binds X and Y to the named series in the last area, creating the series if needed;
        /// expects at least one chart area.
        /// </summary>
        public void AddSeries<Xtype, YType>(IEnumerable<Xtype> X, IEnumerable<YType> Y, string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if (sr == null) { return; }
            sr.Points.DataBindXY(X, Y);
        }
        /// <summary>
        /// Like the overload above but targets the named area, creating area and series when
        /// missing, and returns the series.
        /// </summary>
        public Series AddSeries<Xtype, YType>(IEnumerable<Xtype> X, IEnumerable<YType> Y, string seriesName, string chartAreaName)
        {
            var sr = tryGetSeires(chartAreaName, seriesName);
            if (sr == null) { return null; }
            sr.Points.DataBindXY(X, Y);
            return sr;
        }
        /// <summary>
        /// Highlights a series by recoloring it, red when no color is given, and widening its line,
        /// default width 3.
        /// </summary>
        public void Bold(string chartAreaName, string seriesName, Color? color=null, int BorderWidth=3)
        {
            var sr = tryGetSeires(chartAreaName, seriesName);
            if (sr == null) { return ; }
            if (color==null)
            {
                sr.Color = Color.Red;
            }
            else
            {
                sr.Color = (Color)color;
            }
            sr.BorderWidth = BorderWidth;
        }

        /// <summary>
        /// Appends one numeric point to the named series in the last area, creating the series on
        /// first use.
        /// </summary>
        public void AddPoint(double X, double Y, string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if (sr == null) { return; }
           sr.Points.AddXY(X, Y);
        }
        
        /// <summary>
        /// A missing series is created empty first, so this never fails for an unknown name while
        /// an area exists.
        /// </summary>
        public void ClearPoints(string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if (sr == null) { return; }
            sr.Points.Clear();
        }
        /// <summary>
        /// Removes the oldest point of the named series in the last area; the series must already
        /// hold at least one point.
        /// </summary>
        public void RemoveFirstPoint(string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if (sr == null) { return; }
            sr.Points.RemoveAt(0);

        }
        /// <summary>
        /// Fixes the Y axis of the last area only; with no areas it does nothing.
        /// </summary>
        public void SetYAxisRange(double minValue, double maxValue)
        {
            if (DefaultChart.ChartAreas.Count < 1) return;
            DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1].AxisY.Minimum = minValue;
            DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1].AxisY.Maximum = maxValue;
        }
        /// <summary>
        /// Both bounds start at 0, so the range always includes zero. Values are rounded outward to
        /// whole numbers. Example: Y values 2.7 and 5.9 give Minimum 0 and Maximum 6.
        /// </summary>
        public void AutoSetYAxisRange()
        {
            if (DefaultChart.ChartAreas.Count < 1) return;
            int max = 0, min = 0;
            foreach (var series in DefaultChart.Series)
            {
                foreach (DataPoint item in series.Points)
                {
                    foreach (var itemY in item.YValues)
                    {
                        // Compares against the already rounded bound: after 5.2 sets max to 6, a
                        // later 5.5 is not greater than 6 and leaves it unchanged.
                        if (itemY > max)
                        {
                            max = (int)Math.Ceiling(itemY);
                        }
                        if (itemY < min)
                        {
                            min = (int)Math.Floor(itemY);
                        }
                    }
                }
            }
            // This happens when every Y is 0 (or there are no points). The axis
            // is then left as it was.
            if (max == 0 && min == 0)
            {
                return;
            }

            // Only the last area receives the range, even though the scan covered the series of
            // every area.
            DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1].AxisY.Minimum = min;
            DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1].AxisY.Maximum = max;
        }
        /// <summary>
        /// Category version of AddPoint: X is a string label rather than a number.
        /// </summary>
        public void AddPoint(string X, double Y, string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if (sr == null) { return ; }
           int index= sr.Points.AddXY(X, Y);
            
        }
        /// <summary>
        /// Creates area and series if missing, enables 3D and places pie labels outside; the series
        /// keeps whatever chart type it was created with.
        /// </summary>
        public void SetPieSeriesChartTypeStyle(string chartAreaName, string series)
        {
            var c = tryGetChartArea(chartAreaName);
            c.AxisX.IsMarginVisible = false;
            c.Area3DStyle.Enable3D = true;
            tryGetSeires(chartAreaName, series)["PieLabelStyle"] = "Outside";
        }
        /// <summary>
        /// Pairs X[i] with Y[i] for each index of X, so Y must be at least as long as X.
        /// </summary>
        public void AddPoints(string[] X, double[] Y, string seriesName, string chartAreaName)
        {
          var area=  tryGetChartArea(chartAreaName);
            if (area == null) { return; }
            var sr = tryGetSeires(area, seriesName);
            if (sr == null) { return ; }
            for (int i = 0; i < X.Length; i++)
            {
                sr.Points.AddXY(X[i], Y[i]);
            }
        }
        /// <summary>
        /// Appends each tuple as one point; the area and series are created when missing.
        /// </summary>
        public void AddPoints(IEnumerable<(double x, double y)> xys, string seriesName, string chartAreaName)
        {
            var area = tryGetChartArea(chartAreaName);
            if (area == null) { return; }
            var sr = tryGetSeires(area, seriesName);
            if (sr == null) { return; }
            foreach (var item in xys)
            {
                sr.Points.AddXY(item.x, item.y);
            }
        }
        /// <summary>
        /// Same as the three-argument numeric AddPoint but in a named area.
        /// </summary>
        public void AddPoint(double X, double Y, string seriesName, string chartAreaName)
        {

            var area = tryGetChartArea(chartAreaName);
            if (area == null) { return; }
            var sr = tryGetSeires(area, seriesName);
            if (sr == null) { return; }
            sr.Points.AddXY(X, Y);
        }
        /// <summary>
        /// Asking for an unknown series creates it in the last area and returns 0.
        /// </summary>
        public int GetPointCount(string seriesName)
        {
            var sr = tryGetSeires(DefaultChart.ChartAreas[DefaultChart.ChartAreas.Count - 1], seriesName);
            if(sr==null)return 0;
            else return sr.Points.Count;
          
        }
        /// <summary>
        /// Gets or creates the area by name, then delegates to the area-based overload.
        /// </summary>
        private Series tryGetSeires(string chartAreaName,string seriesName)
        {
              var area =  tryGetChartArea(chartAreaName);
            if (area == null) { return null; }
            return tryGetSeires(area, seriesName);
        }
        private Series tryGetSeires(ChartArea chartArea, string seriesName)
        {
            if (chartArea == null) { return null; }
            // Lookup spans the whole chart, not the area, so an existing series with this name is
            // returned even if it lives in another area; the area matters only when a new series
            // is created.
            var ser = DefaultChart.Series.FindByName(seriesName);
            if (ser == null)
            {
                ser = AddSeries(chartArea.Name, seriesName, SeriesChartType);
            }
            return ser;
        }
        /// <summary>
        /// Adds a series without checking for an existing one of the same name; the helpers above
        /// call it only after FindByName found none. Setting Enabled undoes ClearALL.
        /// </summary>
        public Series AddSeries(string chartAreaName, string seriesName, SeriesChartType SeriesChartType)
        {
            Series series = new Series();
            series.ChartArea = chartAreaName;
            series.Name = seriesName;
            series.ChartType = SeriesChartType;
            DefaultChart.Series.Add(series);
            Enabled = true;
            return series;

        }
        /// <summary>
        /// Removes the most recently added series, which may be one created implicitly by a point
        /// helper.
        /// </summary>
        public void RemoveLastSerie()
        {
            if (DefaultChart.Series.Count > 0)
            {
                DefaultChart.Series.RemoveAt(DefaultChart.Series.Count - 1);
            }
        }
        /// <summary>
        /// Colors the most recently added series; no-op when there are none.
        /// </summary>
        public void SetSeriesColor(Color color)
        {
            if (DefaultChart.Series.Count > 0)
            {
                DefaultChart.Series[DefaultChart.Series.Count - 1].Color = color;
            }
        }
        /// <summary>
        /// Gets or creates the area, then sets axis titles; for categorical X an interval of 1
        /// labels every category. User cursors are turned off and areas are aligned vertically.
        /// </summary>
        public void AddCharArea(string chartAreaName, string axisXTitle,string axisYTitle, bool axisXIsNum=true)
        {
            var ar = tryGetChartArea(chartAreaName);
            if (ar == null) { return; }
            ar.AxisX.Title = axisXTitle;
            ar.AxisY.Title = axisYTitle;
            if (!axisXIsNum)
            {
                ar.AxisX.Interval = 1;
            }
            ar.CursorX.IsUserEnabled = false;
            ar.CursorY.IsUserEnabled = false;
            ar.AlignmentOrientation = AreaAlignmentOrientations.Vertical;
        }
        /// <summary>
        /// Returns the existing area or builds one styled from the current ChartForeground and
        /// ChartGridLineColor, with a transparent background so the chart's back color shows
        /// through; it never returns null.
        /// </summary>
        private ChartArea tryGetChartArea(string chartAreaName)
        {
            var ar = DefaultChart.ChartAreas.FindByName(chartAreaName);
            if (ar == null)
            {
                
                ar= new ChartArea() { Name=chartAreaName};
                if (DefaultChart.Titles.FindByName(chartAreaName) == null)
                {
                    DefaultChart.Titles.Add(new Title
                    {
                        ForeColor = ChartForeground,
                        Name = chartAreaName,
                        Text = chartAreaName,
                        Font = new Font(FontFamily.GenericMonospace, 12f),
                        Alignment=ContentAlignment.TopCenter,
                        BorderWidth=2
                    });
                }
                ar.AxisX.MinorGrid.LineColor = ChartGridLineColor;

                ar.AxisX.MajorGrid.LineColor = ChartGridLineColor;
                ar.AxisX.TitleForeColor = ChartForeground;
                ar.AxisX.LineColor = ChartForeground;
                ar.AxisX.LabelStyle.ForeColor = ChartForeground;
                ar.AxisX.ScaleBreakStyle.LineColor = ChartForeground;

                ar.AxisY.MinorGrid.LineColor = ChartGridLineColor;

                ar.AxisY.MajorGrid.LineColor = ChartGridLineColor;
                ar.AxisY.TitleForeColor = ChartForeground;
                ar.AxisY.LineColor = ChartForeground;
                ar.AxisY.LabelStyle.ForeColor = ChartForeground;
                ar.AxisY.ScaleBreakStyle.LineColor = ChartForeground;
                ar.BackColor = Color.Transparent;
                DefaultChart.ChartAreas.Add(ar);
            }
            return ar;
        }


        private void MicrosoftChartViewer_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Acts on the first area, unlike most helpers here, which use the last; with no areas it
        /// does nothing. The label format is set only when the helper check passes, otherwise the
        /// existing format stays.
        /// </summary>
        public void SetAxisInterval(int inv,DateTimeIntervalType type, string format="")
        {
            if (DefaultChart.ChartAreas.Count > 0)
            {
                if (!QuariLor.FormatHelper.IsNullOrEmpty(format))
                {
                    DefaultChart.ChartAreas[0].AxisX.LabelStyle.Format = format;//数据格式
                }
               
                DefaultChart.ChartAreas[0].AxisX.IntervalType = type;
                DefaultChart.ChartAreas[0].AxisX.Interval = inv;
            }
        }

        /// <summary>
        /// Spreads about maxLabelCount labels over the span in whole days. Example: dates 30.5 days
        /// apart with maxLabelCount 10 give span 30 and interval 3 days; a span under 10 days gives
        /// 0, raised to 1. values must be non-empty and maxLabelCount nonzero.
        /// </summary>
        public void SetAxisInterval(int maxLabelCount,IEnumerable<DateTime> values,string format = "yyyy/MM/dd hh:mm") 
        {
            int span = (int)(values.Max() - values.Min()).TotalDays;
            int interval = span / maxLabelCount;
            interval = Math.Max(interval, 1);
            SetAxisInterval(interval, DateTimeIntervalType.Days, format);
        }

        /// <summary>
        /// Integer version: values 0 to 95 with maxLabelCount 10 give span 95 and interval 9;
        /// values must be non-empty and maxLabelCount nonzero.
        /// </summary>
        public void SetAxisInterval(int maxLabelCount, IEnumerable<int> values)
        {
            int span = values.Max() - values.Min();
            int interval = span / maxLabelCount;
            interval = Math.Max(interval, 1);
            SetAxisInterval(interval, DateTimeIntervalType.Number, "");
        }
        /// <summary>
        /// Disposes the designer components, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.DefaultChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.DefaultChart)).BeginInit();
            this.SuspendLayout();
            // 
            // DefaultChart
            // 
            this.DefaultChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DefaultChart.BackColor = System.Drawing.Color.WhiteSmoke;
            legend1.Name = "Legend1";
            this.DefaultChart.Legends.Add(legend1);
            this.DefaultChart.Location = new System.Drawing.Point(0, -3);
            this.DefaultChart.Name = "DefaultChart";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.DefaultChart.Series.Add(series1);
            this.DefaultChart.Size = new System.Drawing.Size(976, 573);
            this.DefaultChart.TabIndex = 0;
            this.DefaultChart.Text = "chart1";
            // 
            // MicrosoftChartViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(976, 573);
            this.Controls.Add(this.DefaultChart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MicrosoftChartViewer";
            this.Text = "MicrosoftChartViewer";
            this.Load += new System.EventHandler(this.MicrosoftChartViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DefaultChart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
