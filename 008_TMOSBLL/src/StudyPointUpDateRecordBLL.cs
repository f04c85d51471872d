/*
 * Keeps a per-task history of coordinate updates for study points and keeps the live Csp
 * coordinates in step with it. A task's history starts with cycle 0 baseline rows, seeded on first
 * use. Add writes a record at a cycle, removes later history and later CpCyc rows, then copies the
 * new N, E, Z and target height onto the Csp row. ListALLSp and ListAllSpPrevious return every Csp
 * with its coordinates replaced by those in force for a cycle, seeding missing baselines as they
 * go. ReCover rolls the Csp rows and the history back to the state before a given cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet;


namespace TMOS_BLL
{
    public class StudyPointUpDateRecordBLL : TMOSDbManager<StudyPointUpDateRecord>
    {
		public StudyPointUpDateRecordBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public StudyPointUpDateRecordBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<StudyPointUpDateRecord> list)
        {

            foreach (var stationTaskState in list)
            {
                
            }
        }
        public override bool List(System.Linq.Expressions.Expression<Func<StudyPointUpDateRecord, bool>> wherelumbda, out List<StudyPointUpDateRecord> list)
        {
            var ret = base.List(wherelumbda, out list);
            if (ret)
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 插入后，删除大于此周期的所有更新纪录
        /// </summary>
        /// <param name="upinfo"></param>
        /// <returns></returns>
        [Description("插入后，删除大于此周期的所有更新纪录")]
        public bool Add(StudyPointUpdateInfo upinfo)
        {
            //确定是否初始化了的更新记录
            List<StudyPointUpDateRecord> models = null;
            // Seeds cycle 0 rows for the task if it has none, so an earlier record for the point
            // can be found below. A failed check or insert stops the add before anything is
            // deleted.
            if (!AddDefault(upinfo.TaskId,out models))
            { 
                return false;
            }

            var cyc = upinfo.UpdateAtCyc;
            var taskId = upinfo.TaskId;

            // Later cycles are dropped for every point of the task, and this point's own row at
            // the same cycle is replaced. Example: cyc 5 with rows at 0, 3, 5 and 7 for this point
            // removes 7 (and any other point's rows above 5) and 5, leaving 0 and 3.
            Delete(t => t.UpdateAtCyc > cyc && t.TaskId == taskId);
            Delete(t => t.UpdateAtCyc >= cyc && t.TaskId == taskId && t.PointId == upinfo.PointId);
            //删除工程周期信息
            CpCycBLL cpCycBLL = new CpCycBLL(this.Db);
            // CpCyc rows after cyc are removed for the task, which matches the trimmed history.
            cpCycBLL.Delete(t => t.TaskId == taskId && t.CYC> cyc);

            
            var newModel = new StudyPointUpDateRecord()
            {
                UpdateAtCyc = cyc,
                PointId = upinfo.PointId,
                NewN = upinfo.NewN,
                NewE = upinfo.NewE,
                NewZ = upinfo.NewZ,
                NewTargetHight = upinfo.NewTargetHeight,
                TaskId = taskId,
                IsAutoUpdate = upinfo.IsAutoUpdate,
            };
            StudyPointUpDateRecord previous;
            // Old values come from the row GetFristDesc returns, keyed on UpdateAtCyc, among this
            // point's rows before cyc; in the example above that is the row at 3. When there is no
            // such row, as when cyc is 0, Old is set equal to New.
            if(GetFristDesc<int>(t => t.UpdateAtCyc, t => t.PointId == upinfo.PointId && t.TaskId == taskId && t.UpdateAtCyc<cyc,out previous))
            {
                newModel.OldN = previous.NewN;
                newModel.OldE = previous.NewE;
                newModel.OldZ = previous.NewZ;
                newModel.OldTargetHight = previous.NewTargetHight;
            }
            else
            {
                newModel.OldN = upinfo.NewN;
                newModel.OldE = upinfo.NewE;
                newModel.OldZ = upinfo.NewZ;
                newModel.OldTargetHight = upinfo.NewTargetHeight;

            }
            
            // The history row is written before the Csp row. If the Csp lookup or update then
            // fails, the new record stays stored and false is returned with the Csp manager's
            // exception copied to LastException.
            if(!Add(newModel))
            {
                return false;
            }
            TMOSDbManager<Csp> sbmanager = new TMOSDbManager<Csp>(Db);
            Csp spOld;
            if(!sbmanager.GetModel(t => t.ID == upinfo.PointId, out spOld))
            {
                LastException = sbmanager.LastException;

                return false;
            }
            spOld.N = upinfo.NewN;
            spOld.E = upinfo.NewE;
            spOld.Z = upinfo.NewZ;
            spOld.TargetHeight = upinfo.NewTargetHeight;
            if (!sbmanager.Update(spOld))
            {
                LastException = sbmanager.LastException;

                return false;
            }
            return true;

        }



        
        /// <summary>
        /// 如果是控制点，第N周期使用的控制点坐标，那么应该是用第N周期的NewNEZ，因为自动更新时，第N周期先更新的控制点坐标再平差的
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cyc"></param>
        /// <param name="studyPoints"></param>
        /// <returns></returns>
        [Description("如果是控制点，第N周期使用的控制点坐标，那么应该是用第N周期的NewNEZ，因为自动更新时，第N周期先更新的控制点坐标再平差的")]
        public bool ListALLSp(long taskId,int cyc, out List<Csp> studyPoints)
        {
            // Loads every Csp row for listALLSp. On failure the caller gets an empty list, and the
            // manager's exception is copied to LastException.
            TMOSDbManager<Csp> sbmanager = new TMOSDbManager<Csp>(Db);
            List<Csp> sList;
            if(!sbmanager.ListAll(out sList))
            {
                LastException = sbmanager.LastException;

                studyPoints = new List<Csp>();
                return false;
            }
            return this.listALLSp(taskId, cyc, sList,out studyPoints);
        }

        /// <summary>
        /// Changes the passed Csp objects in place and adds those same instances to studyPoints, in
        /// the order of sps. It stops at the first point whose lookup reports failure and returns
        /// false, with studyPoints holding only the points handled so far.
        /// </summary>
        private bool listALLSp(long taskId, int cyc,List<Csp> sps, out List<Csp> studyPoints)
        {
            studyPoints = new List<Csp>(sps.Count);


            foreach (var item in sps)
            {

                var sp = item;

                // Non-control points always take the coordinates of a record from before cyc,
                // never those of cycle cyc itself.
                if (!sp.IsControlPoint)
                {
                    if(!this.GetPreviousUpdateRecord(sp, taskId, cyc))
                    {
                        return false;
                    }
                }
                else
                {

                    StudyPointUpDateRecord currentModel;
                    // A control point with a record at this very cycle uses that cycle's
                    // New values; with no record at all it falls back to the earlier
                    // cycle.
                    if (GetModel(t => t.PointId == sp.ID && t.TaskId == taskId && t.UpdateAtCyc == cyc, out currentModel))
                    {
                        sp.N = currentModel.NewN;
                        sp.E = currentModel.NewE;
                        sp.Z = currentModel.NewZ;
                        sp.TargetHeight = currentModel.NewTargetHight;
                    }
                    else
                    {
                        if (!this.GetPreviousUpdateRecord(sp, taskId, cyc))
                        {
                            return false;
                        }
                    }
                }
                studyPoints.Add(sp);
            }

            return true;
        }

        /// <summary>
        /// 获取本小于本周期最后一条更新纪录
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cyc"></param>
        /// <returns></returns>
        [Description("获取本小于本周期最后一条更新纪录")]
        public bool ListAllSpPrevious(long taskId,int cyc, out List<IAdjIniPoint> studyPoints)
        {
            // Every point is handled the same way here, control points included, so a control
            // point's own record at cyc is not used, unlike in ListALLSp.
            studyPoints = new List<IAdjIniPoint>();

            TMOSDbManager<Csp> sbmanager = new TMOSDbManager<Csp>(Db);
            List<Csp> sList;
            if (!sbmanager.ListAll(out sList))
            {
                LastException = sbmanager.LastException;

                return false;
            }
            foreach (var item in sList)
            {
                var sp = item;
                if(!this.GetPreviousUpdateRecord(sp, taskId, cyc))
                {
                    return false;
                }
                studyPoints.Add(sp);

            }
            return true;

           

        }


        /// <summary>
        /// Overwrites p with the newest record before cyc, or the cycle 0 baseline. With none, it seeds a cycle 0 row from
        /// p's current values and still reports success, leaving p unchanged.
        /// </summary>
        private bool GetPreviousUpdateRecord(Csp p, long taskId, int cyc)
        {
            StudyPointUpDateRecord previousone;
            // The UpdateAtCyc == 0 term keeps the baseline reachable when cyc is 0 or negative.
            // Example: rows at 0, 2 and 4 with cyc 4 match 0 and 2; with cyc 0 they match only 0.
            if (GetFristDesc<int>(t => t.UpdateAtCyc, t => (t.PointId == p.ID) && t.TaskId == taskId && (t.UpdateAtCyc < cyc || t.UpdateAtCyc == 0), out previousone))
            {
                p.N = previousone.NewN;
                p.E = previousone.NewE;
                p.Z = previousone.NewZ;
                p.TargetHeight = previousone.NewTargetHight;
            }
            else
            {
                this.AddDefault(taskId, p);
                return true;
            }
            return true;
           
        }
        /// <summary>
        /// Seeds one cycle 0 row for a single point. It copies the point's current N, E, Z and
        /// target height into both Old and New and also stores its POINT_NAME.
        /// </summary>
        private bool AddDefault(long taskId, Csp s)
        {
            var stationTaskState = new StudyPointUpDateRecord()
            {
                POINT_NAME = s.POINT_NAME,
                OldN = s.N,
                OldE = s.E,
                OldZ = s.Z,
                OldTargetHight = s.TargetHeight,
                NewN = s.N,
                NewE = s.E,
                NewZ = s.Z,
                NewTargetHight = s.TargetHeight,
                PointId = s.ID,
                TaskId = taskId,
                UpdateAtCyc = 0,
                IsAutoUpdate =true,
            };
            return Add(stationTaskState);
        }
        /// <summary>
        /// 如果没有就插入，如果已经插入过，就返回空列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        [Description("如果没有就插入，如果已经插入过，就返回空列表")]
        bool AddDefault(long taskId,out List<StudyPointUpDateRecord> records)
        {
            // records is always the list built here, so when the baseline already exists the
            // caller gets an empty list rather than the stored rows.
            List<StudyPointUpDateRecord> list = new List<StudyPointUpDateRecord>();
            records = list;
            bool exists;
            // The check is per task, not per point: one cycle 0 row for the task is enough to skip
            // seeding. Points without their own baseline get one later through
            // GetPreviousUpdateRecord.
            if (!Exists(t => t.TaskId == taskId && t.UpdateAtCyc == 0, out exists))
            {
                return false;
            }
            if (exists) 
            {
                return true;
            }
            // Baseline rows are built from StudyPoint rows, not Csp rows. Each row gets Old equal
            // to New, with IsAutoUpdate set.
            StudyPointBLL spbll = new StudyPointBLL(Db);
            List<StudyPoint> models;
            if (!spbll.ListAll(out models))
            {
                LastException = spbll.LastException;

                return false;
            }
            
            foreach (var c in models)
            {
                var stationTaskState = new StudyPointUpDateRecord()
                {
                    OldN = c.N,
                    OldE = c.E,
                    OldZ = c.Z,
                    OldTargetHight = c.TargetHeight,
                    NewN = c.N,
                    NewE = c.E,
                    NewZ = c.Z,
                    NewTargetHight = c.TargetHeight,
                    PointId = c.ID,
                    TaskId = taskId,
                    UpdateAtCyc = 0,
                    IsAutoUpdate = true,
                };
                
                list.Add(stationTaskState);
            }
            // All baseline rows go in through one AddRange call, and its result becomes the
            // method's result.
            return AddRange(list);
        }
        /// <summary>
        /// 恢复第N周期使用的数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cyc"></param>
        public bool ReCover(long taskId,int cyc)
        {
            //查找第N-1周期的更新纪录，用于恢复控制点坐标
            int lastCyc = cyc - 1;
            // Coordinates are restored from history up to the cycle before cyc, clamped at 0.
            // Example: cyc 3 gives lastCyc 2, and cyc 0 gives 0.
            if (lastCyc < 0)
            {
                lastCyc = 0;
            }
            List<StudyPointUpDateRecord> models;
            if (!List(t => t.TaskId == taskId && t.UpdateAtCyc <= lastCyc,out models))
            {
                return false;
            }
            // Keeps only the newest row per point. Example: rows for one point at 0, 1 and 2 with
            // lastCyc 2 leave the row at 2, whose New values are written back to the Csp row.
            models = models.GroupBy(m => m.PointId).Select(g => g.OrderByDescending(m => m.UpdateAtCyc).First()).ToList();
            TMOSDbManager<Csp> spManager = new TMOSDbManager<Csp>(this.Db);
            foreach (var item in models)
            {
                Csp sp;
                // Points with no matching Csp row are skipped, and the loop goes on with the next
                // record.
                if(!spManager.GetModel(t=>t.ID==item.PointId,out sp))
                {
                    continue;
                }
                
                sp.N = item.NewN;
                sp.E = item.NewE;
                sp.Z = item.NewZ;
                sp.TargetHeight = item.NewTargetHight;

                spManager.Update(sp);
                

            }

            CpCycBLL cpCycBLL = new CpCycBLL(this.Db);
            // For cyc above 0, history from cyc onward is removed, together with CpCyc rows after
            // cyc. Otherwise everything above cycle 0 is removed and the baseline is kept. The
            // return value is that of the history delete.
            if (cyc > 0)

            {
                cpCycBLL.Delete(t => t.CYC > cyc && t.TaskId == taskId);
                return Delete(t => t.UpdateAtCyc >= cyc && t.TaskId == taskId);
            }
            else
            {
                
                cpCycBLL.Delete(t => t.CYC > 0 && t.TaskId == taskId);
                return Delete(t => t.UpdateAtCyc > 0 && t.TaskId == taskId);

            }
            
            


        }
        /// <summary>
        /// 第N周期所有点的测站数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        public bool List(long taskId,out List<StudyPointUpDateRecord> records)
        {
            // Stored rows are returned only when the task has more than one. Otherwise AddDefault
            // runs: it seeds a baseline when the task has no cycle 0 row, and if it has one, it
            // returns true with an empty list. Example: a task holding just its single baseline
            // row yields an empty list.
            if (List(t => t.TaskId == taskId, out records)&&records.Count>1)
            {
                return true;
            }
            return this.AddDefault(taskId, out records);
        }
    }
}
