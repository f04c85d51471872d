/*
 * A toolbar control that shows a total station's reflector, prism constant, ATR, laser and busy
 * state for binding, and buttons that act on that station. While loaded it refreshes once a second
 * through UpdateView on the dispatcher, raising change notifications for all these properties each
 * tick because the auto-properties do not raise them. Buttons run the station's async operations
 * inside using blocks and pass failures to MsgBroadcastHandler. Without a station most buttons do
 * nothing and the control is dimmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuariLor;
using QuataLor.Async;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TSUI
{
    /// <summary>
    /// FastTool.xaml 的交互逻辑
    /// </summary>
    public partial class FastTool : UserControl, INotifyPropertyChanged
    {
        #region 字段
        /// <summary>
        /// Drives the refresh loop; Loaded creates it and Unloaded cancels, disposes and clears it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private ReflectorDefine reflector;
        private TSComunicationManager totalStation;
        #endregion

        #region 构造
        public FastTool()
        {
            InitializeComponent();
            this.Loaded += FastTool_Loaded;
            this.Unloaded += FastTool_Unloaded;
        }

        private void FastTool_Unloaded(object sender, RoutedEventArgs e)
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
            cancellationTokenSource = null;
        }

        /// <summary>
        /// The loop checks the token only between one-second delays, so it stops up to a second
        /// after unload.
        /// </summary>
        private async void FastTool_Loaded(object sender, RoutedEventArgs e)
        {
            if (cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested) cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            while (!token.IsCancellationRequested)
            {
                UpdateView();
                await Task.Delay(1000);
            }
        }
        #endregion

        #region 属性
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain auto-properties: setting them raises nothing, and bindings see new values only
        /// when UpdateView notifies.
        /// </summary>
        public bool IsLaserOn { get; set; } = false;
        public bool IsATROn { get; set; } = false;
        public bool IsOperating { get; set; } = false;
        /// <summary>
        /// Stays "unknow" until a non-null reflector is assigned; it then holds the constant to one
        /// decimal, e.g. -17.5 gives "-17.5" and 0 gives "0.0". Assigning null keeps the previous
        /// text.
        /// </summary>
        public string PrismConst { get; set; } = "unknow";
        public ReflectorDefine Reflector
        {
            get => reflector;
            set
            {
                reflector = value;
                if (value != null)
                    PrismConst = value.Prism_Constant.ToString("F1");
            }
        }

        public Func<List<ReflectorDefine>> ReflectorProvider { get; set; } = () => new List<ReflectorDefine>(ReflectorDefine.PreReflectorDefines);
        /// <summary>
        /// The default builds a reflector from the name, type and constant entered; it is passed on
        /// to the select dialog for adding reflectors.
        /// </summary>
        public Func<string, ReflectorType, double,ReflectorDefine> AddNewReflectorHandler { get; set; } = (name,type, prismConst) => new ReflectorDefine() { NAME = name, RefressType = type, Prism_Constant = prismConst };
        #endregion


        public void UpdateView()
        {
            // Dispatcher.Invoke lets this be called from any thread. With no station only the
            // opacity changes to 0.5; the properties keep their last values, yet all notifications
            // are still raised.
            this.Dispatcher.Invoke(() =>
            {
                if (TotalStation != null)
                {
                    Reflector = TotalStation.CurrentReflector;
                    IsATROn = TotalStation.IsATROpen;
                    IsLaserOn = TotalStation.IsLightOn;
                    IsOperating = TotalStation.IsOperating;
                    this.Opacity = 1;
                }
                else
                {
                    this.Opacity = 0.5;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Reflector"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrismConst"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsATROn"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsLaserOn"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TotalStation"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOperating"));
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }
        public TSComunicationManager TotalStation { get => totalStation; set => totalStation = value; }
        /// <summary>
        /// 信息广播
        /// </summary>
        public Action<string> MsgBroadcastHandler { get; set; }

        #region 按钮点击
        private void btn_Buble_Click(object sender, RoutedEventArgs e)
        {
            if (TotalStation == null) return;
            var frm = new Frm_Bubble(TotalStation);
            frm.ShowDialog();
        }

        private void btn_StopAction_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no station is attached.
            this.TotalStation ?. StopMeasureAndMotor();

        }
        private void btn_Laster_Click(object sender, RoutedEventArgs e)
        {
            if (this.TotalStation == null)return;
            // Reads the station's own light state rather than IsLaserOn, which can be up to a
            // second old.
            if (TotalStation.IsLightOn)
            {
                this.TotalStation.LaserLightOFF();
            }else
            {  
                this.TotalStation.LaserLightON();
            }
        }

        private async void btn_Search_Click(object sender, RoutedEventArgs e)
        {
           if(this.TotalStation == null) return;
            using(var opt = this.TotalStation.FineAdjustAsync())
            {
                var res =await  opt.Start();
                if (!res.IsSuccess)
                {
                    MsgBroadcastHandler?.Invoke(res.ErrorMessage);
                }
            }
        }

        private async void btn_ATR_Click(object sender, RoutedEventArgs e)
        {
            if (this.TotalStation == null) return;
            // Asks for the opposite of the current ATR state: off when open, on when closed.
            using (var opt = TotalStation.SetUserAtrStateAsync(TotalStation.IsATROpen? ON_OFF_TYPE.ON_OFF_OFF: ON_OFF_TYPE.ON_OFF_ON))
            {
                var res = await opt.Start();
                if (!res.IsSuccess)
                {
                    MsgBroadcastHandler?.Invoke(res.ErrorMessage);
                }
            }
        }

        private async void btn_Reflector_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to a copy of the predefined reflectors when the provider is null.
            var reflectors = ReflectorProvider.Let(it => it?.Invoke() ?? new List<ReflectorDefine>(ReflectorDefine.PreReflectorDefines));
            var frm = new Frm_SelectReflector(reflectors);
            frm.AddNewReflectorHandler = this.AddNewReflectorHandler;
            if (frm.ShowDialog() != true || frm.SelectedReflector == null) return;
            // The station is checked only after the dialog, so a reflector can be picked with no
            // station, but nothing is then applied.
            if (this.TotalStation == null) return;
            var reflector = frm.SelectedReflector;
            using (var opt = TotalStation.SetReflectorAsync(reflector, false))
            {
                var res = await opt.Start();
                if (!res.IsSuccess)
                {
                    MsgBroadcastHandler?.Invoke(res.ErrorMessage);
                }
            }
        }
        #endregion

    }
}
