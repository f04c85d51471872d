/*
 * Holds the base state of a protective cover: name, alias, logger, connection arguments and the
 * active connection manager, with property-change notification. Connect reuses the TS
 * communication manager's connection when the arguments match its instrument. Otherwise it starts
 * a dedicated CommManager, and Dispose stops only that dedicated one. SetArags and SetTs must come
 * before Connect, which reads both.
 */
using System;
using System.Threading.Tasks;
using TsControlor;
using TsControlor.Manager;
using TsControlor.Model;


using System.ComponentModel;
using QuataLor;
using AlveTix;
using QuariLor;
using QuariLor;

namespace TsControlor
{
    public abstract class BaseProtectCover : INotifyPropertyChanged
    {
        /// <summary>
        /// 获取保护盖名称
        /// </summary>
        public string Name { get; protected set; }

        public Action<string, IProtectCover> Logger { get; set; }

        public string Alias { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void risPropertyChanged(string args)
        {
           PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(args));
        }
        public void risPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// 保护盖连接参数
        /// </summary>
        public ProtectCoverConnArgs ConnArgs { get; protected set; }

        /// <summary>
        /// With a shared TS connection the TS instrument is compared. Otherwise the stored
        /// arguments are compared, and null arguments give false.
        /// </summary>
        public bool IsConnectTunnelSameAs(BaseInstrument instrument)
        {
            if (CommManager is TSCommManager tsm)
            {
                return tsm.Ts.Instrument.IsSaveAs(instrument);
            }

            return ConnArgs?.IsSaveAs(instrument) == true;
        }

        public void SetArags(ProtectCoverConnArgs args) { ConnArgs = args; }

        protected ICommManager CommManager { get; set; }
        protected TSComunicationManager ts = null;

        string interFaceInfo;
        public string InterFaceInfo { get => interFaceInfo; set { interFaceInfo = value; risPropertyChanged(nameof(InterFaceInfo)); } }
        public void SetTs(TSComunicationManager tSComunicationManager)
        {
            ts = tSComunicationManager;
        }
        /// <summary>
        /// 建立连接
        /// </summary>
        public virtual async Task<CommonExecuteResult> Connect()
        {
            if (ConnArgs == null)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustParameterConnectSet")));
            // ts must already be set because its instrument is read here. A match wraps the
            // existing TS connection instead of opening a second one.
            if(ConnArgs.IsSaveAs(ts.Instrument))
            {               
                InterFaceInfo = ts.InterfaceInfo;
                CommManager = new TSCommManager(ts);
                return CommonExecuteResult.Success;
            }
            // Only a dedicated manager from an earlier Connect is stopped; a shared TS wrapper is
            // simply replaced.
            var cm = CommManager as CommManager;
            cm?.Stop();
            cm = new CommManager(ConnArgs);
            this.InterFaceInfo = cm.InterfaceInfo;
            // Forwards the manager's messages to the Logger with this cover as sender.
            cm.MsgBroadCast = msg =>
            {
                Logger?.Invoke(msg, this as IProtectCover);
            };
            CommManager = cm;
            return await cm.Start();
        }

        private bool isClosed = false;

        public virtual void Dispose()
        {
            // Calls after the first do nothing.
            if (isClosed) return;
            isClosed = true;
            // 是否自动关闭连接
            if (CommManager is CommManager cm && ConnArgs.IsSaveAs(ts.Instrument) == false)
            {
                cm.Stop();
                cm = null;
            }
        }
    }
}
