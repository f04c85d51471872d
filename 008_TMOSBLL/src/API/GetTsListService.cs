/*
 * Groups the device endpoints: tilt reading, instrument listing, laser switching, search, power,
 * stop and updating a stored instrument. Each parses the request through GetModel or GetProjTs and
 * returns early with that error. The single-command endpoints call the instrument directly. The
 * tilt and search endpoints instead register callbacks on the instrument, start a command, and
 * poll a shared isTiming flag every 100 ms until a callback clears it or ReceiveTimeOut seconds
 * pass. The search and power endpoints call LockTs with an abort action while they work and
 * UnLockTs afterwards; the stop endpoint also calls UnLockTs.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System.Threading.Tasks;
using TsControlor.Model;
using static TMOS_BLL.API.BaseService;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Reads the instrument's current tilt, blocking until a reply, an abnormal result, a timeout
    /// callback, or the deadline.
    /// </summary>
    public class GetBubleService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/GetIncline";

        public int ServiceId => 30;

        /// <summary>
        /// Response payload holding the cross and length incline values, each multiplied by 3600.
        /// </summary>
        private class Incline
        {
            public double XIncline { get; set; }
            public double YIncline { get; set; }
        }
        public async Task<CommonHttpResponseData> Action(string content)
        {
            // The parsed args are not used here; only the resolved instrument is needed.
            var (getProjTsRes, args) = await this.GetProjTs<ProjTsInfoArgs>(content, true);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            var ts = getProjTsRes.Content.Ts;

            // 获取倾斜值
            var res = new CommonHttpResponseData();
            // The response starts with an empty error message. Only the success callback replaces
            // it with content, so if the deadline passes with no callback, this is what is
            // returned.
            res.SetErrorMsg(string.Empty);
            // Deadline is now plus ReceiveTimeOut seconds; for example, a timeout of 5 gives about
            // 50 polls of 100 ms.
            var timeOutTime = System.DateTime.Now.AddSeconds(ts.Instrument.ReceiveTimeOut);
            var isTiming = true;
            // All three callbacks are assigned before GetBubleData is called, so a fast reply
            // still finds them. For example, CrossIncline 0.001 becomes XIncline 3.6.
            ts.DoAfterGetBubleData = (_, b) =>
            {
                res.SetContent(new Incline
                {
                    XIncline = b.CrossIncline * 3600,
                    YIncline = b.LengthIncline * 3600,
                });
                // Clearing the captured flag ends the polling loop below on its next check.
                isTiming = false;
            };
            ts.DoAfterGetBubleDataTimeOut = _ =>
            {
                res.SetErrorMsg(FormatHelper.GetWord("Get_tilt_data_timeout"));
                isTiming = false;
            };
            ts.DoAfterGetBubleDataAbnormal = (_, er) =>
            {
                res.SetErrorMsg(TsControlor.CMD.ExecuteResultToString.ToFullExplainString(er));
                isTiming = false;
            };
            ts.GetBubleData(true);
            // Thread.Sleep blocks the executing thread for the whole wait rather than yielding it.
            while (isTiming && System.DateTime.Now < timeOutTime)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Runs on every path after the wait, whether a callback fired or the deadline passed.
            ts.MaskSignal();

            return res;
        }
    }
    /// <summary>
    /// Lists every instrument stored in the project database, converting each through GetTs.
    /// </summary>
    public class GetTsListService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/List";

        public int ServiceId => 26;

        public async Task<CommonHttpResponseData> Action(string content)
        {
             var getModelRes = GetModel<ProjectInfoArgs>(content, out var pj);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }

            var instrbll = new InstrumentBLL(pj.DBName);
            // A failed listing returns the message of the BLL's LastException.
            if (!instrbll.ListAll(out var instruments))
            {
                return new CommonHttpResponseData().SetErrorMsg(instrbll.LastException.Message);
            }

            // Instruments are converted one at a time with await, so total time grows with the
            // count. An empty table returns an empty list.
            var Tss = new System.Collections.Generic.List<Ts>(instruments.Count);
            foreach (var inst in instruments)
            {
                Tss.Add(await this.GetTs(inst, pj, false));
            }
            return new CommonHttpResponseData().SetContent(Tss);
        }
    }
    /// <summary>
    /// Turns the laser on or off according to IsTurnOnLaser and reports the command's result.
    /// </summary>
    public class LaserLightService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/LaserLight";

        public int ServiceId => 32;

        private class Args : ProjTsInfoArgs
        {
            public bool IsTurnOnLaser { get; set; }
        }
        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (getProjTsRes, args) = await this.GetProjTs<Args>(content, true);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            var ts = getProjTsRes.Content.Ts;

            var res = new CommonHttpResponseData();
            CommonExecuteResult exeRes;
            if (args.IsTurnOnLaser)
            {
                exeRes = ts.LaserLightON();
            }
            else
            {
                exeRes = ts.LaserLightOFF();
            }
            // Success carries an empty string; failure carries the command's error message.
            if (exeRes.IsSuccess)
            {
                res.SetContent(string.Empty);
            }
            else
            {
                res.SetErrorMsg(exeRes.ErrorMessage);
            }

            return res;
        }
    }
    /// <summary>
    /// Starts a fine-adjust search on the instrument and waits for its outcome while the instrument
    /// is locked.
    /// </summary>
    public class SearchService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/Search";

        public int ServiceId => 31;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (getProjTsRes, args) = await this.GetProjTs<ProjTsInfoArgs>(content, true);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }

            var res = new CommonHttpResponseData();

            var ts = getProjTsRes.Content.Ts;
            var isTiming = true;
            // If the controller runs this action while the lock is held, the motor stops, signals
            // are masked and the wait ends, leaving res as created.
            TsConnController.LockTs(ts, () =>
            {
                ts.StopMeasureAndMotor();
                ts.MaskSignal();
                isTiming = false;
            });
            // Same deadline rule as the tilt reading: ReceiveTimeOut seconds from now.
            var timeOutTime = System.DateTime.Now.AddSeconds(ts.Instrument.ReceiveTimeOut);
            // Each outcome callback releases the lock, fills the response and ends the wait.
            ts.DoAfterGetFineAdjust = _ =>
            {
                TsConnController.UnLockTs(ts);
                res.SetContent(string.Empty);
                isTiming = false;
            };
            ts.DoAfterGetFineAdjustAbnormal = (_, s) =>
            {
                TsConnController.UnLockTs(ts);
                res.SetErrorMsg(TsControlor.CMD.ExecuteResultToString.ToFullExplainString(s));
                isTiming = false;
            };
            ts.DoAfterGetFineAdjustTimeOut = _ =>
            {
                TsConnController.UnLockTs(ts);
                res.SetErrorMsg(FormatHelper.GetWord("SearchTimeout"));
                isTiming = false;
            };
            // Callbacks are registered first, so the reply to FineAdjust cannot arrive before they
            // exist.
            ts.FineAdjust(true);
            while (isTiming && System.DateTime.Now < timeOutTime)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Masking and unlocking run on every path. After a callback has fired, UnLockTs is
            // called a second time here.
            ts.MaskSignal();
            TsConnController.UnLockTs(ts);

            return res;
        }
    }
    /// <summary>
    /// Powers the instrument on or off through the power tools, then returns the refreshed
    /// instrument description.
    /// </summary>
    public class SetTsPowerService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/SetPower";

        public int ServiceId => 33;

        private class Args : ProjTsInfoArgs
        {
            public bool IsPowerOn { get; set; }
        }
        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (getProjTsRes, args) = await this.GetProjTs<Args>(content, true);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            var ts = getProjTsRes.Content.Ts;

            var res = new CommonHttpResponseData();
            if (args.IsPowerOn)
            {
                var powerOnTool = new TMOS_BLL.MsBLL.PowerOnTool
                {
                    TS = ts,
                    CheckPOON = true,
                };
                // While the lock is held, the controller can abort power-on by running
                // CancelPowerOn through this action.
                TsConnController.LockTs(ts, () =>
                {
                    powerOnTool.CancelPowerOn();
                });
                // No cancellation token is passed, so cancelling goes only through the action
                // registered with LockTs.
                await powerOnTool.PowerOn(System.Threading.CancellationToken.None);
                res.SetContent(string.Empty);
            }
            else
            {
                var powerOffTool = new TMOS_BLL.MsBLL.PowerOffTool(true)
                {
                    TS = ts,
                };
                // Same pattern as power-on: the lock's action cancels the power-off in progress.
                TsConnController.LockTs(ts, () =>
                {
                    powerOffTool.CancelPoff();
                });
                await powerOffTool.PowerOff(System.Threading.CancellationToken.None);
                res.SetContent(string.Empty);
            }
            // The lock is released after either branch has finished awaiting its tool.
            TsConnController.UnLockTs(ts);
            if (!res.IsSuccess)
            {
                return new CommonHttpResponseData()
                    .SetErrorMsg(FormatHelper.GetWord("Failed_to_set_power_please_try_again"));
            }
            // Uses the GetTs overload that takes only the instrument.
            return new CommonHttpResponseData().SetContent(GetTs(ts));
        }
    }
    /// <summary>
    /// Stops measurement and motor and masks signals. It then calls UnLockTs, the same call the
    /// search and power endpoints use to release their lock.
    /// </summary>
    public class StopTsService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/Stop";

        public int ServiceId => 34;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            // Passes false to GetProjTs where the other instrument endpoints pass true.
            var (getProjTsRes, args) = await this.GetProjTs<ProjTsInfoArgs>(content, false);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            var ts = getProjTsRes.Content.Ts;

            ts.StopMeasureAndMotor();
            ts.MaskSignal();
            TsConnController.UnLockTs(ts);

            return new CommonHttpResponseData().SetContent(string.Empty);
        }
    }
    /// <summary>
    /// Changes a stored instrument's name, address, type and use flag, then reconnects it when
    /// IsUse is set.
    /// </summary>
    public class UpdateTsService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/UpdateTemp";

        public int ServiceId => 29;

        private class Args : ProjectInfoArgs
        {
            public string OldTsName { get; set; }
            public string NewTsName { get; set; }
            public string ServerIp { get; set; }
            public int ServerPort { get; set; }
            public int TsType { get; set; }
            public bool IsUse { get; set; }
        }
        public async Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content, out var existProject);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }

            var connectionBLL = TMOS_BLL.OperationBLL.MainBLL.Instance.ConnectionBLL;

            // 判断旧仪器是否已经连接并正在进行任务 
            var tsName = getModelRes.Content.OldTsName;
            // The result is checked through Content being null rather than IsSuccess. An
            // instrument with no connection object skips both the in-use check and the removal.
            var tsRes = await connectionBLL.ProviderTs(existProject, tsName, false);
            var ts = tsRes.Content;
            if (ts != null)
            {
                if (TMOS_BLL.OperationBLL.MainBLL.Instance.RunningBLL.IsTsUsing(ts))
                {
                    // The old instrument name is formatted into the message.
                    var strMsg = FormatHelper.GetWord("Instrument_is_executing_a_task_update_failed_format", tsName);
                    return new CommonHttpResponseData().SetErrorMsg(strMsg);
                }
            }

            // 移除旧全站仪的连接
            if (ts != null)
            {
                // The cast to BaseConnectionBLL reaches its RemoveTs, which runs before the record
                // changes.
                await ((TsControlor.BLL.BaseConnectionBLL)connectionBLL).RemoveTs(ts);
            }

            //更新全站仪
            var uRes = connectionBLL.UpdateInstrument(existProject, getModelRes.Content.OldTsName, getModelRes.Content.NewTsName,
                getModelRes.Content.ServerIp, getModelRes.Content.ServerPort,
                GetTsType(getModelRes.Content.TsType), getModelRes.Content.IsUse);
            // The stored record is looked up by OldTsName; TsType is converted from its integer
            // form through GetTsType.
            if (!uRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(uRes.ErrorMessage);
            }
            // 无需连接，直接返回
            if (!getModelRes.Content.IsUse)
            {
                // With IsUse false, the record is saved but no connection is made.
                return new CommonHttpResponseData().SetContent(string.Empty);
            }

            //创建全站仪并连接相关全站仪
            var cnnRes = await connectionBLL.CreateOrActiveTsAsync(
                (BaseInstrument)uRes.Content, (InTheHand.Net.Sockets.BluetoothDeviceInfo)null);
            // The null is cast to BluetoothDeviceInfo so the call binds to that overload. On
            // success the new connection is masked and stopped, leaving it idle.
            if (cnnRes.IsSuccess)
            {
                cnnRes.Content.MaskSignal();
                cnnRes.Content.StopMeasureAndMotor();
                return new CommonHttpResponseData().SetContent(string.Empty);
            }
            else
            {
                return new CommonHttpResponseData().SetErrorMsg(cnnRes.ErrorMessage);
            }
        }
    }
}
