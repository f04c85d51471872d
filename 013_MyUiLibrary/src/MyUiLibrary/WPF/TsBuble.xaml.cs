/*
 * Code-behind for a bubble control based on BaseTsBuble that binds to itself, gives the base its
 * canvas width, and on close hides itself and then runs the OnClose callback.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
namespace MyUiLibrary.WPF
{
    public partial class TsBuble : BaseTsBuble
    {
        public TsBuble()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// ActualWidth is zero until canv has been laid out.
        /// </summary>
        protected override double GetCanvWidth()
        {
            return canv.ActualWidth;
        }

        /// <summary>
        /// 关闭后事件
        /// </summary>
        public Action OnClose { get; set; }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Hidden keeps the control's layout space, unlike Collapsed.
            this.Visibility = Visibility.Hidden;
            this.OnClose?.Invoke();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
