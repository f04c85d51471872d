/*
 * A WPF settings panel that mirrors a reading-difference check parameter object and an instrument
 * object into bindable integer properties, and writes each edit straight back into whichever
 * object is assigned at the time. On the first load it takes both objects from the provider
 * delegates. While loaded it polls once a second to enable operations only when a total station is
 * attached and not operating. Unloading cancels that poll and any running tracking. Button
 * handlers open dialogs for temperature/pressure and reflector choice, take a single-face slope
 * distance with the edited parameters, or start tracking, whose samples go through a processing
 * loop that shows angles, distance and the running mean interval between samples.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuariLor;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TSUI
{
    /// <summary>
    /// CommonSystemSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonSystemSettingView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Drives the availability poll started in Loaded; it is created again when missing or
        /// cancelled, and cleared on unload.
        /// </summary>
        CancellationTokenSource tsStateCancellationTokenSource;
        /// <summary>
        /// Belongs to the current tracking run; cancelling it asks TrackAsync to stop.
        /// </summary>
        CancellationTokenSource trackCancellationTokenSource;

        private bool isTsEnableOpera = false;
        /// <summary>
        /// Makes sure the provider delegates are called only on the first Loaded, so unloading and
        /// reloading the view keeps the same objects and any edits made to them.
        /// </summary>
        private bool isInitial = false;
        CheckReadingDiffParam checkReadingDiffParam;
        BaseInstrument instrument;
        TSComunicationManager totalStation;

        #region 属性回调
        /// <summary>
        /// 用于获取反射器列表的方法， 返回一个新的反射器列表
        /// </summary>
        public Func<List<ReflectorDefine>> ReflectorProvider { get; set; } = () => new List<ReflectorDefine>(ReflectorDefine.PreReflectorDefines);
        /// <summary>
        /// 获取仪器模型的方法对象，将返回全局使用的<see cref="CheckReadingDiffParam"/>
        /// 或者复制全局使用的
        /// </summary>
        public Func<CheckReadingDiffParam> CheckReadingDiffParamProvider { get; set; } = () => new CheckReadingDiffParam();
        /// <summary>
        /// 获取仪器模型的方法对象，将返回全局使用的<see cref="BaseInstrument"/>
        ///  或者复制全局使用的
        /// </summary>
        public Func<BaseInstrument> InstrumentProvider { get; set; } = () => new BaseInstrument();
        #endregion
        public CommonSystemSettingView()
        {
            InitializeComponent();
            this.Loaded += CommonSystemSettingView_Loaded;
            this.Unloaded += CommonSystemSettingView_Unloaded;
        }

        private void CommonSystemSettingView_Unloaded(object sender, RoutedEventArgs e)
        {
            tsStateCancellationTokenSource?.Cancel();
            tsStateCancellationTokenSource.Dispose();
            tsStateCancellationTokenSource = null;
            // Cancel and Dispose sit in empty catches because trackAsync's using block may already
            // have disposed this source, and Cancel on a disposed source throws; the field is
            // nulled whatever happens.
            try { trackCancellationTokenSource?.Cancel(); }
            catch { }
            try
            {
                trackCancellationTokenSource?.Dispose();
            }
            catch { }
            finally { trackCancellationTokenSource = null; }
        }

        #region 属性 
        public CheckReadingDiffParam CheckReadingDiffParam
        {
            get
            {
                return checkReadingDiffParam;
            }

            // The int properties set here write the same values back into the object, so both
            // sides agree afterwards; Convert.ToInt32 drops any fractional part of the model
            // value. Assigning null keeps the old numbers shown, and later edits are then written
            // nowhere.
            set
            {
                checkReadingDiffParam = value;
                if (value != null)
                {
                    this.GetSdTimes = value.GetSdRepeatTime;
                    this.HarReadingDiff = Convert.ToInt32(value.HarReadingDiff);
                    this.VarReadingDiff = Convert.ToInt32(value.VarReadingDiff);
                    this.SdReadingDiff = Convert.ToInt32(value.SdReadingDiff);
                }
            }
        }

        public BaseInstrument Instrument
        {
            get
            {
                return instrument;
            }

            set
            {
                instrument = value;
                if (value != null)
                {
                    this.HarSearchRange = Convert.ToInt32(value.HarSRange);
                    this.VarSearchRange = Convert.ToInt32(value.VarSRange);
                    this.ReceiveTimeOut =Convert.ToInt32( value.ReceiveTimeOut);
                }
            }
        }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged, so the poll
        /// notifies once a second.
        /// </summary>
        public bool IsTsEnableOpera
        {
            get => isTsEnableOpera; set
            {
                isTsEnableOpera = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsTsEnableOpera"));
            }
        }
        #endregion
        /// <summary>
        /// The loop runs on the UI thread until Unloaded cancels the token. Task.Delay is not given
        /// the token, so the loop can notice cancellation up to one second late.
        /// </summary>
        private async void CommonSystemSettingView_Loaded(object sender, RoutedEventArgs e)
        {

            if (!isInitial)
            {
                isInitial = true;
                CheckReadingDiffParam = CheckReadingDiffParamProvider();
                Instrument = InstrumentProvider();
            }

            // After an unload the field is null, so a fresh source is made for the new loop.
            if (tsStateCancellationTokenSource == null || tsStateCancellationTokenSource.IsCancellationRequested) tsStateCancellationTokenSource = new CancellationTokenSource();
            var token = tsStateCancellationTokenSource.Token;
            while (!token.IsCancellationRequested)
            {

                this.Dispatcher.Invoke(() =>
                 {
                     IsTsEnableOpera = this.TotalStation != null && !this.TotalStation.IsOperating;
                 }, System.Windows.Threading.DispatcherPriority.DataBind);
                await Task.Delay(1000);
            }
        }   

        /// <summary>
        /// Raises no notification; the poll picks up a new station within about a second.
        /// </summary>
        public TSComunicationManager TotalStation { get => totalStation; set => totalStation = value; }
        public event PropertyChangedEventHandler PropertyChanged;

        #region TScolor.PropertyChanged(int getSdTimes=1,double harReadingDiff = 1, double varReadingDiff = 1, double sdReadingDiff = 1, double harSearchRange=10,double varSearchRange=10);
        //getSdTimes获取平均值：测量SD获取平均值的测量次数{1~N}
        public int GetSdTimes
        {
            get { return getSdTimes; }
            // Every setter in this region follows the same pattern: store, notify the binding,
            // then write through to the model if one is assigned. For example, entering 3 sets
            // CheckReadingDiffParam.GetSdRepeatTime to 3 at once, so the next SD measurement uses
            // it without any save step.
            set
            {
                getSdTimes = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetSdTimes"));
                if (CheckReadingDiffParam != null)
                    CheckReadingDiffParam.GetSdRepeatTime = value;
            }
        }
        //harReadingDiff=1： 限制角读数互差{”}
        public int HarReadingDiff
        {
            get { return harReadingDiff; }
            set
            {
                harReadingDiff = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HarReadingDiff"));
                if (CheckReadingDiffParam != null)
                    CheckReadingDiffParam.HarReadingDiff = value;
            }
        }
        //varReadingDiff =1： 限制天顶距观测值的较差{”}
        public int VarReadingDiff
        {
            get { return varReadingDiff; }
            set
            {
                varReadingDiff = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VarReadingDiff"));
                if (CheckReadingDiffParam != null)
                    CheckReadingDiffParam.VarReadingDiff = value;
            }
        }
        //sdReadingDiff = 1： 限制距离观测值的较差{mm}
        public int SdReadingDiff
        {
            get { return sdReadingDiff; }
            set
            {
                sdReadingDiff = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SdReadingDiff"));
                if (CheckReadingDiffParam != null)
                    CheckReadingDiffParam.SdReadingDiff = value;
            }
        }
        //harSearchRange=10：读水平搜索范围{”}
        public int HarSearchRange
        {
            get { return harSearchRange; }
            set
            {
                harSearchRange = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HarSearchRange"));
                // The search ranges and receive timeout write into Instrument rather than
                // CheckReadingDiffParam.
                if (Instrument != null)
                    Instrument.HarSRange = value;
            }
        }
        //varSearchRange=10：读高低角搜索范围{”}
        public int VarSearchRange
        {
            get { return varSearchRange; }
            set
            {
                varSearchRange = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VarSearchRange"));
                if (Instrument != null)
                    Instrument.VarSRange = value;
            }
        }

        /// <summary>
        /// Defaults to 45 until Instrument supplies its own value.
        /// </summary>
        public int ReceiveTimeOut
        {
            get { return receiveTimeOut; }
            set
            {
                receiveTimeOut = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ReceiveTimeOut"));
                if (Instrument != null)
                    Instrument.ReceiveTimeOut = value;
            }
        }

        /// <summary>
        /// Queue consumer for tracking samples; each tuple holds the result code, horizontal and
        /// vertical angle, slope distance and the running mean interval in milliseconds. handleSd
        /// starts it on first use.
        /// </summary>
        private AlveTix.OtherModel.APPTool.CommonProcessLoop<(ExecuteResult e, double har, double var, double sd, double avgInv)> processLoop
            = new AlveTix.OtherModel.APPTool.CommonProcessLoop<(ExecuteResult e, double har, double var, double sd, double avgInv)>();


        /// <summary>
        /// Counts the samples folded into AvgResponseInv; zero means the next sample seeds the
        /// mean. It is never reset, so the mean runs across tracking runs.
        /// </summary>
        private int responseTimes = 0;
        private double AvgResponseInv = 0;
        /// <summary>
        /// Set when the view is built, so the first interval runs from construction to the first
        /// sample, not from the start of tracking.
        /// </summary>
        private DateTime lastGetCoordTime = DateTime.Now;
        int getSdTimes = 1;
        int harReadingDiff = 1;
        int varReadingDiff = 1;
        int sdReadingDiff = 1;
        int harSearchRange = 10;
        int varSearchRange = 10;
        int receiveTimeOut = 45;
        #endregion
        #region 按钮点击
        private void btn_SetTemperaturePressure_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current station, which may be null.
            var frm = new Frm_SetTemperaturePressure();
            frm.Ts = this.TotalStation;
            frm.ShowDialog();
        }
        private async void btn_GetSD_Click(object sender, RoutedEventArgs e)
        {
            // Returns at once if the user cancels the reflector choice.
            var frm = new Frm_SelectReflector(ReflectorProvider());
            if (frm.ShowDialog() != true) return;

            // Uses the parameter object edited in this view.
            var res = await TotalStation.GetSingleFaceSdDatasAsync(frm.SelectedReflector, new GetSdParmeter(TotalStation.IsATROpen)
            {
                CheckReadingDiffParam = CheckReadingDiffParam,
                IsContinueWhileIgnorableErrorCallBack = (ts, msg) => msgBox.MessageAsk(FormatHelper.GetWord("ConfirmContinueWhileExceptionHappendFormat", TsControlor.CMD.ExecuteResultToString.ToFullExplainString(msg)), 10)
            }) ;
            // On failure only the error text is shown.
            if (!res.IsSuccess)
            {
                msgBox.MessageShow(res.ErrorMessage, 10);
                return;
            }

            // Shows the averaged reading; angles are formatted with ToDMS and the distance as
            // given.
            msgBox.MessageShow(
                string.Join("   ",
                    FormatHelper.GetWord("HorizontalAngleFormat", QuariLor.FormatHelper.ToDMS(res.Content.AvgSdData.Har, 1)),
                     FormatHelper.GetWord("ZenithAngleFormat", QuariLor.FormatHelper.ToDMS(res.Content.AvgSdData.Var, 1)),
                    FormatHelper.GetWord("SlopeDistanceFormat", res.Content.AvgSdData.SD)
                    ), 10);
        }
        private async void btn_TrackTest_Click(object sender, RoutedEventArgs e)
        {
            // Returns only when tracking ends or fails.
            await trackAsync();
        }
        #endregion
        /// <summary>
        /// Callback-based tracking: each SD reading goes to handleSd as a success, and the
        /// lock-fail callback returns whether this run's source has been cancelled.
        /// </summary>
        void track()
        {
            this.trackCancellationTokenSource = new CancellationTokenSource();
            TotalStation.DoAfterGetSdWhileTracking = (har, var, sd, time) => handleSd(ExecuteResult.SUCCESSFUL, har, var, sd);
            TotalStation.DoAfterLockFailWhileTracking = ts => trackCancellationTokenSource.IsCancellationRequested;
            var res = TotalStation.Track(true);
            if (!res.IsSuccess)
            {
                msgBox.MessageShow(res.ErrorMessage, 10);
            }
        }
        /// <summary>
        /// The using block disposes the source when tracking returns, but the field still refers to
        /// it until Unloaded clears it. Each sample goes to handleSd with its own result code.
        /// </summary>
        async Task trackAsync()
        {
            using (this.trackCancellationTokenSource = new CancellationTokenSource())
            {
                var res = await TotalStation.TrackAsync(trackCancellationTokenSource.Token, (es, har, var, sd, time) => handleSd(es, har, var, sd));
                if (!res.IsSuccess)
                {
                    msgBox.MessageShow(res.ErrorMessage, 10);
                }
            }
        }
        /// <summary>
        /// Runs once per tracking sample. It starts the display loop on the first call, updates the
        /// running mean of the gap between samples, then queues the reading.
        /// </summary>
        private void handleSd(ExecuteResult es, double har, double var, double sd)
        {
            if (!processLoop.IsStarted)
            {
                // The consumer shows a success as HA, VA and SD to five decimals plus the mean
                // interval to one decimal, and any other code as its full text.
                processLoop.Start(it =>
                {
                    if (it.e == ExecuteResult.SUCCESSFUL)
                    {
                        msgBox.MessageShow(string.Format("HA: {0:F5}  VA: {1:F5}  SD: {2:F5}  AvgTime: {3:F1}", it.har, it.var, it.sd, it.avgInv), 10);
                    }
                    else
                    {
                        msgBox.MessageShow(ExecuteResultToString.ToFullExplainString(it.e), 10);
                    }
                });
            }
            var SdInverval = (DateTime.Now - lastGetCoordTime).TotalMilliseconds;
            // First sample: the mean is just this interval (e.g. 250 ms) and the count becomes 1.
            // Later samples go through MathTool.GetAvg with the count before it is incremented.
            if (responseTimes == 0)
            {
                AvgResponseInv = SdInverval;
                responseTimes++;
            }
            else
            {
                AvgResponseInv = MathTool.GetAvg(AvgResponseInv, SdInverval, responseTimes++);
            }
            processLoop.AddItemToProcessQueue((es, har, var, sd, AvgResponseInv));
            // Taken after queuing, so the next interval also includes this call's own work.
            lastGetCoordTime = DateTime.Now;
        }
    }
}
