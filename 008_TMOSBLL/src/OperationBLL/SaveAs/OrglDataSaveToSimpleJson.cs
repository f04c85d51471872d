/*
 * Exports original survey observations as one JSON array, written to a file in the encoding the
 * user selects. OutPut runs outPut on a worker thread; outPut queries the selected task's records
 * for the chosen cycle range and writes them to FileName. SaveAs runs saveAs, which writes the
 * records of a supplied DataCollection to a temporary path instead. Both paths create the target
 * directory when it is missing, overwrite any existing file and build the text with ConvertToJson.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using QuariLor;
using System.Collections.Generic;
using TMOS_DAL.MODEL;
using System.Linq;
using TMOS_BLL.Model;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 原始数据标准Json格式
    /// </summary>
    public class OrglDataSaveToSimpleJson : OrglDSaveAs, IOrglDSaveAs, ISaveAs, TMOS_BLL.UpLoadToPlatFrom.IPlatFormOrglDSaveAs
    {
        /// <summary>
        /// Display name taken from FormatHelper's word table; the constructor copies it into Name.
        /// </summary>
        public string NAME = FormatHelper.GetWord("StandardJson"); 
        public OrglDataSaveToSimpleJson()
        {
            this.Name = this.NAME;
            this.FileType = "json";
            // Turns on encoding selection; the chosen EnCoding turns the JSON text into bytes when
            // the file is written.
            this.EnableSelectEncoding = true;
        }
        /// <summary>
        /// 输出文件
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
        /// <summary>
        /// Synchronous body of OutPut; it returns its outcome in the result object rather than
        /// throwing.
        /// </summary>
        public CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
            r.Content = new List<string>();
            // Error messages the data layer broadcasts are stored in LastError.
            OriginalDataBLL _bll = new OriginalDataBLL(SelectProject.DBName) { MsgBroadCast = (string msg, object sender) => { LastError = msg; } };
            // The cycle filter is inclusive at both ends, so a range of 2 to 2 exports exactly
            // cycle 2.
            if (!_bll.List(t => t.TaskId == SelectTask.ID && t.CYC >= SelectStartCyc && t.CYC <= SelectEndCyc, out List<OriginalData> cycs))
            {
                // A failed query returns before any file or directory is touched.
                r.InnerException = _bll.LastException;
                return r;
            }
            try
            {
                string dire =System.IO.Path.GetDirectoryName(FileName);
                if(!System.IO.Directory.Exists(dire))
                {
                    // The target directory is created first so that opening the FileStream does
                    // not fail on a new path.
                    System.IO.Directory.CreateDirectory(dire);
                }
                // FileMode.Create replaces any existing file with the new export.
                using (System.IO.FileStream rs = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // The whole JSON text is built in memory and then written with a single Write
                    // call.
                    string d = OrglDataSaveToSimpleJson.ConvertToJson(cycs, SelectTask.TaskName);
                    byte[] b = EnCoding.GetBytes(d);
                    rs.Write(b, 0, b.Length);
                }
                r.Content.Add(FileName);
                r.IsSuccess = true;
                return r;
            }
            catch (Exception e)
            {
                // Exceptions from creating the directory, serializing or writing are caught and
                // reported through LastError and InnerException.
                LastError = e.Message;
                r.InnerException = e;
                return r;
            }
        }
        /// <summary>
        /// OutPut by PlatFormOrglDSaveAs
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                // Wraps saveAs so callers can await it without blocking.
                return saveAs(tempFile, dataCollection);
            });
        }
        /// <summary>
        /// OutPut by PlatFormOrglDSaveAs
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        private CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            // Mirrors outPut, but the data and task name come from the DataCollection argument and
            // the target path is tempFile.
            CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
            r.Content = new List<string>();
            try
            {
                string dire = System.IO.Path.GetDirectoryName(tempFile);
                if (!System.IO.Directory.Exists(dire))
                {
                    System.IO.Directory.CreateDirectory(dire);
                }
                using (System.IO.FileStream rs = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // The task name comes from the collection's own Task, not from SelectTask.
                    string d = OrglDataSaveToSimpleJson.ConvertToJson(dataCollection.OriginalDatas, dataCollection.Task.TaskName);
                    byte[] b = EnCoding.GetBytes(d);
                    rs.Write(b, 0, b.Length);
                }
                r.Content.Add(tempFile);
                r.IsSuccess = true;
                return r;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                r.InnerException = e;
                return r;
            }
        }
        /// <summary>
        /// 转成Json结构
        /// </summary>
        /// <param name="cycs"></param>
        /// <returns></returns>
        public static string ConvertToJson(List<TMOS_DAL.MODEL.OriginalData> cycs, string taskName)
        {
            // MaxJsonLength is raised to its maximum so a large export does not exceed the
            // serializer's default length limit.
            JavaScriptSerializer javascript = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            // Each record becomes an anonymous object with a subset of fields. PointId, TaskId,
            // StationId and EncrypCode are left out, and every element repeats the same task name.
            return javascript.Serialize(
                from s in cycs
                select new
                {
                    // POINT_NAME, TargetHeight and SEARCH_TIME are renamed to PointName, Height
                    // and SearchTime, and JavaScriptSerializer writes SearchTime in its
                    // "\/Date(milliseconds)\/" form.
                    PointName = (s.POINT_NAME),
                    s.CYC,
                    CH=s.CH,
                    POINT_HAR = (s.POINT_HAR),
                    POINT_VAR = (s.POINT_VAR),
                    Har = (s.Har),
                    Var = (s.Var),
                    SD = (s.SD),
                    HarAcc = (s.HarAcc),
                    VarAcc = (s.VarAcc),
                    SdAcc = (s.SdAcc),
                    CrossIncl = (s.CrossIncl),
                    LenIncl = (s.LenIncl),
                    SearchTime = (s.SEARCH_TIME),
                    StationName =(s.StationName),
                    Height =(s.TargetHeight),
                    dN=(s.dN),
                    dE=(s.dE),
                    dZ =(s.dZ),
                    N =(s.N),
                    E =(s.E),
                    Z =(s.Z),
                    TaskName =taskName
                }
            );
        }
    }
}
