/*
 * A borderless, transparent, screen-centered window that sizes itself to a rounded dark box of
 * white text; Show(string) sets the text, makes the window topmost and starts a fade pulse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace T_PRIVARIA_UILIB.WPF
{
    public class Toast : Window
    {
        private TextBlock txt = new TextBlock();
        private Border border = new Border();
        /// <summary>
        /// Shared by all toasts: opacity goes from 0 to 1 in one second, back over another second,
        /// and repeats forever.
        /// </summary>
        private static DoubleAnimation doubleAnimation = new DoubleAnimation() { From = 0.0, To = 1.0, Duration = new Duration(new TimeSpan(0, 0, 1)), AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever };

        public Toast()
        {
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.BorderThickness = new Thickness(0);
            this.Background = Brushes.Transparent;
            border.Child = txt;
            border.CornerRadius = new CornerRadius(5d);
            border.Background = new SolidColorBrush(Color.FromRgb(59, 56, 56));
            txt.FontSize = 21;
            txt.FontFamily = new System.Windows.Media.FontFamily("youyuan");
            txt.Foreground = Brushes.White;
            txt.Padding = new Thickness(5);
            this.Content = border;
        }

        /// <summary>
        /// Changes the text without restarting or stopping the pulse.
        /// </summary>
        public void SetText(string value)
        {
            txt.Text = value;
        }

        /// <summary>
        /// This is an overload, not an override, so the inherited Show() still shows the window
        /// without text or animation.
        /// </summary>
        public void Show(string value)
        {
            border.BeginAnimation(OpacityProperty, doubleAnimation);
            txt.Text = value;
            this.Topmost = true;
            base.Show();
        }
    }
}
