/*
 * Reads and writes the instrument's temperature and pressure settings. On load it reads the
 * current values into Temperature and Pressure, which raise change notifications for the bound
 * fields. OK writes the entered values and then reads them back, reporting success only when the
 * read-back also succeeds. Every request uses a token from one cancellation source that is
 * cancelled and disposed when the window unloads. Progress and error texts go to the message box.
 */
namespace TSUI
{
    using QuataLor.Async;
    using AlveTix;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using QuariLor;
    using System.Windows.Controls;

    /// <summary>
    /// 温度气压设置窗口
    /// </summary>
    public partial class Frm_SetTemperaturePressure : Window, INotifyPropertyChanged
    {
        double temperature;
        CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
        double pressure;

        public Frm_SetTemperaturePressure()
        {
            InitializeComponent();
            Loaded += Frm_SetTemperaturePressure_Loaded;
            Unloaded += Frm_SetTemperaturePressure_Unloaded;
        }

        private void Frm_SetTemperaturePressure_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cancelling before disposing stops an in-flight read or write first.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
        }

        private async void Frm_SetTemperaturePressure_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an instrument no read is made and both fields keep their zero defaults.
            if (Ts is null) return;
            await updateState();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 温度
        /// </summary>
        public double Temperature
        {
            get => temperature;
            set { temperature = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Temperature))); }
        }
        /// <summary>
        /// 压力
        /// </summary>
        public double Pressure
        {
            get => pressure;
            set { pressure = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Pressure))); }
        }
        /// <summary>
        /// 全站仪
        /// </summary>
        public TsControlor.Manager.TSComunicationManager Ts { get; set; }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // As in the Loaded handler, nothing is done when no instrument is set.
            if (Ts is null) return;
            msgBox.MessageShow(FormatHelper.GetWord(nameof(TWord.ExecutingSetting)));

            //main
            using (var opt = Ts.SetInstrmentTempAndPress(Temperature, Pressure).WithToken(CancellationTokenSource.Token))
            {
                var res = await opt.Start();
                // A failed write shows its error and skips the read-back, so the fields keep the
                // values the user typed.
                if (!res.IsSuccess) msgBox.MessageShow(res.ErrorMessage);
                else
                {
                    // Reading back replaces the typed values with what the instrument reports, so
                    // the fields show what was actually set.
                    var readRes = await updateState();
                    if (readRes.IsSuccess)
                    {
                        msgBox.MessageShow(FormatHelper.GetWord(nameof(TWord.SuccessSet)));
                    }
                }
            }
        }

        /// <summary>
        /// Shows a reading message, then on success copies the returned temperature and pressure
        /// into the properties; on failure it shows the error and leaves both unchanged. The result
        /// is returned so the OK handler can decide whether to report success. Ts must not be null
        /// here.
        /// </summary>
        async Task<TSExecuteResult> updateState()
        {
            msgBox.MessageShow(FormatHelper.GetWord(nameof(TWord.ReadIng)));
            using (var opt = Ts.GetInstrmentTempAndPressAsync().WithToken(CancellationTokenSource.Token))
            {
                var res = await opt.Start();
                if (!res.IsSuccess)
                {
                    msgBox.MessageShow(res.ErrorMessage);
                    return res;
                }
                else
                {
                    Temperature = res.Content.Temperature;
                    Pressure = res.Content.Pressure;
                    msgBox.MessageShow(FormatHelper.GetWord(nameof(TWord.CompletedRead)), 1);
                    return res;
                }
            }
        }
    }
}
