/*
 * Keeps the list of instruments to show and the set of live TSComunicationManager connections,
 * while derived classes decide how instruments are listed, created, tested and wired up. Refresh
 * rescans serial ports and local IPs and stops COM connections whose port has gone. It then
 * reloads tempInstrumentList through GetInstrumentsList, reports mismatches and brings InstruList
 * in line with it. CreateOrActiveTsAsync either reuses a connection from GetConnectedTs or builds
 * one with CreateTs and opens it in ConnectTsAsync, and connectingList blocks a second attempt for
 * the same instrument while one is running. Status text goes out through risMsgBroadCast, and
 * TsConnnectEvent and TsBreakConnectEvent let callers react to connects and disconnects.
 */
using InTheHand.Net.Sockets;
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL
{
    public abstract class BaseConnectionBLL : MsgBroadcaster
    {
        #region 公共变量
        public ObservableRangeCollection<BaseInstrument> InstruList { get; } = new ObservableRangeCollection<BaseInstrument>();//需要显示的仪器
        /// <summary>
        /// Working list that Refresh compares against InstruList after GetInstrumentsList runs;
        /// this class reads it only while holding instruListLocker.
        /// </summary>
        protected List<BaseInstrument> tempInstrumentList { get; } = new List<BaseInstrument>();
        protected readonly object instruListLocker = new object();//由于没法使用ObservableRangeCollection.lock方法，故引用一个<lock>来锁InstruList

        public List<string> IpList { get; } = new List<string>();
        public List<string> ComList { get; } = new List<string>();

        /// <summary>
        /// Guards TsList; every read or change of TsList in this class happens while holding it.
        /// </summary>
        protected object TsListLocker { get; } = new object();
        public List<TSComunicationManager> TsList
        {
            get;
        } = new List<TSComunicationManager>();//所有已经连接起来的TS

        private AngleData disBubleData;
        /// <summary>
        /// 显示当前气泡数据的属性
        /// </summary>
        public AngleData DisBubleData
        {
            get { return disBubleData; }
            set
            {
                // A null assignment is ignored, and PropertyChanged fires only when Equals reports
                // a different value, so setting the same data again raises nothing.
                if (value != null && !value.Equals(disBubleData))
                {
                    disBubleData = value;
                    risPropertyChanged("DisBubleData");
                }
            }
        }
        protected BaseInstrument selectInstr;
        /// <summary>
        /// 当前选择的仪器
        /// </summary>
        public BaseInstrument SelectInstr
        {
            get { return selectInstr; }
            set
            {
                // Same rule as DisBubleData: null is ignored and PropertyChanged fires only on a
                // real change.
                if (value != null && !value.Equals(selectInstr) )
                {
                    selectInstr = value;

                    risPropertyChanged("SelectInstr");
                }
            }
        }

        /// <summary>
        /// 当前选择的已建立连接的串口寄存器
        /// </summary>
        protected TSComunicationManager selectTs;
        public TSComunicationManager SelectTs
        {
            get => selectTs;
            set => Set(ref selectTs, value);
        }
        #endregion

        #region 公共方法
        public void ScanIp()
        {
            // The list is cleared before refilling, so a rescan drops addresses that are no longer
            // present.
            IpList.Clear();
            IpList.AddRange(MulClientTcpServer.ListAllLocalIP());
        }
        public void ScanCOM()
        {
            ComList.Clear();
            // Only the port names are kept; RemoveUselessComTs and CheckInstrumentCom compare
            // instrument ports against these names.
            ComList.AddRange(BaseConnArgsSettingBLL<BaseInstrument>.GetComInfos(false).Select(t => t.Com));
        }

        /// <summary>
        /// Called by Refresh after the port and IP scans, and before the checks and the InstruList
        /// sync that read tempInstrumentList.
        /// </summary>
        protected abstract void GetInstrumentsList();

        /// <summary>
        /// Only reports COM instruments whose port is not in ComList and removes nothing; if
        /// ScanCOM has not run, every port looks missing.
        /// </summary>
        protected void CheckInstrumentCom()
        {
            lock (instruListLocker)
            {
                foreach (var i in tempInstrumentList)
                {
                    if (i.Connect_METHOD == ConnectMethod.COM)
                    {
                        if (!ComList.Contains(i.COM))
                        {
                            risMsgBroadCast(FormatHelper.GetFormatString("ComNotExist", i.Name));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 当已经存在的电脑本地ip和需要连接的IP出入（多了，log里显示）
        /// </summary>
        protected void CheckInstrumentIps()
        {
            // Only TcpServer instruments are checked, against IpList as filled by ScanIp; a
            // mismatch is reported, not filtered out.
            lock (instruListLocker)
            {
                foreach (var i in tempInstrumentList)
                {
                    if (i.Connect_METHOD == ConnectMethod.TcpServer)
                    {
                        if (!IpList.Contains(i.LocalIP))
                        {
                            risMsgBroadCast(FormatHelper.GetFormatString("LocalIpNotCorrect", i.Name));
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// 将当前已经连接的串口 和 取得的可用串口做逐一配对，没有的会自动关闭
        /// </summary>
        protected void RemoveUselessComTs()
        {
            lock (TsListLocker)
            {
                // i advances only when the entry is kept, because removing an entry shifts the
                // next one into slot i.
                for (int i = 0; i < TsList.Count;)
                {
                    var ts = TsList[i];
                    // Only COM connections are checked; TCP and other connections are left running
                    // whatever the scan found.
                    if (ts.Instrument.Connect_METHOD == ConnectMethod.COM)
                    {
                        if (!ComList.Contains(ts.Instrument.COM))
                        {
                            TsList[i].Stop();
                            // Starts the async removal without blocking; its list removal runs at
                            // once while TsListLocker is held. RemoveTsFromList takes the same lock
                            // again, which works only because Monitor locks are re-entrant on the
                            // same thread; TsBreakConnectEvent starts under this lock.
                            RemoveTsFromList(TsList[i]);
                            continue;
                        }
                    }
                    i++;
                }
            }
        }

        public virtual void Refresh()
        {
            // Order matters: the two scans fill ComList and IpList, which RemoveUselessComTs and
            // both checks read, and GetInstrumentsList must run before the checks and the sync
            // below.
            ScanCOM();
            ScanIp();
            RemoveUselessComTs();
            GetInstrumentsList();
            CheckInstrumentIps();
            CheckInstrumentCom();
            lock (instruListLocker)
            {
                // InstruList is updated in place, with new items added and stale ones removed as
                // judged by Equals, so the same collection instance stays bound and the remaining
                // instruments are not moved.
                foreach (var i in tempInstrumentList)
                {
                    if (!InstruList.Contains(i))
                    {
                        InstruList.Add(i);
                    }
                }
                for (int i = 0; i < InstruList.Count;)
                {
                    if (!tempInstrumentList.Contains(InstruList[i]))
                    {
                        InstruList.RemoveAt(i);
                        continue;
                    }
                    i++;
                }
            }
        }

        protected void newTs_TsMsgBroadCastEvent(TSComunicationManager ts, string msg, bool isCmd)
        {
            // Command echoes are forwarded only while this TS has IsBroadCastCmd set, which
            // WriteLine switches; all other messages always go out.
            if (isCmd)
            {
                if (ts.IsBroadCastCmd)
                {
                    risMsgBroadCast(msg);
                }
            }
            else
            {
                risMsgBroadCast(msg);
            }

        }
        /// <summary>
        /// 获取气泡数据一次
        /// </summary>
        [Obsolete]
        public Action<TSComunicationManager, AngleData> OnBubleDataUpdate { get; set; }

        /// <summary>
        /// 获取气泡数据一次
        /// </summary>
        [Obsolete]
        public void DisBuble(TSComunicationManager ts)
        {
            if (ts == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("PleaseSelectTs"));
                return;
            }
            // Each call overwrites the TS's three bubble callbacks, so a later caller that sets
            // them replaces these handlers.
            ts.DoAfterGetBubleDataTimeOut = (Ts) =>
                {
                    risMsgBroadCast(Ts.Instrument.Name + " : " + FormatHelper.GetWord("CommunicationTimeout"));
                };
            ts.DoAfterGetBubleData = (Ts, cmpa) =>
            {
                DisBubleData = cmpa;
                OnBubleDataUpdate?.Invoke(Ts, DisBubleData);
            };
            ts.DoAfterGetBubleDataAbnormal = (Ts, Er) =>
            {
                risMsgBroadCast(FormatHelper.GetFormatString("HappenWhileGetBuble", Ts.Instrument.Name, ExecuteResultToString.ToFullExplainString(Er)));
            };
            ts.GetBubleData(true);
        }
        #endregion


        public virtual void WriteLine(List<TSComunicationManager> tss, string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // Digits typed as a control code: content holding today's MMdd string turns command
            // echo broadcasting on, and content holding that string reversed turns it off. For
            // example, if MMdd gives wxyz, then wxyz switches it on and zyxw switches it off.
            string surstr = DateTime.Now.ToString("MMdd");
            string revstr = new string(DateTime.Now.ToString("MMdd").Reverse().ToArray());
            foreach (var ts in tss)
            {
                if (ts == null)
                {
                    continue;
                }
                // This test comes first, so content holding both strings switches broadcasting on;
                // on either match the text is not sent to the instrument.
                if (content.Contains(surstr))
                {
                    ts.IsBroadCastCmd = true;
                }
                else
                if (content.Contains(revstr))
                {
                    ts.IsBroadCastCmd = false;
                }
                else
                    ts.WriteLine(content);
            }
        }


        /// <summary>
        /// 执行开启物理端口动作，应在此方法前订阅事件TsMsgBroadCastEvent或ReadyForConnetInstrEvent
        /// </summary>
        /// <returns></returns>
        [Description("执行开启物理端口动作，应在此方法前订阅事件TsMsgBroadCastEvent或ReadyForConnetInstrEvent")]
        protected virtual async Task<CommonExecuteResult> ConnectTsAsync(TSComunicationManager newTs)
        {
            // Callbacks are attached before Start so the handlers are in place when the port
            // opens, as the Description asks.
            SetNewTsConnectCallBack(newTs);
            CommonExecuteResult res = new CommonExecuteResult();
            // Start runs on the thread pool so a blocking open does not hold the caller's thread;
            // res is read only after the await finishes.
            await Task.Run(() => res = newTs.Start());
            if (res.IsSuccess)
            {
                #region 连接附件
                // If an accessory fails to start, the failure is reported and only that provider
                // is disconnected; the TS connection itself still counts as a success.
                if (newTs.TempPresureProvider != null)
                {
                    var startRes = await newTs.TempPresureProvider.Start();
                    if (!startRes.IsSuccess)
                    {
                        risMsgBroadCast(newTs.Instrument.Name + " : " + FormatHelper.GetWord("TemperatureAndPressureSensorConnectionFailed") + "," + startRes.ErrorMessage);
                        newTs.DisConnectTempPressureProvider();
                    };
                }
                if (newTs.RainFallProvider != null)
                {
                    var startRes = await newTs.RainFallProvider.Start();
                    if (!startRes.IsSuccess)
                    {
                        risMsgBroadCast(newTs.Instrument.Name + " : " + FormatHelper.GetWord("RainGaugeConnectionFailed") + "," + startRes.ErrorMessage);
                        newTs.DisConnectRainFallProvider();
                    };
                }
                #endregion

                // A successful connection becomes the selected TS before TsConnnectEvent is
                // awaited.
                SelectTs = newTs;
                if (TsConnnectEvent != null)
                {
                    await TsConnnectEvent(newTs);
                }
            }
            else
            {
                // On failure the TS is stopped and taken out of TsList; List.Remove does nothing
                // if it was never added.
                newTs.Stop();
                lock (TsListLocker)
                {
                    TsList.Remove(newTs);
                }
            }
            // Raised on both paths, because TsList is a plain List that sends no change
            // notifications itself.
            risPropertyChanged("TsList");
            return res;
        }

        [Description("TMOSTS事件订阅，以及连接仪器")]
        protected abstract void SetNewTsConnectCallBack(TSComunicationManager newTs);

        protected abstract CommonExecuteResult<TSComunicationManager> CreateTs(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo);


        /// <summary>
        /// 与仪器建立连接之后，执行的方法
        /// </summary>
        public Func<TSComunicationManager, Task> TsConnnectEvent { get; set; }
        /// <summary>
        /// 与仪器断开连接之后，执行的方法
        /// </summary>
        public Func<TSComunicationManager, Task> TsBreakConnectEvent { get; set; }


        protected async Task RemoveTsFromList(TSComunicationManager t)
        {
            lock (TsListLocker)
            {
                TsList.Remove(t);
            }
            // TsBreakConnectEvent runs after the lock is released, and PropertyChanged for TsList
            // follows only once that handler completes.
            if (TsBreakConnectEvent != null)
            {
                await TsBreakConnectEvent(t);
            }
            risPropertyChanged("TsList");
        }


        public async Task RemoveTs()
        {
            if (SelectTs == null)
            {
                return;
            }

            // SelectTs is cleared only after the removal and the disconnect handler have finished.
            await RemoveTs(SelectTs);
            SelectTs = null;
        }

        public async Task RemoveTs(TSComunicationManager Ts)
        {
            if (Ts == null)
            {
                return;
            }
            // The signal is masked before Stop and before removal from TsList.
            Ts.MaskSignal();
            risMsgBroadCast(Ts.Instrument.Name + " : " + FormatHelper.GetWord("TotalStationConnBreak"));
            Ts.Stop();
            await RemoveTsFromList(Ts);
        }

        /// <summary>
        /// 以仪器名为关键字搜索列表中是否存在对应的TS，若存在则返回
        /// </summary>
        /// <param name="selectInstru"></param>
        /// <returns></returns>
        public TSComunicationManager GetTs(BaseInstrument selectInstru)
        {
            if(selectInstru == null)
            {
                return null;
            }
            lock (TsListLocker)
            {
                // Matches on Instrument.Name only, so the first TS with the same name wins;
                // returns null when none matches.
                return TsList.FirstOrDefault(c => c != null && c.Instrument.Name == selectInstru.Name);
            }
        }
        /// <summary>
        /// 连接新的仪器
        /// </summary>
        /// <param name="instrument">仪器</param>
        /// <param name="BluetoothDeviceInfo">蓝牙设备</param>
        /// <returns></returns>
        public virtual async Task<CommonExecuteResult<TSComunicationManager>> CreateOrActiveTsAsync(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            if (instrument == null)
            {
                return new CommonExecuteResult<TSComunicationManager>(new Exception(FormatHelper.GetWord("NoSelectNeedConnectInstrument")));
            }
            CommonExecuteResult<TSComunicationManager> result = new CommonExecuteResult<TSComunicationManager>();
            // The check and the add share one lock, so two callers cannot both pass for an
            // instrument that IsSaveAs matches; the second gets an error result without
            // connecting.
            lock (connectingListLocker)
            {
                if (connectingList.FirstOrDefault(t => t.IsSaveAs(instrument)) != null)
                {
                    result.InnerException = new Exception(FormatHelper.GetWord("The_instrument_is_being_connected_please_do_not_connect_again"));//该仪器正在连接中，请勿重复连接
                    return result;
                }
                connectingList.Add(instrument);
            }
            CommonExecuteResult<TSComunicationManager> conRe = GetConnectedTs(instrument);
            // An existing connection is reused: the guard entry is released and TestConnection is
            // awaited before success is returned.
            if (conRe.IsSuccess)//仪器已经连接过
            {
                lock (connectingListLocker)
                {
                    connectingList.Remove(instrument);
                }
                result.Content = conRe.Content;
                result.IsSuccess = true;//返回成功
                await TestConnection(result.Content);
                return result;
            }
            var res = CreateTs(instrument, BluetoothDeviceInfo);
            if (res.IsSuccess)//没找到一样的仪器，则首次连接
            {
                result.Content = res.Content;
                // finally releases the guard entry even if ConnectTsAsync throws; in that case the
                // exception reaches the caller instead of a failed result.
                try
                {
                    var cres = await ConnectTsAsync(result.Content);
                    result.IsSuccess = cres.IsSuccess;
                    result.InnerException = cres.InnerException;
                }
                finally
                {
                    lock (connectingListLocker)
                    {
                        connectingList.Remove(instrument);
                    }
                }
                return result;
            }
            lock (connectingListLocker)
            {
                connectingList.Remove(instrument);
            }
            // CreateTs failed: its exception becomes the result, and ErrorMessage is broadcast
            // with the instrument name.
            result.InnerException = res.InnerException;
            risMsgBroadCast(instrument.Name + " : " + result.ErrorMessage);
            return result;

        }

        protected abstract Task TestConnection(TSComunicationManager Ts);

        public abstract CommonExecuteResult<TSComunicationManager> GetConnectedTs(BaseInstrument baseInstrument);

        /// <summary>
        /// Instruments with a connect attempt in progress, guarded by connectingListLocker; entries
        /// are added and removed only in CreateOrActiveTsAsync.
        /// </summary>
        private List<BaseInstrument> connectingList = new  List<BaseInstrument>();
        private object connectingListLocker = new object();

        public static string GetBluetoothAddress(BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            var str = BluetoothDeviceInfo.DeviceAddress.ToString();
            var res = String.Empty;
            var i = 0;
            // A colon goes before every character pair after the first, so abcdef becomes
            // ab:cd:ef; there is no padding and no case change.
            foreach (var item in str)
            {
                if (i > 0 && i % 2 == 0)
                {
                    res += ":";
                }
                res += item;
                i++;
            }
            return res;
        }
    }
}
