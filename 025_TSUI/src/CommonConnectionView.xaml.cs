/*
 * Hosts a CommonCommSetting view. On Connect it saves that view's settings, builds a
 * TSComunicationManager through TsConstructor, then starts and initialises it, replacing any
 * earlier manager. The Ts setter turns on command broadcasting and subscribes the log handler,
 * which appends broadcast messages to txt_log on the UI thread. Disconnect stops and clears Ts,
 * Send writes the text box content to the current manager, and Dispose only detaches the log
 * handler.
 */
using InTheHand.Net.Sockets;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.ComponentModel;
using System.Windows;
using QuataLor.Async;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;

namespace TSUI
{
    /// <summary>
    /// 常规仪器连接界面。界面会提供两个按钮接口。
    /// </summary>
    public partial class CommonConnectionView : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 当前仪器实例
        /// </summary>
        public BaseInstrument Instrument { set=>commSettingView.Instrument = value; get=> commSettingView.Instrument as BaseInstrument; }
        /// <summary>
        /// 放该属性的目的是尽量减少构造函数中使用不安全的this去调用异步方法和挂载事件
        /// </summary>
        public Func<BaseInstrument, BluetoothDeviceInfo, TSComunicationManager> TsConstructor { set; get; } = (arg, blue) => new TSS(arg, blue);
       
        public CommonConnectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backing field for Ts; btn_Send_Click reads it directly, so sending does nothing while no
        /// manager is set.
        /// </summary>
        private TSComunicationManager ts=null;
        /// <summary>
        /// 通讯框架
        /// </summary>
        public TSComunicationManager Ts { set { ts = value;PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Ts))); if (value != null) { value.IsBroadCastCmd = true;value.TsMsgBroadCastEvent += Ts_TsMsgBroadCastEvent; } }get=> ts; }
        #region event
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        private async void btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            CommonExecuteResult res= commSettingView.Confirm();
            if (!  res.IsSuccess)
            {
                msgBox.MessageShow(res.ErrorMessage, 10);
                return;
            }
            BluetoothDeviceInfo BluetoothDeviceInfo = null;
            // The do/while(false) lets each failure break out and skip the remaining steps.
            do
            {
                // A device is picked only for Bluetooth when the settings do not remember one; a
                // null pick ends the click, otherwise its address is written to both instrument
                // and settings.
                if ( Instrument.Connect_METHOD == ConnectMethod.Bluetooth && !commSettingView.InstrumentSettingBLL.IsRememberBluetooth)
                {
                    BluetoothDeviceInfo = AlveTix.GalrerenComunication.BluetoothManager.FindBluetoothDevice(); if (BluetoothDeviceInfo == null) return;
                    Instrument.BluetoothAddress = BaseConnectionBLL.GetBluetoothAddress(BluetoothDeviceInfo);
                    Instrument.IsRememberBluetooth = true;
                    commSettingView.InstrumentSettingBLL.BluetoothAddress = Instrument.BluetoothAddress;
                }
                // The previous manager is unsubscribed and stopped first, since the Ts setter
                // subscribes a new one without detaching the old.
                if (Ts != null)
                {
                    Ts.TsMsgBroadCastEvent -= Ts_TsMsgBroadCastEvent;
                    Ts.Stop();
                    Ts = null;
                }
                TSComunicationManager ts = TsConstructor(Instrument,BluetoothDeviceInfo);

                // 10000 is StartAsync's limit; startRes.IsTimeOutCancel reports when it ran out,
                // and the operation is disposed once awaited.
                using (CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> opt = ts.StartAsync(10000))
                {
                    TSExecuteResult<QuataLor.Async.Unit> startRes = await opt.Start();
                    // Ts is assigned before success is checked, so even a failed start leaves a
                    // manager that Disconnect can stop.
                    Ts = ts;
                    if (!startRes.IsSuccess)
                    {
                        // Only a timeout shows a message here; other start failures end silently.
                        if (startRes.IsTimeOutCancel)
                        {
                            msgBox.MessageShow(FormatHelper.GetWord("Connection_response_timeout"), 10);
                        }
                        break;
                    }
                }
                TSExecuteResult initialRes = await Ts.InitialTs();
                if (!initialRes.IsSuccess)
                {
                    msgBox.MessageShow(initialRes.ErrorMessage, 10);
                    break;
                }

            } while (false);
        }

        public void Dispose()
        {
            if (Ts != null)
            {
                Ts.TsMsgBroadCastEvent -= Ts_TsMsgBroadCastEvent;
            }
        }

        private void Ts_TsMsgBroadCastEvent(TSComunicationManager ts, string msg, bool isCmd)
        {
            // Command messages are logged only while the sender's IsBroadCastCmd is on; all other
            // messages are always logged.
            if (!isCmd || ts.IsBroadCastCmd)
            {
                // txt_log is touched only inside Dispatcher.Invoke so the handler can run from any
                // thread; past 500 lines the log is wiped before appending.
                this.Dispatcher.Invoke(() =>
                {
                    if (txt_log.LineCount > 500)
                    {
                        txt_log.Clear();
                    }
                    txt_log.AppendText(msg);
                    txt_log.AppendText(Environment.NewLine);
                    txt_log.ScrollToEnd();
                });
            }
        }

        private void btn_DisConnect_Click(object sender, RoutedEventArgs e)
        {
            if (Ts != null)
            {
                Ts.Stop();
                Ts = null;
            }
        }

        private class TSS : TSComunicationManager
        {
            public TSS(BaseInstrument baseInstrument, BluetoothDeviceInfo bluetoothDeviceInfo = null) : base(baseInstrument, bluetoothDeviceInfo) { }
        }

        private void btn_Send_Click(object sender, RoutedEventArgs e)
        {
            ts?.WriteLine(txt_Send.Text);
        }
    }
}
