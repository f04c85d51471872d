/*
 * Base logic that keeps the list of configured instruments and their live communication managers
 * (TSComunicationManager) in step with the machine's COM ports and IP addresses. Refresh rescans
 * ports and IPs, stops managers whose COM port has gone, reloads instruments through the abstract
 * GetInstrumentsList, warns about bad ports or IPs, and syncs InstruList. CreateOrActiveTsAsync
 * either reuses a connected manager or creates one and opens it through ConnectTsAsync, and guards
 * against connecting the same instrument twice at once. Subclasses supply instrument loading,
 * manager creation, lookup, callbacks and connection testing. TsList and tempInstrumentList are
 * shared across threads under their own locks.
 */
using InTheHand.Net.Sockets;
using AlveTix;
using AlveTix.BLL;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using AlveTix.GalrerenComunication;
using AlveTix.WPFSource;
using QuariLor;
using QuariLor.Vector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL
{
    public abstract class BaseConnectionBLL : MsgBroadcaster
    {

        public ObservableRangeCollection<BaseInstrument> InstruList { get; } = new ObservableRangeCollection<BaseInstrument>();

        /// <summary>
        /// Working list filled by GetInstrumentsList. Refresh and the check methods read it under
        /// instruListLocker, and InstruList is synced from it.
        /// </summary>
        protected List<BaseInstrument> tempInstrumentList { get; } = new List<BaseInstrument>();

        protected readonly object instruListLocker = new object();

        public List<string> IpList { get; } = new List<string>();

        public List<string> ComList { get; } = new List<string>();
        /// <summary>
        /// Guards TsList, which is changed from async connect and disconnect paths.
        /// </summary>
        protected object TsListLocker { get; } = new object();

        public List<TSComunicationManager> TsList { get; } = new List<TSComunicationManager>();

        private AngleData disBubleData;
        protected BaseInstrument selectInstr;
        protected TSComunicationManager selectTs;

        public AngleData DisBubleData
        {
            get { return disBubleData; }
            set
            {
                // Null or equal values are ignored, so no notification fires for them.
                if (value != null && !value.Equals(disBubleData))
                {
                    disBubleData = value;
                    risPropertyChanged("DisBubleData");
                }
            }
        }

        public BaseInstrument SelectInstr
        {
            get { return selectInstr; }
            set
            {
                if (value != null && !value.Equals(selectInstr))
                {
                    selectInstr = value;
                    risPropertyChanged("SelectInstr");
                }
            }
        }

        public TSComunicationManager SelectTs
        {
            get { return selectTs; }
            set
            {
                Set(ref selectTs, value);
            }
        }

        public void ScanIp()
        {
            IpList.Clear();
            // Rebuilds the list of local IPs that TcpServer instruments are checked against.
            IpList.AddRange(MulClientTcpServer.ListAllLocalIP());
        }

        public void ScanCOM()
        {
            ComList.Clear();
            // Asks for ports without details and keeps only the port names, which is all
            // CheckInstrumentCom and RemoveUselessComTs compare against.
            ComList.AddRange(BaseConnArgsSettingBLL<BaseInstrument>.GetComInfos(false).Select(t => t.Com));
        }

        /// <summary>
        /// Only COM instruments are checked. Each one whose port name is not among the scanned
        /// ports produces one broadcast message. Nothing is changed.
        /// </summary>
        protected void CheckInstrumentCom()
        {
            lock (instruListLocker)
            {
                foreach (BaseInstrument instrument in tempInstrumentList)
                {
                    if (instrument.Connect_METHOD == ConnectMethod.COM)
                    {
                        if (!ComList.Contains(instrument.COM))
                        {
                            risMsgBroadCast(FormatHelper.GetFormatString("ComNotExist", instrument.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for TcpServer instruments, checking LocalIP against the scanned local
        /// addresses.
        /// </summary>
        protected void CheckInstrumentIps()
        {
            lock (instruListLocker)
            {
                foreach (BaseInstrument instrument in tempInstrumentList)
                {
                    if (instrument.Connect_METHOD == ConnectMethod.TcpServer)
                    {
                        if (!IpList.Contains(instrument.LocalIP))
                        {
                            risMsgBroadCast(FormatHelper.GetFormatString("LocalIpNotCorrect", instrument.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks TsList by index and stops and removes each COM manager whose port is no longer
        /// present.
        /// </summary>
        protected void RemoveUselessComTs()
        {
            lock (TsListLocker)
            {
                int i = 0;
                while (i < TsList.Count)
                {
                    var t = TsList[i];
                    if (t.Instrument.Connect_METHOD == ConnectMethod.COM)
                    {
                        if (!ComList.Contains(t.Instrument.COM))
                        {
                            TsList[i].Stop();
                            // Starts the async removal without blocking; its list removal runs at
                            // once while TsListLocker is held. RemoveTsFromList takes the same lock
                            // again, which works only because Monitor locks are re-entrant on the
                            // same thread.
                            RemoveTsFromList(TsList[i]);
                            // The index is not advanced, because the removal has already shifted
                            // the next manager into slot i.
                            continue;
                        }
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Order matters: ports and IPs are rescanned before anything is compared against them, and
        /// the instrument list is reloaded before the checks and the sync read it.
        /// </summary>
        public virtual void Refresh()
        {
            ScanCOM();
            ScanIp();
            RemoveUselessComTs();
            GetInstrumentsList();
            CheckInstrumentIps();
            CheckInstrumentCom();
            lock (instruListLocker)
            {
                // InstruList is updated in place by adding missing items and removing stale ones,
                // not cleared, so bound views keep their existing items. Matching uses each
                // instrument's Equals.
                foreach (BaseInstrument instrument in tempInstrumentList)
                {
                    if (!InstruList.Contains(instrument))
                    {
                        InstruList.Add(instrument);
                    }
                }

                int i = 0;
                while (i < InstruList.Count)
                {
                    if (!tempInstrumentList.Contains(InstruList[i]))
                    {
                        InstruList.RemoveAt(i);
                    }
                    else
                        i++;
                }
            }
        }

        /// <summary>
        /// Forwards a manager's message unchanged to this object's own broadcast.
        /// </summary>
        protected void newTs_TsMsgBroadCastEvent(TSComunicationManager ts, string msg)
        {
            risMsgBroadCast(msg);
        }

        [Obsolete]
        public Action<TSComunicationManager, AngleData> OnBubleDataUpdate { get; set; }
        [Obsolete]
        public void DisBuble(TSComunicationManager ts)
        {
            // With no manager, only a prompt is broadcast. Otherwise the timeout, result and error
            // callbacks are set before GetBubleData is called, so a quick reply still finds them
            // in place.
            if (ts == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("PleaseSelectTs"));
            }
            else
            {
                ts.DoAfterGetBubleDataTimeOut = (Ts) => { risMsgBroadCast(Ts.Instrument.Name + " : " + FormatHelper.GetWord("CommunicationTimeout")); };
                ts.DoAfterGetBubleData = (Ts, cmpa) =>
                {
                    this.DisBubleData = cmpa;
                    OnBubleDataUpdate?.Invoke(Ts, DisBubleData);
                };
                ts.DoAfterGetBubleDataAbnormal = (Ts, Er) =>
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("HappenWhileGetBuble", Ts.Instrument.Name, ExecuteResultToString.ToFullExplainString(Er)));
                };
                ts.GetBubleData();
            }
        }

        public virtual void WriteLine(List<TSComunicationManager> tss, string content)
        {
            // Empty content is dropped before any manager is touched.
            if (string.IsNullOrEmpty(content))
                return;
            string DateStr = DateTime.Now.ToString("MMdd");
            // MonthDayStr is today's month-day digits reversed, so a string 1234 becomes 4321.
            string MonthDayStr = new string(DateTime.Now.ToString("MMdd").Reverse().ToArray());
            foreach (var ts in tss)
            {
                if (ts == null)
                    continue;
                // Content that contains today's month-day turns on BroadCastCmd, and content that
                // contains the reversed digits turns it off. In either case it is not sent. If the
                // digits read the same both ways, the first test wins and the content enables. Any
                // other content is written to each non-null manager.
                if (content.Contains(DateStr))
                {
                    ts.BroadCastCmd = true;
                }
                else if (content.Contains(MonthDayStr))
                {
                    ts.BroadCastCmd = false;
                }
                else
                    ts.WriteLine(content);
            }
        }
        /// <summary>
        /// 执行开启物理端口动作，应在此方法前订阅事件TsMsgBroadCastEvent或ReadyForConnetInstrEvent
        /// </summary>
        /// <param name="newTs"></param>
        /// <returns></returns>
        [Description("执行开启物理端口动作，应在此方法前订阅事件TsMsgBroadCastEvent或ReadyForConnetInstrEvent")]
        protected virtual async Task<CommonExecuteResult> ConnectTsAsync(TSComunicationManager newTs)
        {
            // Callbacks are set before Start so that no event raised during opening is missed.
            SetNewTsConnectCallBack(newTs);
            CommonExecuteResult res = new CommonExecuteResult();
            // Start runs on a thread-pool thread so that opening the port does not block the
            // caller's thread.
            await Task.Run(() =>
            {
                res = newTs.Start();
            });
            if (res.IsSuccess)
            {
                //温压传感器检查
                if (newTs.TempPresureProvider != null)
                {
                    // A failed temperature/pressure or rain-gauge sensor is reported and detached,
                    // but the instrument connection itself still counts as a success.
                    var startRes = await newTs.TempPresureProvider.Start();
                    if (!startRes.IsSuccess)
                    {
                        risMsgBroadCast(newTs.Instrument.Name + " : " + FormatHelper.GetWord("TemperatureAndPressureSensorConnectionFailed") + "," + startRes.ErrorMessage);
                        newTs.DisConnectTempPressureProvider();
                    }
                }
                if (newTs.RainFallProvider != null)
                {
                    var startRes = await newTs.RainFallProvider.Start();
                    if (!startRes.IsSuccess)
                    {
                        risMsgBroadCast(newTs.Instrument.Name + " : " + FormatHelper.GetWord("RainGaugeConnectionFailed") + "," + startRes.ErrorMessage);
                        newTs.DisConnectRainFallProvider();
                    }
                }
                // Only a successful connection becomes the selection and fires TsConnnectEvent,
                // which is awaited before returning.
                SelectTs = newTs;
                if (TsConnnectEvent != null)
                {
                    await TsConnnectEvent(newTs);
                }
            }
            else
            {
                // On failure the manager is stopped and removed from TsList, so no dead manager
                // stays listed.
                newTs.Stop();
                lock (TsListLocker)
                {
                    TsList.Remove(newTs);
                }
            }
            // Raised on both paths, because TsList may have changed either way.
            risPropertyChanged("TsList");

            return res;
        }

        /// <summary>
        /// TMOSTS事件订阅，以及连接仪器
        /// </summary>
        /// <param name="newTs"></param>
        [Description("TMOSTS事件订阅，以及连接仪器")]
        protected abstract void SetNewTsConnectCallBack(TSComunicationManager newTs);

        /// <summary>
        /// Async hooks awaited after a manager connects or is removed; either may be left null.
        /// </summary>
        public Func<TSComunicationManager, Task> TsConnnectEvent { get; set; }
        public Func<TSComunicationManager, Task> TsBreakConnectEvent { get; set; }

        /// <summary>
        /// The list removal runs under the lock before the first await, and then the break event is
        /// awaited.
        /// </summary>
        protected async Task RemoveTsFromList(TSComunicationManager t)
        {
            lock (TsListLocker)
            {
                TsList.Remove(t);
            }
            if (TsBreakConnectEvent != null)
            {
                await TsBreakConnectEvent(t);
            }
            risPropertyChanged("TsList");
        }

        /// <summary>
        /// Removes the selected manager and then clears the selection. Nothing happens when nothing
        /// is selected.
        /// </summary>
        public async Task RemoveTs()
        {
            if (SelectTs == null)
            {
                return;
            }
            await RemoveTs(SelectTs);
            SelectTs = null;
        }

        public async Task RemoveTs(TSComunicationManager Ts)
        {
            if (Ts == null)
            {
                return;
            }
            // Signals are masked and a disconnect message is broadcast before Stop, and only then
            // is the manager taken out of TsList.
            Ts.MaskSignal();
            risMsgBroadCast(Ts.Instrument.Name + " : " + FormatHelper.GetWord("TotalStationConnBreak"));
            Ts.Stop();
            await RemoveTsFromList(Ts);
        }

        public TSComunicationManager GetTs(BaseInstrument selectInstru)
        {
            if (selectInstru == null)
            {
                return null;
            }
            else
            {
                TSComunicationManager res = null;
                lock (TsListLocker)
                {
                    foreach (var t in TsList)
                    {
                        if (t == null)
                            continue;
                        // Managers are matched by instrument Name only, and the first match wins.
                        // Null entries are skipped. With no match, res is still null.
                        if (t.Instrument.Name == selectInstru.Name)
                        {
                            return t;
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Instruments in the middle of a connect attempt, used to reject a second attempt for the
        /// same settings.
        /// </summary>
        private List<BaseInstrument> connectingList = new List<BaseInstrument>();
        private object connectingListLocker = new object();
        /// <summary>
        /// 激活或创建一个新的通讯管理黏
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public virtual async Task<CommonExecuteResult<TSComunicationManager>> CreateOrActiveTsAsync(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo = null)
        {
            if (instrument == null)
            {
                return new CommonExecuteResult<TSComunicationManager>(new Exception(FormatHelper.GetWord("NoSelectNeedConnectInstrument")));
            }
            else
            {
                CommonExecuteResult<TSComunicationManager> result = new CommonExecuteResult<TSComunicationManager>();

                lock (connectingListLocker)
                {
                    // Duplicate detection uses IsSaveAs, not reference identity, so a different
                    // object with the same settings is also rejected.
                    if (connectingList.FirstOrDefault(t => t.IsSaveAs(instrument)) != null)
                    {
                        result.InnerException = new Exception(FormatHelper.GetWord("The_instrument_is_being_connected_please_do_not_connect_again"));
                        return result;
                    }
                    connectingList.Add(instrument);
                }

                // If a manager for this instrument is already connected, it is returned after a
                // connection test, without creating a new one.
                CommonExecuteResult<TSComunicationManager> conRe = GetConnectedTs(instrument);
                if (conRe.IsSuccess)
                {
                    lock (connectingListLocker)
                    {
                        // The instrument is removed from connectingList before each return path,
                        // so a later attempt can proceed.
                        connectingList.Remove(instrument);
                    }
                    result.Content = conRe.Content;
                    result.IsSuccess = true;
                    await TestConnection(result.Content);
                    return result;
                }
                else
                {
                    CommonExecuteResult<TSComunicationManager> res = CreateTs(instrument, BluetoothDeviceInfo);
                    if (res.IsSuccess)
                    {
                        result.Content = res.Content;

                        // The result carries the new manager even when connecting fails, together
                        // with the failure's exception.
                        CommonExecuteResult cres = await ConnectTsAsync(result.Content);
                        result.IsSuccess = cres.IsSuccess;
                        result.InnerException = cres.InnerException;
                        lock (connectingListLocker)
                        {
                            connectingList.Remove(instrument);
                        }
                        return result;
                    }
                    else
                    {
                        lock (connectingListLocker)
                        {
                            connectingList.Remove(instrument);
                        }
                        result.InnerException = res.InnerException;
                        // A failure to create a manager is broadcast with the instrument name, and
                        // no manager is returned.
                        risMsgBroadCast(instrument.Name + " : " + result.ErrorMessage);
                        return result;
                    }
                }
            }
        }

        protected abstract Task TestConnection(TSComunicationManager Ts);

        protected abstract void GetInstrumentsList();

        public abstract CommonExecuteResult<TSComunicationManager> GetConnectedTs(BaseInstrument baseInstrument);

        /// <summary>
        /// 创建一个新的通讯管理黏
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="BluetoothDeviceInfo"></param>
        /// <returns></returns>
        protected abstract CommonExecuteResult<TSComunicationManager> CreateTs(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo = null);

        protected BaseConnectionBLL()
        {

        }
        
        /// <summary>
        /// Inserts a colon before every second character of the address text after the first, so
        /// "ABCDEF" becomes "AB:CD:EF".
        /// </summary>
        public static string GetBluetoothAddress(InTheHand.Net.Sockets.BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            var addrstr = BluetoothDeviceInfo.DeviceAddress.ToString();
            string addrstr2 = string.Empty;
            int ii = 0;
            foreach (var c in addrstr)
            {
                if (ii > 0 && ii % 2 == 0)
                {
                    addrstr2 += ":";
                }
                addrstr2 += c;
                ii++;
            }
            return addrstr2;
        }
    }
}
