/*
 * Edits one instrument's wind speed provider settings and saves them to the project database.
 * Refresh loads the provider plug-ins, then reads the stored WindSpeedProviderInfo row for the
 * instrument, creating one if none exists. Assigning that row to ProviderInfo copies its read
 * times into the bindable properties and picks the matching provider. Update copies the edited
 * values back, saves the instrument's sensor flag and the info row, and broadcasts the outcome.
 * TMOSProject and Instrument must be set before Refresh, and Refresh must run before Update
 * because Update uses the data-access object that Refresh creates.
 */
using AlveTix.OtherModel;
using QuariLor;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControl.Manager.TempPressureProvider;
using TsControl.Manager.WindSpeedProvider;
using TsControlor;

namespace TMOS_BLL.OperationBLL.Connect
{
    /// <summary>
    /// Holds the editable copies of the settings, raising change notifications through the Set and
    /// risPropertyChanged members it inherits.
    /// </summary>
    public class SetWindSpeedProviderInfoBLL : MsgBroadcaster, IWindSpeedUIController
    {
        /// <summary>
        /// 获取或设置TMOS工程。
        /// </summary>
        /// <value>
        /// TMOS工程。
        /// </value>
        public TMOSProject TMOSProject { get; set; }

        /// <summary>
        /// 获取或设置仪器信息。
        /// </summary>
        /// <value>
        /// 仪器信息。
        /// </value>
        public Instrument Instrument
        {
            get => instrument;
            set
            {
                instrument = value;
                // Copies the instrument's stored flag into the editable property; Update writes it
                // back to the instrument.
                IsUseWindSpeedSensor = value.IsUseWindSpeedSensor;
            }
        }

        private Instrument instrument;

        /// <summary>
        /// 判断是否使用风速传感器
        /// </summary>
        public bool IsUseWindSpeedSensor
        {
            get => isUseWindSpeedSensor;
            set => Set(ref isUseWindSpeedSensor, value);
        }

        private bool isUseWindSpeedSensor;

        /// <summary>
        /// Created by Refresh for the project's database, sharing this object's message
        /// broadcaster.
        /// </summary>
        private WindSpeedProviderInfoBLL infoBLL;

        /// <summary>
        /// 获取或设置提供者信息。
        /// </summary>
        /// <value>
        /// 提供者信息。
        /// </value>
        public WindSpeedProviderInfo ProviderInfo
        {
            get => providerInfo;
            set
            {
                // The field is assigned before SelectProvider is set, because the SelectProvider
                // setter reads UserData from this field.
                providerInfo = value;
                if (value == null)
                {
                    return;
                }
                // Matches providers by name. If the stored name is not among the loaded plug-ins,
                // the first one is used. With no plug-ins, SelectProvider stays null and Update
                // returns false.
                SelectProvider = SelectableProvidies.FirstOrDefault(t => t.Name == value.ProviderName);
                if (SelectProvider == null && SelectableProvidies.Count > 0)
                {
                    SelectProvider = SelectableProvidies[0];
                }
                MinReadTime = value.MinReadTime;
                MaxReadTime = value.MaxReadTime;
                ReadInterval = value.ReadInterval;
            }
        }

        private WindSpeedProviderInfo providerInfo;


        /// <summary>
        /// 获取可用的提供者。
        /// </summary>
        /// <value>
        /// 可用的提供者。
        /// </value>
        public ObservableCollection<IWindSpeedProvider> SelectableProvidies { get; } = new ObservableCollection<IWindSpeedProvider>();

        /// <summary>
        /// 初始化 <see cref="SetWindSpeedProviderInfoBLL"/> 类的新实例。
        /// </summary>
        public SetWindSpeedProviderInfoBLL()
        {
        }

        /// <summary>
        /// These defaults (10, 30 and 1) hold only until a ProviderInfo is assigned, which
        /// overwrites them.
        /// </summary>
        private int minReadTime = 10;

        public int MinReadTime
        {
            get => minReadTime;
            set => Set(ref minReadTime, value);
        }
        private int maxReadTime = 30;

        public int MaxReadTime
        {
            get => maxReadTime;
            set => Set(ref maxReadTime, value);
        }

        [Description("读取间隔秒")]
        public int ReadInterval { get => readInterval; set => Set(ref readInterval, value); }
        private int readInterval = 1;

        [Description("最大允许温度中误差")]
        public double MaxMeanError { get => maxTempMeanError; set => Set(ref maxTempMeanError, value); }

        private double maxTempMeanError = 1;

        /// <summary>
        /// 使用的提供者。
        /// </summary>
        public IWindSpeedProvider SelectProvider
        {
            get => selectProvider;
            set
            {
                selectProvider = value;
                if (value == null)
                {
                    risPropertyChanged(nameof(SelectProvider));
                }
                else
                {
                    // Gives the chosen provider the stored user data, so it starts from the saved
                    // configuration. Update reads it back with GetUserData.
                    value.SetUserData(providerInfo.UserData);
                    risPropertyChanged(nameof(SelectProvider));
                }
            }
        }

        private IWindSpeedProvider selectProvider;

        /// <summary>
        /// 根据数据库信息刷新页面
        /// </summary>
        public void Refresh()
        {
            // Without a project or an instrument there is no database or ID to look up, so nothing
            // is loaded and infoBLL stays unset.
            if (TMOSProject == null || Instrument == null)
            {
                return;
            }
            // Provider instances come from the plug-in directory and the name patterns set in
            // Config.
            var list = PlugInTool.GetInstances<IWindSpeedProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
            foreach (var item in list)
            {
                SelectableProvidies.Add(item);
            }
            infoBLL = new WindSpeedProviderInfoBLL(TMOSProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast,
            };
            var instID = Instrument.ID;
            // If no row exists for this instrument, a new row keyed to its ID is added at once, so
            // the later Update changes an existing record.
            if (!infoBLL.GetModel(t => t.InstrumentId == instID, out var info))
            {
                info = new WindSpeedProviderInfo { InstrumentId = instID };
                infoBLL.Add(info);
            }
            ProviderInfo = info;
        }

        /// <summary>
        /// 更新数据库。
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            // Returns false without saving when no provider is chosen.
            if (SelectProvider == null)
            {
                return false;
            }
            ProviderInfo.ProviderName = SelectProvider.Name;
            ProviderInfo.MinReadTime = MinReadTime;
            ProviderInfo.MaxReadTime = MaxReadTime;
            ProviderInfo.ReadInterval = ReadInterval;
            ProviderInfo.InstrumentId = Instrument.ID;
            ProviderInfo.UserData = SelectProvider.GetUserData();
            // The instrument is saved before the info row, but its result is not checked. The
            // return value depends only on infoBLL.Update.
            Instrument.IsUseWindSpeedSensor = IsUseWindSpeedSensor;
            var service = new InstrumentBLL(TMOSProject.DBName);
            service.Update(Instrument);
            if (infoBLL.Update(ProviderInfo))
            {
                // On success, the message tells the user to reconnect the instrument.
                risMsgBroadCast(FormatHelper.GetWord("UpdateSuccessAndNeetReconnectInstrument"));
                return true;
            }
            else
            {
                risMsgBroadCast(FormatHelper.GetWord("UpdateFailFormat", infoBLL.LastException.Message));
                return false;
            }
        }
    }
}
