/*
 * Loads, recalculates and edits per-cycle control point results for one task. The constructor
 * finds the task's highest cycle in the original observation data and sets both ends of the
 * selected range to it, which makes Refresh fill CycData. ReCalTheCYC deletes the stored CpCyc
 * rows of the given cycles and passes them to AdjustCycDataBLL, relaying its log, message and
 * progress events. UpdateStudyPoint records a manual study point update taken from one CpCyc and
 * then drops the adjustment results of all later cycles. IsLaterHaveUpdateRecord tells whether
 * such updates exist after a given cycle.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    public class CalControlPointBLL : MsgBroadcaster, System.ComponentModel.INotifyPropertyChanged
    {
        public const string CYC_DATA = "CycData";

        private StudyPointUpDateRecordBLL spRecordBLL;
        private StudyPointBLL spbll;
        private CpCycBLL cycbll;

        public CalControlPointBLL(TMOSProject TMOSProject,TMOSTask task)
        {
            SelectProj = TMOSProject;
            Task = task;
            spRecordBLL = new StudyPointUpDateRecordBLL(TMOSProject.DBName);
            spRecordBLL.MsgBroadCast = risMsgBroadCast;
            spbll = new StudyPointBLL(TMOSProject.DBName);
            spbll.MsgBroadCast = risMsgBroadCast;

            OriginalDataBLL cPOriginalDataBLL = new OriginalDataBLL(TMOSProject.DBName);
            cPOriginalDataBLL.MsgBroadCast = risMsgBroadCast;

            cycbll = new CpCycBLL(TMOSProject.DBName);
            cycbll.MsgBroadCast=risMsgBroadCast;
            //当前的观测周期
            if (cPOriginalDataBLL.Max(s=>s.CYC,s=>s.TaskId==task.ID,out int cyc))
            {
                // Only runs when a maximum is found. Otherwise all three cycle values stay 0, no
                // Refresh runs and CycData stays empty. When it does run, setting the max and then
                // the min refreshes twice, both times for the range cyc..cyc.
                TheMaxCYC = cyc;
                this.SelectMaxCyc = cyc;
                this.SelectMinCyc = cyc;
            }
        }

        #region
        
        private int theMaxCYC;

        /// <summary>
        /// 当前的最大观测周期
        /// </summary>
        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            set { Set(ref theMaxCYC, value, nameof(TheMaxCYC)); }
        }

        private int minCyc;

        /// <summary>
        /// 查询的最小周期
        /// </summary>
        public int SelectMinCyc
        {
            get { return minCyc; }
            set
            {
                minCyc = value;
                // The new minimum is stored even when it is above the maximum, but then no refresh
                // runs and CycData keeps the old range. Example: max 5, set min 7: nothing
                // reloads. Set max 8 next and 7..8 is loaded.
                if (!(value > SelectMaxCyc))
                {
                    this.Refresh(this.SelectMinCyc, this.SelectMaxCyc);
                }
            }
        }

        private int maxCyc;

        /// <summary>
        /// 查询的最大周期
        /// </summary>
        public int SelectMaxCyc
        {
            get { return maxCyc; }
            set
            {
                maxCyc = value;
                // Same rule as the minimum: a maximum below the minimum is kept but does not
                // reload CycData.
                if (!(value < SelectMinCyc))
                {
                    this.Refresh(this.SelectMinCyc, this.SelectMaxCyc);
                }
            }
        }

        #endregion
        
        /// <summary>
        /// 需要的周期数据
        /// </summary>
        public ObservableRangeCollection<CpCyc> CycData { get; } = new ObservableRangeCollection<CpCyc>();

        public TMOSTask Task { get; set; }

        public TMOSProject SelectProj { get; set; }


        #region 推算控制点
        /// <summary>
        /// 是否正在计算中，禁止重新计算
        /// </summary>
        private bool calculating { get; set;} = false;
        /// <summary>
        /// Does nothing when Task or SelectProj is unset, when a run is already in progress, or
        /// when the list is empty. It does not reload CycData afterwards, so callers call Refresh
        /// to see the new rows.
        /// </summary>
        public void ReCalTheCYC(List<int> CYCs)
        {
            if(Task==null || SelectProj == null)
            {
                return;
            }
            if(calculating)
            {
                return;
            }
            if (CYCs.Count<1)
                return;
            calculating = true;
            int cal = 1;

            foreach (int cyc in CYCs)
            {
                //删除
                cycbll.Delete(t => t.CYC == cyc && t.TaskId==Task.ID);

                // cal starts at 1 and is pre-incremented, so for three cycles the reported values
                // are 2, 3 and 4 against a maximum of 3.
                risDisProcess(CYCs.Count, ++cal, FormatHelper.GetWord("ExecutingDeleteThePeriodDataFormat", cyc));

            }


            // Runs only after the loop has deleted every listed cycle for this task.
            calCycs(CYCs);

            calculating = false;
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public void Refresh()
        {
            Refresh(this.SelectMinCyc, this.SelectMaxCyc);
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public void Refresh(int minCyc, int maxCyc)
        {
            // CycData is cleared first. If the query fails, it is left empty instead of keeping
            // stale rows.
            CycData.Clear();
            if (cycbll.List(s => s.TaskId == Task.ID && s.CYC >= minCyc && s.CYC <= maxCyc,
                out List<CpCyc> cyc))
            {
                this.CycData.AddRange(cyc);
            }
        }



        /// <summary>
        /// 日志输出
        /// </summary>
        public event Action<string> AdjustLogMsgEvent;


        [System.ComponentModel.Description("计算")]
        void calCycs(System.Collections.Generic.List<int >cycs)
        {
            // A new adjuster is built on each call, so the handlers attached below live only for
            // this run.
            AdjustCycDataBLL adjust = new AdjustCycDataBLL(SelectProj , Task);


            adjust.AdjustLogMsgEvent += (int cyc,string s) =>
            {

                AdjustLogMsgEvent?.Invoke(s);
            };

            adjust.MsgBroadCastEvent += (s,e) =>
            {
                risMsgBroadCast(s);
            };
            
            adjust.OnProgressChanged += (p) =>
            {
                risDisProcess(p.Max, p.Value, FormatHelper.GetWord("Empty"));
            };


            adjust.CalAndSaveCycsControlPoints(cycs);


            // Sets progress to full once the adjuster returns.
            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
        }

        /// <summary>
        /// 指定的周期控制点数据是否需要刷新
        /// 是指指定周期后是否有学习点更新
        /// 如为True，则需要重新计算
        /// </summary>
        /// <param name="newCp"></param>
        /// <returns></returns>
        public bool IsLaterHaveUpdateRecord(CpCyc newCp)
        {

            long taskId = Task.ID;
            // True only when the query succeeds and finds a record. A failed query counts as
            // false. The comparison is strict: a record at UpdateAtCyc 6 gives true for cycle 5
            // but false for cycle 6.
            return spRecordBLL.Exists(t => t.TaskId == taskId
                                            && t.UpdateAtCyc > newCp.CYC, out bool result) && result;
        }

        #endregion
        [System.ComponentModel.Description("更新学习点")]
        public bool UpdateStudyPoint(CpCyc cpCyc)
        {
            long spId = cpCyc.PointId;
            // Returns false without writing anything when the point is not found.
            if (!spbll.GetModel(s=>s.ID==spId,out StudyPoint sp))
            {
                return false;
            }
            // The coordinates come from the cycle result, but the target height is kept from the
            // existing study point. IsAutoUpdate false marks the update as manual.
            StudyPointUpdateInfo spUpInfo = new StudyPointUpdateInfo()
            {
                TaskId = Task.ID,
                PointId = spId,
                NewE = cpCyc.E,
                NewN = cpCyc.N,
                NewZ = cpCyc.Z,
                UpdateAtCyc = cpCyc.CYC,
                NewTargetHeight=sp.TargetHeight,
                IsAutoUpdate=false
            };


            long taskId = Task.ID;

            // If the record cannot be saved, no later results are deleted.
            if (!spRecordBLL.Add(spUpInfo))
            {
                return false;

            }

            int cyc = cpCyc.CYC;

            //更新计算成果
            CycBLL cycService = new CycBLL(TaskExtend.GetAdjustorName(Task),SelectProj.DBName);
            // Deletes results of cycles after cpCyc.CYC from the store named by the task's
            // adjustor. The cycle itself is kept. The matching rows are then dropped from CycData
            // in memory without a reload.
            cycService.Delete(t => t.TaskId==taskId&&t.CYC > cyc);

            //取消了本周期。其他周期没有更新
            CycData.RemoveAll(t => t.TaskId == taskId && t.CYC > cyc);
            return true;
        }
    }
}
