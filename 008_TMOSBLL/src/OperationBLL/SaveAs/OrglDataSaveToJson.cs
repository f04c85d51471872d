/*
 * Exports original observation records as JSON Lines, with one serialized object per line. OutPut
 * loads the records for the selected task and cycle range and reports progress through
 * risProcessChange. SaveAs writes the OriginalDatas of an already gathered DataCollection without
 * progress reporting. Both pass through the static Output, which runs output on a thread-pool
 * task. output creates the target directory if needed, overwrites the file, serializes each object
 * with JavaScriptSerializer, and returns the file name on success or the caught exception
 * otherwise.
 */
using Newtonsoft.Json;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public class OrglDataSaveToJson : OrglDSaveAs, IOrglDSaveAs, ISaveAs, IPlatFormOrglDSaveAs
    {
        /// <summary>
        /// This static display name is also assigned to the instance Name in the constructor.
        /// </summary>
        public static string NAME
        {
            get
            {
                return "南方监测生产管理平台";
            }
        }
        public OrglDataSaveToJson() : base()
        {
            Name = NAME;
            FileType = "json";
            // Lets the encoding be chosen; output falls back to UTF-8 without a byte order mark
            // when EnCoding is null.
            EnableSelectEncoding = true;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            OriginalDataBLL mbll = new OriginalDataBLL(SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            List<OriginalData> orglList;
            // If the query fails, the result carries the BLL's LastException and no file is
            // written.
            if (!mbll.List(d => d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc && d.TaskId == SelectTask.ID, out orglList))
            {
                res.InnerException = mbll.LastException;
                return res;
            }
            // The records are passed as plain objects so the same static writer can serve both
            // this path and SaveAs.
            return await Output(FileName, orglList.ToList<object>(), risProcessChange, EnCoding);
        }
        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFileName, Model.DataCollection dataCollection)
        {
            return await Output(tempFileName, dataCollection.OriginalDatas.ToList<object>(), null, EnCoding);
        }


        /// <summary>
        /// Serializes each object as one JSON line in the given encoding (UTF-8 without a byte order
        /// mark when none is given). The progress callback receives (total, 1-based current, "")
        /// after each line.
        /// </summary>
        public  async static Task<CommonExecuteResult<List<string>>> Output(string FileName, List<object> list, System.Action<int, int, string> precessDis = null, System.Text.Encoding encoding = null)
        {
            return await Task.Run(() =>
            {
                return output(FileName, list, precessDis, encoding);
            });
        }
        private static CommonExecuteResult<List<string>> output(string FileName, List<object> list, System.Action<int, int, string> precessDis = null, System.Text.Encoding encoding = null)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();

            try
            {
                string dirPath_Local = System.IO.Path.GetDirectoryName(FileName);
                // Missing parent folders are created first, so opening the FileStream below does
                // not fail on a new path.
                if (!Directory.Exists(dirPath_Local))
                {
                    Directory.CreateDirectory(dirPath_Local);
                }
                JavaScriptSerializer j = new JavaScriptSerializer();
                // FileMode.Create truncates an existing file, so each export replaces the earlier
                // content instead of appending to it.
                using (Stream s = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                {
                    // The writer's output is flushed before the stream is disposed.
                    StreamWriter sw = new StreamWriter(s, encoding ?? new System.Text.UTF8Encoding(false));
                    for (int i = 0; i < list.Count; i++)
                    {
                        sw.WriteLine(j.Serialize(list[i]));
                        // Progress is reported after each line is written: with three items the
                        // callback receives (3,1,""), (3,2,"") and (3,3,"").
                        precessDis?.Invoke(list.Count, //总数
                                            i + 1, //当前
                                            "");
                    }
                    sw.Flush();
                    sw.Close();
                }
                res.Content = new List<string>(1) { FileName };
                res.IsSuccess = true;
                return res;
            }
            catch (Exception ex)
            {
                res.InnerException = ex;
                return res;
            }
        }

    }
}
