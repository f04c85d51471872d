/*
 * Builds a daily deformation-change report inside a Word template. InsertToWord finds the
 * paragraph holding the "<#Name#>" marker, then inserts a 14-column table after it for each
 * selected cycle above 1 that has data. SetHeader lays out a three-row header, with date cells
 * taken from the latest times of the previous and current cycles. FillData writes one row per
 * point from the cycle's change data and looks up each point's mileage in the study-point table.
 * The two static helpers share a fixed column layout: point name, mileage, then four
 * North/East/Height groups for this change, cumulative change, this rate and cumulative rate.
 */
using QuariLor;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TMOS_DAL.MODEL;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace TMOS_BLL.WordReport
{
    /// <summary>
    /// 日观测变化量报告
    /// </summary>
    public class DayWordReport : BaseWordReportHandler, IWordReportHandler
    {
        /// <summary>
        /// Configures the report for the host's selection dialog: a point team and user remark text
        /// are requested, while variable model and individual points are not.
        /// </summary>
        public DayWordReport()
        {
            Name = QuariLor.FormatHelper.GetWord("Daily_report");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            NeedUserData = true;
            FileExtend = "doc";
            UserDataTips = QuariLor.FormatHelper.GetWord("Input_remark_content");
        }

        /// <summary>
        /// 设置列头
        /// </summary>
        /// <param name="table"></param>
        /// <param name="lastCycDate">上期观测时间</param>
        /// <param name="thisCycDate">本期观测时间</param>
        public static void SetHeader(Table table, DateTime? lastCycDate, DateTime? thisCycDate)
        {
            // Columns 0 and 1 are merged across rows 1 and 2, so their labels go into row 1; row 0
            // of these two columns gets no text.
            table.MergeCellsInColumn(0, 1, 2);
            table.Rows[1].Cells[0].Paragraphs[0].Append(FormatHelper.GetWord("PointName"));
            table.MergeCellsInColumn(1, 1, 2);
            table.Rows[1].Cells[1].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Mileage"));
            // MergeCells collapses a range into its first cell, so later indices shift left. Once
            // original cells 2–4 become cell 2, original 5–7 sit at 3–5, 8–10 at 4–6 and 11–13 at
            // 5–7. Each following call therefore uses the shifted indices to cover the next group
            // of three columns.
            table.Rows[0].MergeCells(2, 4);
            table.Rows[0].Cells[2].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Previous_observation_title"));
            table.Rows[0].MergeCells(3, 5);
            // A null time leaves the date cell blank.
            if (lastCycDate != null )
            {
                table.Rows[0].Cells[3].Paragraphs[0].Append(lastCycDate.Value.ToString("yyyy/MM/dd HH:mm"));
            }
            table.Rows[0].MergeCells(4, 6);
            table.Rows[0].Cells[4].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("This_observation_period"));
            table.Rows[0].MergeCells(5, 7);
            if (thisCycDate != null)
            {
                table.Rows[0].Cells[5].Paragraphs[0].Append(thisCycDate.Value.ToString("yyyy/MM/dd HH:mm"));
            }
            // Row 1 repeats the same four merges, giving the group captions for this change,
            // cumulative change, this rate and cumulative rate.
            table.Rows[1].MergeCells(2, 4);
            table.Rows[1].Cells[2].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("This_change_amount_MM"));
            table.Rows[1].MergeCells(3, 5);
            table.Rows[1].Cells[3].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Cumulative_change_amount_mm"));
            table.Rows[1].MergeCells(4, 6);
            table.Rows[1].Cells[4].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Change_rate_this_time_mm_per_day"));
            table.Rows[1].MergeCells(5, 7);
            table.Rows[1].Cells[5].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("CumulativeRateOfChange"));

            // Row 2 is not merged, so its cells 2 to 13 line up with the data columns FillData
            // writes, three axes per group.
            table.Rows[2].Cells[2].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("North"));
            table.Rows[2].Cells[3].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("East"));
            table.Rows[2].Cells[4].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Height"));

            table.Rows[2].Cells[5].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("North"));
            table.Rows[2].Cells[6].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("East"));
            table.Rows[2].Cells[7].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Height"));


            table.Rows[2].Cells[8].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("North"));
            table.Rows[2].Cells[9].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("East"));
            table.Rows[2].Cells[10].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Height"));


            table.Rows[2].Cells[11].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("North"));
            table.Rows[2].Cells[12].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("East"));
            table.Rows[2].Cells[13].Paragraphs[0].Append(QuariLor.FormatHelper.GetWord("Height"));
        }

        /// <summary>
        /// 填充
        /// </summary>
        /// <param name="table"></param>
        /// <param name="dt"></param>
        /// <param name="SpDt"></param>
        /// <param name="currentRowIndex">起始行数，表头刚好3行，为3</param>
        /// <param name="varPre">变形值的小数精度</param>
        public static void FillData(Table table, DataTable dt, DataTable SpDt, int currentRowIndex, int varPre = 2)
        {
            // Builds a fixed-point format string such as "F2", so with the default precision
            // 1.2345 prints as "1.23".
            string varPreF = string.Format("F{0}", varPre);

            // currentRowIndex advances together with i, so when called with 3, data row i lands in
            // table row i + 3. The table must already have at least currentRowIndex +
            // dt.Rows.Count rows.
            for (int i = 0; i < dt.Rows.Count; i++, currentRowIndex++)
            {
                #region 关联里程
                DataRow spDr = null;
                // Linear search for the first study point with the same name; with duplicate names
                // the earliest row wins.
                for (int j = 0; j < SpDt.Rows.Count; j++)
                {
                    DataRow sp = SpDt.Rows[j];
                    if (sp["POINT_NAME"].ToString() == dt.Rows[i]["POINT_NAME"].ToString())
                    {
                        spDr = sp;
                        break;
                    }
                }
                // A point missing from the study-point table is shown with the mileage "0+00".
                string spName = spDr != null ? spDr["Mileage"].ToString() : "0+00";
                #endregion

                table.Rows[currentRowIndex].Cells[0].Paragraphs[0].Append(dt.Rows[i]["POINT_NAME"].ToString());
                table.Rows[currentRowIndex].Cells[1].Paragraphs[0].Append(spName);

                table.Rows[currentRowIndex].Cells[2].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dN"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[3].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dE"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[4].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dZ"]).ToString(varPreF));

                table.Rows[currentRowIndex].Cells[5].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dN"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[6].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dE"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[7].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dZ"]).ToString(varPreF));

                table.Rows[currentRowIndex].Cells[8].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dNspd"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[9].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dEspd"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[10].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["This_dZspd"]).ToString(varPreF));

                table.Rows[currentRowIndex].Cells[11].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dNspd"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[12].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dEspd"]).ToString(varPreF));
                table.Rows[currentRowIndex].Cells[13].Paragraphs[0].Append(Convert.ToDouble(dt.Rows[i]["Ac_dZspd"]).ToString(varPreF));
            }
        }

        /// <summary>
        /// Returns a result whose Content is the target file path; on failure InnerException
        /// carries the localized message and the document is not saved.
        /// </summary>
        public CommonExecuteResult<string> InsertToWord(string targetFileName = null)
        {

            CommonExecuteResult<string> ret = new CommonExecuteResult<string>();

            // A negative point-team index means no team was chosen, so the report stops before
            // touching any file.
            if(SelectPointTeam<0)
            {
                ret.InnerException = new Exception(FormatHelper.GetWord("No_report_point_group_has_been_specified_Please_specify_a_point_group_in_More_and_ReportSettings"));
                return ret;
            }

            //获取观测点
            DataTable dtStudyPoint;
            StudyPointBLL sb = new StudyPointBLL(SelectProject.DBName);
            // Loads all study points with a positive ID once; FillData uses them only to look up
            // mileage.
            if (!sb.ExecuteDt(s => s.ID > 0, out dtStudyPoint))
            {
                ret.InnerException = new Exception(FormatHelper.GetWord("StudyPointFailedGet"));
                return ret;
            }

            // ret is replaced here, so its Content becomes the file path used for loading and
            // saving.
            ret = GetTargetFileName(targetFileName);
            if (!ret.IsSuccess)
                return ret;
            StringBuilder logErrors = new StringBuilder(1000);


            using (var doc = Xceed.Words.NET.DocX.Load(ret.Content))
            {
                //查找标记
                string bookMark = "<#" + Name + "#>";
                // Only the first paragraph containing the marker is used. Returning inside the
                // using disposes the document without saving.
                var p = doc.Paragraphs.FirstOrDefault(t => t.Text.Contains(bookMark));

                if (p == null)
                    return ret.SetInnerExecption(FormatHelper.GetWord("MarkNoSetFormat", Name));
                //清空占位符文字
                p.ReplaceText(bookMark, FormatHelper.GetWord("Empty"));
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    // Progress is reported as (total span, offset); for example, cycles 3 to 7
                    // with i = 5 give (4, 2).
                    risProcessChange(SelectEndCyc - SelectStartCyc, i - SelectStartCyc,
                        FormatHelper.GetWord("OutputingThePeroidReportFormat", i));
                    // Cycle 1 and earlier have no previous cycle to compare with, so no table is
                    // produced for them.
                    if (i <= 1)
                        continue;
                    DataTable dtCyc;
                    // Failed queries and empty cycles are noted in logErrors and skipped, so one
                    // bad cycle does not stop the others.
                    if (!cycBLL.ListCycOrderByTeam(i, SelectPointTeam, SelectTask.ID, out dtCyc, true))
                    {
                        logErrors.AppendLine(FormatHelper.GetWord("GetThePeroidDataFailFormat", i));
                        continue;
                    }
                    if (dtCyc.Rows.Count < 1)
                    {
                        logErrors.AppendLine(FormatHelper.GetWord("NoAdjustAtThePeroidFormat", i));
                        continue;
                    }

                    #region 时间
                    long taskID = SelectTask.ID;
                    DateTime? preTime;
                    // The header dates are the latest observation times of cycle i-1 and cycle i
                    // within the task; a failed query leaves that date cell empty.
                    if (!cycBLL.Max(P => P.Time, P => P.TaskId == taskID && P.CYC == i - 1, out preTime))
                        preTime = null;

                    DateTime? nowTime;
                    if (!cycBLL.Max(P => P.Time, P => P.TaskId == taskID && P.CYC == i, out nowTime))
                        nowTime = null;
                    #endregion

                    //加3行表头
                    Table table = p.InsertTableAfterSelf(dtCyc.Rows.Count + 3, 14);
                    // The table inserted after the marker paragraph has three header rows plus one
                    // row per cycle record, which is why FillData starts at row 3.
                    SetHeader(table, preTime, nowTime);
                    FillData(table, dtCyc, dtStudyPoint, 3);

                    // Sets every paragraph in the new table, header and data alike, to 9-point
                    // text.
                    foreach (var par in table.Paragraphs)
                    {
                        par.FontSize(9);
                    }
                }
                // Saved once after all cycles, writing back to the loaded file path.
                doc.Save();
            }
            // Resets the progress display after the run.
            risProcessChange(0, 0,FormatHelper.GetWord( "Empty"));

            ret.IsSuccess = true;
            return ret;
        }
    }
}
