/*
 * Exports adjusted per-cycle result data as text, and its NAME doubles as the format name that
 * other exporters and the uploader refer to. DatasTofileString loads the cycle results for the
 * selected task and cycle range through CycBLL and formats them with SaveString. outPut appends
 * that text to FileName, and saveAs formats a given DataCollection into a file the caller names.
 * OutPut and SaveAs run these on a thread-pool task and return a CommonExecuteResult holding the
 * written path.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;

using QuariLor;
using AlveTix;
using TMOS_BLL;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_BLL.Model;

namespace SeldeNex
{
    /// <summary>
    /// 结果数据导出到txt
    /// </summary>
    public class ResultDataSaveToTxt : ResultDSaveAs, IResultDSaveAs, IPlatFromResultDSaveAs
    {
        /// <summary>
        /// 同时代表了这个模块的名字
        /// </summary>
        public static string NAME
        {
            get
            {
                return "示例甲方数据格式";
            }
        }

        public ResultDataSaveToTxt()
        {
            Name = NAME;
            FileType = "txt";
        }
        public CommonExecuteResult<string> DatasTofileString()
        {
            StringBuilder Content = new StringBuilder();
            // CycBLL is built per call for the task's adjustor and the project database; its
            // messages only update LastError.
            CycBLL cycBLL = new CycBLL(task.GetAdjustorName(), SelectProject.DBName);
            cycBLL.MsgBroadCast = (string msg, object sender) =>
            {
                LastError = msg;
            };
            DataCollection dc = new DataCollection()
            {
                Task = SelectTask,
                TMOSProject = SelectProject,
                DataCyc = SelectStartCyc,
            };
            // Both ends are inclusive: SelectStartCyc 2 and SelectEndCyc 4 export cycles 2, 3 and
            // 4 of the selected task.
            if (cycBLL.List(t => t.CYC >= this.SelectStartCyc && t.CYC <= this.SelectEndCyc &&
            t.TaskId == this.SelectTask.ID, out List<TMOS_DAL.MODEL.Cyc> cycs))
            {
                dc.Cycs.AddRange(cycs);
            }
            else
            {
                return new CommonExecuteResult<string>(cycBLL.LastException);
            }
            CommonExecuteResult<string> re = new CommonExecuteResult<string>();
            re.IsSuccess = true;
            re.Content = SaveString(dc);
            return re;
        }
        public static string SaveString(DataCollection DataCollection)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"工程名:{DataCollection.Task.TaskName}");
            // Unlike the raw-data export, the method line here comes from the task's calculation
            // description.
            sb.AppendLine($"测量方法:{DataCollection.Task.GetCalDescription().Description}");
            sb.AppendLine($"文件说明:{DataCollection.TMOSProject.ProjectName}{DataCollection.Task.TaskName}第{DataCollection.DataCyc}周期数据");
            sb.AppendLine($"数据类型:结果数据");
            foreach (var c in DataCollection.Cycs)
            {
                // Each cycle row has 13 fields: point, cycle, coordinates, this-cycle and
                // accumulated displacements, task name and time.
                sb.AppendLine($"{c.POINT_NAME},{c.CYC},{c.N},{c.E},{c.Z},{c.This_dN},{c.This_dE},{c.This_dZ}," +
                    $"{c.Ac_dN},{c.Ac_dE},{c.Ac_dZ},{DataCollection.Task.TaskName},{c.Time}");
            }
            sb.AppendLine("ThisIsFileEnd");
            return sb.ToString();
        }

        /// <summary>
        /// 导出数据到文件
        /// </summary>
        /// <returns></returns>
        public Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return Task.Run(() =>
            {
                return outPut();
            });
        }
        public Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            string Content = SaveString(dataCollection);
            // On success the result holds a one-element list containing tempFile; on failure it
            // carries the write exception.
            CommonExecuteResult w_r = FileHelper.AppendString(tempFile, Content, true);
            if (w_r.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(new List<string>() {
                    tempFile });
            }
            else
            {
                return new CommonExecuteResult<List<string>>(w_r.InnerException);
            }
        }

        public CommonExecuteResult<List<string>> outPut()
        {
            // Each stage short-circuits: a query failure returns its exception before any write is
            // attempted.
            CommonExecuteResult<string> re = DatasTofileString();
            if (re.IsSuccess)
            {
                // Uses the FileName set on the base exporter; the result lists that path when the
                // write succeeds.
                CommonExecuteResult w_r = FileHelper.AppendString(FileName, re.Content, true);
                if (w_r.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(new List<string>() {
                        FileName });
                }
                else
                {
                    return new CommonExecuteResult<List<string>>(w_r.InnerException);
                }
            }
            else
            {
                return new CommonExecuteResult<List<string>>(re.InnerException);
            }
        }

    }
}
