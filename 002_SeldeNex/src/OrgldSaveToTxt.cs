/*
 * Exports original observation data as a text file, in the same line format used when uploading.
 * OutPut and SaveAs wrap the synchronous outPut and saveAs in Task.Run. outPut queries the
 * selected task's records through DatesToFileString and appends the text to FileName, while saveAs
 * formats an already-filled DataCollection into a file the caller names. SaveString is static so
 * the uploader can build the same payload without an instance, and failures from the query or the
 * write are returned in CommonExecuteResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using QuariLor;
using QuariLor.TraverseNet.Model;
using AlveTix;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;

namespace SeldeNex
{
    /// <summary>
    /// 基本数据导出
    /// </summary>
    public class OrgldSaveToTxt : OrglDSaveAs, IOrglDSaveAs, IPlatFormOrglDSaveAs
    {
        public OrgldSaveToTxt()
        {
            // The export is registered under the same name as the result-data exporter,
            // ResultDataSaveToTxt.NAME.
            Name = ResultDataSaveToTxt.NAME;
            FileType = "txt";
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

        public CommonExecuteResult<List<string>> outPut()
        {
            // Content starts as an empty list, so callers get a non-null list even when IsSuccess
            // stays false.
            CommonExecuteResult<List<string>> out_r = new CommonExecuteResult<List<string>>();
            out_r.Content = new List<string>();

            CommonExecuteResult<string> re = DatesToFileString();
            if (!re.IsSuccess)
            {
                out_r.InnerException = re.InnerException;
                return out_r;
            }
            // Unlike saveAs, this path passes Encoding.Unicode explicitly.
            CommonExecuteResult w_r=AlveTix.FileHelper.AppendString(FileName,re.Content,Encoding.Unicode,true);
            if(!w_r.IsSuccess)
            {
                out_r.InnerException = w_r.InnerException;
                return out_r;
            }
            out_r.IsSuccess = true;
            out_r.Content.Add(FileName);
            return out_r;
        }
        public CommonExecuteResult<string> DatesToFileString()
        {
            CommonExecuteResult<string> re = new CommonExecuteResult<string>();
            // Both selections are required; each missing one sets LastError and returns a failed
            // result without touching the database.
            if (SelectProject == null)
            {
                re.InnerException = new Exception(LastError = "没有选择数据库");
                return re;
            }
            if (SelectTask == null)
            {
                re.InnerException = new Exception(LastError = "没有选择任务");
                return re;
            }

            OriginalDataBLL originalDataBLL = new OriginalDataBLL(this.SelectProject.DBName);
            originalDataBLL.MsgBroadCast = (string msg, object sender) =>
            {
                LastError = msg;
            };
            TMOSProjectBLL projectBLL = new TMOSProjectBLL();
            projectBLL.MsgBroadCast = (string msg, object sender) =>
            {
                LastError = msg;
            };
            DataCollection dc = new DataCollection()
            {
                Task = SelectTask,
                TMOSProject = SelectProject,
                DataCyc = SelectStartCyc,
            };
            // No upper cycle bound is applied: with SelectStartCyc 3, the task's records for
            // cycles 3, 4, 5 and later are all exported.
            if (!originalDataBLL.List(d => d.CYC >= dc.DataCyc && d.TaskId == SelectTask.ID, out var odata))
            {
                re.InnerException = originalDataBLL.LastException;
                re.IsSuccess = false;
                return re;
            }
            dc.OriginalDatas.AddRange(odata);
            string Content = SaveString(dc);
            re.IsSuccess = true;
            return re.SetContent(Content);
        }

        public static string SaveString(DataCollection DataCollection)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"工程名:{DataCollection.Task.TaskName}");
            sb.AppendLine($"测量方法:方向观测法");
            sb.AppendLine($"文件说明:{DataCollection.TMOSProject.ProjectName}{DataCollection.Task.TaskName}第{DataCollection.DataCyc}周期数据");
            sb.AppendLine($"数据类型:原始数据");
            foreach (var d in DataCollection.OriginalDatas)
            {
                // Each record becomes 24 comma-separated fields. Har and Var are fixed to five
                // decimals, and StationName fills both the 15th and 16th columns; readers depend
                // on this column order.
                sb.AppendLine($"{d.POINT_NAME},{d.CYC},{d.CH},{d.POINT_HAR},{d.POINT_VAR},{d.Har:f5},{d.Var:f5},{d.SD},{d.HarAcc},{d.VarAcc},{d.SdAcc},{d.CrossIncl},{d.LenIncl},{d.SEARCH_TIME},{d.StationName},{d.StationName},{d.TargetHeight},{d.dN},{d.dE},{d.dZ},{d.N},{d.E},{d.Z},{DataCollection.Task.TaskName}");
            }
            // Marker line that ends the body, after the four header lines and one line per record.
            sb.AppendLine("ThisIsFileEnd");
            return sb.ToString();
        }

        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            string Content = SaveString(dataCollection);
            // Appends to tempFile; on success the returned list holds just that path.
            CommonExecuteResult write_r = FileHelper.AppendString(tempFile, Content, true);
            if (!write_r.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(write_r.InnerException);
            }
            return new CommonExecuteResult<List<string>>()
            {
                IsSuccess = true,
                Content = new List<string>()
                {
                    tempFile,
                }
            };
        }


    }
}
