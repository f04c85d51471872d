/*
 * Writes observations as text blocks into one file using the line writers of
 * OrgldSaveToFoshanleicaTM30. OutPut loads each selected cycle and passes it to SaveFile, which
 * builds Start, the measurement lines, the station line and End, then hands the block to
 * FileHelper.AppendString for FileName. SaveAs sends one supplied collection to a given file the
 * same way.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using QuariLor;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 保存为顺德平台需要的格式
    /// </summary>
    public class OrgldSaveToFoshanleicaTS02_06_09 : OrglDSaveAs
    {
        public OrgldSaveToFoshanleicaTS02_06_09() : base()
        {
            Name = "Foshan-leica-TS02_06_09";
            FileType = "txt";
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            await Task.Run(() =>
            {
                OriginalDataBLL originalDataBLL = new OriginalDataBLL(SelectProject.DBName);
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    List<TMOS_DAL.MODEL.OriginalData> datas = null;

                    if (!originalDataBLL.List(d => d.CYC == i && d.TaskId == SelectTask.ID, out datas))
                        continue;
                    // res is replaced on every cycle, so the caller sees only the result of the
                    // last cycle processed.
                    res = SaveFile(FileName, datas);
                }
            });
            return res;
        }

        /// <summary>
        /// 保存文档
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public CommonExecuteResult<List<string>> SaveFile(string tempFile, List<TMOS_DAL.MODEL.OriginalData> datas)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            StringBuilder sb = new StringBuilder();
            // Observations are reordered first, and a list empty after this yields a failure with
            // a no-data message before anything is written.
            datas = ArrangeByChMethod(datas);
            if (datas.Count < 1)
            {
                res.InnerException = new Exception("没有数据");
                return res;
            }
            sb.AppendLine("Start");
            // In this format the measurement lines come before the station line.
            OrgldSaveToFoshanleicaTM30.AppendOneCycOrglData(sb, datas);
            TMOS_DAL.MODEL.CycInfo st;
            // A failed station lookup abandons the block before anything is written; a lookup that
            // finds no station writes no station line but the block still goes out.
            if (!AppendStInfo(sb, datas[0].CYC, datas[0].StationId, SelectTask.ID, out st))
            {
                res.InnerException = new Exception("输出测站错误");
                return res;
            }
            sb.AppendLine("End");
            var r = FileHelper.AppendString(tempFile, sb.ToString());
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            res.Content.Add(tempFile);
            res.IsSuccess = true;
            return res;
        }

        //填充测站
        private bool AppendStInfo(StringBuilder sb, int Cyc, long StationId, long TaskId, out TMOS_DAL.MODEL.CycInfo st)
        {
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            if (!cycInfoBLL.GetModel(ss => ss.PointId == StationId && ss.CYC == Cyc && ss.TaskId == TaskId, out st))
                return false;
            if (st != null)
            {
                OrgldSaveToFoshanleicaTM30.AppendStInfo(sb, st);
            }
            return true;
        }

        /// <summary>
        /// Runs synchronously; project and task are set first so the station lookup queries the
        /// collection's database and task id.
        /// </summary>
        public CommonExecuteResult<List<string>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            SelectProject = dataCollection.TMOSProject;
            SelectTask = dataCollection.Task;
            return SaveFile(tempFile, dataCollection.OriginalDatas);
        }
    }
}
