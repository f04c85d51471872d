/*
 * Drives a connected instrument to measure a queue of suggested points from the current station,
 * and also holds two settings classes. StudySuppsePointBLL treats supposeStudyPoints as a
 * first-in, first-out queue. helpStudyPoint aims at the head point using the station's
 * coordinates, a finished turn starts a single-face measurement, and the measurement callbacks
 * drop the point and call helpStudyPoint again. When the queue is empty, the instrument is paused.
 * Reconnect and heartbeat events re-enter helpStudyPoint to retry the same head point.
 * BaseSetPlatFormInfoBLL holds bindable connection settings, and CalTaskRelateSettingBLL loads,
 * prunes and saves the links between a task and the other tasks measured jointly with it.
 */
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TMOS_TsControl.Manager;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 辅助架站BLL
    /// </summary>
    public class StudySuppsePointBLL : MsgBroadcaster, ITsConnectStateListener
    {
        /// <summary>
        /// 当前测站点
        /// </summary>
        public readonly StudyPoint UsingStation;
        #region  --每个点的测量信息
        /// <summary>
        /// 每个点的测回数
        /// </summary>
        public int GetSdTimes { get; set; } = 2;
        /// <summary>
        /// 两测回水平角较差
        /// </summary>
        public int HarReadingDiff { get; set; } = 5;
        /// <summary>
        /// 两测回垂直角较差
        /// </summary>
        public int VarReadingDiff { get; set; } = 5;
        /// <summary>
        /// 两测回斜距较差
        /// </summary>
        public int SdReadingDiff { get; set; } = 5;

        #endregion
        /// <summary>
        /// 测量控制类
        /// </summary>
        public TSComunicationManager Ts { get; set; }
        /// <summary>
        /// True while a run is active. While it is true, HelpStudyPoint only queues the new point,
        /// and it starts a new run only when this is false.
        /// </summary>
        private bool isHelpingStudyPoint { get; set; } = false;
        /// <summary>
        /// Marks the start of the current run; helpStudyPoint shows the time elapsed since then in
        /// its progress text.
        /// </summary>
        private System.DateTime startHelpStudyPointTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 建议测定的点
        /// </summary>
        private List<QuariLor.ICoordinate> supposeStudyPoints { get; } = new List<QuariLor.ICoordinate>(30);
        /// <summary>
        /// 辅助架站测量时使用的反射棱镜
        /// </summary>
        private readonly GetSdParmeter<SigleFaceSdResult> HelpStudyGetSdParmeter;
        /// <summary>
        /// 用户选择的反射棱镜
        /// </summary>
        private readonly TMOSReflectorDefine UsingReflector;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="selectCss"></param>
        /// <param name="station"></param>
        /// <param name="usingReflector"></param>
        public StudySuppsePointBLL(TSComunicationManager selectCss, StudyPoint station, TMOSReflectorDefine usingReflector)
        {
            this.Ts = selectCss;
            this.UsingStation = station;
            this.UsingReflector = usingReflector;
            // Built once, after the station and reflector are set. helpStudyPoint copies the
            // current repeat count and difference limits into this object before each point, so
            // changes made to GetSdTimes or the diff properties after construction still take
            // effect.
            this.HelpStudyGetSdParmeter = this.GetHelpStudyGetSdParmeter();
        }
        /// <summary>
        /// The callbacks move the queue forward. A successful averaged reading is reported through
        /// OnGetNewStudyPointSd and the head point is removed; a non-ignorable error also removes
        /// it, except in one case. Both paths then call helpStudyPoint, which measures the next
        /// point or pauses when the queue is empty.
        /// </summary>
        private GetSdParmeter<SigleFaceSdResult> GetHelpStudyGetSdParmeter()
          => new GetSdParmeter<SigleFaceSdResult>(true)
          {
              GetSdDataCallBack = (c, avgsd) =>
              {
                  this.OnGetNewStudyPointSd?.Invoke(this, avgsd.AvgSdData);
                  // The count check keeps RemoveAt from throwing if the queue was emptied while
                  // the measurement ran, for example by StopHelpStudyPoint.
                  if (supposeStudyPoints.Count > 0)
                  {
                      supposeStudyPoints.RemoveAt(0);
                  }
                  helpStudyPoint(c);
              },
              NotIgnorableErrorCallBack = (c, er) =>
              {
                  // UnHandleAngleError leaves the head point queued, so the next helpStudyPoint
                  // call aims at the same point again; any other error code skips that point.
                  if (er.ResultCode != SdErrorCode.UnHandleAngleError)
                  {
                      if (supposeStudyPoints.Count > 0)
                      {
                          supposeStudyPoints.RemoveAt(0);
                      }
                  }
                  helpStudyPoint(c);
              },
              CheckReadingDiffParam =
              {
                  GetSdRepeatTime=this.GetSdTimes,
                  HarReadingDiff = this.HarReadingDiff,
                  VarReadingDiff = this.VarReadingDiff,
                  SdReadingDiff = this.SdReadingDiff,
              }
          };
        /// <summary>
        /// 辅助建站成功获取一个新点的散文度数
        /// </summary>
        public event Action<StudySuppsePointBLL, AvgSdData > OnGetNewStudyPointSd;
        /// <summary>
        /// 开始辅助测定测站点
        /// </summary>
        /// <param name="supposeSp"></param>
        public void HelpStudyPoint(QuariLor.ICoordinate supposeSp)
        {
            // The point is queued before the active check, so during a run it is measured after
            // the points already ahead of it.
            supposeStudyPoints.Add(supposeSp); 
            if (this.isHelpingStudyPoint) return;
            StartHelpStudyPoint(Ts);
        }
       
        /// <summary>
        /// 开始辅助测量测站点
        /// </summary>
        /// <param name="ts"></param>
        private void StartHelpStudyPoint(TSComunicationManager ts)
        {
            // Resets the elapsed-time origin and haveStop, so a later StopHelpStudyPoint call acts
            // on this run.
            startHelpStudyPointTime = DateTime.Now;
            isHelpingStudyPoint = true;
            haveStop = false;
            // Measuring begins before the heartbeat callback and the connection listener are
            // hooked; both of them later call helpStudyPoint to resume at the head point.
            helpStudyPoint(Ts);
            if( Ts is TMOSTS tst)
            {
                if (tst.CommunicationModule != null)
                {
                    tst.CommunicationModule.OnFinishTestHeartBreak = SelectCss_OnFinishTestHeartBreak;
                }
            }
            Ts.RegistConnectEventListener(this);
        }
        private System.Threading.Tasks.Task SelectCss_OnReBuildConnection(TSComunicationManager arg1, DisConnectArgs arg2)
        {
            helpStudyPoint(arg1);
            return System.Threading.Tasks.Task.CompletedTask;
           
        }

      
        /// <summary>
        /// 开始前去测量点
        /// </summary>
        public event Action<StudySuppsePointBLL, ICoordinate> OnMeasurePoint;
        /// <summary>
        /// 停止测量
        /// </summary>
        public event Action<StudySuppsePointBLL> OnStopMeasure;
        /// <summary>
        /// Every step of a run passes through here. With an empty queue it pauses the instrument.
        /// Otherwise it reports progress, refreshes the reading-difference limits, rewires three
        /// turn callbacks on ts and turns toward the head point. The point is removed only by the
        /// measurement callbacks, so a failed turn retries the same point.
        /// </summary>
        private void helpStudyPoint(TSComunicationManager ts)
        {
            if(supposeStudyPoints.Count==0)
            {
                pauseHelpStudyPoint(ts);
                return;
            }
            // Sets the progress total. A single queued point is shown as 1 of 2 rather than 1 of
            // 1, so progress does not read complete while the last point is still being measured;
            // with 4 points queued it shows 1 of 4.
            int taskCount = supposeStudyPoints.Count == 1 ? 2 : supposeStudyPoints.Count;
            risDisProcess(taskCount, 1, string.Format(FormatHelper.GetWord("Searching_for_study_points_format"), (System.DateTime.Now - startHelpStudyPointTime)));
            this.HelpStudyGetSdParmeter.CheckReadingDiffParam.GetSdRepeatTime = this.GetSdTimes;
            this.HelpStudyGetSdParmeter.CheckReadingDiffParam.HarReadingDiff = this.HarReadingDiff;
            this.HelpStudyGetSdParmeter.CheckReadingDiffParam.VarReadingDiff = this.VarReadingDiff;
            this.HelpStudyGetSdParmeter.CheckReadingDiffParam.SdReadingDiff = this.SdReadingDiff;
            // An abnormal turn and a turn timeout both call helpStudyPoint again for the same head
            // point, with no retry limit here, until the turn succeeds or the run is stopped.
            ts.DoAfterTurnPositionAbnormal = (css, er) =>
            {
                helpStudyPoint(ts);
            };
            ts.DoAfterTurningTimeOut = css =>
            {//转动超时后
                helpStudyPoint(ts);
            };
            // Only a completed turn starts the single-face measurement; its callbacks in
            // HelpStudyGetSdParmeter decide the next step.
            ts.DoAfterFinishTurning = css =>
            {
                css.GetSingleFaceSdDatas(this.UsingReflector, this.HelpStudyGetSdParmeter);
            };
            ICoordinate sp = this.supposeStudyPoints[0];
            // The horizontal aim is the azimuth in degrees from the station's N/E to the point's
            // N/E.
            double angles = AngCoordCaculater.GetAzimuth(this.UsingStation.N, this.UsingStation.E,
                    sp.N, sp.E, OutPutFormat.Degree);
            double distance = MathTool.GetDistanceBetweenTwoPoint(sp, this.UsingStation);
            // The vertical aim comes from the distance between the two points and the height
            // difference: point Z minus station Z minus STATION_HIGHT. For example, point Z 12.0,
            // station Z 10.0 and station height 1.5 give a difference of 0.5.
            double Var = AngCoordCaculater.GetVarBySdVd(distance, sp.Z + 0 - this.UsingStation.Z - this.UsingStation.STATION_HIGHT);
            // Listeners learn which point is targeted before the turn command is sent.
            OnMeasurePoint?.Invoke(this, sp);
            ts.TurnPosition(angles, Var, true);
        }

        /// <summary>
        /// 停止辅助测定测站点
        /// </summary>
        public void StopHelpStudyPoint()
        {
            // After one stop, later calls do nothing. This flag is cleared when a new run starts,
            // so that run can be stopped again.
            if (haveStop) return;
            haveStop = true;
            // When Ts is set, the pause stops the motor, masks the signal and unhooks the
            // listeners; otherwise only the progress, the queue and the flag are reset.
            if (this.Ts != null)
            {
                pauseHelpStudyPoint(Ts);
            }
            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
            // The queue is cleared after the pause, so a measurement callback still in flight
            // finds an empty queue and pauses again instead of moving on.
            this.supposeStudyPoints.Clear();
            this.isHelpingStudyPoint = false;
        }
        private bool haveStop = false;
        /// <summary>
        /// 停止辅助测量测站点
        /// </summary>
        private void pauseHelpStudyPoint(TSComunicationManager tS)
        {
            // Runs both when the queue empties and on a stop. It does not clear the queue or set
            // haveStop, so a later HelpStudyPoint call can start a fresh run.
            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
            tS.StopMeasureAndMotor();
            tS.MaskSignal();
            isHelpingStudyPoint = false;

            OnStopMeasure?.Invoke(this);
            // Removes the heartbeat callback and the connection listener that StartHelpStudyPoint
            // installed, so reconnects no longer resume measuring.
            if (Ts is TMOSTS tst)
            {
                if (tst.CommunicationModule != null)
                {
                    tst.CommunicationModule.OnFinishTestHeartBreak = null ;
                }
            }
            Ts.UnRegistConnectEventListener(this);
        }
        /// <summary>
        /// 通信模块更新监听函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="a"></param>
        private System.Threading.Tasks.Task SelectCss_OnFinishTestHeartBreak(ICommunicationModule obj, bool a)
        {
            // A heartbeat that finishes while no run is active does nothing; during a run it
            // resumes measuring the head point.
            if (!this.isHelpingStudyPoint)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
            helpStudyPoint(((ITsConnectStateListener)obj).Ts);
            return System.Threading.Tasks.Task.CompletedTask;
        }
        /// <summary>
        /// 测站点连接上后重新测量
        /// </summary>
        /// <param name="happen"></param>
        /// <returns></returns>
        public System.Threading.Tasks.Task OnConnectEvent(TsConnectEvent happen)
        {
            // Only ReLink resumes measuring, and other events are ignored; the overload with
            // DisConnectArgs behaves the same and does not read args.
            if(happen== TsConnectEvent.ReLink )
            {
                this.helpStudyPoint(Ts);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
        /// <summary>
        ///  测站点连接上后重新测量
        /// </summary>
        /// <param name="happen"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public System.Threading.Tasks.Task OnConnectEvent(TsConnectEvent happen, DisConnectArgs args)
        {
            if (happen == TsConnectEvent.ReLink)
            {
                this.helpStudyPoint(Ts);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Carries the data for one target-height update; POINT_NAME reads through StudyPoint, so
    /// StudyPoint must be set before it is read.
    /// </summary>
    public class UpdateSpTargetHeightEventArgs
    {
        public  StudyPoint StudyPoint { get; set; }
        public string POINT_NAME => StudyPoint.POINT_NAME;
        public double TargetHeight { get; set; }

        /// <summary>
        /// 将这两个值添加到被调整目标支架高的已知高程中
        /// </summary>
        public bool Update { get; set; }
        public AvgSdData AvgSdData { get; set; }  
        public StudyPoint Station { get; set; }
        public TMOSReflectorDefine ReflectorDefine { get; set; }
    }
    /// <summary>
    /// Holds bindable connection settings. Ip, UserName and PassWord raise a change notification
    /// only when the value differs, while Port, UserData, Url and CycDataUrl raise it on every set.
    /// Port starts at -1 rather than 0.
    /// </summary>
    public class BaseSetPlatFormInfoBLL : MsgBroadcaster
    {
        private string ip;
        /// <summary>
        /// IP
        /// </summary>
        public string Ip
        {
            get { return ip; }
            set
            {
                if(ip!=value)
                {
                    ip = value;
                    this.risPropertyChanged(nameof(Ip));
                }
            }
        }
        private int port = -1;
        /// <summary>
        /// Port
        /// </summary>
        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                this.risPropertyChanged(nameof(Port));
            }
        }
        private string userName;
        /// <summary>
        /// UserName
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                if(userName!=value)
                {
                    userName = value;
                    this.risPropertyChanged(nameof(UserName));
                }
            }
        }
        private string passWord;
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord
        {
            get { return passWord; }
            set
            {
                if (passWord !=value)
                {
                    passWord = value;
                    this.risPropertyChanged(nameof(PassWord));
                }
            }
        }
        private string userData;
        /// <summary>
        /// 用户标识码
        /// </summary>
        public string UserData
        {
            get { return userData; }
            set
            {
                userData = value;
                this.risPropertyChanged(nameof(UserData));
            }
        }

        private string url;
        /// <summary>
        /// Url
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value;
                this.risPropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// 周期获取数据的url
        /// </summary>
        private string cycDataUrl;

        public string CycDataUrl
        {
            get { return cycDataUrl; }
            set { cycDataUrl = value;
                this.risPropertyChanged(nameof(CycDataUrl));
            }
        }

    }
    /// <summary>
    /// 用于一测就能联测的任务设置
    /// </summary>
    public class CalTaskRelateSettingBLL : MsgBroadcaster 
    {
        /// <summary>
        /// 任务提供者
        /// </summary>

        public ITaskProvider TaskProvider { get; set; }
        /// <summary>
        /// Data access for the current project's relates. It is replaced whenever CurrentProject is
        /// set, so CurrentProject must be set before SelectedTask.
        /// </summary>
        private UniteCalTaskRelateBLL uniteCalTaskRelateBLL;
        private TMOSProject currentProject;
        /// <summary>
        /// currentProject
        /// </summary>
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set { currentProject = value;
                // value must not be null, because its DBName is read here; the new accessor
                // forwards its messages through risMsgBroadCast.
                this.uniteCalTaskRelateBLL = new UniteCalTaskRelateBLL(value.DBName)
                {
                    MsgBroadCast = this.risMsgBroadCast,
                }; 
            }
        }
        private TMOSTask selectedTask;

        public TMOSTask SelectedTask
        {
            get { return selectedTask; }
            // Rebuilds UniteCalTaskRelates in two passes. First, each stored relate whose related
            // task still exists and has a unite single-station type is kept and marked chosen; any
            // other stored relate is deleted. Second, every task of those types that has no stored
            // relate, except the selected task itself, is added with ID -1 as an unsaved entry.
            // For example, with selected A and tasks B and C, a stored relate to B is kept, C is
            // added and A is skipped.
            set { selectedTask = value;
                var taskId = value.ID;
                this.UniteCalTaskRelates.Clear();
                this.UniteCalTaskOneCycInterval = value.UniteCalTaskOneCycInterval;
                this.UniteMsStCount = value.UniteMsStCount;
                this.uniteCalTaskRelateBLL.List(t => t.TaskId == taskId, out System.Collections.Generic.List<UniteCalTaskRelate> relates);
                var tasks =TaskProvider.ProvideTasks(CurrentProject);
                foreach (var realate in relates)
                {
                    var task = tasks.FirstOrDefault(t => t.ID == realate.RelayTaskId);
                    if (task == null )
                    {
                        this.uniteCalTaskRelateBLL.Delete(realate);
                        continue;
                    } 
                    if (task.TaskType != TaskType.UniteSingleStTask && task.TaskType != TaskType.UniteSingleStDataReceiveTask)
                    {
                        this.uniteCalTaskRelateBLL.Delete(realate);
                    }
                    else
                    {
                        realate.IsChoosed = true;
                        realate.TaskName = task.TaskName;
                        this.UniteCalTaskRelates.Add(realate);
                    }
                } 
                using (var tasksEnumerator = tasks.Where(t=>t.TaskType==TaskType.UniteSingleStTask || t.TaskType== TaskType.UniteSingleStDataReceiveTask).GetEnumerator())
                {
                    while (tasksEnumerator.MoveNext())
                    {
                        var task = tasksEnumerator.Current;
                        var findResult= relates.FirstOrDefault(t => t.RelayTaskId == task.ID);
                        if (findResult != null)
                        {
                            continue;
                        }
                        else
                        {
                            if (task.ID == value.ID)
                            {
                                continue;
                            }
                            this.UniteCalTaskRelates.Add(new UniteCalTaskRelate
                            {
                                TaskId = value.ID,
                                TaskName = task.TaskName,
                                RelayTaskId = task.ID,
                                ID = -1
                            });
                        }
                    }
                }
                // Raises UniteMsStCount when fewer rounds are set than there are chosen related
                // tasks.
                this.AutoSetUniteMsTaskCount(); 
            }
        }
        private int uniteCalTaskOneCycInterval;
        /// <summary>
        /// 联测(联合平差)时，一个测回时间。
        /// </summary>
        public int UniteCalTaskOneCycInterval
        {
            get {
                return this.uniteCalTaskOneCycInterval;
            }
            set
            {
                uniteCalTaskOneCycInterval = value;
                this.risPropertyChanged(nameof(UniteCalTaskOneCycInterval));
            }
        }
        private int uniteMsStCount;
        /// <summary>
        /// 一个任务一次联测中，需要测回几次
        /// </summary>
        public int UniteMsStCount
        {
            get { return uniteMsStCount; }
            set
            {
                // Zero or negative values are ignored, but the change notification is still raised
                // so bound views read back the kept value.
                if (value>0)
                {
                    uniteMsStCount = value;
                }
                risPropertyChanged(nameof(UniteMsStCount));
            }
        }
        /// <summary>
        /// 用于一测就能联测的任务
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<UniteCalTaskRelate> UniteCalTaskRelates { get; } = new System.Collections.ObjectModel.ObservableCollection<UniteCalTaskRelate>();
        /// <summary>
        /// 更新联合测量任务配置
        /// </summary>
        public void UpdateCurrentTaskRelate()
        {
            // Saves the user's choices. An unchosen entry with a stored ID is deleted, and a
            // chosen entry with ID -1 is added. Chosen stored entries and unchosen new ones are
            // left as they are.
            foreach (var realte in this.UniteCalTaskRelates)
            {
                if (realte.IsChoosed == false && realte.ID != -1)
                {
                    this.uniteCalTaskRelateBLL.Delete(realte);
                    continue;
                }
                if (realte.IsChoosed == true && realte.ID == -1)
                {
                    this.uniteCalTaskRelateBLL.Add(realte);
                }
            }
        }
        /// <summary>
        /// 自动设置联合测量任务个数
        /// </summary>
        public void AutoSetUniteMsTaskCount()
        {
            // For example, three chosen relates with UniteMsStCount 2 raise it to 3; with
            // UniteMsStCount 5 it stays 5.
            var uniteMsTaskCount = this.UniteCalTaskRelates.Count(t => t.IsChoosed);
            if (this.UniteMsStCount < uniteMsTaskCount)
            {
                this.UniteMsStCount = uniteMsTaskCount;
            }
        }
        public void UpdateTask()
        {
            // Both values are copied into the selected task in memory; the database call writes
            // UniteMsStCount to the task row matched by ID.
            SelectedTask.UniteMsStCount = UniteMsStCount;
            SelectedTask.UniteCalTaskOneCycInterval = UniteCalTaskOneCycInterval;
            var taskId = SelectedTask.ID;
            new TMOSTaskBLL(this.CurrentProject.DBName)
                .Update(t => t.UniteMsStCount, UniteMsStCount,
                        t => t.ID == taskId);
        }

    }
}
