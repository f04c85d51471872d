/*
 * Loads and saves how one instrument connects to its protect cover. Refresh needs TMOSProject and
 * Instrument to be set first. It reads the instrument's TMOSProtectCoverConnArgs row, inserting
 * one if none exists, loads the IProtectCover plugins and selects the one whose Name matches the
 * stored name. Save writes the on/off flag to the instrument. For protocol-based covers it also
 * records the chosen protocol's name and user data. It then updates the args row and broadcasts a
 * localized result message. Save depends on Refresh having run, because the database helper that
 * Save writes through is created in Refresh.
 */
using Newtonsoft.Json;
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor;

namespace TMOS_BLL.OperationBLL.Connect
{
    public class SetProtectCoverInfoBLL : MsgBroadcaster
    {
        private Instrument instrument;
        #region 属性


        public TMOSProject TMOSProject { get; set; }

        private bool isUseProtectCover = false;
        public bool IsUseProtectCover
        {
            get { return isUseProtectCover; }
            set { Set(ref isUseProtectCover, value); }
        }

        public Instrument Instrument
        {
            get
            {
                return instrument;
            }

            // Assigning an instrument also copies its IsUseProtectCover into the bindable flag, so
            // the value must not be null.
            set
            {
                instrument = value;
                IsUseProtectCover = instrument.IsUseProtectCover;
            }
        }

        /// <summary>
        /// A read-only reference that Refresh fills with the plugin instances the user can choose
        /// from.
        /// </summary>
        private readonly ObservableRangeCollection<IProtectCover> _ProtectCovers = new ObservableRangeCollection<IProtectCover>();
        public ObservableRangeCollection<IProtectCover> ProtectCovers
        {
            get { return _ProtectCovers; }
        }


        private IProtectCover protectCoverName;
        public IProtectCover ProtectCover
        {
            get { return protectCoverName; }
            set { Set(ref protectCoverName, value); }
        }

        /// <summary>
        /// Refresh replaces this with the stored row for the instrument, or with the row it has
        /// just inserted.
        /// </summary>
        public TMOSProtectCoverConnArgs Args { get; set; } = new TMOSProtectCoverConnArgs();
        #endregion
        public void Refresh()
        {
            if (TMOSProject == null)
            {
                return;
            }

            long instId = Instrument.ID;

            infoBLL = new TMOSProtectCoverConnArgsBLL(TMOSProject.DBName);
            infoBLL.MsgBroadCast = risMsgBroadCast;
            // When no row exists for this instrument ID, a new row holding only the ID is
            // inserted, so the later Update in Save has a row to change.
            if (!infoBLL.GetModel(t => t.InstrumentId == instId, out TMOSProtectCoverConnArgs providerInfo))
            {
                providerInfo = new TMOSProtectCoverConnArgs
                {
                    InstrumentId = instId
                };
                infoBLL.Add(providerInfo);
            }

            Args = providerInfo;
            var providers = PlugInTool.GetInstances<IProtectCover>(Config.PlugInDllDir, Config.CoreDllPatterns);
            ProtectCovers.AddRange(providers);
            // Stays null when no plugin's name equals the stored ProtectCoverName; Save then
            // returns false until the user picks one.
            ProtectCover = ProtectCovers.FirstOrDefault(t => t.Name == Args.ProtectCoverName);
        }

        TMOSProtectCoverConnArgsBLL infoBLL;
        public bool Save()
        {
            if (ProtectCover == null)
            {
                return false;
            }
            // The instrument row is written before the protocol checks below, so a later false
            // return leaves this update in place.
            Instrument.IsUseProtectCover = IsUseProtectCover;
            if(ProtectCover!=null)
{
                Args.ProtectCoverName = ProtectCover.Name;
            }
            InstrumentBLL bll = new InstrumentBLL(TMOSProject.DBName);
            bll.Update(Instrument);

            // Protocol-based covers also need a chosen protocol and its user data. If the protocol
            // is missing or GetUserData fails, the reason is broadcast and the method returns
            // false without touching the args row.
            if(ProtectCover is IProtocolProtectCover)
            {
                var protocolProtectCover = ProtectCover as IProtocolProtectCover;
                if(protocolProtectCover.ProtectCoverProtocol==null)
                {
                    risMsgBroadCast(QuariLor.FormatHelper.GetWord("Must_choose_a_protocol"));
                    return false;
                }
                QuariLor.CommonExecuteResult<string> executResult = protocolProtectCover.ProtectCoverProtocol.GetUserData();
                if(!executResult.IsSuccess)
                {
                    risMsgBroadCast(executResult.ErrorMessage);
                    return false;
                }
                Args.Protocol = protocolProtectCover.ProtectCoverProtocol.Name;
                Args.UserData = executResult.Content;
            }
            // On failure the broadcast message includes the helper's LastException text.
            if (infoBLL.Update(Args))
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
