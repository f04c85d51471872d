/*
 * Builds a text file holding one observation for each station and point pair in the selected
 * task's cycle range, and pairs each observation's angles and distance with its study point's
 * coordinates. outPut first finds which stations have data in the range. It then walks the cycles
 * upward, keeping the first observation seen for each station and point pair, and stops once every
 * station has appeared. Each kept observation is joined to its StudyPoint by point ID and written
 * as a comma-separated line through AlveTix.FileHelper.AppendString to FileName. Failures come
 * back in the result's InnerException with IsSuccess left false.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
   public class OrglDOuputReferFile : OrglDSaveAs, IOrglDSaveAs, ISaveAs
    {

        public OrglDOuputReferFile()
        {
            Name = "学习点推算文件";
            FileType = "txt";
        }

        public CommonExecuteResult<List<string>> outPut()
        {
            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            OriginalDataBLL dt = new OriginalDataBLL(SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            // The distinct station IDs in the range set the target for the early stop in the cycle
            // loop below.
            if (!dt.SelectDistinct(c => c.StationId, c => c.CYC >= SelectStartCyc && c.CYC <= SelectEndCyc && c.TaskId == SelectTask.ID, out List<long> stationIds))
            {
                res.InnerException = dt.LastException;
                return res;
            }
            var allorgls = new List<OriginalData>();
            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                if (dt.List(c => c.CYC == i && c.TaskId == SelectTask.ID, out List<OriginalData> orgls))
                {
                    foreach (var orgld in orgls)
                    {
                        // Lower cycles win, so a pair already taken is never replaced: if point 7
                        // at station 3 appears in cycles 2 and 4, cycle 2's values are kept.
                        if (!allorgls.Exists(c => c.StationId == orgld.StationId && c.PointId == orgld.PointId))
                        {
                            allorgls.Add(orgld);
                        }
                    }
                }
                IEnumerable<long> define1Ids = allorgls.Select(c => c.StationId).Distinct();
                // Stops once the collected stations number at least the stations found in the
                // range. A cycle whose List call fails adds nothing but still reaches this check.
                if (define1Ids.Count() >= stationIds.Count)
                {
                    break;
                }
            }
            StringBuilder builder = new StringBuilder();
            StudyPointBLL sptbll = new StudyPointBLL(SelectProject.DBName);
            foreach (var d in allorgls)
            {
                // Observations whose point has no StudyPoint record are left out of the file.
                if (!sptbll.GetModel(p => p.ID == d.PointId, out StudyPoint studyPoint))
                {
                    continue;
                }
                // Fields in order are point name, Har, Var, SD, the study point's N, E and Z,
                // station name, and a constant 1.
                builder.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},1", d.POINT_NAME, d.Har, d.Var, d.SD, studyPoint.N, studyPoint.E, studyPoint.Z, d.StationName));

            }
            var r = AlveTix.FileHelper.AppendString(FileName, builder.ToString(), true);
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            res.IsSuccess = true;
            res.Content.Add(FileName);
            return res;
        }

        /// <summary>
        /// Runs outPut on a thread-pool task so callers can await the export without blocking.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
    }
    

}
