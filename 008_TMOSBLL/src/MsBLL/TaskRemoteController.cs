/*
 * Polls a plug-in task control platform, chosen by name in SetPlatInfo, on a 5 s timer while the
 * assigned SingleStStateManager is open. On each tick it queries the platform for a CH once
 * AccessInterval ms have passed: a positive value inserts a time task into the manager, and a
 * negative one completes the task. Every 30 s it uploads status in the background. The timer
 * starts when the manager reports ready and is disposed when the manager closes, so SetPlatInfo
 * and the manager assignment must come before Start.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 动态的任务控制器
    /// </summary>
    [Description("动态的任务控制器")]
    public class TaskRemoteController : ITaskRemoteController
    {
        /// <summary>
        /// Starts as an empty instance so UsingPlatformName and AccessInterval can be read before
        /// SetPlatInfo is called.
        /// </summary>
        private TaskControlPlatformInfo taskControlPlatformInfo { get; set; } = new TaskControlPlatformInfo();

        public TaskRemoteController()
        {
            // The 5000 ms tick is not started here; it starts only when the manager raises
            // OnReadySuccess.
            Timer = new Timer(5000);
            Timer.Elapsed += Timer_Elapsed;
        }
        /// <summary>
        /// Both stamps begin at construction time, so the first query waits AccessInterval ms and
        /// the first upload waits 30 s.
        /// </summary>
        DateTime lastGetInfoTime = DateTime.Now;
        DateTime lastUpLoadStateTime = DateTime.Now;

        /// <summary>
        /// Shared failure result returned whenever no platform has been selected.
        /// </summary>
        private readonly TSExecuteResult<(int Ch, string errMsg)> defaultRes = new TSExecuteResult<(int Ch, string errMsg)>(
                 new Exception(FormatHelper.GetWord("The_task_remote_controller_has_not_been_initialized_set_up_the_task_remote_controller")));

        /// <summary>
        /// The timer is stopped across the awaits so ticks can't overlap, and it is restarted at
        /// the end only while the manager is open.
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (SingleStStateManager.IsClosed) return;
            Timer.Stop();
            // Elapsed time is taken before the query resets lastGetInfoTime.
            var minSec = (DateTime.Now - lastGetInfoTime).TotalMilliseconds;
            if (minSec > taskControlPlatformInfo.AccessInterval && !SingleStStateManager.IsClosed)
            {
                await GetMeasureInfoAsync();
            }
            // Status is uploaded only when more than 30 s passed since the last upload.
            if ((DateTime.Now - lastUpLoadStateTime).TotalMilliseconds > 30000 && !SingleStStateManager.IsClosed)
            {
                lastUpLoadStateTime = DateTime.Now;
                UpLoadState(UIMeasureMessage.NormalTimeTaskMsg, this.SingleStStateManager);
            }

            if (!SingleStStateManager.IsClosed)
            {
                Timer.Start();
            }
        }

        private Timer Timer { get; set; }
        private SingleStStateManager singleStStateManager;
        /// <summary>
        /// The setter assigns OnReadySuccess, replacing any earlier handler, and adds an OnClosing
        /// handler, tying the timer's life to the manager.
        /// </summary>
        public SingleStStateManager SingleStStateManager
        {
            get => singleStStateManager; set
            {
                singleStStateManager = value;
                value.OnReadySuccess = sender =>
                {
                    Timer.Start();
                };
                value.OnClosing += Value_OnClosing;
            }
        }

        /// <summary>
        /// Stops and disposes the timer and clears the reference when the manager closes.
        /// </summary>
        private void Value_OnClosing(SingleStStateManager obj)
        {
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Dispose();
                Timer = null;
            }
        }

        public string UsingPlatformName
        {
            get { return taskControlPlatformInfo != null ? taskControlPlatformInfo.PlatformName : string.Empty; }
        }

        private ISingleStTaskControlPlatform TaskControlPlatform { get; set; }

        /// <summary>
        /// Stores the info even when the lookup fails. It loads all platform plug-ins and takes the
        /// first whose PlatformName matches, then passes it the info.
        /// </summary>
        public CommonExecuteResult SetPlatInfo(TaskControlPlatformInfo taskControlPlatformInfo)
        {
            this.taskControlPlatformInfo = taskControlPlatformInfo;
            CommonExecuteResult ceResult = new CommonExecuteResult() { InnerException = new Exception(FormatHelper.GetWord("Upload_platform_DLL_lost")) };
            var tasks = GetTaskControlPlatforms();
            if (!tasks.Exists(p => p.PlatformName == taskControlPlatformInfo.PlatformName))
            {
                ceResult.InnerException = new Exception(FormatHelper.GetWord("Task_remote_controller_DLL_lost_format", taskControlPlatformInfo.PlatformName));
                return ceResult;
            }
            TaskControlPlatform = tasks.Find(p => p.PlatformName == taskControlPlatformInfo.PlatformName) as ISingleStTaskControlPlatform;
            TaskControlPlatform.SetPlatformInfo(taskControlPlatformInfo);
            ceResult.IsSuccess = true;
            return ceResult;
        }

        public Action<string> OnMsgBroadCast { get; set; }

        /// <summary>
        /// 获取整体测量信息,ch大于0代表继续 等于0代表正常停测，小于0代表碰到异常信息
        /// </summary>
        /// <returns></returns>
        public async Task<TSExecuteResult<(int Ch, string errMsg)>> GetMeasureInfoAsync()
        {
            // The query time is stamped before anything else, even when no platform is set, which
            // resets the timer's interval check.
            lastGetInfoTime = DateTime.Now;
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Task_Controller_Query_Server"));
            if (TaskControlPlatform == null)
            {
                return defaultRes;
            }
            var res = await TaskControlPlatform.GetMeasureChAsync();
            // Failures and cancellations are broadcast, and the raw result is returned to the
            // caller.
            if (!res.IsSuccess || res.IsOutterCancel)
            {
                OnMsgBroadCast?.Invoke(res.ErrorMessage);
                return res;
            }

            var (ch, msg) = res.Content;
            if (ch == 0)
            {
                return res;
            }
            else if (ch > 0)
            {
              // A positive CH is passed as the payload of EVENT_INSERT_TIME_TASK.
              await  SingleStStateManager.Handle(TsControlor.BLL.DeformationMonitoring.MonitorEvent.EVENT_INSERT_TIME_TASK, ch);
                return res;
            }
            else if (ch < 0)
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("MeasureStop"));
                // A negative CH ends the task, passing the platform's message to
                // EVENT_TASK_COMPLETE.
                await SingleStStateManager.Handle(TsControlor.BLL.DeformationMonitoring.MonitorEvent.EVENT_TASK_COMPLETE, msg);
                return res;
            }
            return res;
        }

        /// <summary>
        /// Skipped when no platform is set or uploading is disabled. The upload runs on the thread
        /// pool without being awaited, and only failures are reported.
        /// </summary>
        public void UpLoadState(UIMeasureMessage message, SingleStStateManager sender)
        {
            if (TaskControlPlatform == null) return;
            if (!TaskControlPlatform.IsEnableUpLoadState) return;
            Task.Run(() =>
           {
               var statusJson = TaskControlPlatform.GetStatusJson(message, sender);
               var result = TaskControlPlatform.UpLoadStatus(statusJson);
               if (!result.IsSuccess)
               {
                   OnMsgBroadCast?.Invoke(result.ErrorMessage);
               }
           });
        }

        /// <summary>
        /// Requires a platform and an open manager. Message forwarding and MsOperator are wired
        /// before the platform's own Start runs.
        /// </summary>
        public CommonExecuteResult Start()
        {
            var mo = SingleStStateManager;
            if (TaskControlPlatform == null || mo == null || mo.IsClosed)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NoUploadControllerSet")));
            }

            TaskControlPlatform.OnMsgBroadCast = msg =>
            {
                OnMsgBroadCast?.Invoke(msg);
            };
            TaskControlPlatform.MsOperator = SingleStStateManager;
            return TaskControlPlatform.Start();
        }

        /// <summary>
        /// Disposes only the platform; the timer is disposed when the manager closes.
        /// </summary>
        public void Dispose()
        {
            if (TaskControlPlatform != null)
            {
                TaskControlPlatform.Dispose();
                TaskControlPlatform = null;
            }
        }

        /// <summary>
        /// Returns instances of every ITaskControlPlatform that PlugInTool finds in
        /// Config.PlugInDllDir matching Config.CoreDllPatterns.
        /// </summary>
        private List<ITaskControlPlatform> GetTaskControlPlatforms()
        {
            return PlugInTool.GetInstances<ITaskControlPlatform>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }





    }
}
