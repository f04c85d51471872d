/*
 * Edits an instrument's rain-fall provider settings through bindable properties. Refresh adds the
 * plugin providers to SelectableProvidies, reads or creates the RainFallProviderInfo row for the
 * instrument, and assigns it to ProviderInfo. The ProviderInfo setter picks the provider by stored
 * name, falling back to the first one, and copies the stored read settings into the editable
 * properties. Choosing a provider pushes the stored UserData into it. Update writes the edited
 * values and the provider's current user data back, saves the instrument flag and the row, and
 * broadcasts the outcome. The order matters: providers must be loaded before ProviderInfo is
 * assigned, and ProviderInfo must be set before a non-null provider is chosen.
 */
using AlveTix.OtherModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TMOS_DAL.MODEL;
using TMOS_TsControl.Manager.RainGauge;
using TsControl;
using TsControl.Manager.RainGauge;
using TsControl.Manager.TempPressureProvider;
using System.ComponentModel;

namespace TMOS_BLL.OperationBLL.Connect
{
    public class SetRainFallProviderInfoBLL : MsgBroadcaster, IRainFallUIController
    {
        private Instrument instrument;
        private bool isUseRainFallSensor;
        /// <summary>
        /// Created by Refresh and used by Update to write the provider row.
        /// </summary>
        private RainFallProviderInfoBLL infoBLL;
        #region 属性


        public TMOSProject TMOSProject { get; set; }

        public Instrument Instrument
        {
            get
            {
                return instrument;
            }

            set
            {
                instrument = value;
                IsUseRainFallSensor = value.IsUseRainFallSensor;
            }
        }
        public bool IsUseRainFallSensor
        {
            get { return isUseRainFallSensor; }
            set { Set(ref isUseRainFallSensor, value); }
        }


        /// <summary>
        /// These defaults, and the interval and error defaults below, hold only until ProviderInfo
        /// is assigned; its setter overwrites them with the stored values.
        /// </summary>
        private int minReadTime = 10;
        public int MinReadTime
        {
            get { return minReadTime; }
            set { Set(ref minReadTime, value); }
        }

        private int maxReadTime = 30;
        public int MaxReadTime
        {
            get { return maxReadTime; }
            set { Set(ref maxReadTime, value); }
        }

        private int readInterval = 1;
        /// <summary>
        /// The attribute text marks the interval as being in seconds.
        /// </summary>
        [Description("读取间隔秒")]
        public int ReadInterval
        {
            get { return readInterval; }
            set { Set(ref readInterval, value); }
        }

        private double maxTempMeanError = 1;
        /// <summary>
        /// The attribute text describes this as the largest allowed temperature mean error.
        /// </summary>
        [Description("最大允许温度中误差")]
        public double MaxMeanError
        {
            get { return maxTempMeanError; }
            set { Set(ref maxTempMeanError, value); }
        }

        public ObservableCollection<IRainFallProvider> SelectableProvidies { get; } = new ObservableCollection<IRainFallProvider>();

        private RainFallProviderInfo providerInfo;
        public RainFallProviderInfo ProviderInfo
        {
            get
            {
                return providerInfo;
            }

            set
            {
                providerInfo = value;
                // A null value is stored but skips the rest, so the selection and the edited
                // values stay as they were.
                if (value == null) return;
                // Matches on the stored provider name. With no match the first loaded provider is
                // used, and with no providers at all the selection stays null.
                SelectProvider = SelectableProvidies.FirstOrDefault(t => t.Name == value.ProviderName);
                if (SelectProvider == null && SelectableProvidies.Count > 0)
                {
                    SelectProvider = SelectableProvidies[0];
                }
                MaxMeanError = value.MaxMeanError;
                MinReadTime = value.MinReadTime;
                MaxReadTime = value.MaxReadTime;
                ReadInterval = value.ReadInterval;
            }
        }

        private IRainFallProvider selectProvider;
        public IRainFallProvider SelectProvider
        {
            get { return selectProvider; }
            // Choosing a provider loads the stored UserData into it, so providerInfo must already
            // be set. Assigning null only raises the change notification.
            set
            {
                selectProvider = value;
                if (value == null)
                {
                    risPropertyChanged(nameof(SelectProvider));
                }
                else
                {
                    value.SetUserData(providerInfo.UserData);
                    risPropertyChanged(nameof(SelectProvider));
                }

            }
        }
        #endregion
        /// <summary>
        /// Does nothing unless both the project and the instrument are set.
        /// </summary>
        public void Refresh()
        {
            if (TMOSProject == null || Instrument == null)
            {
                return;
            }

            // The providers must be in SelectableProvidies before ProviderInfo is assigned below,
            // because the ProviderInfo setter searches this list.
            var providers = PlugInTool.GetInstances<IRainFallProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
            foreach (var provider in providers)
            {
                SelectableProvidies.Add(provider);
            }
            infoBLL = new RainFallProviderInfoBLL(TMOSProject.DBName);
            infoBLL.MsgBroadCast = risMsgBroadCast;

            long instId = Instrument.ID;
            // A missing row for this instrument ID is created and inserted, so Update has a row to
            // change.
            if (!infoBLL.GetModel(t => t.InstrumentId == instId, out RainFallProviderInfo providerInfo))
            {
                providerInfo = new RainFallProviderInfo
                {
                    InstrumentId = instId
                };
                infoBLL.Add(providerInfo);
            }
            ProviderInfo = providerInfo;

        }
        /// <summary>
        /// Returns false when no provider is selected. Otherwise it copies the edited values and
        /// the provider's own user data into ProviderInfo and saves the instrument's rain-fall
        /// flag. It then updates the provider row and broadcasts the localized outcome, adding
        /// LastException's message on failure.
        /// </summary>
        public bool Update()
        {
            if (SelectProvider == null)
            {
                return false;
            }
            ProviderInfo.ProviderName = SelectProvider.Name;
            ProviderInfo.MinReadTime = MinReadTime;
            ProviderInfo.MaxReadTime = MaxReadTime;
            ProviderInfo.ReadInterval = ReadInterval;
            ProviderInfo.MaxMeanError = MaxMeanError;
            ProviderInfo.InstrumentId = Instrument.ID;
            ProviderInfo.UserData = SelectProvider.GetUserData();
            Instrument.IsUseRainFallSensor = IsUseRainFallSensor;
            InstrumentBLL bll = new InstrumentBLL(TMOSProject.DBName);
            bll.Update(Instrument);

            if (infoBLL.Update(ProviderInfo))
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("UpdateSuccessAndNeetReconnectInstrument"));
                return true;
            }
            else
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("UpdateFailFormat", infoBLL.LastException.Message));
                return false;
            }
        }
    }
}
