/*
 * Exports and imports cycle (Cyc) records as JSON text, with a selectable encoding. OutPut reads
 * the selected task's cycles between SelectStartCyc and SelectEndCyc and hands them, with the
 * progress callback, to OrglDataSaveToJson.Output. SaveAs does the same for an in-memory
 * DataCollection without progress. Input reads one JSON Cyc per line and keeps only records whose
 * stored EncrypCode matches a freshly computed one.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using System.Windows.Forms;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public class ResultDataSaveToJson : ResultDSaveAs, IResultDSaveAs,IPlatFromResultDSaveAs
    {
        #region 定义成等价几种结果
        public static string NAME => "示例监测生产管理平台";
       

        public ResultDataSaveToJson()
        {
            Name = NAME;
            FileType = "json";
            EnableSelectEncoding = true;
        }
        private async Task<CommonExecuteResult<List<string>>> outPut()
        {

            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            var cycbll = new CycBLL(TaskExtend.GetAdjustorName(SelectTask), SelectProject.DBName) { MsgBroadCast = (msg, sender) => LastError = msg };
            // The range is inclusive: with start 3 and end 5, cycles 3, 4 and 5 of the task are
            // exported.
            if (!cycbll.List(d => d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc && d.TaskId == SelectTask.ID, out List<Cyc> orglList))
            {
                res.InnerException = cycbll.LastException;
                return res;
            }
            return await OrglDataSaveToJson.Output(FileName,
                orglList.ToList<Object>(),
                risProcessChange, EnCoding);
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
           return await outPut();
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await OrglDataSaveToJson.Output(tempFile, dataCollection.Cycs.ToList<Object>(), null, EnCoding);
        }

        public List<Cyc> Input(params string[] fileNames)
        {
            var res = new List<Cyc>(2000);
            var jsSerilize = new JavaScriptSerializer();
            int Index = 0;


            foreach (var fileName in fileNames)
            {
                // Progress is reported as (files total, files done), then per line as (lines
                // total, lines done), so the count restarts for each file.
                risProcessChange(fileNames.Length, Index++, "正在导入...");
                try
                {
                    var linesContent = File.ReadAllLines(fileName);
                    int Index2 = 0;
                    foreach (string lineContent in linesContent)
                    {
                        // A line that fails to deserialize is skipped, and an unreadable file is
                        // skipped by the outer catch. Input therefore returns whatever records it
                        // could verify, possibly an empty list.
                        try
                        {
                            var jcyc = jsSerilize.Deserialize<Cyc>(lineContent);
                            var encrycode = jcyc.EncrypCode;
                            // Time is shifted by eight hours before CulEncrypCode runs, so the
                            // stored code is compared with one computed from the shifted time.
                            // Records that do not match are dropped without any error.
                            jcyc.Time = jcyc.Time.AddHours(8);
                            var encrycode2 = jcyc.CulEncrypCode();
                            if (encrycode2 == encrycode)
                            {
                                res.Add(jcyc);
                            }
                            risProcessChange(linesContent.Length, Index2++, "正在导入...");
                        }
                        catch
                        {

                        }

                    }
                }
                catch
                {

                }



            }
            // The final call with (1, 1, empty text) marks the import as finished.
            risProcessChange(1, 1, string.Empty);
            return res;
        }
        #endregion
    }
}
