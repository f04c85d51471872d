/*
 * For each cycle in the selected range, writes a separate workbook that summarizes every point
 * recorded in that cycle. Each row sums the point's per-cycle changes from its base cycle up to
 * that cycle, splits the current cumulative values into before and after an inherited amount, and
 * names the cycle where each direction's per-cycle change was largest in magnitude. outPut loads
 * the point-name replacements, queries and orders each cycle's records, and has GetSumThs compute
 * the rows in parallel batches; SetHeader and FillTable then write an 18-column sheet. A cycle
 * with no records, or one whose workbook fails to initialise or save, yields no file, yet the
 * result still reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.Excel;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 本期沉降量
    /// </summary>
    public class SumThisVer : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler
    {
        /// <summary>
        /// One output row per point. The Sum* fields add This_d* over the base cycle through the
        /// current cycle; Acd* hold the current cumulative values; Acd*Inh hold the cumulative
        /// values at the inheritance cycle and stay 0 when there is none; Max*Cyc give the cycle
        /// with the largest |This_d*|.
        /// </summary>
        private class SumThs
        {
            public long PointId { get; set; }
            public string PointName { get; set; }

            public double SumThsdN { get; set; }
            public double SumThsdE { get; set; }
            public double SumThsdZ { get; set; }
            public double AcdN { get; set; }
            public double AcdE { get; set; }
            public double AcdZ { get; set; }
            public double AcdNInh { get; set; }
            public double AcdEInh { get; set; }
            public double AcdZInh { get; set; }
            public int BaseCyc { get; set; }
            public int InhCyc { get; set; }
            public int MaxThdNCyc { get; set; }
            public int MaxThdECyc { get; set; }
            public int MaxThdZCyc { get; set; }
        }

        /// <summary>
        /// The caller must select a point team and a cycle range; point-name replacement is
        /// enabled, while charts and the output filter are not.
        /// </summary>
        public SumThisVer()
        {
            Name = FormatHelper.GetWord("SumOfThisVar");
            Alias = FormatHelper.GetWord("SumOfThisVar");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            IsEnableUsePointNameReplace = true;
            CanOutPutChart = false;
            IsEnableUseOutputFilter = false;
        }

        CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();

            var taskId = SelectTask.ID;
            //查询报表点名替换模块
            var rpnBll = new ReportPointNameReplaceBLL(SelectProject.DBName);
            // The query's return value is ignored; rpns is passed on as-is for ordering and
            // naming.
            rpnBll.List(t => t.TaskId == taskId, out var rpns);

            var cycBindingBaseBll = new CycBindingBaseKeyBLL(SelectProject.DBName);
            for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
            {
                //获取当前周期的所有点
                if (!cycBLL.List(t => t.CYC == cyc && t.TaskId == taskId, out var cycs)
                    || cycs.Count == 0)
                    continue;

                // Rows follow the order returned by OrderByTeam, which also receives the
                // replacement list.
                cycs = OrderByTeam(cycs, rpns);
                using (EPPlusHelper excel = new EPPlusHelper())
                {
                    if (!excel.Initial().IsSuccess)
                        continue;
                    var sheetIndex = 0;
                    int currentRow = 0;
                    // The title takes row 0 and the column labels row 1, so data starts at row 2.
                    SetHeader(excel, ref currentRow, sheetIndex, FormatHelper.GetWord("ThePeriodFormat", cyc));
                    //计算每个点的数据

                    var sumThs = GetSumThs(cycs);
                    FillTable(excel, sumThs, ref currentRow, sheetIndex, rpns);



                    // Each cycle's file name comes from a localized format filled with the cycle
                    // number.
                    var fileName = GetFileFullName(FileDir, FormatHelper.GetWord("BasePeroidIsThePeroidSumAccVer", cyc));

                    // Auto-fit covers the written rows and columns 0–17, matching the header
                    // width.
                    excel.AutoFitCellSize(0, currentRow, 0, 17, sheetIndex);
                    // A failed save only leaves this cycle's path out of Content.
                    if (excel.Save(fileName).IsSuccess)
                    {
                        result.Content.Add(fileName);
                    }
                }
            }
            result.IsSuccess = true;
            return result;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });

        }

        /// <summary>
        /// Requires cycs to be non-empty and to hold one cycle, since only cycs[0].CYC is used.
        /// Builds one SumThs per record in input order and splits them into batches of 200 (e.g.
        /// 450 points → 200, 200, 50). Each batch is processed on its own task, and the method
        /// returns after every task has finished.
        /// </summary>
        private List<SumThs> GetSumThs(List<Cyc> cycs)
        {
            var taskId = SelectTask.ID;
            var cyc = cycs[0].CYC;

            CycBindingBaseKeyBLL cbb = new CycBindingBaseKeyBLL(SelectProject.DBName);
            List<SumThs> result = new List<SumThs>();


            List<List<SumThs>> ss = new List<List<SumThs>>();
            for (int i = 0; i < cycs.Count; i++)
            {
                // A new batch starts once the last one reaches its 200 capacity. The check runs
                // before each Add, so no batch grows beyond 200.
                if (ss.Count == 0 || ss[ss.Count - 1].Count >= ss[ss.Count - 1].Capacity)
                    ss.Add(new List<SumThs>(200));
                var cc = cycs[i];
                var st = new SumThs
                {
                    PointName = cc.POINT_NAME,
                    PointId = cc.PointId,
                    AcdN = cc.Ac_dN,
                    AcdE = cc.Ac_dE,
                    AcdZ = cc.Ac_dZ
                };
                result.Add(st);
                ss[ss.Count - 1].Add(st);
            }

            var tasks = new Task[ss.Count];
            int index = 0;
            // Base-cycle bindings for every point are loaded once and then read by every task.
            cbb.ListALL(cyc, taskId, cycs.Select(tt => new PointId() { POINT_NAME = tt.POINT_NAME, ID = tt.PointId }), out var bcs);
            int process = 0;
            foreach (var group in ss)
            {
                tasks[index++] = Task.Run(() =>
                {
                    foreach (var sumth in group)
                    {
                        var cb = bcs.FirstOrDefault(tt => tt.PointId == sumth.PointId);
                        // A point with no binding, or whose BaseKey is not an integer, keeps only
                        // name, id and Acd*, so its sums and cycle columns stay 0.
                        if (cb == null)
                            continue;

                        if (!int.TryParse(cb.BaseKey, out var baseCyc))
                            continue;

                        long pid = sumth.PointId;
                        // The per-point query covers baseCyc..cyc; its return value is not
                        // checked.
                        cycBLL.List(tt => tt.TaskId == taskId && tt.CYC <= cyc && tt.CYC >= baseCyc && tt.PointId == pid, out var cbs);

                        var newCbs = new List<Cyc>();
                        // Keeps one record per cycle. OrderBy is stable, so among duplicates the
                        // one first in query order wins.
                        foreach (var c in cbs.OrderBy(tt => tt.CYC))
                        {
                            if (newCbs.Count == 0)
                                newCbs.Add(c);
                            else
                            {
                                if (newCbs[newCbs.Count - 1].CYC == c.CYC)
                                    continue;
                                newCbs.Add(c);
                            }
                        }

                        // Example: This_dZ values -1.2, 0.5 and -0.3 in cycles 3..5 give SumThsdZ
                        // -1.0.
                        sumth.SumThsdN = newCbs.Sum(tt => tt.This_dN);
                        sumth.SumThsdE = newCbs.Sum(tt => tt.This_dE);
                        sumth.SumThsdZ = newCbs.Sum(tt => tt.This_dZ);


                        // Starting at MinValue lets the first record always set the maximum. The
                        // strict > keeps the earliest cycle on ties, so in the example above
                        // MaxThdZCyc is 3 (|-1.2|).
                        var maxThsdN = double.MinValue;
                        var maxThsdE = double.MinValue;
                        var maxThsdZ = double.MinValue;
                        foreach (var m in newCbs)
                        {
                            if (Math.Abs(m.This_dN) > maxThsdN)
                            {
                                maxThsdN = Math.Abs(m.This_dN);
                                sumth.MaxThdNCyc = m.CYC;
                            }
                            if (Math.Abs(m.This_dE) > maxThsdE)
                            {
                                maxThsdE = Math.Abs(m.This_dE);
                                sumth.MaxThdECyc = m.CYC;
                            }
                            if (Math.Abs(m.This_dZ) > maxThsdZ)
                            {
                                maxThsdZ = Math.Abs(m.This_dZ);
                                sumth.MaxThdZCyc = m.CYC;
                            }
                        }

                        sumth.BaseCyc = baseCyc;

                        // Inherited values are filled only when InheritAc is set, InheritCyc
                        // parses, and a record exists for that cycle. Otherwise the Inh fields
                        // stay 0 and the before-inheritance columns equal Acd*.
                        if (cb.InheritAc && int.TryParse(cb.InheritCyc, out var inhCyc))
                        {
                            if (cycBLL.GetModel(tt => tt.TaskId == taskId && tt.CYC == inhCyc && tt.PointId == pid, out var bc))
                            {
                                sumth.AcdNInh = bc.Ac_dN;
                                sumth.AcdEInh = bc.Ac_dE;
                                sumth.AcdZInh = bc.Ac_dZ;
                                sumth.InhCyc = inhCyc;
                            }
                        }
                    }
                    // After each batch, progress is reported as batches done out of the total.
                    process++;
                    risProcessChange(tasks.Length, process, FormatHelper.GetWord("Querying"));
                });
            }
            Task.WaitAll(tasks);

            // Reports 1 of 1 with the localized "Empty" text once all batches are done.
            risProcessChange(1, 1, FormatHelper.GetWord("Empty"));

            return result;
        }

        /// <summary>
        /// Writes the title, merged over columns 0–17, at currentRow and the 18 column labels on
        /// the next row, advancing currentRow by 2.
        /// </summary>
        private void SetHeader(EPPlusHelper excel, ref int currentRow, int sheetIndex, string title)
        {


            excel.MergedRegion(currentRow, 0, 0, 17, sheetIndex);
            excel.SetCellValue(currentRow, 0, title, sheetIndex);
            excel.SetRangeCellStyle(currentRow, 0, 0, 17, sheetIndex, 0);
            currentRow++;

            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("ThisDnSum"), sheetIndex);
            excel.SetCellValue(currentRow, 2, FormatHelper.GetWord("SumOfThisdE"), sheetIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("SumOfThisdZ"), sheetIndex);
            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("Accumulated_dN_before_inheritance"), sheetIndex);
            excel.SetCellValue(currentRow, 5, FormatHelper.GetWord("Accumulated_dE_before_inheritance"), sheetIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("Accumulated_dZ_before_inheritance"), sheetIndex);
            excel.SetCellValue(currentRow, 7, FormatHelper.GetWord("Accumulated_dN_inheritance_amount"), sheetIndex);
            excel.SetCellValue(currentRow, 8, FormatHelper.GetWord("Accumulated_dE_inheritance_amount"), sheetIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("Accumulated_dZ_inheritance_amount"), sheetIndex);
            excel.SetCellValue(currentRow, 10, FormatHelper.GetWord("Accumulated_dN_after_inheritance"), sheetIndex);
            excel.SetCellValue(currentRow, 11, FormatHelper.GetWord("DEAfterCumulative"), sheetIndex);
            excel.SetCellValue(currentRow, 12, FormatHelper.GetWord("DZAfterCumulative"), sheetIndex);
            excel.SetCellValue(currentRow, 13, FormatHelper.GetWord("BaesPeroid"), sheetIndex);
            excel.SetCellValue(currentRow, 14, FormatHelper.GetWord("Inheritance_cycle"), sheetIndex);
            excel.SetCellValue(currentRow, 15, FormatHelper.GetWord("The_maximum_period_of_dN_this_time"), sheetIndex);
            excel.SetCellValue(currentRow, 16, FormatHelper.GetWord("The_maximum_cycle_of_dE_this_time"), sheetIndex);
            excel.SetCellValue(currentRow, 17, FormatHelper.GetWord("The_maximum_cycle_of_dZ_this_time"), sheetIndex);
            currentRow++;
        }

        /// <summary>
        /// Writes one row per SumThs in list order, with point names passed through the replacement
        /// list and values in "0.00" format. Columns 4–6 are Acd minus the inherited amount, e.g.
        /// AcdZ -8.00 with AcdZInh -3.00 gives -5.00. Columns 7–9 are the inherited amounts, and
        /// 10–12 the current cumulative values.
        /// </summary>
        private void FillTable(EPPlusHelper excel, List<SumThs> sumThs, ref int currentRow, int sheetIndex, List<ReportPointNameReplace> pnrs)
        {
            foreach (var st in sumThs)
            {
                excel.SetCellValue(currentRow, 0, GetPointName(st.PointName, pnrs), sheetIndex);
                excel.SetCellValue(currentRow, 1, st.SumThsdN, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 2, st.SumThsdE, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 3, st.SumThsdZ, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 4, st.AcdN - st.AcdNInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 5, st.AcdE - st.AcdEInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 6, st.AcdZ - st.AcdZInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 7, st.AcdNInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 8, st.AcdEInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 9, st.AcdZInh, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 10, st.AcdN, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 11, st.AcdE, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 12, st.AcdZ, sheetIndex, "0.00");
                excel.SetCellValue(currentRow, 13, st.BaseCyc, sheetIndex);
                excel.SetCellValue(currentRow, 14, st.InhCyc, sheetIndex);
                excel.SetCellValue(currentRow, 15, st.MaxThdNCyc, sheetIndex);
                excel.SetCellValue(currentRow, 16, st.MaxThdECyc, sheetIndex);
                excel.SetCellValue(currentRow, 17, st.MaxThdZCyc, sheetIndex);
                currentRow++;
            }
        }
    }
}
