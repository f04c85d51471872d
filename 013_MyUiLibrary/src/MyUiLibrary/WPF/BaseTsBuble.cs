/*
 * Base for a level-bubble display whose derived class supplies the canvas width. Refresh turns two
 * inclination readings into labelled text and into XDev and YDev, the bubble's offset on that
 * canvas; the longer overload also formats two angles. Each shown value is a field whose setter
 * raises PropertyChanged, so a bound view updates.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using QuariLor;
using System.ComponentModel;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 台站仪的气泡控件的基类
    /// 内嵌气泡显示图像
    /// </summary>
    public abstract class BaseTsBuble : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The reading size that moves the bubble from the center to the edge of its range; Refresh
        /// shows the scale.
        /// </summary>
        private const int MaxD = 390;

        /// <summary>
        /// 获得Canv的宽度
        /// </summary>
        protected abstract double GetCanvWidth();

        /// <summary>
        /// 水平坐标相对于Canvas的位置
        /// </summary>
        public double XDev
        {
            get => xDev;
            set
            {
                xDev = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("XDev"));
            }
        }

        /// <summary>
        /// 垂直坐标相对于Canvas的位置
        /// </summary>
        public double YDev
        {
            get => yDev;
            set
            {
                yDev = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("YDev"));
            }
        }

        /// <summary>
        /// Offset used until the first Refresh.
        /// </summary>
        private double xDev = 75;
        private double yDev = 75;
        private Brush circleBrush = Brushes.Blue;
        private Visibility isCancelButtonVs = Visibility.Visible;
        private Brush cancelButtonBackGroundBrush = Brushes.Red;
        private Brush cancelButtonForeGroundBrush = Brushes.White;
        private string x = "X";
        private string y = "Y";
        private string hA = "unknow";
        private string vA = "unknow";
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 圆圈的颜色
        /// </summary>
        public Brush CircleBrush
        {
            get => circleBrush;
            set
            {
                circleBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CircleBrush"));
            }
        }

        /// <summary>
        /// 是否允许取消按钮的显示
        /// </summary>
        public Visibility IsCancelButtonVs
        {
            get => isCancelButtonVs; set
            {
                isCancelButtonVs = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCancelButtonVs"));
            }
        }

        /// <summary>
        /// 取消按钮的背景色
        /// </summary>
        public Brush CancelButtonBackGroundBrush { get => cancelButtonBackGroundBrush; set
            {
                cancelButtonBackGroundBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CancelButtonBackGroundBrush"));
            }
        }

        /// <summary>
        /// 取消按钮的字体颜色
        /// </summary>
        public Brush CancelButtonForeGroundBrush { get => cancelButtonForeGroundBrush; set { 
                cancelButtonForeGroundBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CancelButtonForeGroundBrush"));
            } 
        }

        /// <summary>
        /// 格式化后的水平字符串
        /// </summary>
        public string X
        {
            get => x; set
            {
                x = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("X"));
            }
        }

        /// <summary>
        /// 格式化后的垂直字符串
        /// </summary>
        public string Y
        {
            get => y; set
            {
                y = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Y"));
            }
        }

        /// <summary>
        /// 格式化后的水平角字符串
        /// </summary>
        public string HA
        {
            get => hA; set
            {
                hA = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HA"));
            }
        }

        /// <summary>
        /// 格式化后的垂直角字符串
        /// </summary>
        public string VA
        {
            get => vA; set
            {
                vA = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VA"));
            }
        }


        /// <summary>
        /// 刷新气泡显示
        /// </summary>
        /// <param name="crossIncline">交叉数据</param>
        /// <param name="lenIncline">水平数据</param>
        /// <param name="hA">水平角(度)</param>
        /// <param name="vA">垂直角(度)</param>
        public void Refresh(int crossIncline, int lenIncline, double hA, double vA)
        {
            // Sets the position and X/Y text first, then formats the angles with QuariLor's
            // FormatHelper.
            Refresh(crossIncline, lenIncline);

            HA = QuariLor.FormatHelper.DegreeAngToStringAng(hA);

            VA = QuariLor.FormatHelper.DegreeAngToStringAng(vA);

        }


        /// <summary>
        /// 刷新气泡显示
        /// </summary>
        /// <param name="crossIncline">交叉数据</param>
        /// <param name="lenIncline">水平数据</param>
        public void Refresh(int crossIncline, int lenIncline)
        {
            // Each refresh makes the control fully opaque and, at the end, visible again.
            this.Opacity = 1;

            // Readings are in arc seconds: 125 shows as 2′5″. The sign is written once in front,
            // and Abs strips it from the minutes and seconds, so -125 shows as -2′5″.
            this.Y = $"Y:{(crossIncline < 0 ? "-" : "")}{Math.Abs(crossIncline / 60)}′{Math.Abs(crossIncline % 60)}″";
            this.X = $"X:{(lenIncline < 0 ? "-" : "")}{Math.Abs(lenIncline / 60)}′{Math.Abs(lenIncline % 60)}″";

            double cw = GetCanvWidth();

            var r = cw;

            // One unit less than the canvas width is the base for the scale.
            r = r - 1;

            double radius = r;
            // Step per reading unit, negated: radius / 2 - radius / 8 is 3/8 of the base, so a
            // reading of MaxD moves exactly that far. A width of 161 gives a base of 160, a step
            // of 60 / 390 and a center of 60.
            var px = (radius / 2 * 1 - radius / 8) / MaxD;
            px = -1f * px;
            // XDev follows crossIncline and falls as it grows: with those numbers, 390 gives 0 and
            // -390 gives 120. The int cast truncates toward zero.
            XDev = (int)(radius / 4 + radius / 8 + (crossIncline) * px);
            // YDev follows lenIncline with the opposite sign, so lenIncline 390 gives 120.
            YDev = (int)(radius / 4 + radius / 8 - (lenIncline) * px);
            Visibility = Visibility.Visible;
        }
    }
}
