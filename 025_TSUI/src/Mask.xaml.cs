/*
 * Shows a round marker at a chosen point in a window and fades it out. The constructor builds one
 * ellipse and adds it to _mainGrid. Each ShowCircleAt call reuses that ellipse: it resizes it,
 * positions it through its top-left margin and restarts an opacity animation. CrossColor raises
 * PropertyChanged on every set, so bindings follow colour changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using LibVLCSharp.Shared;
using System.ComponentModel;

namespace TSUI
{
    /// <summary>
    /// Mask.xaml 的交互逻辑
    /// </summary>
    public partial class Mask : Window, INotifyPropertyChanged
    {
        private Ellipse _circle;
        public event PropertyChangedEventHandler PropertyChanged;
        public Brush CrossColor 
        { 
            get => crossColor;
            set {
                crossColor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CrossColor)));
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor, so CrossColor already has this brush
        /// when InitializeComponent wires up the XAML.
        /// </summary>
        private Brush crossColor = new SolidColorBrush(Color.FromRgb(0, 94, 165));
        public Mask()
        {
            InitializeComponent();
            CreateCircle();
        }

        /// <summary>
        /// The ellipse starts fully transparent, so nothing shows until ShowCircleAt is called.
        /// </summary>
        private void CreateCircle()
        {
            _circle = new Ellipse
            {
                Width = 50,
                Height = 50,
                Fill = Brushes.Yellow,
                Stroke = Brushes.White,
                StrokeThickness = 0,
                Opacity = 0,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            _mainGrid.Children.Add(_circle);
        }

        public void ShowCircleAt(double x, double y, double durationSeconds = 2, double radius = 10, Brush brush = null)
        {
            if (_circle == null) return;
            // Width and height are both set to radius, so the marker is radius units across.
            _circle.Width = radius;
            _circle.Height = radius;
            if (brush != null)
            {
                _circle.Fill = brush;
            }
            else
            {
                _circle.Fill = Brushes.Yellow;
            }
            // The ellipse is aligned Left/Top, so offsetting by half its size centres it on the
            // point. For example, x=100, y=50 and radius 10 give a margin of (95, 45).
            _circle.Margin = new Thickness(x - _circle.Width / 2, y - _circle.Height / 2, 0, 0);

            // Passing null removes any running fade. Without it, the active animation would
            // override the Opacity = 1 assignment and a repeated call would not restart visibly.
            _circle.BeginAnimation(UIElement.OpacityProperty, null);
            _circle.Opacity = 1;

            var fadeOutAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                BeginTime = TimeSpan.Zero
            };

            // After durationSeconds the animation holds opacity at 0, so the marker stays hidden
            // until the next call.
            _circle.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
        }
    }
}
