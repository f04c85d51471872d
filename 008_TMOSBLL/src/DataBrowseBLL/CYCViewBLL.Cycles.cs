/*
 * Runs the full recalculation of the selected cycles: stored results are deleted, each cycle is
 * adjusted again, and variation values are computed and saved. ReCalTheCYC checks the selection,
 * sets the isCalculating flag around the work, and calls DeleteCycBeforeRecal and then
 * CalAndSaveCycsData. It can also write the adjustment log to an Excel workbook.
 * CalAndSaveCycsData starts AdjustOneCycDataAsyn tasks in ascending cycle order, up to a batch
 * size, and handleTasks waits for each batch in cycle order and saves the results. A pause
 * request, the overflow check, or a failed cycle whose method needs the previous cycle's adjusted
 * data can each end the run early.
 */
using AlveTix.Excel;using System;using System.Collections.Generic;using System.Linq;using System.Threading.Tasks;
using AlveTix;
using AlveTix.Excel;
using Newtonsoft.Json;
using AlveTix.OtherModel;
using QuariLor;

namespace TMOS_BLL.DataBrowseBLL
{
    public partial class CYCViewBLL : MsgBroadcaster, System.ComponentModel.INotifyPropertyChanged
    {
        #region 周期计算
        /// <summary>
        /// 是否在重算中（用来防止误触）
        /// </summary>
        bool isCalculating = false;
        /// <summary>
        /// Called with the saved workbook path after the adjustment log has been written.
        /// </summary>
        System.Action<string> onLogSave;
        public System.Action<string> OnLogSave { get => onLogSave; set => onLogSave = value; }

        /// <summary>
        /// 重新计算周期，开启输出Log时将平差过程保存到Excel中 路径 ExcelLogPath/{projectName}{taskName}_{DateTime}.xlsx
        /// </summary>
        /// <param name="CYCs"></param>
        /// <param name="isJustCalSpecificStations"></param>
        /// <param name="specificStations"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> ReCalTheCYC(System.Collections.Generic.List<int> CYCs, bool isJustCalSpecificStations = false, params long[] specificStations)
        {
            // Logging is limited to 20 cycles. With more, the error is reported and nothing is
            // deleted or recalculated.
            if (this.Task == null || this.SelectProj == null)
            {
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(FormatHelper.GetWord("NeedSelectTask")));
            }
            if (IsOutputLog && CYCs.Count > 20)
            {
                string msg = FormatHelper.GetFormatString("OutputCalLogRestrictionFormat", 20);
                this.risOnAdjustErrorHappen(msg);
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(msg));
            }
            // Passes IsOutputLog as isNeedReturnResult to the other overload, so per-cycle
            // adjustment results are collected only when they will be written to the log.
            var result = this.ReCalTheCYC(CYCs, IsOutputLog, isJustCalSpecificStations, specificStations);
            if (result.IsSuccess && IsOutputLog)
            {
                EPPlusHelper excel = new EPPlusHelper();
                excel.Initial();
                // The file goes in ExcelLogPath. Its name is the project name, the task name, an
                // underscore, and the current local time formatted as yyyyMMddHHmmss.
                string path = System.IO.Path.Combine(ExcelLogPath, string.Format("{0}{1}_{2:yyyyMMddHHmmss}.xlsx", SelectProj.ProjectName, Task.TaskName, DateTime.Now));
                // Each cycle gets its own sheet. OnLogSave fires only after Save and Dispose.
                this.OutPutAjdustExcel(excel, result);
                excel.Save(path);
                excel.Dispose();
                OnLogSave?.Invoke(path);
            }
            return result;
        }
        /// <summary>
        /// 重新计算周期，会先删除对应周期的结果
        /// </summary>
        /// <param name="CYCs"></param>
        /// <param name="isNeedReturnResult"></param>
        /// <param name="isJustCalSpecificStations"></param>
        /// <param name="specificStations"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> ReCalTheCYC(System.Collections.Generic.List<int> CYCs, bool isNeedReturnResult, bool isJustCalSpecificStations = false, params long[] specificStations)
        {
            // The checks run in this order, and the first one that fails is returned as the
            // result's exception before any data is deleted.
            if (this.Task == null || this.SelectProj == null)
            {
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(FormatHelper.GetWord("TaskMustBeSelected")));
            }
            if (isCalculating)
            {
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(FormatHelper.GetWord("MustWaitForTheCalculationToComplete")));
            }
            if (CYCs.Count < 1)
            {
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(FormatHelper.GetWord("PeriodMustBeSelected")));
            }
            if (this.SelectedCalMethod == null)
            {
                return new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>(new Exception(FormatHelper.GetWord("An_algorithm_must_be_selected")));
            }
            // A clone of the task carries the selected adjustor name into the calculation, so
            // this.Task itself is not changed.
            TMOS_DAL.MODEL.TMOSTask task = this.Task.Clone();
            task.AdjustorName = this.SelectedCalMethod.AdjustorClassName;
            TMOS_DAL.MODEL.TMOSProject project = this.SelectProj;
            // While this flag is set, another ReCalTheCYC or ReCalVeriaction call returns without
            // working. The finally block clears it even when the deletion or the calculation
            // throws.
            isCalculating = true;
            try
            {
            // Stored results are deleted before recalculation starts, so a cycle that later fails,
            // is skipped or is cut off by a pause is left with no stored results.
            this.DeleteCycBeforeRecal(CYCs, isJustCalSpecificStations, specificStations);
            // Discards any pause request made before this call.
            IsCallingPause = false;
            var result = this.CalAndSaveCycsData(project, task, CYCs, isNeedReturnResult, isJustCalSpecificStations, specificStations);
            base.risDisProcess(1, 1, FormatHelper.GetWord("FinishCulculate"));
            isCalculating = false;
            return result;
            }
            finally
            {
                isCalculating = false;
            }
        }
        /// <summary>
        /// 重算前删除对应周期的结果
        /// </summary>
        private void DeleteCycBeforeRecal(System.Collections.Generic.List<int> CYCs, bool isJustCalSpecificStations, long[] specificStations)
        {
            long taskId = this.Task.ID;
            // With specific stations, only the rows of those station ids are deleted in each
            // listed cycle, using one delete per cycle and station.
            if (isJustCalSpecificStations)
            {
                foreach (var cyc in CYCs)
                {
                    foreach (var stId in specificStations)
                    {
                        this.cycbll.Delete(t => t.CYC == cyc && t.TaskId == taskId && t.StationId == stId);
                    }
                }
                return;
            }
            // Sorted cycles with no gaps are deleted with one range query; otherwise each cycle
            // gets its own delete. For example, {5, 3, 4} sorts to 3, 4, 5 and is deleted as 3..5
            // in one call, while {2, 5} is deleted as 2 and 5 separately. A single cycle counts as
            // having no gaps.
            int[] sorted = CYCs.OrderBy(t => t).ToArray();
            bool isContinuous = true;
            for (int i = 1; i < sorted.Length; i++)
            {
                if (sorted[i] - sorted[i - 1] != 1)
                {
                    isContinuous = false;
                    break;
                }
            }
            if (isContinuous)
            {
                int min = sorted.Min();
                int max = sorted.Max();
                this.cycbll.Delete(t => t.CYC >= min && t.CYC <= max && t.TaskId == taskId);
            }
            else
            {
                int index = 1;
                foreach (var cyc in CYCs)
                {
                    this.cycbll.Delete(t => t.CYC == cyc && t.TaskId == taskId);
                    base.risDisProcess(CYCs.Count, ++index, FormatHelper.GetWord("PerformingDeleteOperation"));
                }
            }
        }
        /// <summary>
        /// 将平差过程输出到Excel，每个周期一个工作表
        /// </summary>
        private void OutPutAjdustExcel(EPPlusHelper excel, QuariLor.CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> res)
        {
            // Sheet index follows result order, which is ascending cycle order. Output returns the
            // next free row, so packages stack down the sheet.
            for (int sheet = 0; sheet < res.Content.Count; sheet++)
            {
                // row is the next free row on this sheet, and it restarts at 0 for each cycle.
                int row = 0;
                foreach (var package in res.Content[sheet].TotalAdjResultPackage.TotalAdjResultPackages)
                {
                    if (package == null)
                    {
                        continue;
                    }
                    row = TMOS_BLL.ExcelReport.AdjustLogExcel.Output(excel, sheet, package, row);
                }
                // The sheet is named from the cycle number after its packages have been written.
                excel.SetSheetAlias(FormatHelper.GetFormatString("ThePeriodFormat", res.Content[sheet].Cyc), sheet);
                base.risDisProcess(res.Content.Count, sheet + 1, FormatHelper.GetWord("ExecutingOutputExcel"));
            }
        }

        /// <summary>
        /// 周期计算，结果写入数据库
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="cycs"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> CalAndSaveCycsData(TMOS_DAL.MODEL.TMOSProject project,TMOS_DAL.MODEL.TMOSTask task, System.Collections.Generic.List<int> cycs, bool isNeedReturnAdjRes,bool isJustCalSpecificStations=false, params long[] specificStations)
        {
            // Returns IsSuccess true when at least one handled batch contained a successful cycle.
            // Content holds the adjustment results only when isNeedReturnAdjRes is set.
            var returnResult = new CommonExecuteResult<List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>();
            if (cycs.Count < 1)
            {
                return returnResult.SetInnerExecption(new Exception(FormatHelper.GetWord("PeriodMustBeSelected")));
            }
            Dictionary<int, Task<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> taskDic = new Dictionary<int, Task<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>>();
            // Up to 10 cycles are adjusted at once. Automatic control point or study point update,
            // or a method that cannot run in several threads, drops this to 1, so each cycle is
            // handled and saved before the next one starts.
            int thdCur = 10;    //同时执行的任务数
            if (task.IsAutoUpdateCp || task.IsAutoUpdateSp || !TaskExtend.GetCalDescription(task).IsCanUseMulThread)
            {
                thdCur = 1;
            }
            // The adjustor name is read from SelectedCalMethod again, so that selection must not
            // be null when this method is called directly.
            task.AdjustorName = this.SelectedCalMethod.AdjustorClassName;
            //升序排列
            List<int> ascCyc = cycs.OrderBy(c => c).ToList();
            // One progress object is reused and changed for each cycle.
            ProgressDescription step = new ProgressDescription(3, 1, new string[1]);
            var adjustCycDataBLL = this.InitialAjustorBLL(project, task);
            adjustCycDataBLL.IsJustCalSpecificStations = isJustCalSpecificStations;
            adjustCycDataBLL.SpecificStations = specificStations;

            // Automatic variation saving is turned off here so that handleTasks computes the
            // variations and saves the rows itself.
            adjustCycDataBLL.IsAutoCalVerAndSaveToDb = false;
            adjustCycDataBLL.Initial();
            adjustCycDataBLL.InitialBeforeCalMulCycs();

            List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes> returnCulCycs = new List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>(ascCyc.Count);

            returnResult.Content = returnCulCycs;
            int current = 0;
            // current advances only when a cycle is started or skipped. When the batch is full,
            // the same cycle is tried again after handleTasks empties the dictionary. For example,
            // 25 cycles with a batch size of 10 run as 10 and 10 inside the loop, and the last 5
            // are handled after it.
            while (current < ascCyc.Count)
            {
                // A pause request is checked before each cycle. It is reset, and the results
                // gathered so far are returned without waiting for the tasks already started.
                if (IsCallingPause)
                {
                    IsCallingPause = false;
                    return returnResult;
                }
                int cyc = ascCyc[current];
                if (taskDic.Count < thdCur)
                {
                    current++;
                    risDisProcess(ascCyc.Count, current, FormatHelper.GetFormatString("ExecutingCalculateFormat", cyc));
                    List<TMOS_DAL.MODEL.Ch> chReport = adjustCycDataBLL.GetChDatas(cyc);
                    // A cycle without observation data is not adjusted. The previous cycle's data
                    // is used as this cycle's current data, an error is reported, and the loop
                    // moves on.
                    if (chReport.Count < 1)
                    {
                        adjustCycDataBLL.UseLastCycDataAsCurrentData(cyc);
                        string msg = FormatHelper.GetFormatString("CalculateFailFormat", cyc,FormatHelper.GetWord("MissingRoundData"));
                        OnProgressChanged?.Invoke(step.SetProperties(FormatHelper.GetFormatString("ThePeriodFormat", cyc)).SetProperties(3, 1,true).SetMsgOfCancel(msg));
                        this.risOnAdjustErrorHappen(msg);
                        continue;
                    }
                    OnProgressChanged?.Invoke(step.SetProperties(FormatHelper.GetFormatString("ThePeriodFormat", cyc)).SetProperties(3, 1, false));
                    // The task starts right away, and handleTasks later collects its result, keyed
                    // by cycle number.
                    taskDic.Add(cyc, this.AdjustOneCycDataAsyn(project,task, chReport, adjustCycDataBLL, cyc));
                    continue;
                }
                else
                {
                    // handleTasks waits for the whole batch in cycle order and empties the
                    // dictionary, unless it stops early.
                    var res = this.handleTasks(taskDic, adjustCycDataBLL, out bool isContinue);
                    //判断是否全部失败
                    if (res.FirstOrDefault(t => t.IsSuccess) != null)
                    {
                        returnResult.IsSuccess = true;
                    }
                    if (isContinue)
                    {
                        if (isNeedReturnAdjRes)
                        {
                            returnCulCycs.AddRange(res);
                        }
                        // The overflow check can end the run only when IsPauseWhileReCal is on,
                        // and it runs after the batch has been saved.
                        if (isOverFlowPrecentOverFlow(res))
                        {
                            return returnResult;
                        }
                    }
                    else //中断
                    {
                        return returnResult;
                    }
                }
            }
            // Collects the tasks still open after the loop. This set is empty only when the last
            // cycles were skipped for missing data.
            var returns = this.handleTasks(taskDic, adjustCycDataBLL, out bool iscon);
            //判断是否全部失败
            if (returns.FirstOrDefault(t => t.IsSuccess) != null)
            {
                returnResult.IsSuccess = true;
            }
            if (isNeedReturnAdjRes)
            {
                returnCulCycs.AddRange(returns);
            }
            if (isOverFlowPrecentOverFlow(returns))
            {
                return returnResult;
            }
            // Progress is set to full only when the run ends without an overflow stop.
            risDisProcess(1, 1);
            return returnResult;
        }
        /// <summary>
        /// 检测是否超限
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        private bool isOverFlowPrecentOverFlow(List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes> res)
        {
            // Returns false at once unless IsPauseWhileReCal is on. Otherwise, for each successful
            // cycle and station, it takes the rows counted as changed and computes, for each axis,
            // the percentage of those rows whose absolute change exceeds MaxThisVerWhileReCal.
            if (!IsPauseWhileReCal)
            {
                return false;
            }
            bool falg = false;
            foreach (var onecyc in res)
            {
                if (!onecyc.IsSuccess)
                {
                    continue;
                }
                foreach (var st in onecyc.Result.GroupBy(t => t.StationName))
                {
                    var stName = st.Key;
                    // Only rows whose This_dN, This_dE and This_dZ are all non-zero are counted. A
                    // row with a zero in any axis is left out of both the count and the
                    // numerators.
                    var all = st.Where(t => t.This_dN != 0 && t.This_dE != 0 && t.This_dZ != 0);
                    float count = all.Count();
                    if (count == 0)
                    {
                        continue;
                    }
                    // Example: 10 counted rows, 3 of them with an absolute This_dN above the
                    // limit, give nAve 30. With a percentage limit of 20, the N axis is reported
                    // and the method returns true.
                    float nAve = (float)all.Count(t => Math.Abs(t.This_dN) > MaxThisVerWhileReCal) / count * 100;
                    float EAve = (float)all.Count( t => Math.Abs(t.This_dE) > MaxThisVerWhileReCal) / count * 100;
                    float zAve = (float)all.Count(t => Math.Abs(t.This_dZ) > MaxThisVerWhileReCal) / count * 100;
                    // A station is skipped only when all three percentages are below the limit.
                    if (nAve < MaxOverFlowPrecentageWhileReCal&& EAve < MaxOverFlowPrecentageWhileReCal && zAve < MaxOverFlowPrecentageWhileReCal)
                    {
                        continue;
                    }
                    if (nAve > MaxOverFlowPrecentageWhileReCal)
                    {
                        this.risOnAdjustErrorHappen(FormatHelper.GetFormatString("OverFlowPrecentageWhileReCalFormat", onecyc.Cyc, stName, "N", this.MaxThisVerWhileReCal, nAve));
                    }
                    if (EAve > MaxOverFlowPrecentageWhileReCal)
                    {
                        this.risOnAdjustErrorHappen(FormatHelper.GetFormatString("OverFlowPrecentageWhileReCalFormat", onecyc.Cyc, stName, "E", this.MaxThisVerWhileReCal, EAve));
                    }
                    if (zAve > MaxOverFlowPrecentageWhileReCal)
                    {
                        this.risOnAdjustErrorHappen(FormatHelper.GetFormatString("OverFlowPrecentageWhileReCalFormat", onecyc.Cyc, stName, "Z", this.MaxThisVerWhileReCal, zAve));
                    }
                    falg = true;
                }
            }
            return falg;
        }
        /// <summary>
        /// 处理执行完成的任务
        /// </summary>
        /// <returns></returns>
        private List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes> handleTasks(Dictionary<int, Task<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>> tasks, TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL adjustCycDataBLL, out bool isContinue)
        {
            // Each task gets up to Config.AjdustTimeOut to finish, and the tasks are waited on in
            // ascending cycle order.
            isContinue = true;

            List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes> results =new List<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes>(tasks.Count);

            TMOS_DAL.MODEL.TMOSTask task = adjustCycDataBLL.Task;
            // When the method needs the previous cycle's adjusted data, a timeout, a failure or an
            // empty result stops the run: isContinue becomes false and only the results before
            // that cycle are returned. Without that need, the cycle is simply left out.
            bool lastCycAjustedData = TaskExtend.GetCalDescription(task).IsNeedLastCycAjustedData;
            foreach (var kv in tasks.OrderBy(t => t.Key))
            {
                if (!kv.Value.Wait(Config.AjdustTimeOut))//平差超时
                {
                    OnProgressChanged?.Invoke(new ProgressDescription(3, 1, FormatHelper.GetFormatString("ThePeriodFormat", kv.Key)).SetProperties(true, FormatHelper.GetWord("CalculationTimeout")));
                    if (lastCycAjustedData)
                    {
                        isContinue = false;
                        return results;
                    }
                    continue;
                }
                var res = kv.Value.Result;
                if (!res.IsSuccess)
                {
                    if (lastCycAjustedData)
                    {
                        isContinue = false;
                        return results;
                    }
                    continue;
                }
                if (res.Result.Count == 0)
                {
                    if (lastCycAjustedData)
                    {
                        isContinue = false;
                        return results;
                    }
                    continue;
                }
                OnProgressChanged?.Invoke(new ProgressDescription(3, 3, FormatHelper.GetFormatString("ThePeriodFormat", kv.Key)));
                results.Add(res);
                //如果使用方法自动计算不用再次计算变化值
                if (!TaskExtend.GetCalDescription(task).IsCalVerByAdjustor && !adjustCycDataBLL.IsAutoCalVerAndSaveToDb)
                {
                    // Variation values are computed on the result rows, and the rows are saved to
                    // the table named after the task's adjustor. A failed save is reported, but
                    // the cycle stays in the results.
                    adjustCycDataBLL.CalVariation(res.Result, task.IsAutoUpdateCp);
                    CycBLL cycBLL = new CycBLL(TaskExtend.GetAdjustorName(task),adjustCycDataBLL.CurrentProject.DBName);

                    if (!cycBLL.AddRange(res.Result))
                    {
                        this.risOnAdjustErrorHappen(cycBLL.LastException.Message);
                    }
                }
            }
            // Clearing the dictionary lets CalAndSaveCycsData start the next batch.
            tasks.Clear();
            return results;
        }
        /// <summary>
        /// 异步处理周期
        /// </summary>
        /// <param name="ChReport"></param>
        /// <param name="adjustCycDataBLL"></param>
        /// <param name="currentCyc"></param>
        /// <returns></returns>
        private async Task<TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes> AdjustOneCycDataAsyn(TMOS_DAL.MODEL.TMOSProject pj,TMOS_DAL.MODEL.TMOSTask task, System.Collections.Generic.List<TMOS_DAL.MODEL.Ch> ChReport
            , TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL adjustCycDataBLL, int currentCyc)
        {

            // Uses the same missing-data path as CalAndSaveCycsData and returns a failed result
            // that carries the message.
            if (ChReport.Count < 1)
            {
                adjustCycDataBLL.UseLastCycDataAsCurrentData(currentCyc);
                return new TMOS_BLL.Model.MathMethod.Adjust.AdjustOneCycDataRes { InnerException =new Exception(FormatHelper.GetWord("MissingRoundData"))};
            }
            ProgressDescription step = new ProgressDescription(3, 1, FormatHelper.GetFormatString("ThePeriodFormat", currentCyc), FormatHelper.GetWord("Adjustment"));
            OnProgressChanged?.Invoke(step);
            var taskId = task.ID;
            // Station info is fetched for the distinct stations in this cycle's observations and
            // passed into the adjustment.
            var stIds = ChReport.Select(c => c.StationId).Distinct();
            var stInfos = TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL.GetStInfo(stIds, currentCyc, taskId, pj.DBName);

            // On success the progress step moves to value 3. On failure it is marked cancelled and
            // the error is reported.
            var res = await adjustCycDataBLL.AdjustOneCycData(ChReport, stInfos);
            if (res.IsSuccess)
            {
                step.Value = 3;
                OnProgressChanged?.Invoke(step);
            }
            else
            {
                step.isCancel = true;
                this.risOnAdjustErrorHappen(res.ErrorMessage);
                OnProgressChanged?.Invoke(step);
            }
            return res;
        }
        /// <summary>
        /// 初始化平差器
        /// </summary>
        /// <param name="pj"></param>
        /// <param name="task"></param>
        /// <returns></returns>
       private TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL InitialAjustorBLL(TMOS_DAL.MODEL.TMOSProject pj, TMOS_DAL.MODEL.TMOSTask task)
        {
            // The adjustor takes IsLogDetial from this object, and its events are relayed here.
            // Important info is reported as a warning, broadcasts are passed on as messages, and
            // progress is passed on unchanged. Adjustment log lines are forwarded only while
            // ShowAdjMsg is true at the moment each line arrives.
            TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL adjustCycDataBLL = new TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL(pj, task) { IsLogDetial = this.IsLogDetial };
            adjustCycDataBLL.OnImportantMsgEvent += (cyc,error) => { this.risOnAdjustImportantInfo(error); };
            adjustCycDataBLL.MsgBroadCastEvent += (msg,s) => { base.risMsgBroadCast(msg); };
            adjustCycDataBLL.OnProgressChanged += arg => { OnProgressChanged?.Invoke(arg); };
            adjustCycDataBLL.AdjustLogMsgEvent += (cyc,msg) =>
            {
                if (this.ShowAdjMsg)
                {
                    this.AdjustLogMsgEvent?.Invoke(msg, this);
                }
            };
            return adjustCycDataBLL;
        }
        #endregion
    }
}
