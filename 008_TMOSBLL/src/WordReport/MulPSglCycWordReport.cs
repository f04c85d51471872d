/*
 * Builds a Word report with one table and one line chart per observation cycle, comparing each
 * point's N, E, Z coordinates with the base and previous cycles. InsertToWord loads the file
 * resolved by GetTargetFileName, finds the paragraph holding the <#Name#> marker and hands it to
 * InsertReport. InsertReport walks the selected cycle range, loads this-cycle and previous-cycle
 * tables, then calls SetHeader, fillTable and GetChart, inserting each result after the marker
 * paragraph. SetHeader and fillTable share a row counter passed by ref, so the header must be
 * written first to move the counter past its three rows. Progress is reported through
 * risProcessChange and reset when the document is done.
 */
using QuariLor;
using Xceed.Document.NET;
using Xceed.Words.NET;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.WordReport
{
    public class MulPSglCycWordReport : BaseWordReportHandler, IWordReportHandler
    {
        /// <summary>
        /// Sets the flags read by the base handler: a point team must be selected, single points
        /// and the variable model need not be, chart output is allowed and point-name replacement
        /// is enabled; output defaults to doc.
        /// </summary>
        public MulPSglCycWordReport()
        {
            Name = FormatHelper.GetWord("MutPointSiglePeroidReport");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;

            CanOutPutChart = true;
            FileExtend = "doc";//默认输出格式

            IsEnableUsePointNameReplace = true;
        }

        /// <summary>
        /// Writes a three-row header over 16 columns: column 0 holds the point name, and five
        /// groups of three columns (base, previous, this, change, cumulative) each end in N, E, Z
        /// cells on row 2. Rows 0 and 1 are merged group by group, and each merge collapses three
        /// cells into one, so the next group's first cell shifts down: after MergeCells(1,3) the
        /// cells first at 4..6 sit at 2..4, which is why the merges read (1,3), (2,4), (3,5),
        /// (4,6), (5,7). Row 2 is never merged, so its cells keep indices 1..15.
        /// </summary>
        public static void SetHeader(Table table, DateTime? firstTime, DateTime? lastTime, DateTime? thisTime, ref int currentRow)
        {
            //合并第一列
            table.MergeCellsInColumn(0, 0, 2);
            table.Rows[0].Cells[0].Paragraphs[0].Append(FormatHelper.GetWord("PointName"));

            table.Rows[0].MergeCells(1, 3);
            table.Rows[0].Cells[1].Paragraphs[0].Append(FormatHelper.GetWord("BaesPeroid"));
            //第二列合并2行
            table.Rows[1].MergeCells(1, 3);
            table.Rows[2].Cells[1].Paragraphs[0].Append("N");
            table.Rows[2].Cells[2].Paragraphs[0].Append("E");
            table.Rows[2].Cells[3].Paragraphs[0].Append("Z");

            table.Rows[0].MergeCells(2, 4);
            table.Rows[0].Cells[2].Paragraphs[0].Append(FormatHelper.GetWord("Previous_peroid_observation"));

            table.Rows[1].MergeCells(2, 4);
            if (lastTime.HasValue)
            {
                // The previous cycle's time fills that group's merged row-1 cell; a null time
                // leaves the cell empty.
                table.Rows[1].Cells[2].Paragraphs[0].Append(lastTime.Value.ToString("yyyy/MM/dd HH:mm"));
            }
            table.Rows[2].Cells[4].Paragraphs[0].Append("N");
            table.Rows[2].Cells[5].Paragraphs[0].Append("E");
            table.Rows[2].Cells[6].Paragraphs[0].Append("Z");

            table.Rows[0].MergeCells(3, 5);
            table.Rows[0].Cells[3].Paragraphs[0].Append(FormatHelper.GetWord("This_observation_period"));

            table.Rows[1].MergeCells(3, 5);
            if (thisTime.HasValue)
            {
                table.Rows[1].Cells[3].Paragraphs[0].Append(thisTime.Value.ToString("yyyy/MM/dd HH:mm"));
            }
            table.Rows[2].Cells[7].Paragraphs[0].Append("N");
            table.Rows[2].Cells[8].Paragraphs[0].Append("E");
            table.Rows[2].Cells[9].Paragraphs[0].Append("Z");

            table.Rows[0].MergeCells(4, 6);
            table.Rows[0].Cells[4].Paragraphs[0].Append(FormatHelper.GetWord("This_change_amount"));

            table.Rows[1].MergeCells(4, 6);
            // The change and cumulative groups show the unit on row 1 instead of a time.
            table.Rows[1].Cells[4].Paragraphs[0].Append("mm");
            table.Rows[2].Cells[10].Paragraphs[0].Append("N");
            table.Rows[2].Cells[11].Paragraphs[0].Append("E");
            table.Rows[2].Cells[12].Paragraphs[0].Append("Z");

            table.Rows[0].MergeCells(5, 7);
            table.Rows[0].Cells[5].Paragraphs[0].Append(FormatHelper.GetWord("CumulativeVariation"));

            table.Rows[1].MergeCells(5, 7);
            table.Rows[1].Cells[5].Paragraphs[0].Append("mm");
            table.Rows[2].Cells[13].Paragraphs[0].Append("N");
            table.Rows[2].Cells[14].Paragraphs[0].Append("E");
            table.Rows[2].Cells[15].Paragraphs[0].Append("Z");
            // Moves the shared counter to index 3, the first data row, which is where fillTable
            // starts writing.
            currentRow += 3; //跳过3行表头
        }

        /// <summary>
        /// 填充单周期表
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="ThisDT">本期单周期数据</param>
        /// <param name="LastDT">上期单周期数据</param>
        public void fillTable(Table excel, DataTable ThisDT, DataTable LastDT, List<Cyc> firstCycDatas, List<ReportPointNameReplace> reportPointNameReplaces, ref int currentRowIndex)
        {
            // Formats come from project precisions: with NCoordinatePre = 3, Nformat is "F3" and
            // 1234.56789 prints as 1234.568; changes use NVariationPre the same way.
            string Nformat = $"F{SelectProject.NCoordinatePre}";
            string dFormat = $"F{SelectProject.NVariationPre}";
            var cycs = firstCycDatas;
            // Writes one row per ThisDT row starting at currentRowIndex; the by-ref counter ends
            // one past the last data row. Columns 1-3 hold base data, 4-6 previous, 7-9 this
            // cycle, 10-12 this change and 13-15 cumulative change, matching SetHeader's row-2
            // layout.
            for (int i = 0; i < ThisDT.Rows.Count; i++, currentRowIndex++)
            {
                string pn = ThisDT.Rows[i]["POINT_NAME"].ToString();
                // The first replacement whose SourcePointName matches is shown, otherwise the raw
                // name; the lookups below still match on the raw name.
                var replace = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == pn);
                excel.Rows[currentRowIndex].Cells[0].Paragraphs[0].Append(replace == null ? pn : replace.TargetPointName);
                excel.Rows[currentRowIndex].Cells[7].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["N"]).ToString(Nformat));
                excel.Rows[currentRowIndex].Cells[8].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["E"]).ToString(Nformat));
                excel.Rows[currentRowIndex].Cells[9].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["Z"]).ToString(Nformat));

                excel.Rows[currentRowIndex].Cells[10].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["This_dN"]).ToString(dFormat));
                excel.Rows[currentRowIndex].Cells[11].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["This_dE"]).ToString(dFormat));
                excel.Rows[currentRowIndex].Cells[12].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["This_dZ"]).ToString(dFormat));

                excel.Rows[currentRowIndex].Cells[13].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["Ac_dN"]).ToString(dFormat));
                excel.Rows[currentRowIndex].Cells[14].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["Ac_dE"]).ToString(dFormat));
                excel.Rows[currentRowIndex].Cells[15].Paragraphs[0].Append(Convert.ToDouble(ThisDT.Rows[i]["Ac_dZ"]).ToString(dFormat));

                //循环查找上期数据
                for (int j = 0; j < LastDT.Rows.Count; j++)
                {
                    // Previous-cycle coordinates are matched by point name, first match only; a
                    // point absent from LastDT leaves columns 4-6 empty.
                    string pn1 = LastDT.Rows[j]["POINT_NAME"].ToString();
                    if (pn1 == pn)
                    {
                        excel.Rows[currentRowIndex].Cells[4].Paragraphs[0].Append(Convert.ToDouble(LastDT.Rows[j]["N"]).ToString(Nformat));
                        excel.Rows[currentRowIndex].Cells[5].Paragraphs[0].Append(Convert.ToDouble(LastDT.Rows[j]["E"]).ToString(Nformat));
                        excel.Rows[currentRowIndex].Cells[6].Paragraphs[0].Append(Convert.ToDouble(LastDT.Rows[j]["Z"]).ToString(Nformat));
                        break;
                    }
                }

                //循环查找首期数据
                var firstdata = cycs.Find(p => p.POINT_NAME == pn);
                // Base coordinates come from firstCycDatas by point name; a point not found there
                // leaves columns 1-3 blank.
                if (firstdata != null)
                {
                    excel.Rows[currentRowIndex].Cells[1].Paragraphs[0].Append(firstdata.N.ToString(Nformat));
                    excel.Rows[currentRowIndex].Cells[2].Paragraphs[0].Append(firstdata.E.ToString(Nformat));
                    excel.Rows[currentRowIndex].Cells[3].Paragraphs[0].Append(firstdata.Z.ToString(Nformat));
                }
            }
            // Runs after all cells are filled so every paragraph in the table, header included,
            // ends at 9 pt.
            foreach (var item in excel.Paragraphs)
            {
                item.FontSize(9);
            }
        }
        /// <summary>
        /// Builds a line chart of cumulative dN, dE and dZ with one category per point, in ThisDT
        /// row order. The chart is created from the document but not placed; the caller inserts it.
        /// Series bind by the property names "Key" and "Value", so those strings must match
        /// KeyValue's properties.
        /// </summary>
        private static LineChart GetChart(DataTable ThisDT, DocX document)
        {
            LineChart chart = document.AddChart<LineChart>();

            var dcSource = new List<KeyValue>(ThisDT.Rows.Count);
            var eSource = new List<KeyValue>(ThisDT.Rows.Count);
            var zSource = new List<KeyValue>(ThisDT.Rows.Count);
            for (int i = 0; i < ThisDT.Rows.Count; i++)
            {
                string pn = ThisDT.Rows[i]["POINT_NAME"].ToString();
                double dn = Convert.ToDouble(ThisDT.Rows[i]["Ac_dN"]);
                double de = Convert.ToDouble(ThisDT.Rows[i]["Ac_dE"]);
                double dz = Convert.ToDouble(ThisDT.Rows[i]["Ac_dZ"]);
                dcSource.Add(new KeyValue() { Key = pn, Value = dn });
                eSource.Add(new KeyValue() { Key = pn, Value = de });
                zSource.Add(new KeyValue() { Key = pn, Value = dz });

            }

            Series series1 = new Series(FormatHelper.GetWord("DNCumulative"));
            series1.Bind(dcSource, "Key", "Value");
            chart.AddSeries(series1);

            Series series2 = new Series(FormatHelper.GetWord("Accumulated_dE"));
            series2.Bind(eSource, "Key", "Value");
            chart.AddSeries(series2);

            Series series3 = new Series(FormatHelper.GetWord("CumulativedZ"));
            series3.Bind(zSource, "Key", "Value");
            chart.AddSeries(series3);

            chart.AddLegend(ChartLegendPosition.Bottom, true);

            return chart;
        }
        #region 单周期报告
        /// <summary>
        /// 将数据插入word
        /// </summary>
        /// <param name="targetFileName">输出文件名</param>
        /// <returns></returns>
        public CommonExecuteResult<string> InsertToWord(string targetFileName = null)
        {
            var rsl = new CommonExecuteResult<string>();
            CycBindingBaseKeyBLL cycBll = new CycBindingBaseKeyBLL(SelectProject.DBName);
            // The resolved path in rsl.Content is what gets loaded below; a failure here returns
            // before any document is opened.
            rsl = GetTargetFileName(targetFileName);
            if (!rsl.IsSuccess)
            {
                return rsl;
            }
            // The marker is the handler's localized Name wrapped as <#Name#>, so the template must
            // contain that exact text.
            string bookMark = "<#" + Name + "#" + ">";
            //1.根据模板文件创建文档
            using (DocX document = DocX.Load(rsl.Content))
            {
                //查找书签
                var p1 = document.Paragraphs.FirstOrDefault(t => t.Text.Contains(bookMark));
                // Only the first paragraph containing the marker is used; without one the report
                // fails and nothing is saved.
                if (p1 == null)
                {
                    return rsl.SetInnerExecption(FormatHelper.GetWord("MarkNoSetFormat", Name));
                }
                // The marker text is replaced first, and this paragraph then serves as the anchor
                // every cycle's table is inserted after.
                p1.ReplaceText(bookMark, FormatHelper.GetWord("Empty"));
                var rsl1 = InsertReport(document, p1);
                if (rsl1.IsSuccess)
                {
                    rsl.IsSuccess = true;
                    // The document is saved only when InsertReport succeeds; otherwise its
                    // exception is copied into the result.
                    document.Save(""); //更新保存到本文件
                }
                else
                {
                    rsl.InnerException = rsl1.InnerException;
                }
            }

            // Resets progress to zero after the document is closed.
            risProcessChange(0, 0, FormatHelper.GetWord("Empty"));
            return rsl;
        }

        /// <summary>
        /// Writes one table and one chart for each cycle from SelectStartCyc to SelectEndCyc
        /// inclusive. Point-name replacements for the current task and the full point list are
        /// loaded once; if the point list cannot be read, the method returns with that exception
        /// and no table.
        /// </summary>
        private QuariLor.CommonExecuteResult InsertReport(DocX document, Paragraph p1)
        {
            var rsl = new CommonExecuteResult();

            long taskId = SelectTask.ID;
            ReportPointNameReplaceBLL rbll = new ReportPointNameReplaceBLL(SelectProject.DBName);
            rbll.List(t => t.TaskId == taskId, out List<ReportPointNameReplace> replaces);
            PointIdBLL pointBll = new PointIdBLL(SelectProject.DBName);

            if (!pointBll.ListAll(out List<PointId> points))
            {
                rsl.InnerException = pointBll.LastException;
                return rsl;
            }

            long taskID = SelectTask.ID;
            OriginalDataBLL odbll = new OriginalDataBLL(SelectProject.DBName);
            //写入数据到表格
            for (int SelectCyc = SelectStartCyc; SelectCyc <= SelectEndCyc; SelectCyc++)
            {
                // Progress is reported before any skip, as total = end - start and done = offset:
                // for cycles 3..7, cycle 5 reports 2 of 4.
                risProcessChange(SelectEndCyc - SelectStartCyc, SelectCyc - SelectStartCyc, FormatHelper.GetWord("ExportIngThePeroidDataFormat", SelectCyc));
                // Cycle 1 never gets a table, even when it lies in the selected range.
                if (SelectCyc == 1) continue;
                DateTime? firstTime = null;
                var firstdatas = cycBLL.GetBaseCycData(taskID, currentCyc: SelectCyc, pids: points);
                // The base-period time is the earliest Time among the base records; with none it
                // stays null.
                if (firstdatas.Count > 0) firstTime = firstdatas.Min(t => t.Time); //首期的观测时间，是最小的
                // preCyc, the cycle compared against, comes from the original data; its latest
                // Time becomes the previous-period time, null when the query fails.
                int preCyc = odbll.GetLastCyc(SelectCyc, taskID);
                DateTime? preTime;
                if (!cycBLL.Max(p => p.Time, p => p.TaskId == taskID && p.CYC == preCyc, out preTime))
                {
                    preTime = null;
                }
                DateTime? SelectTime;
                if (!cycBLL.Max(p => p.Time, p => p.TaskId == taskID && p.CYC == SelectCyc, out SelectTime))
                {
                    SelectTime = null;
                }

                //本期测量的数据及收敛数据
                if (!cycBLL.ListCycOrderByTeam(SelectCyc, SelectPointTeam, SelectTask.ID, out DataTable ThisDT, true)) continue;
                // Both this cycle's and preCyc's tables must load; if either fails, the cycle is
                // skipped with no table or chart.
                if (!cycBLL.ListCycOrderByTeam(preCyc, SelectPointTeam, SelectTask.ID, out DataTable LastDT, true)) continue;
                // Set true for every cycle that reaches here, so each table is followed by a
                // chart.
                IsOutPutChart = true;
                //解析表头
                int currentRow = 0;
                // Rows are data rows plus 3 header rows, with 16 columns: 5 points give an 8 x 16
                // table, placed directly after the marker paragraph.
                Table table = p1.InsertTableAfterSelf(ThisDT.Rows.Count + 3, 16);
                var firstCycDatas = firstdatas;
                SetHeader(table, firstTime, preTime, SelectTime, ref currentRow);
                fillTable(table, ThisDT, LastDT, firstCycDatas, replaces, ref currentRow);
                if (IsOutPutChart)
                {
                    LineChart ch = GetChart(ThisDT, document);
                    // A paragraph built from p1 is inserted after the table, and the chart is
                    // placed after that paragraph.
                    var cp = table.InsertParagraphAfterSelf(p1);
                    document.InsertChartAfterParagraph(ch, cp, 432, 252);
                }

            }
            rsl.IsSuccess = true;
            return rsl;
        }
        #endregion 单周期报告
        /// <summary>
        /// One chart point: Key is the category (point name), Value the cumulative change. GetChart
        /// binds these by name, so renaming either property breaks the series.
        /// </summary>
        public class KeyValue
        {
            public string Key
            {
                get; set;
            }

            public double Value
            {
                get; set;
            }
        }
    }
}
