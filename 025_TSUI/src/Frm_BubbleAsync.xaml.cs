/*
 * Shows the instrument's level bubble by polling the total station from when the window loads
 * until it closes. The Loaded handler loops, requesting tilt data with a token from one shared
 * cancellation source. The Closing handler cancels that source, which ends the loop after the
 * current request. Each successful reading is negated, scaled by 3600 and rounded to integers
 * before being passed to the bubble view.
 */
namespace TSUI
{
    using MyUiLibrary.WPF;
    using System;
    using System.Threading;
    using System.Windows;
    using QuataLor.Async;
    using TsControlor;
    using TsControlor.Manager;

    /// <summary>
    /// 圆水准器对话框
    /// </summary>
    public partial class Frm_Bubble : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ts"></param>
        public Frm_Bubble(TSComunicationManager ts)
        {
            InitializeComponent();
            TotalStation = ts;
            Loaded += Frm_Bubble_Loaded;
            Closing += Frm_Bubble_Closing;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Frm_Bubble()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One source per window: cancelling it both aborts the pending read and stops the polling
        /// loop.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>
        /// 关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Frm_Bubble_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CancellationTokenSource.Cancel();
        }

        /// <summary>
        /// 全站仪
        /// </summary>
        public TSComunicationManager TotalStation { get; set; }

        /// <summary>
        /// 加载完成时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Frm_Bubble_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards against a null instrument passed to the constructor; without it the first
            // bubble request would fail.
            if (TotalStation is null) return;
            while (!CancellationTokenSource.IsCancellationRequested)
            {
                AngleData angleData;
                //不断读取并刷新界面
                using (var opt = TotalStation.GetBubbleAsync().WithToken(CancellationTokenSource.Token))
                {
                    var res = await opt.Start();
                    // A failed read that was not cancelled from outside is retried at once with no
                    // delay; only an outer cancellation leaves the loop here.
                    if (res.IsSuccess) angleData = res.Content;
                    else if (res.IsOutterCancel) break;
                    else continue;
                }

                // Readings taken while the window is hidden are dropped, but polling continues.
                if (IsVisible)
                {
                    // Both tilt components are negated before display; for example, a cross tilt
                    // of 0.002 becomes -0.002, which scales to -7.2 and is passed to the view as
                    // -7.
                    angleData.CrossIncline *= -1;
                    angleData.LengthIncline *= -1;
                    bubleView.Refresh(Convert.ToInt32(angleData.CrossIncline * 3600), Convert.ToInt32(angleData.LengthIncline * 3600), angleData.Har, angleData.Var);
                }
            }
        }
    }
}
