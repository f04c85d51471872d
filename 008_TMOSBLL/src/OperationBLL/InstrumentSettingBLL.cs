/*
 * Extends the base instrument settings with extra per-instrument options (remark, auto-connect,
 * the poon flag and an optional communication module) and with feature switches taken from the
 * licence authority. Initial loads communication module plug-ins and sets the switches before base
 * initialisation. SetSelection copies a chosen Instrument into the bindable properties, and Save
 * writes them back onto NewInstru before the base save. Choosing the AllaVo module also ties the
 * instrument's power control, protect cover and sensor providers to their AllaVo implementations.
 */
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using WupiConmuniation;

namespace TMOS_BLL.OperationBLL
{
    public class InstrumentSettingBLL : TsControlor.BLL.BaseInstrumentSettingBLL
    {
        /// <summary>
        /// Filled by Initial; SetSelection finds the stored module by Name here, so a selection
        /// made before Initial gets a null CommunicationModule.
        /// </summary>
        public ObservableRangeCollection<ICommunicationModule> CommunicationModules { get; } = new ObservableRangeCollection<ICommunicationModule>();

        string remark;
        /// <summary>
        /// 绑定发射信号
        /// </summary>
        bool poonWhileConnect = true;

        /// <summary>
        /// These switches start true and are overwritten by SetAuthority during Initial.
        /// </summary>
        bool enableCom = true;
        bool enableTcp = true;
        bool enableBluetooth = true;
        bool enableSokia = true;
        bool enableLeica = true;
        public bool PoonWhileConnect
        {
            get => poonWhileConnect;
            set => Set(ref poonWhileConnect, value);
        }
        /// <summary>
        /// 启用Com
        /// </summary>
        public bool EnableCom
        {
            get => enableCom;
            set => Set(ref enableCom, value);
        }
        public bool EnableTcp
        {
            get => enableTcp;
            set => Set(ref enableTcp, value);
        }
        public bool EnableBluetooth
        {
            get => enableBluetooth;
            set => Set(ref enableBluetooth, value);
        }
        public bool EnableSokia
        {
            get => enableSokia;
            set => Set(ref enableSokia, value);
        }
        public bool EnableLeica
        {
            get => enableLeica;
            set => Set(ref enableLeica, value);
        }

        bool autoConnect = false;
        /// <summary>
        /// 参数完善后自动连接
        /// </summary>
        public bool AutoConnect
        {
            get => autoConnect;
            set => Set(ref autoConnect, value);
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get => remark;
            set => Set(ref remark, value);
        }
        bool isUseCmnModule = false;
        /// <summary>
        /// 是否启用通讯模块
        /// </summary>
        public bool IsUseCmnModule
        {
            get => isUseCmnModule;
            set => Set(ref isUseCmnModule, value);
        }
        ICommunicationModule communicationModule = null;
        public ICommunicationModule CommunicationModule
        {
            get => communicationModule;
            set => Set(ref communicationModule, value);
        }

        public InstrumentSettingBLL()
        {
            // Subscribing in the constructor lets any ConnM change raised through PropertyChanged
            // reset the connect options below.
            PropertyChanged += new PropertyChangedEventHandler(InstrumentSettingBLL_PropertyChanged);
        }

        private void InstrumentSettingBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A change of connection method turns off AutoConnect and PoonWhileConnect, so
                // they have to be re-enabled for the new method.
                case nameof(ConnM):
                    AutoConnect = false;
                    PoonWhileConnect = false;
                    break;
            }
        }

        protected override void SetSelection(TsControlor.Model.BaseInstrument value)
        {
            // A null selection leaves the current values unchanged.
            if (value == null) return;
            Instrument instr = value as Instrument;
            Remark = instr.Remark;
            PoonWhileConnect = instr.PoonWhileConnect;
            this.AutoConnect = instr.AutoConnect;
            IsUseCmnModule = instr.IsUseCmnModule;
            SdMode = value.SdMode;
            // The stored module type is matched by Name; no match, or an empty
            // CommunicationModules list, gives null.
            this.CommunicationModule = CommunicationModules.FirstOrDefault(t => t.Name == instr.CmnModuleType);
            risPropertyChanged(nameof(SdMode));
            base.SetSelection(value);
        }

        public override CommonExecuteResult Save()
        {
            // Without a selected instrument nothing is written and a failed result with the
            // localised message is returned.
            if (NewInstru == null) return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedSelectInstrument")));
            Instrument newInstru = NewInstru as Instrument;
            newInstru.AutoConnect = this.AutoConnect;
            newInstru.PoonWhileConnect = this.PoonWhileConnect;
            newInstru.Remark = this.Remark;
            newInstru.IsUseCmnModule = IsUseCmnModule;
            // When no module is chosen, CmnModuleType keeps whatever value the instrument already
            // had.
            if (CommunicationModule != null)
            {
                newInstru.CmnModuleType = CommunicationModule.Name;
            }

            //功能性捆绑
            if (CommunicationModule is Model.AllavoCmnModule.AllaVoCommunicationModule)
            {
                // The power control name is set on the instrument itself, so it is saved with it.
                newInstru.PowerControlName = nameof(TsControlor.Manager.AllaVoPowerControl);
                // The task is started and not awaited, so Save goes on to base.Save without
                // waiting for these peripheral and sensor updates, and their exceptions do not
                // reach the returned result.
                Task.Run(() =>
                {
                    //外设
                    TMOSProtectCoverConnArgsBLL tmosProtectCoverBll = new TMOSProtectCoverConnArgsBLL(newInstru.TMOSProject.DBName);
                    long instrumentId = newInstru.ID;
                    // Sets the protect cover name on every protect cover record of this instrument
                    // in the project database, whatever the record held before.
                    tmosProtectCoverBll.Update(t => t.ProtectCoverName, nameof(TsControlor.Manager.AllaVoProtectCover), t => t.InstrumentId == instrumentId);
                    //传感器
                    RainFallProviderInfoBLL rainFallProviderInfoBLL = new RainFallProviderInfoBLL(newInstru.TMOSProject.DBName);
                    // Rainfall and temperature/pressure provider records for the same instrument
                    // are switched to the AllaVo providers in the same way.
                    rainFallProviderInfoBLL.Update(t => t.ProviderName, nameof(TsControlor.Manager.AllaVoRainFallProvider), t => t.InstrumentId == instrumentId);
                    TempPressureProviderInfoBLL tempPressureProviderInfoBLL = new TempPressureProviderInfoBLL(newInstru.TMOSProject.DBName);
                    tempPressureProviderInfoBLL.Update(t => t.ProviderName, nameof(TsControlor.Manager.AllaVoTempPresureProvider), t => t.InstrumentId == instrumentId);
                });
            }
            // SdMode is copied last, so base.Save sees the values set above.
            newInstru.SdMode = this.SdMode;
            return base.Save();
        }

        [Description("获取本地IP，Com口等信息")]
        public override void Initial()
        {
            // AddRange appends without clearing, so calling Initial again adds each plug-in
            // instance a second time.
            CommunicationModules.AddRange(PlugInTool.GetInstances<ICommunicationModule>(Config.PlugInDllDir, Config.CoreDllPatterns));
            SetAuthority();
            base.Initial();
        }

        private void SetAuthority()
        {
            Authority authority = Model.GetAuthorityBLL.Authority;
            EnableSokia = authority.AllowInstrumentTypes.Contains(AllowInstrumentType.索佳);
            EnableLeica = authority.AllowInstrumentTypes.Contains(AllowInstrumentType.徕卡);
            // TCP counts as allowed when either the client or the server method is allowed; for
            // example, an authority listing only TcpServer still enables it.
            EnableTcp = authority.AllowConnectMethods.Contains(ConnectMethod.TcpClient) || authority.AllowConnectMethods.Contains(ConnectMethod.TcpServer);
            // COM and Bluetooth each need their own method in the allowed list.
            EnableCom = authority.AllowConnectMethods.Contains(ConnectMethod.COM);
            EnableBluetooth = authority.AllowConnectMethods.Contains(ConnectMethod.Bluetooth);
        }
    }
}
