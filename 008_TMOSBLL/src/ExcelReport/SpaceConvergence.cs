/*
 * Builds a clearance-convergence workbook with one sheet per configured pair of points, giving for
 * each cycle in the selected range the distance between the two points, the change since the
 * previous cycle and the change since a base cycle. Initial loads the pairs and study points and
 * resolves point names; the pair's position in ConvergenceMates doubles as its sheet index
 * throughout. For each cycle outPut looks up the base cycle through GetFirstCycs, then
 * getConvergences computes distances from averaged cycle data and the differences, using LastCycs
 * to carry the previous cycle's values between iterations. Optional line charts for both
 * differences are placed under each sheet's table before saving.
 */
using AlveTix.Excel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// State held in fields is reset by Initial at the start of each export, so one instance can be
    /// exported again.
    /// </summary>
    public class SpaceConvergence : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler, ISpaceConvergenceExcel
    {
        /// <summary>
        /// Created in Initial with the project database and used to load the per-cycle Ch records.
        /// </summary>
        ChBLL chBLL;
        ConvergenceMateBLL ConvergenceMateBLL;
        /// <summary>
        /// Holds the study points that SetConvergenceMate uses to look up point names from IDs.
        /// </summary>
        List<StudyPoint> studyPoints = new List<StudyPoint>();
        /// <summary>
        /// The convergences of the last cycle processed, used as the reference for the this-cycle
        /// difference.
        /// </summary>
        List<Convergence> LastCycs { get; } = new List<Convergence>();
        /// <summary>
        /// Only pairs whose two points both resolved; IndexOf on this list gives the sheet of a
        /// pair.
        /// </summary>
        List<ConvergenceMate> ConvergenceMates { get; } = new List<ConvergenceMate>();
        /// <summary>
        /// No point selection is needed because the pairs come from the database;
        /// IsNeedExtraSetting lets ExtraSet open the pair setup first.
        /// </summary>
        public SpaceConvergence()
        {
            this.PreviewPicturePath = RootDir + "\\Picture\\净空收敛.png";
            this.Name = QuariLor.FormatHelper.GetWord("SpaceConvergence");
            this.Alias = QuariLor.FormatHelper.GetWord("Clearance_convergence");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = false;
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            CanOutPutChart = true;
            EnableRemoveNullRow = false;
            IsNeedExtraSetting = true;
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // Runs the export on a thread-pool task so the caller can await it.
            return await Task.Run(new Func<CommonExecuteResult<List<string>>>(() => { return outPut(); }));
        }
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> ceResult = new CommonExecuteResult<List<string>>();
            ceResult.Content = new List<string>();
            // Loads pairs and study points first; with no pairs or no study points the export
            // stops before a workbook is created.
            CommonExecuteResult ceInitial = Initial();
            if (!ceInitial.IsSuccess)
            {
                ceResult.InnerException = ceInitial.InnerException;
                return ceResult;
            }
            using (AlveTix.Excel.EPPlusHelper npoiExcel = new EPPlusHelper())
            {
                //创建文件
                ceInitial = npoiExcel.Initial();
                if (!ceInitial.IsSuccess)
                {
                    ceResult.InnerException = ceInitial.InnerException;
                    return ceResult;
                }
                // With cycles 3 to 7 this is 4, one less than the number of cycles, so progress is
                // shown against that count.
                int totalExpCount = SelectEndCyc - SelectStartCyc;
                int thisExpCount = 1;
                // Headers for every pair's sheet are written once, before any cycle data.
                SetHeader(npoiExcel);
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    List<Convergence> firstCycs;
                    CommonExecuteResult ceGetFirst = GetFirstCycs(i, out firstCycs);
                    // A cycle whose base lookup fails is skipped without a progress step, leaving
                    // its row empty.
                    if (!ceGetFirst.IsSuccess)
                    {
                        continue;
                    }
                    //更新进度
                    risProcessChange(totalExpCount, thisExpCount++, FormatHelper.GetWord("ExportIngThePeroidDataFormat", i));
                    // Returns an empty list if the cycle's records cannot be loaded, and then
                    // nothing is written for the cycle.
                    List<Convergence> convergences = getConvergences(i, firstCycs);
                    //填充数据
                    int rowIndex = i - SelectStartCyc + 2;
                    // The row comes from the cycle number, not from a counter, so skipped cycles
                    // leave gaps: with SelectStartCyc 5, cycle 7 lands in row 4. Each item goes to
                    // its pair's sheet.
                    foreach (Convergence item in convergences)
                    {
                        npoiExcel.SetCellValue(rowIndex, 0, item.CYC.ToString(), ConvergenceMates.IndexOf(item.ConvergenceMate));
                        // A null value writes no number; the cell gets style 0 instead, so the
                        // blank is still formatted like the table.
                        if (item.SpaceDistacne != null)
                        {
                            npoiExcel.SetCellValue(rowIndex, 1, item.SpaceDistacne.Value, ConvergenceMates.IndexOf(item.ConvergenceMate), "0.0000");
                        }
                        else
                        {
                            npoiExcel.SetRangeCellStyle(rowIndex, rowIndex, 1, 1, ConvergenceMates.IndexOf(item.ConvergenceMate), 0);
                        }
                        if (item.This_DisDiff != null)
                        {
                            // The differences are already scaled to the chart's mm unit, so two
                            // decimals are shown, while the raw distance gets four.
                            npoiExcel.SetCellValue(rowIndex, 2, item.This_DisDiff.Value, ConvergenceMates.IndexOf(item.ConvergenceMate), "0.00");
                        }
                        else
                        {
                            npoiExcel.SetRangeCellStyle(rowIndex, rowIndex, 2, 2, ConvergenceMates.IndexOf(item.ConvergenceMate), 0);
                        }
                        if (item.Ac_DisDiff != null)
                        {
                            npoiExcel.SetCellValue(rowIndex, 3, item.Ac_DisDiff.Value, ConvergenceMates.IndexOf(item.ConvergenceMate), "0.00");
                        }
                        else
                        {
                            npoiExcel.SetRangeCellStyle(rowIndex, rowIndex, 3, 3, ConvergenceMates.IndexOf(item.ConvergenceMate), 0);
                        }
                    }
                }

                // Charts follow all data, because their positions depend only on the cycle range
                // and not on the rows actually filled.
                foreach (ConvergenceMate item in ConvergenceMates)
                {//生成拆线图
                    if (IsOutPutChart)
                    {
                        // The data range covers columns 0–3 from header row 1; series column 2 is
                        // the this-cycle value. For cycles 1 to 10 the data fills rows 2–11 and
                        // this chart takes rows 12–22.
                        npoiExcel.CreateChartByMultiColumn(ChartType.LineMarkers, ConvergenceMates.IndexOf(item),
                            new ExcelRange() { FirstColumn = 0, LastColumn = 10, FirstRow = SelectEndCyc - SelectStartCyc + 3, LastRow = SelectEndCyc - SelectStartCyc + 3 + 10 },
                            new ExcelRange() { FirstColumn = 0, LastColumn = 3, FirstRow = 1, LastRow = SelectEndCyc - SelectStartCyc + 2 },
                            new int[] { 2 }, item.Point1Name + "|" + item.Point2Name + FormatHelper.GetWord("The_net_clearance_convergence_this_time"), FormatHelper.GetWord("Peroid"), "mm");
                        // Stacked below the first chart with one spare row, plotting column 3, the
                        // accumulated value: for cycles 1 to 10 it takes rows 23–33.
                        npoiExcel.CreateChartByMultiColumn(ChartType.LineMarkers, ConvergenceMates.IndexOf(item),
                            new ExcelRange() { FirstColumn = 0, LastColumn = 10, FirstRow = SelectEndCyc - SelectStartCyc + 3 + 1 + 10, LastRow = SelectEndCyc - SelectStartCyc + 3 + 1 + 10 + 10 },
                            new ExcelRange() { FirstColumn = 0, LastColumn = 3, FirstRow = 1, LastRow = SelectEndCyc - SelectStartCyc + 2 },
                            new int[] { 3 }, item.Point1Name + "|" + item.Point2Name + FormatHelper.GetWord("CumulativeConvergence51C07A7A2"), FormatHelper.GetWord("Peroid"), "mm");
                    }
                    // Fits the header row and the rows that follow it, one row fewer than the
                    // number of data rows.
                    npoiExcel.AutoFitCellSize(1, 1 + totalExpCount, 0, 3, ConvergenceMates.IndexOf(item));
                }
                // The file name uses the task name and the cycle range, with no variation suffix
                // because both differences are on every sheet.
                string fileName = string.Format(FormatHelper.GetWord("PeriodRangeConvergenceFormat"), SelectTask.TaskName, SelectStartCyc, SelectEndCyc);
                string filepath = GetFileFullName(FileDir, fileName);
                CommonExecuteResult ceSaveFile = npoiExcel.Save(filepath);
                // On a save failure the helper's exception is returned and no path is reported.
                if (!ceSaveFile.IsSuccess)
                {
                    ceResult.InnerException = ceSaveFile.InnerException;
                    return ceResult;
                }
                ceResult.Content.Add(filepath);
                ceResult.IsSuccess = true;
                return ceResult;
            }
        }
        /// <summary>
        /// 设置表格标题栏
        /// </summary>
        /// <param name="exp"></param>
        private void SetHeader(EPPlusHelper exp)
        {
            // Writes sheet by sheet in list order; outPut and the charts address each sheet by the
            // same IndexOf position.
            foreach (var item in ConvergenceMates)
            {
                // Row 0 is the title merged across the four table columns, and row 1 holds the
                // column headers.
                exp.MergedRegion(0, 0, 0, 3, ConvergenceMates.IndexOf(item));
                exp.SetCellValue(0, 0, item.Point1Name + "|" + item.Point2Name + FormatHelper.GetWord("Clearance_convergence"), ConvergenceMates.IndexOf(item));
                exp.SetRangeCellStyle(0, 0, 0, 3, ConvergenceMates.IndexOf(item), exp.TITLE_CELL_STYLE);
                // The sheet alias is the "P1|P2" pair name, and the title adds the localized
                // clearance word to it.
                exp.SetSheetAlias(item.Point1Name + "|" + item.Point2Name, ConvergenceMates.IndexOf(item));
                exp.SetCellValue(1, 0, FormatHelper.GetWord("Peroid"), ConvergenceMates.IndexOf(item));
                exp.SetCellValue(1, 1, FormatHelper.GetWord("Spatial_distance"), ConvergenceMates.IndexOf(item));
                exp.SetCellValue(1, 2, FormatHelper.GetWord("CurrentConvergenceValue"), ConvergenceMates.IndexOf(item));
                exp.SetCellValue(1, 3, FormatHelper.GetWord("CumulativeConvergenceValue"), ConvergenceMates.IndexOf(item));
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        private CommonExecuteResult Initial()
        {
            // Creates fresh data-access objects for the selected project's database on every
            // export.
            CommonExecuteResult ceResult = new CommonExecuteResult();
            chBLL = new ChBLL(SelectProject.DBName);
            ConvergenceMateBLL = new ConvergenceMateBLL(SelectProject.DBName);
            StudyPointBLL studyPointBLL = new StudyPointBLL(SelectProject.DBName);
            // Clearing these prevents pairs or previous-cycle values from an earlier export from
            // leaking into this one.
            LastCycs.Clear();
            studyPoints.Clear();
            ConvergenceMates.Clear();
            List<ConvergenceMate> convlist;
            if (!ConvergenceMateBLL.ListAll(out convlist))
            {
                ceResult.InnerException = ConvergenceMateBLL.LastException;
                return ceResult;
            }
            // An empty pair list is reported as an error, because there would be no sheets to
            // write.
            if (convlist.Count < 1)
            {
                ceResult.InnerException = new Exception(FormatHelper.GetWord("No_clear_space_convergence_set"));
                return ceResult;
            }
            List<StudyPoint> points;
            if (!studyPointBLL.ListAll(out points))
            {
                ceResult.InnerException = studyPointBLL.LastException;
                return ceResult;
            }
            // Pair names come from study points, so with none no pair could be resolved.
            if (points.Count < 1)
            {
                ceResult.InnerException = new Exception(FormatHelper.GetWord("No_learning_points"));
                return ceResult;
            }
            studyPoints.AddRange(points);
            // Must run after studyPoints is filled, because names are resolved from it.
            this.SetConvergenceMate(convlist);
            ceResult.IsSuccess = true;
            return ceResult;
        }
        /// <summary>
        /// 库中存储的只有点pointID。要设置为有点名的ConvergenceMate
        /// </summary>
        /// <param name="convlist"></param>
        private void SetConvergenceMate(List<ConvergenceMate> convlist)
        {
            // Stored pairs only hold point IDs; each is given both point names and then added to
            // ConvergenceMates.
            foreach (var item in convlist)
            {
                var p1 = studyPoints.Find(s => { return s.ID == item.Point1Id; });
                var p2 = studyPoints.Find(s => { return s.ID == item.Point2Id; });
                // A pair with either point missing is dropped silently and gets no sheet.
                if (p1 == null || p2 == null)
                    continue;
                item.Point1Name = p1.POINT_NAME;
                item.Point2Name = p2.POINT_NAME;
                ConvergenceMates.Add(item);
            }
        }
        /// <summary>
        /// One pair's result for one cycle: distance between the two points and its differences to
        /// the previous and the base cycle; null means not available.
        /// </summary>
        private class Convergence
        {
            public ConvergenceMate ConvergenceMate { get; set; }
            public double? SpaceDistacne { get; set; }
            public int CYC { get; set; }
            public double? This_DisDiff { get; set; }
            public double? Ac_DisDiff { get; set; }
        }

        /// <summary>
        /// Set from outside; ExtraSet uses it to let the pairs be configured.
        /// </summary>
        public ISpaceConvergenceSetter SpaceConvergenceSetter { get; set; }

        /// <summary>
        /// 获取基准周期数据
        /// </summary>
        /// <param name="FirstCycs"></param>
        /// <returns></returns>
        private CommonExecuteResult GetFirstCycs(int currentCyc, out List<Convergence> FirstCycs)
        {
            // Finds the base cycle for currentCyc and returns the pair distances of that cycle,
            // with both differences set to zero.
            int baseCyc;
            CommonExecuteResult ceResult = new CommonExecuteResult();
            FirstCycs = new List<Convergence>();
            List<PointId> pointIDs;
            PointIdBLL pointIdBLL = new PointIdBLL(SelectProject.DBName);
            // All point IDs are passed on to narrow the binding lookup for this cycle and task.
            var pointIDExcute = pointIdBLL.ListAll(out pointIDs);
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            List<CycBindingBaseKey> cycBindingBaseKeys;
            // A failed binding query fails this cycle, and outPut then skips it.
            if (!cycBindingBaseKeyBLL.ListALL(currentCyc, SelectTask.ID, pointIDs, out cycBindingBaseKeys))
            {
                ceResult.InnerException = cycBindingBaseKeyBLL.LastException;
                return ceResult;
            }
            // The cycle is bound to a base cycle through a BaseKey, and the key is taken from the
            // binding group with the fewest entries. When no bindings are returned for the cycle
            // the key is null and the base cycle defaults to 1.
            string secondBaseKey
                = cycBindingBaseKeys
                .GroupBy(s => s).OrderBy(s => s.Count()).FirstOrDefault()?.Key.BaseKey;
            // TryParse writes 0 into baseCyc when it fails, for a null or non-numeric key, so 1 is
            // assigned again inside the branch; a key of "3" makes cycle 3 the base.
            baseCyc = 1;
            //如果BaseKey为空，则认为是第一次测量
            if (!int.TryParse(secondBaseKey, out baseCyc))
            {
                //将BaseKey设置为基准周期数
                baseCyc = 1;
            }
            List<Ch> FirstChs;
            // Loads the base cycle's records for the task; if there are none the result is an
            // error and the cycle is skipped.
            if (!chBLL.List(s => s.TaskId == SelectTask.ID && s.CYC == baseCyc, out FirstChs))
            {
                ceResult.InnerException = chBLL.LastException;
                return ceResult;
            }
            if (FirstChs.Count < 1)
            {
                ceResult.InnerException = 
                    new Exception(FormatHelper.GetWord("No_cycle_statistics_were_conducted_for_the_benchmark_cycle"));
                return ceResult;
            }
            // Differences are zero for the base cycle itself, so when it is returned as data it
            // plots as zero.
            FirstCycs.AddRange(initialConvergences(FirstChs, baseCyc));
            foreach (var item in FirstCycs)
            {
                item.This_DisDiff = 0;
                item.Ac_DisDiff = 0;
            }
            ceResult.IsSuccess = true;
            return ceResult;
        }
        /// <summary>
        /// 初始化收敛对象
        /// </summary>
        /// <param name="chs"></param>
        /// <returns></returns>
        private List<Convergence> initialConvergences(List<Ch> chs, int Cyc)
        {
            // Builds one Convergence per resolved pair, in ConvergenceMates order, for the given
            // cycle number.
            List<Convergence> result = new List<Convergence>();
            // The records are averaged per station group first, and distances come only from
            // points in the same averaged station data.
            List<CulCyc> baseCycAvgdatas = CycStatistics.GetAvgCYCbyStGroup(chs);
            foreach (var item in ConvergenceMates)
            {
                result.Add(new Convergence()
                {
                    ConvergenceMate = item,
                    CYC = Cyc,
                    SpaceDistacne = ThreeDAnalysisBLL.GetDistanceBySameStDatas(baseCycAvgdatas, item.Point1Id, item.Point2Id)
                });
            }
            return result;
        }
        /// <summary>
        /// 获得指定周期的收敛数据
        /// </summary>
        /// <param name="Cyc"></param>
        /// <returns></returns>
        private List<Convergence> getConvergences(int Cyc, List<Convergence> FirstCycs)
        {
            // Computes the cycle's distances and its differences to LastCycs and to the base list,
            // then makes this cycle the new LastCycs.
            List<Ch> ThisChs;
            // A failed load returns an empty list, and LastCycs is left unchanged for the next
            // cycle.
            if (!chBLL.List(s => s.CYC == Cyc && s.TaskId == SelectTask.ID, out ThisChs))
                return new List<Convergence>();
            List<Convergence> convergences = initialConvergences(ThisChs, Cyc);
            // Cycle 1 is treated as the base: the base list with its zero differences is returned
            // and stored as the previous cycle, and the freshly computed list is discarded.
            if (Cyc == 1)
            {
                LastCycs.Clear();
                LastCycs.AddRange(FirstCycs);
                return FirstCycs;
            }
            // An empty LastCycs means no earlier cycle was processed in this export, so the
            // previous cycle is loaded directly.
            if (LastCycs.Count < 1)
            {
                List<Ch> LastChs;
                if (chBLL.List(s => s.CYC == Cyc - 1 && s.TaskId == SelectTask.ID, out LastChs))
                {
                    LastCycs.AddRange(initialConvergences(LastChs, Cyc - 1));
                }
            }
            // Each pair is matched by ID with its previous and base values; a difference stays
            // null unless both distances exist.
            foreach (var item in convergences)
            {
                var LastCyc = LastCycs.Find(s => s.ConvergenceMate.ID == item.ConvergenceMate.ID);
                var FirstCyc = FirstCycs.Find(s => s.ConvergenceMate.ID == item.ConvergenceMate.ID);
                if (item.SpaceDistacne != null)
                {
                    if (LastCyc.SpaceDistacne != null)
                    {
                        // Scaled by 1000 to the chart's mm unit: 5.4321 now and 5.4300 before
                        // gives 2.1; a base of 5.4400 gives an accumulated value of −7.9.
                        item.This_DisDiff = (item.SpaceDistacne.Value - LastCyc.SpaceDistacne.Value) * 1000;
                    }
                    if (FirstCyc.SpaceDistacne != null)
                    {
                        item.Ac_DisDiff = (item.SpaceDistacne.Value - FirstCyc.SpaceDistacne.Value) * 1000;
                    }
                }
            }
            // The current results replace LastCycs, including pairs with null distances, which
            // then yield no difference next cycle.
            LastCycs.Clear();
            LastCycs.AddRange(convergences);
            return convergences;
        }

        /// <summary>
        /// Opens the pair setup when a setter is attached and reports success whether or not one
        /// is.
        /// </summary>
        public override CommonExecuteResult ExtraSet()
        {
            if (SpaceConvergenceSetter != null)
            {
                this.SpaceConvergenceSetter.SetSpaceConvergencMate();
                return CommonExecuteResult.Success;
            }
            return CommonExecuteResult.Success;
        }
    }
}
