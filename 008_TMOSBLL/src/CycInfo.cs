/*
 * Business-logic classes built on TMOSDbManager for three tables: per-cycle station records, date
 * plans with their TimeTask child rows, and protect-cover connection settings. Each class
 * overrides List so that, after a successful base query, null string properties are replaced with
 * empty strings. DateTaskBLL keeps a DateTask and its TimeTask rows in step by matching
 * DateTaskName to DateTimeName. Reads append the matching TimeTasks to the plan, updates delete
 * and re-add them, and deletes remove both. Methods that catch exceptions store them in
 * LastException and return false instead of throwing.
 */
using QuariLor.TraverseNet;

using System;
using System.Collections.Generic;
using System.Linq;

using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControl.Model;

namespace TMOS_BLL
{
    /// <summary>
    /// Cycle records are identified by the combination of TaskId, CYC and PointId.
    /// </summary>
    public class CycInfoBLL : TMOSDbManager<CycInfo>
    {
        /// <summary>
        /// 获取点位信息，若点位信息不存在则创建
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetCYC"></param>
        /// <param name="StationIds"></param>
        /// <returns></returns>
        public List<CycInfo> ListEventIfNoExist(long taskId, int targetCYC, IEnumerable<long> StationIds)
        {
            // The result has one entry per id in StationIds, in the same order, with duplicates
            // repeated. Entries built here are only returned and are not written to the database.
            List<CycInfo> list = new List<CycInfo>();
            // The point lookup helper is built on the same Db, so both queries use the same
            // database.
            StudyPointBLL pointBLL = new StudyPointBLL(Db);
   foreach(long Id in StationIds)
            {
                // A record that already exists for this task, cycle and point is returned exactly
                // as stored.
                if (GetModel(c => c.TaskId == taskId && c.CYC == targetCYC && c.PointId == Id, out CycInfo info))
                {
                    list.Add(info);
                }
                else 
                {
                    // With no stored record, a placeholder takes the StudyPoint's name, N/E/Z
                    // coordinates and station height. targetCYC is not copied into it.
                    if (pointBLL.GetModel(c => c.ID == Id,out StudyPoint studyPoint))
                    {
                        list.Add(new CycInfo() 
                        {
                             STATION_NAME=studyPoint.POINT_NAME,
                             N=studyPoint.N,
                             E=studyPoint.E,
                             Z=studyPoint.Z,
                             InstrumentType=InstrumentType.Unknown,
                             STATION_HIGHT=studyPoint.STATION_HIGHT,
                             PointId=Id,
                             TaskId=taskId
                        });
                    }
                    else 
                    {
                        // When the point itself is also missing, the id becomes the name and all
                        // coordinates are zero. For example, id 17 gives STATION_NAME "17" at (0,
                        // 0, 0).
                        list.Add(new CycInfo()
                        {
                            STATION_NAME = Id.ToString(),
                            N = 0,
                            E = 0,
                            Z = 0,
                            TaskId = taskId,

                            InstrumentType = InstrumentType.Unknown,
                            STATION_HIGHT = 0,
                            PointId = Id
                        });
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Every row matching where receives the values of model. The method returns true only when
        /// at least one row changed. A failure is kept in LastException and returns false.
        /// </summary>
        public bool Update(CycInfo model,System.Linq.Expressions.Expression<Func<CycInfo, bool>> where)
        {
            try
            {
                return fsql.Update<CycInfo>().SetSource(model).Where(where).ExecuteAffrows() > 0;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 查找指定任务中所有天数不重复的数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        public bool SelectDistinctDay(long taskId,out List<System.DateTime> days)
        {
            // days is created before the try block, so callers get an empty, non-null list even
            // when the query throws.
            days = new List<DateTime>();
            try
            {
                // The SQL DATE() function strips the time of day before DISTINCT is applied. For
                // example, three records at 08:00, 12:00 and 17:00 on the same day yield a single
                // row.
                var dt = fsql.Ado.ExecuteDataTable($"select DISTINCT(DATE(Time)) from {base.AsTable(TableName)} where TaskId={taskId}");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Values that do not parse as a date are skipped. The method still returns
                    // true, with fewer days in the list.
                    if (DateTime.TryParse(dt.Rows[i][0].ToString(), out DateTime day))
                    {
                        days.Add(day);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }
        #region 构造函数
        /// <summary>
        /// Passes the database name and account straight to TMOSDbManager.
        /// </summary>
        public CycInfoBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CycInfoBLL(string db) : base(db)
        {
        }
        #endregion
        #region 重写List，避免实体类数据为NULL
        /// <summary>
        /// Only these six string properties are normalized. Other nullable members are left as
        /// loaded.
        /// </summary>
        private void SetPropertiesNotNull(List<CycInfo> list)
        {
            foreach (var item in list)
            {
                item.BACKSIGNT_NAME = item.BACKSIGNT_NAME ?? string.Empty;
                item.STATION_NAME = item.STATION_NAME ?? string.Empty;
                item.Remark = item.Remark ?? string.Empty;
                item.TsName = item.TsName ?? string.Empty;
                item.ResectionRecordId = item.ResectionRecordId ?? string.Empty;
                item.InstrumentId = item.InstrumentId ?? string.Empty;
            }
        }
        /// <summary>
        /// Normalization runs only when the base query succeeds. On false, list is returned exactly
        /// as the base class produced it.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<Func<CycInfo, bool>> wherelumbda, out List<CycInfo> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list); return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 
    }
    /// <summary>
    /// Plans are linked to their TimeTask rows by name, not by ID.
    /// </summary>
    public class DateTaskBLL : TMOSDbManager<DateTask>
    {
        /// <summary>
        /// The plan is found by name, and its TimeTasks are appended to its existing TimeTasks
        /// collection. If the TimeTask query fails, the method still returns true with the plan
        /// alone.
        /// </summary>
        public bool GetModel(string Name, out DateTask dt)
        {
            // The helper shares this instance's Db and MsgBroadCast.
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };
            try
            {
                if (base.GetModel(d => d.DateTimeName == Name, out dt))
                {
                    if (timeTaskBLL.List(t => t.DateTaskName == Name, out List<TimeTask> times))
                    {
                        dt.TimeTasks.AddRange(times);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                dt = null;
                LastException = ex;
                return false;
            }
           
        }
        /// <summary>
        /// 获取时间计划记录及其任务计划记录
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool GetModel(long Id, out DateTask dt)
        {
            // Works like the name-based overload, but the plan is located by ID first.
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };

            try
            {
                if (base.GetModel(d => d.ID == Id, out dt))
                {
                    // The name is copied into a local because C# lambdas cannot capture the out
                    // parameter dt.
                    string dtName = dt.DateTimeName;
                    if (timeTaskBLL.List(t => t.DateTaskName == dtName, out List<TimeTask> times))
                    {
                        dt.TimeTasks.AddRange(times);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                dt = null;
                LastException = ex;
                return false;
            }
           
        }

        /// <summary>
        /// The plan is inserted before its TimeTasks. The results of the individual Add calls are
        /// not checked, so true means only that no exception was thrown.
        /// </summary>
        public override bool Add(DateTask model)
        {
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };

            try
            {
                base.Add(model);
                foreach (TimeTask time in model.TimeTasks)
                {
                    timeTaskBLL.Add(time);
                }
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// The filter ID &gt; 0 is used to select every plan.
        /// </summary>
        public bool ListALL(out List<DateTask> dtList)
        {
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };

            try
            {
                // This calls the overriding List, so every DateTimeName is already non-null before
                // it is used in the TimeTask filter below.
                if (List(t=>t.ID>0,out dtList))
                {
                  foreach (var dt in dtList)
                  {
                        if (timeTaskBLL.List(t => t.DateTaskName == dt.DateTimeName, out List<TimeTask> times))
                        {
                            dt.TimeTasks.AddRange(times);
                        }
                  }
                  return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LastException = ex;
                // After an exception the caller gets an empty list rather than a partial one.
                dtList = new List<DateTask>();
                return false;
            }
        }
        /// <summary>
        /// 更新一条任务计划及其TimeTask记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateDetail(DateTask model)
        {
            // Steps run in order: update the plan, delete its child rows, then insert the current
            // TimeTasks.
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };

            try
            {
                //更新任务计划细节
                base.Update(model);
                //同时删除早上中午下午三个计划记录
                timeTaskBLL.Delete(m => m.DateTaskName == model.DateTimeName);
                //添加早上中午下午三个计划记录
                foreach (TimeTask time in model.TimeTasks)
                {
                    // The rows were deleted by model.DateTimeName just above, so re-adding them
                    // replaces the children instead of duplicating them.
                    timeTaskBLL.Add(time);
                }
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 删除任务计划表和指定名称的三个任务计划记录
        /// </summary>
        /// <param name="DateTaskName"></param>
        /// <returns></returns>
        public bool Delete(string DateTaskName)
        {
            // The plan rows and the TimeTask rows are both removed by the same name. Ids are not
            // used.
            TimeTaskBLL timeTaskBLL = new TimeTaskBLL(Db) { MsgBroadCast = MsgBroadCast };

            try
            {
                //删除任务计划表中指定的计划记录
                base.Delete(t => t.DateTimeName == DateTaskName);
                //同时删除早上中午下午三个计划记录
                timeTaskBLL.Delete(t => t.DateTaskName == DateTaskName);
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        #region 构造函数
        /// <summary>
        /// Passes the database name and account straight to TMOSDbManager.
        /// </summary>
        public DateTaskBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public DateTaskBLL(string db) : base(db)
        {
        }
        #endregion
        #region 重写List，避免实体类数据为NULL
        /// <summary>
        /// Only the name and remark are normalized.
        /// </summary>
        private void SetPropertiesNotNull(List<DateTask> list)
        {
            foreach (var item in list)
            {
                item.DateTimeName = item.DateTimeName ?? string.Empty;
                item.REMARK = item.REMARK ?? string.Empty;
            }
        }
        /// <summary>
        /// Same pattern as in CycInfoBLL: base query first, then null strings become empty.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<Func<DateTask, bool>> wherelumbda, out List<DateTask> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list); return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
    /// <summary>
    /// Adds nothing beyond the null-string normalization of its List results.
    /// </summary>
    public class TMOSProtectCoverConnArgsBLL : TMOSDbManager<TMOSProtectCoverConnArgs>
    {
        public TMOSProtectCoverConnArgsBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSProtectCoverConnArgsBLL(string db) : base(db)
        {
        }
        #region 重写List，避免实体类数据为NULL
        /// <summary>
        /// The nine connection-setting strings, which cover serial, IP and Bluetooth settings,
        /// become empty when null.
        /// </summary>
        private void SetPropertiesNotNull(List<TMOSProtectCoverConnArgs> list)
        {
            foreach (var item in list)
            {
                item.UserData = item.UserData ?? string.Empty;
                item.ProtectCoverName = item.ProtectCoverName ?? string.Empty;
                item.Protocol = item.Protocol ?? string.Empty;
                item.Name = item.Name ?? string.Empty;
                item.COM = item.COM ?? string.Empty;
                item.LocalIP = item.LocalIP ?? string.Empty;
                item.RemoteIP = item.RemoteIP ?? string.Empty;
                item.BluetoothDeviceName = item.BluetoothDeviceName ?? string.Empty;
                item.BluetoothAddress = item.BluetoothAddress ?? string.Empty;
            }
        }
        /// <summary>
        /// On success, every returned item has non-null connection strings. On failure, list is
        /// returned untouched.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<Func<TMOSProtectCoverConnArgs, bool>> wherelumbda, out List<TMOSProtectCoverConnArgs> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list); return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 
    }
}
