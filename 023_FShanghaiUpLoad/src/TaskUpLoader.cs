/*
 * Uploads previously failed measurement cycles to a platform on a date task's timed slots. Start
 * checks the date task's time tasks, picks the next one and starts a one-shot one-second timer.
 * Each tick either shows a countdown in State or, once the target time has passed, launches UpLoad
 * in the background with that time, moves to the next time task and rearms the timer. UpLoad
 * picks, among this task's failed-send records, the cycle measured closest before the upload time
 * and within AllowMaxHousToCurrent hours, then sends it. Progress and errors go out through
 * MsgBroadCastEvent, and State changes raise PropertyChanged.
 */
using System.Linq;

namespace FShanghaiUpLoad;

public class TaskUpLoader : System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Raised with this run's parameter and a progress or error text; messages from the helper
    /// objects created in UpLoad are forwarded through it too.
    /// </summary>
    public event System.Action<TaskUpLoadParam, string> MsgBroadCastEvent;
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    ///     时间计时器
    /// </summary>
    protected System.Timers.Timer tm_CycTimmer { get; private set; }

    public TaskUpLoadParam RuningParameter { get; private set; }

    /// <summary>
    /// The time task whose TargetExcuteTime the timer counts down to; Start sets it, and each tick
    /// that finds it due replaces it.
    /// </summary>
    public TMOS_DAL.MODEL.TimeTask MeasuringTimeTask { get; private set; }

    /// <summary>
    ///     允许最大补传时间
    /// </summary>
    public static int AllowMaxHousToCurrent = 3;

    public TaskUpLoader(TaskUpLoadParam param)
    {
        // AutoReset is off, so each tick fires once and the handler decides whether to rearm the
        // timer.
        tm_CycTimmer = new(1000) { AutoReset = false };
        tm_CycTimmer.Elapsed += new(tm_CycTimmer_Elapsed);
        RuningParameter = param;
    }

    public void Start()
    {
        // Immediate and LoopMeasure start types have no fixed target time, so this uploader refuses
        // to run when any exists.
        if (
            RuningParameter.DateTask.TimeTasks.Exists(t =>
                t.StartTimeType == AlveTix.OtherModel.TimeTaskStartTime.Immediate ||
                t.StartTimeType == AlveTix.OtherModel.TimeTaskStartTime.LoopMeasure
            )
        )
        {
            //错误
            tm_CycTimmer.Stop();
            State = "时间组设置错误，只能定时上传";
        }
        else
        {
            // If no start time is found, the timer is not started, so no upload runs until Start
            // is called again.
            if (!RuningParameter.DateTask.FindStartTime(out TMOS_DAL.MODEL.TimeTask timeTask, out int _, 0))
            {
                State = "时间组设置错误";
            }
            else
            {
                MeasuringTimeTask = timeTask;
                // Clears an earlier Stop so the countdown path keeps rearming the timer.
                haveClosed = false;
                tm_CycTimmer.Start();
            }
        }
    }

    public void ReStart()
    {
        Start();
    }

    private string state;

    public string State
    {
        get => state;
        set
        {
            state = value;
            // Raised on every assignment, even when the value is unchanged; the countdown sets it
            // on each tick.
            PropertyChanged?.Invoke(this, new("State"));
        }
    }

    #region 停止

    /// <summary>
    ///     关闭标记
    /// </summary>
    private bool haveClosed = false;

    public void Stop()
    {
        // Checked only on the countdown path of the tick, so the timer halts at the next tick that
        // still finds the target time ahead.
        haveClosed = true;
    }

    #endregion

    #region 计算从现在到周期开始时间有多少秒

    public long GetSecondsToNewCycStart()
    {
        // Positive while the target is ahead and negative once it has passed; the cast truncates
        // fractions toward zero.
        return (long)(MeasuringTimeTask.TargetExcuteTime - System.DateTime.Now).TotalSeconds;
    }

    #endregion

    #region 时间计时器

    /// <summary>
    ///     时间计时器
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tm_CycTimmer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // Stopped first so the tick runs once; each branch below restarts the timer only when it
        // should keep going.
        tm_CycTimmer.Stop();
        // Positive once the target time has passed.
        var ts = System.DateTime.Now - MeasuringTimeTask.TargetExcuteTime;
        if (ts.TotalMilliseconds > 0)
        {
            // Captured before MeasuringTimeTask moves on, so the upload uses the time that fell
            // due.
            var time = MeasuringTimeTask.TargetExcuteTime;
            // Not awaited, so the timer rearms without waiting for the upload to finish.
            _ =
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await UpLoad(time);
                });

            // Without a next time task, the timer stays stopped until Start is called again.
            if (!RuningParameter.DateTask.FindStartTime(out TMOS_DAL.MODEL.TimeTask timeTask, out int _, 0))
            {
                return;
            }

            MeasuringTimeTask = timeTask;
            tm_CycTimmer.Start();
        }
        else
        {
            #region 显示周期时间倒计时

            // ts is negative here, so negating it gives the whole seconds left; for example, 3725
            // s shows as 1 hour, 2 minutes and 5 seconds.
            var totalS = (int)-ts.TotalSeconds;

            State =
                $"距下次上传：{totalS / 3600}小时{totalS % 3600 / 60}分钟{totalS % 3600 % 60}秒 ";

            #endregion

            // Stop takes effect here, because the timer is not rearmed.
            if (!haveClosed)
            {
                tm_CycTimmer.Start();
            }
        }
    }

    #endregion

    #region 上传数据

    private async System.Threading.Tasks.Task UpLoad(
        System.DateTime upLoadTime)
    {
        TMOS_BLL.SendDataFailRecordBLL failRecordBLL = new TMOS_BLL.SendDataFailRecordBLL(RuningParameter.TMOSProject.DBName);

        long taskId = RuningParameter.Task.ID;

        // Candidates are this task's failed-send records with fewer than 3 retries and a positive
        // cycle; a failed query or an empty list ends the upload with a message.
        if (
        !failRecordBLL.List(p => p.TaskId == taskId && p.ReTryTime < 3 && p.CYC > 0, out System.Collections.Generic.List<TMOS_DAL.MODEL.SendDataFailRecord> list) ||
        list.Count < 1
        )
        {
            MsgBroadCastEvent?.Invoke(RuningParameter, "没有可以上传的周期");
            return;
        }

        TMOS_BLL.PlatformInfoBLL platformInfoBLL = new TMOS_BLL.PlatformInfoBLL(RuningParameter.TMOSProject.DBName);
        // Forwards the helper's messages to this uploader's listeners.
        platformInfoBLL.MsgBroadCast = (
            msg,
            s) =>
            {
                MsgBroadCastEvent?.Invoke(RuningParameter, msg);
            };
        // Without platform info for the task, the upload ends without a message.
        if (!platformInfoBLL.GetModel(t => t.TaskId == taskId, out TMOS_DAL.MODEL.PlatformInfo platformInfo))
        {
            return;
        }

        if (platformInfo.PlatformName == ShanghaiHttpsUploadII.PlatFormName)
        {
            // For this platform, every "true" or "True" in UserData becomes "false" in the object
            // passed to the upload below.
            platformInfo.UserData = platformInfo.UserData.Replace("true", "false").Replace("True", "false");
        }

        TMOS_BLL.MsBLL.AfterMsOneCycHandler pgHandler =
            new TMOS_BLL.MsBLL.AfterMsOneCycHandler(RuningParameter.Task, RuningParameter.TMOSProject);
        pgHandler.MsgBroadCastEvent += (
            msg,
            e) =>
            {
                MsgBroadCastEvent?.Invoke(RuningParameter, msg);
            };

        TMOS_BLL.OriginalDataBLL originalDataBLL = new TMOS_BLL.OriginalDataBLL(RuningParameter.TMOSProject.DBName);

        originalDataBLL.MsgBroadCast = (
            msg,
            s) =>
            {
                MsgBroadCastEvent?.Invoke(RuningParameter, msg);
            };

        // Only a default: it is replaced when a cycle qualifies, and the upload is skipped if none
        // does.
        int chosenCyc = list.Min(t => t.CYC);

        System.TimeSpan? closestGap = null;

        System.DateTime? chosenCycTime = null;

        // Cycles are scanned in ascending order, and the strict comparison below keeps the lower
        // cycle when two gaps are equal.
        foreach (var item in list.OrderBy(t => t.CYC))
        {
            int rcyc = item.CYC;
            // A cycle's time is its earliest SEARCH_TIME in the original data; cycles with no data
            // are skipped.
            if (!originalDataBLL.Min(t => t.SEARCH_TIME, t => t.CYC == rcyc && t.TaskId == taskId, out System.DateTime cycTime))
            {
                continue;
            }

            // Cycles measured after the due time are skipped.
            if (cycTime > upLoadTime)
            {
                MsgBroadCastEvent?.Invoke(RuningParameter, $"第{item.CYC}周期时间大于当前时间，不符合上传条件");
                continue;
            }
            else
            {
                #region 判断时间差

                var gap = upLoadTime - cycTime;

                // With the limit at 3, a cycle measured 3.5 hours before the upload time is
                // skipped and one measured 2 hours before is kept; the field is static, so every
                // uploader shares it.
                if (gap.TotalHours > AllowMaxHousToCurrent)
                {
                    MsgBroadCastEvent?.Invoke(RuningParameter, $"当前时间 - 第{item.CYC}周期时间 = {gap.TotalHours:F2}小时 > {AllowMaxHousToCurrent}小时 ，不符合上传条件");
                    continue;
                }
                // Keeps the cycle measured closest before the upload time; for example, gaps of
                // 2.5 h for cycle 4 and 0.5 h for cycle 7 choose cycle 7.
                if (closestGap == null || gap < closestGap)
                {
                    chosenCycTime = cycTime;
                    closestGap = gap;
                    chosenCyc = item.CYC;
                }
                #endregion
            }
        }

        // Still null when every candidate was skipped.
        if (closestGap == null)
        {
            MsgBroadCastEvent?.Invoke(RuningParameter, $"没有可以上传的周期");
            return;
        }

        MsgBroadCastEvent?.Invoke(RuningParameter,
            $"准备上传第{chosenCyc}周期，实际测量时间{chosenCycTime.Value.ToString("yyyy/MM/dd HH:mm")}，距离现在{closestGap.Value.TotalHours.ToString("F2")}小时");

        #region 通过API上传数据

        // Collects the chosen cycle's data and sends it using the platform info prepared above.
        QuariLor.CommonExecuteResult result = await UpLoadData(RuningParameter.TMOSProject, RuningParameter.Task, platformInfo, chosenCyc);

        if (!result.IsSuccess)
        {
            MsgBroadCastEvent?.Invoke(RuningParameter, result.ErrorMessage);
        }
        else
        {
            MsgBroadCastEvent?.Invoke(RuningParameter, $"上传第{chosenCyc}周期成功");
        }

        #endregion

    }


    private async System.Threading.Tasks.Task<QuariLor.CommonExecuteResult> UpLoadData(
    TMOS_DAL.MODEL.TMOSProject pj,
    TMOS_DAL.MODEL.TMOSTask task,
    TMOS_DAL.MODEL.PlatformInfo platformInfo,
    int cyc)
    {
        // GetDataCollection gathers the cycle's data for the project and task; the result of
        // UpLoadOneCycData is returned unchanged.
        return await TMOS_BLL.MsBLL.AfterMsOneCycHandler.UpLoadOneCycData(
        platformInfo, TMOS_BLL.MsBLL.AfterMsOneCycHandler.GetDataCollection(pj, task, cyc, null),
        null
        ,
        true);
    }


    #endregion
}
