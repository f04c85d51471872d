/*
 * Keeps a database record of a station task's progress so measuring can be recovered after the
 * program stops abnormally. BeginRecorde replaces the task and station state row and subscribes to
 * the auto manager's measure messages. From then on, each message updates that row or the buffers
 * of original data and error points. The row for the point being measured is written at once,
 * while buffer inserts, deletes and resets are queued on one chain of background tasks.
 */
using QuariLor;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 异常状态恢复管理类(如程序异常关闭，会通过都缓存数据恢复)
    /// </summary>
    public class TaskStateRecorder : ITaskStateRecorder
    {
        /// <summary>
        /// The single row for this task and station; it is changed in place and written back on
        /// each update.
        /// </summary>
        StationTaskState StationTask;
        StationTaskStateBLL stationTaskStateBLL;
        OriginalDataBuffBLL originalDataBuffBLL;
        ErrorPointBuffBLL errorPointBuffBLL;
        SingleStAutoManager manager;
        // Background buffer writes are chained on this task so they run in the order raised.
        Task bufferWrites = Task.FromResult(0);
        public TaskStateRecorder()
        {
        }
        /// <summary>
        /// Must run before any message arrives, because the handler uses the objects created here.
        /// Any earlier row for the same task and station is deleted first, so only one row exists,
        /// holding the team size and the measure method.
        /// </summary>
        public void BeginRecorde(SingleStAutoManager singleStAutoManager)
        {
            manager = singleStAutoManager;

            stationTaskStateBLL = new StationTaskStateBLL(singleStAutoManager.CurrentProject.DBName);
            originalDataBuffBLL = new OriginalDataBuffBLL(singleStAutoManager.CurrentProject.DBName);
            errorPointBuffBLL = new ErrorPointBuffBLL(singleStAutoManager.CurrentProject.DBName);

            long taskId = manager.Task.ID;
            long stId = manager.GetStation().ID;
            stationTaskStateBLL.Delete(s => s.TaskId == taskId && s.StationId == stId);
            StationTask = new StationTaskState()
            {
                TaskId = manager.Task.ID,
                TeamId = manager.Task.TeamId,
                StationId = manager.GetStation().ID,
                UsedMsMethod = manager.Task.MeasureMethod,
                TeamSize = manager.GetMsListCount()
            };
            stationTaskStateBLL.Add(StationTask);

            singleStAutoManager.OnMeasureMessageChangeEvent += SingleStAutoManager_MeasureMessageChangeEvent;
        }



        /// <summary>
        /// Sender is cast to SingleStAutoManager, so the event has to come from that type.
        /// </summary>
        private void SingleStAutoManager_MeasureMessageChangeEvent(TsControlor.BLL.DeformationMonitoring.BaseSingleStManager Sender, (UIMeasureMessage, string) MeasureMessage)
        {
            SingleStAutoManager dplor = (SingleStAutoManager)Sender;

            switch (MeasureMessage.Item1)
            {
                case UIMeasureMessage.OnePointMsing:
                    OriginalData orgl = dplor.GetMeasuringPoint();

                    StationTask.CurrentPointId = orgl.PointId;
                    // IsLeftSide is true only for the Normal face.
                    StationTask.IsLeftSide = orgl.Face == TsControlor.CMD.TMC_FACE.Normal;
                    StationTask.CYC = orgl.CYC;
                    StationTask.CH = orgl.CH;
                    stationTaskStateBLL.Update(StationTask);
                    break;
                case UIMeasureMessage.OnePointMsFinish:
                    OriginalData orgld = dplor.GetLastestOrglData();
                    if (orgld != null)
                    {
                        // The clone is stored on a worker thread so the measure loop is not held
                        // up. It is chained so a later delete for the same point runs after it.
                        bufferWrites = bufferWrites.ContinueWith(_ =>
                        {
                            // orgld is captured when the message arrives, and the clone is made
                            // from that object when the queued write runs.
                            originalDataBuffBLL.Add(CloneTool.Clone<OriginalDataBuff>(orgld));
                        });
                    }
                    
                    break;
                case UIMeasureMessage.OneCycFinish:
                case UIMeasureMessage.CycMeasureOverTime:
                case UIMeasureMessage.OneCycFail:
                case UIMeasureMessage.OneChFinish:
                case UIMeasureMessage.AbandonCurrentCyc:
                    // Any end, failure, timeout or abandonment of a cycle, or the end of a chain,
                    // clears the recovery point and both buffers.
                    ReSetStationTaskRecord();
                    break;
                case UIMeasureMessage.ErrorPointAdd:
                    ErrorPoint errorPoint = dplor.GetLastErrorPoint();
                    if (errorPoint != null)
                    {
                        bufferWrites = bufferWrites.ContinueWith(_ =>
                        {
                            errorPointBuffBLL.Add(CloneTool.Clone<ErrorPointBuff>(errorPoint));
                            // Once a point is recorded as an error, its original data for the same
                            // task and station is dropped from the buffer.
                            originalDataBuffBLL.Delete(p => p.PointId == errorPoint.PointId&&p.TaskId==errorPoint.TaskId&&p.StationId==errorPoint.StationId);
                        });
                    }   
                    break;
            }
        }
        /// <summary>
        /// CurrentPointId is set to -1 at once; the database update and deletes wait their turn on
        /// the chain.
        /// </summary>
        void ReSetStationTaskRecord()
        {
            StationTask.CurrentPointId = -1;
            // ContinueWith without options also runs after an earlier write has failed, so one
            // failure does not block the writes queued after it.
            bufferWrites = bufferWrites.ContinueWith(_ =>
            {
                stationTaskStateBLL.Update(StationTask);
                originalDataBuffBLL.Delete(s => s.TaskId == StationTask.TaskId && s.StationId == StationTask.StationId);
                errorPointBuffBLL.Delete(s => s.TaskId == StationTask.TaskId && s.StationId == StationTask.StationId);
            });
        }
    }


}
