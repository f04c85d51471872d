/*
 * Runs the resection workflow in a user control. On Loaded it pushes reading-difference limits,
 * backsight targets and reflectors into a ResectionBLL. It can also import further targets from a
 * comma-separated file. After the result dialog is confirmed, it sets orientation and hands a new
 * StationImpl to UpdateStationHandler. Setting TotalStation pushes the instrument into both the
 * BLL and MeasureCommand, so both act on the same instrument. The provider and handler delegates
 * default to empty lists or no-ops. The providers are only read on Loaded and on SetAzimuth.
 */
using QuariLor;
using MyUiLibrary;
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMOS_TsControl.BLL;
using TsControlor.BLL.Resection;
using QuariLor.TraverseNet;
using System.Windows.Forms;
using System.IO;
using static System.Collections.Specialized.BitVector32;
using System.Drawing;
using TsControlor.Model;
using TsControlor.Manager;
using TsControlor.CMD;
using System.Windows.Threading;
using TsControlor.BLL;


namespace TSUI
{
    /// <summary>
    /// ResectionView.xaml 的交互逻辑
    /// </summary>
    public partial class ResectionView : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private TSComunicationManager totalStation;
        /// <summary>
        /// 总站
        /// </summary>
        public TSComunicationManager TotalStation
        {
            get => totalStation; set
            {
                totalStation = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalStation)));
                // Keeps the BLL's selected instrument and the command's instrument in step with
                // this property.
                BLL.SelectCss = value;
                MeasureCommand.TotalStation = value;
            }
        }
        /// <summary>
        /// 测量目标命令
        /// </summary>
        public MeasureResectionTargetCommandImpl MeasureCommand { get; }

        /// <summary>
        /// 要使用的后视点提供者
        /// </summary>
        public Func<List<IBackSightPoint>> BackSightProvider { get; set; }
            = () => new List<IBackSightPoint>();


        /// <summary>
        /// 检查读数差异方法
        /// </summary>
        public Func<CheckReadingDiffParam> CheckReadingDiffParamProvider = () => new CheckReadingDiffParam();

        /// <summary>
        /// 更新测站方法
        /// </summary>
        public Action<StationImpl> UpdateStationHandler { get; set; }
            = (StationImpl it) => { };

        /// <summary>
        /// 导入后视点时处理
        /// </summary>
        public Action<List<IBackSightPoint>> OnImportBacksightPointsHandler { get; set; }
            = (List<IBackSightPoint> it) => { };

        /// <summary>
        /// 反射镜提供者
        /// </summary>
        public Func<List<ReflectorDefine>> ReflectorProvider { get; set; }
            = () => new List<ReflectorDefine>(ReflectorDefine.PreReflectorDefines);
        public ObservableRangeCollection<ReflectorDefine> Reflectors { get; } = new ObservableRangeCollection<ReflectorDefine>();
        /// <summary>
        /// The command is built in the constructor from the instance held here. Assigning a
        /// different BLL afterwards does not change the BLL that MeasureCommand uses.
        /// </summary>
        public ResectionBLL BLL { get; set; } = new ResectionBLL();

        public ResectionView()
        {
            // The lambda only touches msgBox when invoked, which is after InitializeComponent has
            // created it.
            MeasureCommand = new MeasureResectionTargetCommandImpl(BLL,
                 (string msg) =>
                 {
                     msgBox.MessageShow(msg);
                 });
            InitializeComponent();
            Loaded += ResectionView_Loaded;
            // The BLL asks yes/no questions through the message box and awaits the answer.
            BLL.AsynMsgAskEvent = async (string msg) =>
            {
                return await msgBox.MessageAsk(msg);
            };
            BLL.MsgBroadCastEvent += (msg, it) => msgBox.MessageShow(msg);
        }

        private void ResectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The reading-difference limits are converted to int before being handed to the BLL.
            // GetSdRepeatTime is passed unchanged.
            var checkParam = CheckReadingDiffParamProvider();
            BLL.HarReadingDiff = Convert.ToInt32(checkParam.HarReadingDiff);
            BLL.VarReadingDiff = Convert.ToInt32(checkParam.VarReadingDiff);
            BLL.SdReadingDiff = Convert.ToInt32(checkParam.SdReadingDiff);
            BLL.GetSdRepeatTime = checkParam.GetSdRepeatTime;
            // Targets are seeded only when the BLL has none. Loaded can fire again when the
            // control is re-shown, and this check keeps the backsight targets from being
            // duplicated.
            if (BLL.SearchDates.Count == 0)
            {
                var backSightPoints = BackSightProvider();
                foreach (var backSightPoint in backSightPoints)
                {
                    BLL.AddResectionTarget(backSightPoint.Point, backSightPoint.Reflector);
                }
            }
            // The first load adds every provided reflector. Later loads add only reflectors that
            // Contains does not find, and never remove existing ones.
            if (Reflectors.Count == 0)
            {
                Reflectors.AddRange(ReflectorProvider());
            }
            else
            {
                var difs = ReflectorProvider();//考虑到反射镜列表不能实时更新的问题，这里从集合中更新
                foreach (var po in difs)
                {
                    if (!Reflectors.Contains(po))
                    {
                        Reflectors.Add(po);
                    }
                }
            }
        }
        private async void btn_SetAzimuth_Click(object sender, RoutedEventArgs e)
        {
            // Orientation proceeds only if the station adjustment succeeds. A failure returns
            // without a message here.
            var res = BLL.AdjustCulStation();
            if (!res.IsSuccess) return;
            //详细列表
            var frm = new Frm_HouJiaoResult(BLL);
            // ShowDialog returns a nullable bool, so both false and null cancel.
            var dialogRes = frm.ShowDialog();
            if (dialogRes != true)
            {
                return;
            }
            msgBox.MessageShow($"{QuariLor.FormatHelper.GetWord("OrientationIng")}");
            var setAngleRes = await BLL.SetAngle();
            if (!setAngleRes.IsSuccess)
            {
                msgBox.MessageShow(setAngleRes.ErrorMessage);
                return;
            }
            msgBox.MessageShow($"{QuariLor.FormatHelper.GetWord("OrientationCompleted")}");
            var (shortAzimuthResectionTarget, resectionStation) = setAngleRes.Content;
            // The station coordinate is copied into a new Coordinate, and the azimuth runs from
            // the station to the target. BackSightPoint is the first provided backsight whose
            // Point equals the target, or null if none matches. Height is fixed at 0.
            StationImpl station = new StationImpl { StationCoordinate = new Coordinate(setAngleRes.Content.Item2), BacksightAzimuth = CoordinateExtend.GetAzimuthTo(setAngleRes.Content.Item2, setAngleRes.Content.Item1), BackSightPoint = BackSightProvider().FirstOrDefault(t => t.Point == setAngleRes.Content.Item1.Target), SetAzimuthMethod = StationImpl.SET_AZIMUTH_RESECTION, IsUseSpecifiedBackSight = true, StationHeight = 0 };
            UpdateStationHandler(station);
        }

        private void btn_Import_Click(object sender, RoutedEventArgs args)
        {
            var res = new Frm_ImportTips();
            if (res.ShowDialog() != true) return;
            //选择文件
            OpenFileDialog ofd = new OpenFileDialog();
            // This is the Windows Forms dialog, so its result is compared with DialogResult.OK.
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            string[] lines = null;
            try
            {
                // Any read failure is shown to the user and cancels the import.
                lines = File.ReadAllLines(ofd.FileName);
            }
            catch (Exception e)
            {
                msgBox.MessageShow(e.Message);
                return;
            }
            var backsightPoints = new List<IBackSightPoint>();
            foreach (string line in lines)
            {
                // Each line is name,N,E,Z, for example "P1,100.5,200.25,10" gives N=100.5,
                // E=200.25, Z=10. Empty fields are dropped before indexing, so "P1,,100,200,10"
                // still parses. Lines with fewer than four fields or an unparsable number are
                // skipped. Extra fields are ignored.
                string[] l = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (l.Length < 4) continue;
                int index = 1;
                if (!double.TryParse(l[index++], out var n)) continue;
                if (!double.TryParse(l[index++], out var en)) continue;
                if (!double.TryParse(l[index++], out var z)) continue;
                var point = new BaseCsPoint { POINT_NAME = l[0], N = n, E = en, Z = z };
                // Every imported point is given the L_MINI_PRISM reflector, both in the BLL and in
                // the list passed to the handler.
                BLL.AddResectionTarget(point, ReflectorDefine.L_MINI_PRISM);
                backsightPoints.Add(new BackSightPoint() { Point = point, Reflector = ReflectorDefine.L_MINI_PRISM });
            }
            // The handler receives only this file's points, possibly an empty list.
            OnImportBacksightPointsHandler?.Invoke(backsightPoints);
        }
    }
}
