/*
 * Lets the user enter a station's N, E, Z and instrument height, choose a back-sight point, and
 * set the total station's orientation to the resulting back azimuth. On first load it pulls a
 * station and a list of known points from host-supplied delegates. Changing a coordinate, the
 * back-sight point or the use-specified flag recomputes the azimuth from the station to that
 * point. The Set button sends the azimuth to the instrument. When vertical recalculation is on, it
 * uses the measured VD to solve either station Z or instrument height, then passes the updated
 * station to UpdateStationHandler.
 */
using MyUiLibrary;
using AlveTix;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TSUI
{
	/// <summary>
	/// SetAzimuthView.xaml 的交互逻辑
	/// </summary>
	public partial class SetAzimuthView : UserControl, INotifyPropertyChanged
	{
        /// <summary>
        /// These are the values for RecalVerMode. Only RecalStationH is tested, so any other value
        /// makes the click handler solve station Z.
        /// </summary>
        private const int RecalStationZ = 0;  // 重测支标高
        private const int RecalStationH = 1;  // 重测仪器高

        public int RecalVerMode { get; set; } = RecalStationZ;  // 重测支标高/重测仪器高

        /// <summary>
        /// These delegates let the host supply data. The two providers are read only once, on first
        /// Loaded, and UpdateStationHandler receives the station only after a vertical
        /// recalculation.
        /// </summary>
        public Func<IStation> StationProvider { get; set; } = () => new StationImpl();
        public Func<List<IBackSightPoint>> BackSightProvider { get; set; } = () => new List<IBackSightPoint>();
        public Action<StationImpl> UpdateStationHandler { get; set; } = it => { };

        /// <summary>
        /// 读数较差参数提供
        /// </summary>
        public Func<CheckReadingDiffParam> CheckReadingDiffParamProvider = ()=> new CheckReadingDiffParam();
        /// <summary>
        /// 配站N
        /// </summary>
        public double N { get => n; set { n = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(N))); } }
        double n = 0;
        /// <summary>
        /// 配站E
        /// </summary>
        public double E { get => e; set { e = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(E))); } }
        double e = 0;
        /// <summary>
        /// 配站Z
        /// </summary>
        public double Z { get => z; set { z = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Z))); } }
        double z = 0;
        /// <summary>
        /// 配站H
        /// </summary>
        public double StH { get => stH; set { stH = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StH))); } }
        double stH = 0;

        /// <summary>
        /// 是否使用指定后视点定向
        /// </summary>
        public bool IsUseSpecifiedBackSight { get => isUseSpecifiedBackSight; set { isUseSpecifiedBackSight = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsUseSpecifiedBackSight))); } }
        bool isUseSpecifiedBackSight = false;
        /// <summary>
        /// 是否重测支标高方向
        /// </summary>
        public bool IsReCalStationVerDir { get; set; }

        /// <summary>
        /// 指定后视点
        /// </summary>
        public IBackSightPoint BackSightPoint { get => backSightPoint; set { backSightPoint = value; updateAzimuth(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BackSightPoint))); } }
        private IBackSightPoint backSightPoint;
        /// <summary>
        /// 全站仪
        /// </summary>
        public TSComunicationManager TotalStation { get => totalStation; set { totalStation = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalStation))); } }
        private TSComunicationManager totalStation;
        /// <summary>
        /// 后方位角
        /// </summary>
        public string BacksightAzimuthDMS
        {
            get => backsightAzimuthDMS;
            set
            {
                // The DMS text and the decimal BacksightAzimuth update each other. The inequality
                // checks here and in BacksightAzimuth end the exchange once a converted value
                // equals the stored one. Empty text is stored but leaves the decimal value
                // unchanged.
                if (value != backsightAzimuthDMS)
                {
                    backsightAzimuthDMS = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BacksightAzimuthDMS)));
                    if (!string.IsNullOrEmpty(value))
                    {
                        BacksightAzimuth = FormatHelper.ToDeg(value);
                    }
                }
            }
        }
        string backsightAzimuthDMS = "0.0000";
        /// <summary>
        /// 后方位角
        /// </summary>
        public double BacksightAzimuth
        {
            get => backsightAzimuth;
            set
            {
                if (value != backsightAzimuth)
                {
                    backsightAzimuth = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BacksightAzimuth)));
                    // Setting the decimal value pushes its DMS text, which converts back. If the
                    // round trip is exact, the second pass finds no change and stops.
                    BacksightAzimuthDMS = QuariLor.FormatHelper.ToDMS(value);
                }
            }
        }
        double backsightAzimuth;
        /// <summary>
        /// 已知点列表
        /// </summary>
        public ObservableRangeCollection<IBackSightPoint> BackSightPoints { get; } = new ObservableRangeCollection<IBackSightPoint>();

        /// <summary>
        /// 属性更改
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This guards against running the providers again, since WPF raises Loaded each time the
        /// control rejoins a visual tree.
        /// </summary>
        bool haveInitial = false;
		public SetAzimuthView()
		{
			InitializeComponent();
            Loaded += SetAzimuthView_Loaded;
        }
        private void SetAzimuthView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!haveInitial)
            {
                SetStation(StationProvider());
                AddBacksights(BackSightProvider());
                haveInitial = true;
            }
        }
        /// <summary>
        /// 供外部添加已知点列表
        /// </summary>
        public void AddBacksights(IEnumerable<IBackSightPoint> backSightPoints)
        {
            foreach (var item in backSightPoints)
            {
                // Matching by PointName skips points already listed and also repeats within the
                // same input, because each added item is checked against later ones. The first
                // point with a given name wins.
                if (BackSightPoints.FirstOrDefault(it => it.PointName == item.PointName) != null) continue;
                BackSightPoints.Add(item);
            }
        }

        /// <summary>
        /// 设置测站
        /// </summary>
        /// <param name="st"></param>
		public void SetStation(IStation st)
        {
            // Each of these setters calls updateAzimuth, so a computed azimuth may appear part-way
            // through. The final BacksightAzimuth assignment overwrites it with the station's
            // stored value.
            N = st.StationCoordinate.N;
            E = st.StationCoordinate.E;
            Z = st.StationCoordinate.Z;
            StH = st.StationHeight;
            IsUseSpecifiedBackSight = st.IsUseSpecifiedBackSight;
            BackSightPoint = st.BackSightPoint;
            BacksightAzimuth = st.BacksightAzimuth;
        }
        /// <summary>
        /// 更新方位角
        /// </summary>
        void updateAzimuth()
        {
            // Both conditions must hold; otherwise the azimuth the user typed or loaded is kept.
            if (BackSightPoint != null && IsUseSpecifiedBackSight)
            {
                BacksightAzimuth = CoordinateExtend.GetAzimuthTo(new QuariLor.Coordinate(N, E, Z), BackSightPoint.Point);
            }
        }
        /// <summary>
        /// 设置方向
        /// </summary>
        private async void btn_SetAzimuth_Click(object sender, RoutedEventArgs e)
        {
            // Without an instrument manager the click does nothing.
            if (TotalStation == null) return;
            // This snapshots the fields at click time. Z or StH are copied into it after
            // recalculation, so the handler gets the new values.
            StationImpl station = new StationImpl();
            station.StationCoordinate.N = N;
            station.StationCoordinate.E = E;
            station.StationCoordinate.Z = Z;
            station.StationHeight = StH;
            station.IsUseSpecifiedBackSight = IsUseSpecifiedBackSight;
            station.BacksightAzimuth = BacksightAzimuth;
            station.BackSightPoint = BackSightPoint;
            // The point's own reflector takes precedence. If the point or its reflector is null,
            // the instrument's current reflector is used, and a null result turns off
            // IsCheckAngleByMsSd below.
            var reflector = BackSightPoint?.Reflector ?? TotalStation.CurrentReflector;
            var setAngleParam = new SetAngleParmeter()
            {
                AutoSetATR = false,
                Reflector = reflector,
                IsCheckAngleByMsSd = IsUseSpecifiedBackSight && reflector != null,
                IsSearchPrismAgain = IsUseSpecifiedBackSight,
                TargetAzimuth = BacksightAzimuth,
                IsContinueWhileIgnorableErrorCallBack = (TsControlor.Manager.TSComunicationManager ts, ExecuteResult tsExecuteResult) => msgBox.MessageAsk($"{QuariLor.FormatHelper.GetWord("ContinueConfirmFormat", TsControlor.CMD.ExecuteResultToString.ToFullExplainString(tsExecuteResult))}"),
                /// 设置定向时读数较差警告
                ReReadAngleDiff = 4,
                CheckReadingDiffParam=CheckReadingDiffParamProvider()
            };
            // On failure the error is shown and no field changes.
            var  setAngleRes =  await TotalStation.SetAngleAsync(setAngleParam);
            if(!setAngleRes.IsSuccess)
            {
                msgBox.MessageShow(setAngleRes.ErrorMessage);
                return;
            }
            var (dAngle,sd)=setAngleRes.Content;
          
            // Without a distance reading there is no VD to recalculate from, so the station is not
            // updated.
            if (sd == null) return;
            /// 重测支标高或仪器高
            if (IsReCalStationVerDir)
            {
                // Recalculation needs the back-sight point's Z and TargetHeight.
                if (BackSightPoint == null) return;
                if (RecalVerMode == RecalStationH)
                {
                    // Setting StH here, or Z below, runs updateAzimuth, which may change the
                    // displayed BacksightAzimuth. The station object keeps the azimuth that was
                    // sent to the instrument.
                    StH = AngCoordCaculater.GetStationHeight(BackSightPoint.Point.Z, BackSightPoint.Point.TargetHeight, sd.VD, station.StationCoordinate.Z);
                    station.StationHeight = StH;
                }
                else
                {
                    Z = AngCoordCaculater.GetStationZ(BackSightPoint.Point.Z, BackSightPoint.Point.TargetHeight, sd.VD, station.StationHeight);
                    station.StationCoordinate.Z = Z;
                }

                // The host is notified only on this path; an orientation without recalculation
                // calls no handler.
                UpdateStationHandler?.Invoke(station);
            }
        }
    }
}
