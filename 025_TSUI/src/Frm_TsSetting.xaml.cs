/*
 * Hosts the total station settings panels in one window and swaps them into the main grid on
 * button clicks. The connection panel owns the instrument connection. When it announces a new Ts,
 * the window passes that connection on to the quick tool bar and the resection, azimuth, video
 * focus and system setting panels. Reflectors, backsight points, station and check parameters come
 * from provider delegates that callers may replace after construction. The panels reach them
 * through wrapper lambdas, so the current delegate is the one called. Resection results update
 * both the station handler and the azimuth panel.
 */
namespace TSUI
{
    using MyUiLibrary.WPF;
    using AlveTix;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using TsControlor.CMD;
    using TsControlor.Model;
    using QuataLor.Async;

    /// <summary>
    /// Frm_TsSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_TsSetting : Window
    {
        /// <summary>
        /// 视频调焦控件
        /// </summary>
        VedioSpanView VedioSpan { get; set; }

        /// <summary>
        /// 控件
        /// </summary>
        CommonConnectionView CommonConnectionView { get; } = new CommonConnectionView();
        /// <summary>
        /// 控件
        /// </summary>
        SetAzimuthView SetAzimuthView { get; } = new SetAzimuthView();


        /// <summary>
        /// 控件
        /// </summary>
        ResectionView ResectionView { get; } = new ResectionView();
        CommonSystemSettingView CommonSystemSettingView { get; } = new CommonSystemSettingView();


        /// <summary>
        /// 视频调焦样式相关的
        /// </summary>
        ScrollViewer VedioSpanHost { get; set; } =
            new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Visible, VerticalScrollBarVisibility = ScrollBarVisibility.Visible };

        /// <summary>
        /// A single static instance that every window's default provider returns, so changes made
        /// through one window show up in all of them.
        /// </summary>
        static CheckReadingDiffParam defaultCheckReadingDiffParam = new CheckReadingDiffParam();

        /// <summary>
        /// 提供检查配置
        /// </summary>
        public Func<CheckReadingDiffParam> CheckReadingDiffParamProvider { get; set; } = () => defaultCheckReadingDiffParam;

        /// <summary>
        /// Each call builds a new list copied from the predefined reflectors, so adding to it does
        /// not change the predefined set.
        /// </summary>
        public Func<List<ReflectorDefine>> ReflectorProvider { get; set; } = () => new List<ReflectorDefine>(ReflectorDefine.PreReflectorDefines);

        /// <summary>
        /// 提供添加新选项的回调
        /// </summary>
        public Func<string, ReflectorType, double, ReflectorDefine> AddNewReflectorHandler { get; set; } = (name, type, prismConst) => new ReflectorDefine()
        {
            NAME = name,
            RefressType = type,
            Prism_Constant = prismConst
        };

        /// <summary>
        /// The default yields a new empty station on each call.
        /// </summary>
        public Func<IStation> StationProvider { get; set; } = () => new StationImpl();

        public Func<List<IBackSightPoint>> BackSightProvider { get; set; } = () => new List<IBackSightPoint>();

        /// <summary>
        /// The default does nothing with the station.
        /// </summary>
        public Action<StationImpl> UpdateStationHandler { get; set; } = it => { };

        public Frm_TsSetting()
        {
            InitializeComponent();
            initial();
        }

        private void initial()
        {
            gridMain.Children.Add(CommonConnectionView);
            // Marks the connection button as selected to match the panel shown first.
            btn_Connect.IsChecked = true;
            CommonConnectionView.PropertyChanged += CommonConnectionView_PropertyChanged;
            Closing += Frm_TsSetting_Closing;

            fastTool.MsgBroadcastHandler = it => msgBox.MessageShow(it);
            // Wrapped in lambdas rather than assigned directly, so providers replaced after
            // construction are still the ones called; a provider set to null makes the wrapper
            // return null instead of throwing.
            fastTool.ReflectorProvider = () => ReflectorProvider?.Invoke();
            fastTool.AddNewReflectorHandler = (name, type, prismConst) => AddNewReflectorHandler?.Invoke(name, type, prismConst);

            SetAzimuthView.BackSightProvider = () => BackSightProvider?.Invoke();
            SetAzimuthView.StationProvider = () => StationProvider?.Invoke();
            SetAzimuthView.UpdateStationHandler = it => UpdateStationHandler?.Invoke(it);
            SetAzimuthView.CheckReadingDiffParamProvider = () => CheckReadingDiffParamProvider?.Invoke();

            ResectionView.BackSightProvider = () => BackSightProvider?.Invoke();
            ResectionView.ReflectorProvider = () => ReflectorProvider?.Invoke();
            ResectionView.CheckReadingDiffParamProvider = () => CheckReadingDiffParamProvider?.Invoke();
            // Besides passing the station outward, the resection result is pushed to the azimuth
            // panel so both panels work from the same station.
            ResectionView.UpdateStationHandler = it => { UpdateStationHandler?.Invoke(it); SetAzimuthView.SetStation(it); };
            // Backsight points imported during resection are added to the azimuth panel's list.
            ResectionView.OnImportBacksightPointsHandler = it => SetAzimuthView.AddBacksights(it);


            // A default TCP connection is preset only under a debugger; otherwise the connection
            // panel keeps its own initial instrument.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Instrument = new BaseInstrument()
                {
                    RemoteIP = "192.168.31.129",
                    RemotePort = 5656,
                    Connect_METHOD = AlveTix.GalrerenComunication.ConnectMethod.TcpClient
                };
            }

            //视频调焦相关的
            VedioSpan = new VedioSpanView(this) { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // Only the scroll viewer is placed in the grid, so the video view can be larger than
            // the panel area and be scrolled.
            VedioSpanHost.Content = VedioSpan;

            // The system setting panel reads the instrument through the Instrument property, so it
            // sees whatever the connection panel holds when it asks.
            CommonSystemSettingView.CheckReadingDiffParamProvider = () => CheckReadingDiffParamProvider?.Invoke();
            CommonSystemSettingView.InstrumentProvider = () => Instrument;
            CommonSystemSettingView.ReflectorProvider = () => ReflectorProvider?.Invoke();
        }

        /// <summary>
        /// Reads and writes straight through to the connection panel; the window keeps no copy of
        /// its own.
        /// </summary>
        public BaseInstrument Instrument
        {
            get => CommonConnectionView.Instrument;
            set => CommonConnectionView.Instrument = value;
        }

        private void Frm_TsSetting_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the connection panel is disposed on close, which ends its connection; the other
            // panels are left as they are.
            CommonConnectionView.Dispose();
        }

        private void CommonConnectionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Every panel that talks to the instrument gets the same connection object, so
                // switching panels keeps one connection.
                case nameof(CommonConnectionView.Ts):
                    fastTool.TotalStation = CommonConnectionView.Ts;
                    ResectionView.TotalStation = CommonConnectionView.Ts;
                    SetAzimuthView.TotalStation = CommonConnectionView.Ts;
                    VedioSpan.Ts = CommonConnectionView.Ts;
                    CommonSystemSettingView.TotalStation = CommonConnectionView.Ts;
                    break;
            }
        }

        private void btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            // Each panel is created once and kept in a property, so clearing and re-adding it
            // keeps the state the user entered.
            gridMain.Children.Clear();
            gridMain.Children.Add(CommonConnectionView);
        }

        private void btn_Resection_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Children.Clear();
            gridMain.Children.Add(ResectionView);
        }

        private void btn_SetAzimuth_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Children.Clear();
            gridMain.Children.Add(SetAzimuthView);
        }

        private void btn_VedioSpan_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Children.Clear();
            gridMain.Children.Add(VedioSpanHost);
            // Initial runs on every visit to the video focus panel, not only the first.
            VedioSpan.Initial();
        }

        private void btn_CommmonSetting_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Children.Clear();
            gridMain.Children.Add(CommonSystemSettingView);
        }
    }
}
