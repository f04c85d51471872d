/*
 * Builds one workbook of per-cycle change values for the points of the selected point team, with
 * an optional line chart on each sheet, and saves it. OutPut runs outPut on the thread pool.
 * outPut loads the team's members and gets cycle records from GetDatas, which fills gaps with
 * placeholder records. It then writes six sheets (this-cycle and cumulative N, E, Z) with one
 * shared layout: cycle numbers run down column 0 from row 30, and each point gets one column.
 * Before a call, the inherited selections must already be set: team, project, task, cycle range
 * and chart flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.Excel;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class MulPMulCycII : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler, ISaveAs
    {


        /// <summary>
        /// Declares what the caller must select (a point team and a cycle range, but no individual
        /// points or user data) and allows chart output.
        /// </summary>
        public MulPMulCycII()
        {
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "多点多周期变化量曲线.png");
            Name = FormatHelper.GetWord("MultiPointMultiPeriodII");
            FileNameFormat = FormatHelper.GetWord("PeroidsRangeOfMutPointsChartFormat");
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            NeedUserData = false;
            NeedSelectCyc = true;
            CanOutPutChart = true;
        }

        /// <summary>
        /// Wraps the synchronous export in a thread-pool task. On success, Content holds the one
        /// saved path; on failure, the error is carried in InnerException.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            var rest = new CommonExecuteResult<List<string>>();
            rest.Content = new List<string>();
            // A negative team id means no team was chosen, so the method stops before any query.
            if (SelectPointTeam < 0)
            {
                rest.InnerException = new Exception(FormatHelper.GetWord("PointTeamNoSet"));
                return rest;
            }

            var pms = new PointMemberBLL(SelectProject.DBName);


            if (!pms.List(t => t.TeamId == SelectPointTeam, out var pointsInTeam))
            {
                rest.InnerException = new Exception(pms.LastException.Message);
                return rest;
            }



            // Returns records for every point of the task in the cycle range, plus placeholders
            // for team points that lack a record in some cycle.
            var rese = GetDatas(pointsInTeam, out var cycdatas);
            if (!rese.IsSuccess)
            {
                rest.InnerException = rese.InnerException;
                return rest;
            }

            // The number format for every value cell comes from the project's NVariationPre
            // setting.
            var format = GetExcelFormat(SelectProject.NVariationPre);
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                var resss = excel.Initial();
                if (!resss.IsSuccess)
                {
                    rest.InnerException = resss.InnerException;
                    return rest;
                }

                // The data table starts at row 30, which leaves rows 0–28 for the chart area; the
                // chart's anchor range ends at startCol - 2.
                var startCol = 30;
                //填充数据sheet
                var sheetAlias = new string[] { FormatHelper.GetWord("CurrentNVar"),
                    FormatHelper.GetWord("CurrentEVar"),
                    FormatHelper.GetWord("CurrentZVariation") ,
                    FormatHelper.GetWord("Cumulative_change_of_N"),
                    FormatHelper.GetWord("Cumulative_change_in_E") ,
                    FormatHelper.GetWord("Z_cumulative_change_amount") };
                for (int i = 0; i < sheetAlias.Length; i++)
                {
                    excel.SetSheetAlias(sheetAlias[i], i);
                    excel.SetCellValue(startCol, 0, FormatHelper.GetWord("Peroid"), i);
                    // Row startCol + j holds cycle SelectStartCyc + j - 1, e.g. cycles 5..8 land
                    // in rows 31..34.
                    for (int cyc = SelectStartCyc, j = 1; cyc <= SelectEndCyc; cyc++, j++)
                    {
                        excel.SetCellValue(startCol + j, 0, cyc, i);
                    }
                }

                // dpn is the next free data column; column 0 holds the cycle labels.
                var dpn = 1;
                //按点名分组
                var cycGroups = from c in cycdatas group c by c.POINT_NAME;
                //根据pointsInTeam 顺序写入数据
                foreach (var pn in pointsInTeam)
                {
                    // The outer loop walks team members so column order follows team order, and
                    // records of points outside the team are never written.
                    foreach (var cycGroup in cycGroups)
                    {
                        if (cycGroup.Key != pn.POINT_NAME)
                            continue;
                        for (int i = 0; i < sheetAlias.Length; i++)
                        {
                            excel.SetCellValue(startCol, dpn, cycGroup.Key, i);
                        }
                        var sortedMembers = from c in cycGroup orderby c.CYC select c;
                        // The row is the record's rank after sorting by CYC. It lines up with the
                        // cycle labels when the group holds exactly one record per cycle in the
                        // range.
                        int previewCyc = 1;
                        foreach (var mem in sortedMembers)
                        {
                            excel.SetCellValue(startCol + previewCyc, dpn, mem.This_dN, 0, format);
                            excel.SetCellValue(startCol + previewCyc, dpn, mem.This_dE, 1, format);
                            excel.SetCellValue(startCol + previewCyc, dpn, mem.This_dZ, 2, format);

                            excel.SetCellValue(startCol + previewCyc, dpn, mem.Ac_dN, 3, format);
                            excel.SetCellValue(startCol + previewCyc, dpn, mem.Ac_dE, 4, format);
                            excel.SetCellValue(startCol + previewCyc, dpn, mem.Ac_dZ, 5, format);

                            previewCyc++;
                        }
                        dpn++;
                    }
                }

                //添加图表
                var filedName = GetFileFullName(FileDir, string.Format(FileNameFormat, SelectTask.TaskName, SelectStartCyc, SelectEndCyc));

                // The file name is built from the format with the task name, start cycle and end
                // cycle.
                if (IsOutPutChart)
                {

                    // Series are the data columns 1..dpn-1, one for each point written.
                    var seris = new int[dpn - 1];
                    for (int i = 0; i < seris.Length; i++)
                        seris[i] = i + 1;

                    for (int i = 0; i < sheetAlias.Length; i++)
                    {
                        // The first range places the chart over rows 0..28. Its width is 15
                        // columns, or the group count / 3 once there are 45 or more groups (60
                        // groups → 20). The group count covers every grouped point, not only team
                        // members. The data range spans the header row plus each cycle row, e.g.
                        // cycles 5..8 → rows 30..34.
                        excel.CreateLineMarkerChartByMultiColumn(i,
                            new ExcelRange()
                            {
                                FirstRow = 0,
                                LastRow = startCol - 2,
                                FirstColumn = 0,
                                LastColumn = cycGroups.Count() < 45 ? 15 : cycGroups.Count() / 3
                            },
                            new ExcelRange()//数据坐标
                            {
                                FirstRow = startCol,
                                LastRow = startCol + SelectEndCyc - SelectStartCyc + 1,
                                FirstColumn = 0,
                                LastColumn = dpn - 1
                            },
                            seris,
                            sheetAlias[i],
                            FormatHelper.GetWord("Peroid"),
                            "mm"
                            );
                    }
                }

                // If the save fails, the path is not added and IsSuccess stays unset.
                var saveResult = excel.Save(filedName);
                if (!saveResult.IsSuccess)
                {
                    rest.InnerException = saveResult.InnerException;
                    return rest;
                }
                rest.Content.Add(filedName);
                rest.IsSuccess = true;
                return rest;
            }
        }


        /// <summary>
        /// Loads every cycle record of the selected task within the cycle range, using a CycBLL
        /// keyed by the task's adjustor name. Then, for each cycle and each team point with no
        /// record matching by id or by name, it adds a placeholder that sets only name, id and
        /// cycle. Afterwards each team point has at least one record per cycle. The cost grows with
        /// cycles × points × records, because Exists scans the whole list.
        /// </summary>
        private CommonExecuteResult GetDatas(List<PointMember> pointsInTeam,
            out List<Cyc> cycdatas)
        {
            CommonExecuteResult commonExecuteResult = new CommonExecuteResult();
            cycdatas = new List<Cyc>();
            //获取起始周期到结束周期的所有点
            CycBLL cyBll = new CycBLL(TaskExtend.GetAdjustorName(SelectTask), SelectProject.DBName);

            // If the query fails, the error is returned and the caller stops before building the
            // workbook.
            if (!cyBll.List(c => c.CYC >= SelectStartCyc && c.CYC <= SelectEndCyc &&
               c.TaskId == SelectTask.ID, out cycdatas))
            {
                commonExecuteResult.InnerException = cyBll.LastException;
                return commonExecuteResult;
            }
            //补充缺少数据的点
            for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
            {
                foreach (var pn in pointsInTeam)
                {
                    if (cycdatas.Exists(p => p.CYC == cyc &&
                    (p.PointId == pn.PointId || p.POINT_NAME == pn.POINT_NAME)))
                        continue;
                    cycdatas.Add(new Cyc()
                    {
                        POINT_NAME = pn.POINT_NAME,
                        PointId = pn.PointId,
                        CYC = cyc,
                    });
                }
            }
            commonExecuteResult.IsSuccess = true;
            return commonExecuteResult;
        }
    }
}
