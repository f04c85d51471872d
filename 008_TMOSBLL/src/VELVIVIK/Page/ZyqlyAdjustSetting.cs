/*
 * Manages the alarm settings of one task. Alarm handler plug-ins are loaded from the plug-in
 * directory, and each stored task-defined argument row is paired with the handler whose AlarmType
 * matches its ArgsType. TMOSProject and TMOSTask must be set before Refresh, Add, Save or Delete;
 * each of these builds a new data-access object on the project database and forwards its errors
 * through this broadcaster. Changing the selected entry raises property-change notifications.
 */
using QuariLor;
using QuariLor.TraverseNet;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL;
using TMOS_DAL.MODEL;

namespace VELVIVIK.Page
{
    public class BaseAlarmArgs
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 警告信息
    /// </summary>
    public class AlarmArgs
    {
        /// <summary>
        /// 提示语 
        /// </summary>
        public string Name { get { return Handler.Name; } }

        /// <summary>
        /// Supplies both the displayed Name and the settings view, so it must be set before either
        /// is read.
        /// </summary>
        public IAlarmHandler Handler { get; set; }

        public TaskSelfDefineArgs TaskSelfDefineArgs { get; set; }
        public TMOSProject TMOSProject { get; set; }

        public TMOSTask TMOSTask { get; set; }

        /// <summary>
        /// Passes the stored UserData text to the handler, together with the project and task.
        /// </summary>
        public object GetSettingView()
        {
            return Handler.GetSettingView(TaskSelfDefineArgs.UserData,TMOSProject,TMOSTask);
        }
    }

    public class TaskAlarmSettingBLL: AlveTix.OtherModel.MsgBroadcaster
    {
        public TaskAlarmSettingBLL()
        {
        }

        /// <summary>
        /// Filled by Refresh with every plug-in instance found; only these handlers can be matched
        /// to stored rows.
        /// </summary>
        ObservableRangeCollection<IAlarmHandler>  alarmHandlers = new ObservableRangeCollection<IAlarmHandler>();

        public ObservableRangeCollection<IAlarmHandler> AlarmHandlers
        {
            get { return alarmHandlers; }
        }



        /// <summary>
        /// Holds one entry for each stored row whose ArgsType has a loaded handler.
        /// </summary>
        ObservableRangeCollection<AlarmArgs> alarmArgss = new ObservableRangeCollection<AlarmArgs>();

        public ObservableRangeCollection<AlarmArgs> AlarmArgss
        {
            get { return alarmArgss; }
        }

        private AlarmArgs selectedAlarmArgs;
        public IAlarmHandler SelectedAlarmHandler { get; private set; }
        public AlarmArgs SelectedAlarmArgs
        {
            get { return selectedAlarmArgs; }
            // Setting null clears the selection but leaves SelectedAlarmHandler at its previous
            // handler.
            set
            {
                selectedAlarmArgs = value;
                risPropertyChanged(nameof(SelectedAlarmArgs));

                if (value == null) return;

                SelectedAlarmHandler = value.Handler;
                risPropertyChanged(nameof(SelectedAlarmHandler));
            }
        }

        public TMOSProject TMOSProject { get; set; }
        public TMOSTask TMOSTask { get; set; }

        /// <summary>
        /// Fails without touching either list when the project or task is missing.
        /// </summary>
        public CommonExecuteResult Refresh()
        {
            if (TMOSProject == null || TMOSTask == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected")));
            }

            // Both lists are cleared first, so calling Refresh again reloads the plug-ins and
            // entries of the current task.
            AlarmHandlers.Clear();
            AlarmArgss.Clear();
            AlarmHandlers.AddRange(PlugInTool.GetInstances<IAlarmHandler>(Config.PlugInDllDir, Config.CoreDllPatterns));

            long taskId = TMOSTask.ID ;

            TaskSelfDefineArgsBLL taskSelfDefineArgsBLL = new TaskSelfDefineArgsBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };

            if (!taskSelfDefineArgsBLL.List(it => it.TaskId == taskId, out List<TaskSelfDefineArgs> list))
            {
                return new CommonExecuteResult(taskSelfDefineArgsBLL.LastException);
            }

            foreach (var arg in list)
            {
                // Rows whose ArgsType has no loaded handler are skipped here but stay in the
                // database.
                var handler = AlarmHandlers.FirstOrDefault((it) => { return it.AlarmType == arg.ArgsType; });
                if (handler != null)
                {
                    AlarmArgss.Add(new AlarmArgs() { TMOSProject = TMOSProject, TMOSTask = TMOSTask, Handler = handler, TaskSelfDefineArgs = arg });
                }
            }

            // Selects the first entry; when there is none, the previous selection is kept.
            if (AlarmArgss.Count > 0)
                SelectedAlarmArgs = AlarmArgss[0];

            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// The new row starts from the handler's current GetArgs text. It is added to the list and
        /// selected only after the insert succeeds.
        /// </summary>
        public CommonExecuteResult Add(IAlarmHandler alarmHandler)
        {
            if (alarmHandler == null)
                return new CommonExecuteResult(new Exception("必须选择预计平台"));

            AlarmArgs alarmArgs = new AlarmArgs()
            {
                Handler = alarmHandler,
                TMOSTask = TMOSTask,
                TMOSProject = TMOSProject,
                TaskSelfDefineArgs = new TaskSelfDefineArgs { TaskId = TMOSTask.ID,ArgsType= alarmHandler.AlarmType,UserData= alarmHandler.GetArgs() }
            };

            TaskSelfDefineArgsBLL taskSelfDefineArgsBLL = new TaskSelfDefineArgsBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };

            if (taskSelfDefineArgsBLL.Add(alarmArgs.TaskSelfDefineArgs))
            {
                AlarmArgss.Add(alarmArgs);
                SelectedAlarmArgs = alarmArgs;
                return CommonExecuteResult.Success;
            }
            else
            {
                return new CommonExecuteResult(taskSelfDefineArgsBLL.LastException);
            }
        }

        /// <summary>
        /// Validates through the handler, then copies the handler's current arguments into UserData
        /// before the update. That in-memory copy stays changed even if the update fails.
        /// </summary>
        public CommonExecuteResult Save(AlarmArgs alarmArgs)
        {
            if(alarmArgs==null)
                return new CommonExecuteResult(new Exception("没有选择参数"));

            CommonExecuteResult commonExecuteResult =  alarmArgs.Handler.IsArgsCorrect();

            if (!commonExecuteResult.IsSuccess)
                return commonExecuteResult;

            alarmArgs.TaskSelfDefineArgs.UserData = alarmArgs.Handler.GetArgs();

            TaskSelfDefineArgsBLL taskSelfDefineArgsBLL = new TaskSelfDefineArgsBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            if( taskSelfDefineArgsBLL.Update(alarmArgs.TaskSelfDefineArgs))
            {
                return CommonExecuteResult.Success;
            }
            else
            {
                return new CommonExecuteResult(taskSelfDefineArgsBLL.LastException);
            }
        }

        /// <summary>
        /// The entry is removed from the list whether or not the database delete succeeds, since
        /// its result is not checked.
        /// </summary>
        public void Delete(AlarmArgs alarmArgs)
        {
            if (alarmArgs == null) return;
            TaskSelfDefineArgsBLL taskSelfDefineArgsBLL = new TaskSelfDefineArgsBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            taskSelfDefineArgsBLL.Delete(alarmArgs.TaskSelfDefineArgs);
            AlarmArgss.Remove(alarmArgs);
        }
    }
}
