/*
 * Writes original observations in a per-station text layout. outPut loads every observation for
 * the task and cycle range. For each cycle in turn it loads that cycle's study point records and
 * the task's cycle info, builds text with GetOrglDataString, and writes the bytes in EnCoding to
 * one file. saveAs does the same for a single DataCollection, but first sets SelectTask and
 * SelectProject from it, because GetOrglDataString reads them. Errors are stored in both LastError
 * and InnerException, and the async wrappers run the synchronous work on a thread-pool task.
 */
using Newtonsoft.Json;
using QuariLor;
using AlveTix;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 上海平台的原始数据
    /// </summary>
    public class ShangHaiOrgldDataUpLoad : OrglDSaveAs, IOrglDSaveAs, ISaveAs, IPlatFormOrglDSaveAs
    {
        public ShangHaiOrgldDataUpLoad()
        {
            Name = "上海平台";
            NeedUserData = false;
            FileType = "txt";
        }

        #region IPlatFormOrglDSaveAs
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();

            long taskId = SelectTask.ID;
            OriginalDataBLL mbll = new OriginalDataBLL(SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            List<OriginalData> orglList = new List<OriginalData>();
            // If the query fails, the method returns with LastException before any file is
            // created.
            if (!mbll.List(d => d.TaskId == taskId && d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc, out  orglList))
            {
                res.InnerException = mbll.LastException;
                return res;
            }
            StudyPointUpDateRecordBLL stubll = new StudyPointUpDateRecordBLL(SelectProject.DBName);
            CycInfoBLL cycinfobll = new CycInfoBLL(SelectProject.DBName);
            try
            {
                // All cycles go into this one stream, one after another, and FileMode.Create
                // discards any earlier content.
                using (FileStream fs = new FileStream(FileName, FileMode.Create, System.IO.FileAccess.Write))
                {
                    for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
                    {
                        List<Csp> csps;
                        // Study point records are fetched for this specific cycle, so prism
                        // constants are matched against that cycle's point list.
                        stubll.ListALLSp(taskId, cyc, out csps);
                        List<CycInfo> cycinfos;
                        // Cycle info is filtered only by task, not by cycle, so every cycle sees
                        // the same list.
                        cycinfobll.List(t => t.TaskId == taskId, out cycinfos);
                        var cycdatas = orglList.Where(s => s.CYC == cyc);
                        string datastr = GetOrglDataString(csps, cycdatas, cycinfos);
                        // Each cycle's block is encoded on its own and written after the previous
                        // one, which keeps the blocks in cycle order.
                        byte[] bs = (byte[])EnCoding.GetBytes(datastr);
                        fs.Write(bs, 0, bs.Length);
                    }
                }
                res.IsSuccess = true;
                res.Content.Add(FileName);
                return res;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                res.InnerException = ex;
                return res;
            }
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
        #endregion
        /// <summary>
        /// T only has to supply ID and ReflectorId. Both export paths feed this method, with
        /// per-cycle Csp lists from outPut and AjdIniCsPoints from saveAs.
        /// </summary>
        public string GetOrglDataString<T>(List<T> studyPoints, IEnumerable<OriginalData> cycdatas, List<CycInfo> cycInfos) where T : IAdjIniPoint
        {
            long taskId = SelectTask.ID;
            StringBuilder builder = new StringBuilder();
            /////平台需求的两个文件  1、文件头   2、原始记录逐站数据
            foreach (var oneStData in cycdatas.GroupBy(s => s.StationId))
            {
                ////1.1单测站文件头
                double stheight = 0;
                // The station height comes from the cycle info whose PointId equals the station
                // ID. If there is no match, the header shows 0.
                var cycInfo = cycInfos.Find(s => s.PointId == oneStData.Key);
                if (cycInfo != null)
                {
                    stheight = cycInfo.STATION_HIGHT;
                }
                // Header line: a station 12 with observations in CH 0 and 1, five distinct points
                // and height 1.5 gives "12,2,5,1.5".
                builder.AppendLine(string.Format("{0},{1},{2},{3}", oneStData.Key, oneStData.Select(t => t.CH).Distinct().Count(), oneStData.Select(t => t.PointId).Distinct().Count(), stheight));
                // The Start line uses the earliest SEARCH_TIME in the station group, and the End
                // line further down uses the latest.
                builder.AppendLine("Start," + oneStData.Min(s => s.SEARCH_TIME).ToString("yyyy-MM-dd HH:mm:ss"));
                ////1.2单[测]站数据
                TMOSReflectorDefineBLL reflectorDefineBLL = new TMOSReflectorDefineBLL(SelectProject.DBName);
                // Reflector definitions are reloaded once for each station group.
                reflectorDefineBLL.ListIncludingDefines(out List<TMOSReflectorDefine> reflectorDefines);
                // CH groups are written in ascending order and numbered CH+1, so CH 0 appears as
                // 1.
                foreach (var oneSswOrg in oneStData.GroupBy(s => s.CH).OrderBy(s => s.Key))
                {
                    builder.AppendLine(string.Format("{0}", oneSswOrg.Key + 1));
                    foreach (var orgld in oneSswOrg)
                    {
                        // The prism constant stays 0 when either the study point or its reflector
                        // definition is missing.
                        var sp = studyPoints.Find(t => t.ID == orgld.PointId);
                        double prismConst = 0;
                        if (sp != null)
                        {
                            var def = reflectorDefines.Find(t => t.ID == sp.ReflectorId);
                            if (def != null)
                            {
                                prismConst = def.Prism_Constant;
                            }
                        }
                        // The angles are written as stored strings. SD gets seven decimals, target
                        // height four, and the prism constant one.
                        var objs = new string[] { orgld.POINT_NAME, orgld.POINT_HAR, orgld.POINT_VAR, orgld.SD.ToString("F7"), orgld.TargetHeight.ToString("F4"), prismConst.ToString("F1") };
                        builder.AppendLine(string.Join(",", objs));
                    }
                }
                builder.AppendLine("End," + oneStData.Max(s => s.SEARCH_TIME).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            return builder.ToString();
        }
        #region IPlatFromResultDSaveAs
        /// <summary>
        /// 导出原始数据
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            // These shared selections are replaced so that GetOrglDataString and EnCoding work
            // with this collection's task and project.
            SelectTask = dataCollection.Task;
            SelectProject = dataCollection.TMOSProject;
            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Create, System.IO.FileAccess.Write))
                {
                    string datastr = GetOrglDataString(dataCollection.AjdIniCsPoints, dataCollection.OriginalDatas, dataCollection.CycInfos);
                    byte[] bs = (byte[])EnCoding.GetBytes(datastr);
                    fs.Write(bs, 0, bs.Length);
                }
                res.IsSuccess = true;
                res.Content.Add(tempFile);
                return res;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                res.InnerException = ex;
                return res;
            }
        }
        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }
        #endregion
    }
}
