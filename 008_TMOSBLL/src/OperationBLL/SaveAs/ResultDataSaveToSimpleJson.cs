/*
 * Exports adjusted cycle results as a single JSON array. outPut queries the selected task's cycles
 * in the chosen range through a CycBLL built for the task's adjustor, and saveAs takes cycles
 * already held in a DataCollection. Both serialize with ConvertToJson, encode the text with the
 * inherited encoding and overwrite the target file, creating its folder first. Failures come back
 * in the result, with the message kept in LastError.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 结果数据导出为json
    /// </summary>
    public class ResultDataSaveToSimpleJson : ResultDSaveAs,IResultDSaveAs, ISaveAs, TMOS_BLL.UpLoadToPlatFrom.IPlatFromResultDSaveAs
    {
        public string NAME = FormatHelper.GetWord("StandardJson");
        public ResultDataSaveToSimpleJson()
        {
            Name = NAME;
            FileType = "json";
            EnableSelectEncoding = true;
        }

        CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string> { };
            CycBLL bll = new CycBLL(TaskExtend.GetAdjustorName(SelectTask), SelectProject.DBName);
            // Each message broadcast by the data layer overwrites LastError, so after a call it
            // holds only the latest one.
            bll.MsgBroadCast = new Action<string, object>((string msg, object sender) =>
            {
                LastError = msg;
            });
            // The cycle bounds are inclusive. A failed query returns the data layer's
            // LastException, and no file is touched.
            if (!bll.List(t => t.TaskId == SelectTask.ID && t.CYC >= SelectStartCyc && t.CYC <= SelectEndCyc, out List<Cyc> cycDatas))
            {
                result.InnerException = bll.LastException;
                return result;
            }
            try
            {
                string fileDirctory = Path.GetDirectoryName(FileName);
                if (!Directory.Exists(fileDirctory))
                {
                    Directory.CreateDirectory(fileDirctory);
                }
                // FileMode.Create truncates an existing file, so each export replaces earlier
                // content rather than appending to it.
                using (FileStream stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                {
                    string content = ConvertToJson(cycDatas, SelectTask.TaskName);
                    // The bytes follow whichever encoding EnCoding holds, so the same JSON text
                    // can produce different file bytes.
                    byte[] datas = EnCoding.GetBytes(content);
                    stream.Write(datas, 0, datas.Length);
                }
                result.Content.Add(FileName);
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result.InnerException = ex;
                return result;
            }
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        /// <summary>
        /// Uses the collection's own task name and leaves the selected project and task fields
        /// unchanged.
        /// </summary>
        CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string> { };
            try
            {
                string fileDirctory = Path.GetDirectoryName(tempFile);
                if (!Directory.Exists(fileDirctory))
                {
                    Directory.CreateDirectory(fileDirctory);
                }
                using (FileStream stream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                {
                    string content = ConvertToJson(dataCollection.Cycs, dataCollection.Task.TaskName);
                    byte[] datas = EnCoding.GetBytes(content);
                    stream.Write(datas, 0, datas.Length);
                }
                result.Content.Add(tempFile);
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result.InnerException = ex;
                return result;
            }
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }

        /// <summary>
        /// Raising MaxJsonLength to int.MaxValue lifts the serializer's default length limit, which
        /// would otherwise throw on long cycle lists. Keys are the anonymous property names exactly
        /// as written, so the northing key is lowercase n beside E and Z. Every object repeats the
        /// task name.
        /// </summary>
        public static string ConvertToJson(List<Cyc> cycs, string taskName)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = int.MaxValue;

            return js.Serialize(cycs.Select(s => new { PointName =s.POINT_NAME,Cyc=s.CYC,n=s.N,E=s.E,Z=s.Z, ThisDN=s.This_dN, ThisDE =s.This_dE,ThisDz=s.This_dZ, AcDN=s.Ac_dN, AcDE=s.Ac_dE, AcDz=s.Ac_dZ,TaskName=taskName,Time=s.Time}));
        }
    }
}
