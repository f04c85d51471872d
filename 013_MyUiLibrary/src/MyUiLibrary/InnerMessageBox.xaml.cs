/*
 * Shows a message overlay in one of two modes: a timed notice with no buttons, or a question that
 * resolves to true on Continue and to false on Cancel or when its countdown ends. MessageShow
 * moves the shared hide deadline forward and starts a polling task only if none is running. That
 * task collapses the overlay after the deadline unless a question is still waiting. MessageAsk
 * swaps in a new completion source, resolves any earlier question as false, and runs its own
 * countdown. It hides the overlay only if it is still the current question when it completes.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MyUiLibrary
{
    public partial class InnerMessageBox : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced by each MessageAsk call; the button handlers complete whichever instance is
        /// current, each countdown task completes its own, and TrySetResult lets the first completion win.
        /// </summary>
        private volatile TaskCompletionSource<bool> tcs;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Hide deadline for MessageShow; later calls overwrite it, so the running poll loop simply
        /// waits longer.
        /// </summary>
        DateTime dstTime = DateTime.Now;
        /// <summary>
        /// Set while a poll task runs, so a second MessageShow only moves dstTime instead of
        /// starting another loop.
        /// </summary>
        private bool isTiming = false;
        public InnerMessageBox()
        {
            this.InitializeComponent();
        }

        private void btn_Continue_Click(object sender, RoutedEventArgs e)
        {
            tcs?.TrySetResult(true);
        }
        private void btn_IsCancel_Click(object sender, RoutedEventArgs e)
        {
            tcs?.TrySetResult(false);
        }
        public void MessageShow(CommonExecuteResult msg, int ShowSec = 10)
        {
            // A null result is ignored; otherwise only its ErrorMessage is shown.
            if (msg != null) MessageShow(msg.ErrorMessage, ShowSec);
        }
        public void MessageShow(string msg, int ShowSec = 10)
        {
            if (string.IsNullOrEmpty(msg)) return;
            dstTime = DateTime.Now.AddSeconds(ShowSec);

            this.Dispatcher.Invoke(() =>
            {
                this.txt_MsgTips.Text = msg;
                this.Visibility = System.Windows.Visibility.Visible;
                this.btn_Continue.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_IsCancel.Visibility = System.Windows.Visibility.Collapsed;
            });
            // Example: MessageShow(a, 10) at t=0, then MessageShow(b, 10) at t=5. The second call
            // returns here with dstTime at t=15, and the first loop hides the overlay around t=15.
            if (isTiming) return;
            isTiming = true;
            Task.Run(() =>
            {
                while (DateTime.Now < dstTime)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                isTiming = false;
                this.Dispatcher.Invoke(() =>
                {
                    var pending = tcs;
                    // A question still waiting keeps the overlay up even after the notice deadline
                    // passes.
                    if (pending == null || pending.Task.IsCompleted)
                        this.Visibility = System.Windows.Visibility.Collapsed;
                });
            });

        }

        public async Task<bool> MessageAsk(string msg, int ShowSec = 10)
        {
            var cur = new TaskCompletionSource<bool>();
            var prev = tcs;
            tcs = cur;
            // The earlier caller resumes with false only after tcs already points to cur. Its own
            // check then sees it was superseded and leaves the overlay to the new question.
            prev?.TrySetResult(false);
            this.Dispatcher.Invoke(() =>
            {
                this.txt_MsgTips.Text = msg;
                this.Visibility = System.Windows.Visibility.Visible;
                this.btn_Continue.Visibility = System.Windows.Visibility.Visible;
                this.btn_IsCancel.Visibility = System.Windows.Visibility.Visible;
            });
            // i is incremented in the condition, so with ShowSec=10 the text shows (9) down to
            // (0), one second apart. The loop stops early once a button completes cur.
            Task.Run(async () =>
            {
                //显示倒计时
                for (int i = 0; i++ < ShowSec && !cur.Task.IsCompleted;)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.txt_MsgTips.Text = $"{msg} ({ShowSec - i})";
                    });
                    await Task.Delay(1000);
                }
                // This timeout result has no effect if a button or a newer MessageAsk already
                // completed cur.
                cur.TrySetResult(false);
            });
            var res = await cur.Task;
            // A superseded question returns without hiding, because the newer question now owns
            // the overlay.
            if (tcs != cur) return res;
            this.Dispatcher.Invoke(() =>
            {
                this.txt_MsgTips.Text = msg;
                this.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_Continue.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_IsCancel.Visibility = System.Windows.Visibility.Collapsed;
            });
            return res;
        }
    }
}
