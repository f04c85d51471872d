/*
 * Groups several single-station state managers into one multi-station operator. Lifecycle calls
 * (ready, start, test, close, settings) go to each station in list order, and each call is awaited
 * before the next one starts. The constructor links every member's auto manager back to this
 * operator. Members then ask it for their next cycle number and whether all stations have finished
 * a cycle. Those answers combine the members' running parameters with original-data queries on the
 * project database.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class MulStFixOperator:IMutiStMsOperator
    {
        public TMOSTask Task { get; set; }
        public TMOSProject CurrentProject { get; set; }
        private Action<ChQualityOverFlowArgs> notifyOneStOneChQualityOverFlowCallBack;
        /// <summary>
        /// The setter stores the handler and copies it to the managers already in StateManagers, so
        /// a manager added later would not receive it.
        /// </summary>
        public Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack
        {
            get => notifyOneStOneChQualityOverFlowCallBack;
            set
            {
                notifyOneStOneChQualityOverFlowCallBack = value;
                foreach (var item in StateManagers)
                {
                    item.NotifyOneStOneChQualityOverFlowCallBack = value;
                }
            }
        }
        private Action<PointReadingDiffOverFlowArgs> notifyPointReadingDiffOverFlowCallBack;
        public Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack
        {
            get => notifyPointReadingDiffOverFlowCallBack;
            set
            {
                notifyPointReadingDiffOverFlowCallBack = value;
                foreach (var item in StateManagers)
                {
                    item.NotifyPointReadingDiffOverFlowCallBack = value;
                }
            }
        }

        /// <summary>
        /// True when no manager reports an unfinished measurement; an empty StateManagers list also
        /// yields true.
        /// </summary>
        public bool IsFinishTotalMeasure => StateManagers.FirstOrDefault(t => t.IsFinishTotalMeasure == false) == null;

        /// <summary>
        /// Project name and task name joined by a space; empty unless both project and task are
        /// set.
        /// </summary>
        public string Description {

            get {
                if (CurrentProject != null && Task != null)
                {
                    return CurrentProject.ProjectName + ' ' + Task.TaskName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public List<SingleStStateManager> StateManagers { get; } = new List<SingleStStateManager>();

        /// <summary>
        /// Getter-only and initialised to false, so it never reports a user pause; PauseByUser
        /// below always refuses.
        /// </summary>
        public bool IsPauseByUserState { get; } = false;
        /// <summary>
        /// Makes Close run once: OnClosing fires and the managers are closed only on the first
        /// call.
        /// </summary>
        private bool haveClose = false;

        /// <summary>
        /// Holds each member's auto manager in the same order as StateManagers; the first entry
        /// supplies the task id for cycle queries.
        /// </summary>
        private List<MulStFixMemberManager> MsManagers { get; } = new List<MulStFixMemberManager>();

        public MulStFixOperator() {
        }

        public MulStFixOperator(TMOS_DAL.MODEL.TMOSTask task, TMOS_DAL.MODEL.TMOSProject project, List<SingleStStateManager> managers) {

            Task = task;
            CurrentProject = project;
            // Both lists are filled from managers in the same order, and each auto manager is
            // pointed at this operator so it can call GetMemberNextCyc and
            // IsAllStationFinishMeasure.
            MsManagers.AddRange(managers.Select(s => s.SingleStAutoManager as MulStFixMemberManager));
            StateManagers.AddRange(managers);
            foreach (var item in managers)
            {
                (item.SingleStAutoManager as MulStFixMemberManager).MulStFixManagerOperator = this;
            }
            // Requires a non-null project, because its DBName selects the database that the cycle
            // and CH queries read.
            orglbll = new originalDataBLL(CurrentProject.DBName);
        }

        /// <summary>
        /// Stations start one after another, each awaited before the next begins.
        /// </summary>
        public async Task StartMeasure() {
            foreach (var item in StateManagers)
            {
                await item.StartMeasure();
            }
        }

        public event Action<IMutiStMsOperator> OnClosing;
        public async Task Close() {
            if (haveClose)
            {
                return;
            }
            // The flag is set before OnClosing runs, so a handler that calls Close again returns
            // at once.
            haveClose = true;
            OnClosing?.Invoke(this);
            foreach (var item in StateManagers)
            {
                await item.Close();
            }
        }

        /// <summary>
        /// Stops at the first station that fails and returns that result; later stations are not
        /// readied and earlier ones stay ready. With no stations this returns success.
        /// </summary>
        public async Task<QuariLor.CommonExecuteResult> ReadyAsync() {
            foreach (var item in StateManagers)
            {
                var res = await item.ReadyAsync();
                if (res.IsSuccess==false)
                {
                    return res;
                }
            }

            return new QuariLor.CommonExecuteResult() { IsSuccess=true};
        }

        public void UpdateSetting(TMOSSetting TMOSSetting) {
            foreach (var item in StateManagers)
            {
                item.UpdateSetting(TMOSSetting);
            }
        }

        public List<TMOS_BLL.Model.TMOSTS> GetTSs() {
            return StateManagers.Select(s => s.SingleStAutoManager.TMOSTs).ToList();
        }

        public async Task Test() {
            foreach (var item in StateManagers)
            {
                await item.Test();
            }
        }

        protected IOriginalDataBLL orglbll { get; set; }

        /// <summary>
        /// A lagging member catches up, and a leading member moves one past the stored maximum.
        /// Example: members at cycles 3 and 5; the one at 3 gets 5. The one at 5 gets the stored
        /// maximum cycle + 1 (6 if the database holds 5), or 5 + 1 if the query fails.
        /// </summary>
        public int GetMemberNextCyc(SingleStAutoManager Member) {


            int maxCyc = GetMaxCycAboveMembers();
            if (maxCyc > Member.GetRunningParamter().MeasuringCYC)
            {
               
                return maxCyc;
               
            }
            else {
                // Looks up the highest cycle stored for the first member's task.
                if (orglbll.getMaxCYC(MsManagers[0].Task.ID, out int c))
                {
                    return c + 1;
                    
                }
                else
                {
                    
                    return Member.GetRunningParamter().MeasuringCYC + 1;
                }
            }
        }

        /// <summary>
        /// Requires one distinct station id per member in this cycle's data, then compares each
        /// station's highest CH. Example: three stations with highest CH 2, 2, 2 give true; 2, 2, 1
        /// give false. A station whose CH query fails keeps 0 in its slot.
        /// </summary>
        public bool IsAllStationFinishMeasure(int checkCyc) {


            if (orglbll.ListDistinctSt(Task.ID, checkCyc, out List<long> ids) == false)
            {
                return false;
            }
            if (ids.Count != MsManagers.Count)
            {
                return false;
            }
            int[] currentChs = new int[MsManagers.Count];
            int tmepCount = 0;
            foreach (var item in ids)
            {
               
                if (orglbll.getMaxCh(Task.ID, checkCyc, item, out int c))
                {
                    currentChs[tmepCount] = c;
                }
                tmepCount++;
            }
            return currentChs.Distinct().Count() == 1;



        }

    

        /// <summary>
        /// Highest MeasuringCYC among members; Max throws InvalidOperationException when MsManagers
        /// is empty.
        /// </summary>
        public int GetMaxCycAboveMembers() {
            return MsManagers.Select(m => m.GetRunningParamter().MeasuringCYC).Max();
        }
        

        public void PauseBySysSuspend() {
           
           
        }

        /// <summary>
        /// Returns a failed result wrapping a localized message; no station state changes.
        /// </summary>
        public Task<QuariLor.CommonExecuteResult> PauseByUser() {
            return new QuariLor.CommonExecuteResult(new Exception(QuariLor.FormatHelper.GetWord("Manual_pause_is_not_supported"))).ToResult();
            
        }
        public Task<QuariLor.CommonExecuteResult> GoonByUser() {
            return new QuariLor.CommonExecuteResult(new Exception(QuariLor.FormatHelper.GetWord("Manual_continuation_is_not_supported"))).ToResult();
            
        }

        public IEnumerable<SingleStStateManager> GetSingleStStateManagers() {
            return StateManagers;
        }
    }
}
