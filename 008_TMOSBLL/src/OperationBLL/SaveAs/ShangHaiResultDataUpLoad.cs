/*
 * Writes adjusted result coordinates per point as comma-separated text. outPut loads Cyc rows for
 * the task and cycle range through a CycBLL built with the task's adjustor name. It then writes
 * one block per cycle into a single file, and each block starts with its own header row. saveAs
 * writes one DataCollection's Cycs for its DataCyc, after setting SelectTask and SelectProject
 * from it. GetResultDataStr skips station points. For each remaining point it takes reference
 * coordinates from the base cycle bound to that point when one can be found, and otherwise from
 * the point's own current coordinates.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 上海平台的成果数据
    /// </summary>
    public class ShangHaiResultDataUpLoad : ResultDSaveAs, IResultDSaveAs, ISaveAs, IPlatFromResultDSaveAs
    {
        public ShangHaiResultDataUpLoad()
        {
            Name = "上海平台";
            NeedUserData = false;
            FileType = "txt";
        }

        #region IPlatFormOrglDSaveAs

        /// <summary>
        /// 导出成果数据
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
       
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            long taskId = SelectTask.ID;
            CycBLL cycBll = new CycBLL(SelectTask.GetAdjustorName(), SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            List<Cyc> cycs = new List<Cyc>();
            // If the query fails, the method returns with LastException and nothing is written.
            if (!cycBll.List(d => d.TaskId == taskId && d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc, out  cycs))
            {
                res.InnerException = cycBll.LastException;
                return res;
            }
            StudyPointUpDateRecordBLL spubll = new StudyPointUpDateRecordBLL(SelectProject.DBName);
            try
            {
                using (FileStream fs = new FileStream(FileName, FileMode.Create, System.IO.FileAccess.Write))
                {
                    for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
                    {
                        // A cycle with no rows still produces a header line, because
                        // GetResultDataStr writes the header unconditionally.
                        var cycs_cyc = cycs.Where(s => s.CYC == cyc);
                        string datastr = GetResultDataStr(cycs_cyc, cyc);
                        byte[] bs = (byte[])EnCoding.GetBytes(datastr);
                        fs.Write(bs, 0, bs.Length);
                    }
                }
                res.Content.Add(FileName);
                res.IsSuccess = true;
                return res;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                res.InnerException = ex;
                return res;
            }
        }
        /// <summary>
        /// Every call reloads all point IDs and the base bindings for cyc, so the cost grows with
        /// the number of cycles exported.
        /// </summary>
        public string GetResultDataStr(IEnumerable<Cyc> cycdatas,int cyc )
        {

            PointIdBLL pointIdBLL = new PointIdBLL(SelectProject.DBName);
            pointIdBLL.ListAll(out List<PointId> pointIds);
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            // The bindings are scoped to the given cycle and task, and each one links a point to a
            // BaseKey.
            cycBindingBaseKeyBLL.ListALL(cyc, SelectTask.ID, pointIds, out List<CycBindingBaseKey> CycBindingBaseKeys);

            long taskId = SelectTask.ID;
            CycBLL cycBll = new CycBLL(SelectTask.GetAdjustorName(), SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            StudyPointBLL spbll = new StudyPointBLL(SelectProject.DBName);

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("PointName,X0,Y0,H0,X,Y,H,DeltaX(mm),DeltaY(mm),DeltaH(mm),SumDeltaX(mm),SumDeltaY(mm),SumDeltaH(mm),DateTime,Note,MileFlag");
            foreach (var d in cycdatas)
            {
              
                if (d.IsStationPoint)
                {
                    continue;
                }
                // The reference columns X0, Y0 and H0 default to the row's own N, E and Z, so a
                // point without a usable base has X0 equal to X.
                double x = d.N;
                double y = d.E;
                double z = d.Z;
                CycBindingBaseKey cycBindingBaseKey = CycBindingBaseKeys.FirstOrDefault(t => t.PointId == d.PointId);
                var pointId = d.PointId;
                if (cycBindingBaseKey != null)
                {
                    // BaseKey is read as a cycle number: "3" makes the reference this point's N, E
                    // and Z in cycle 3. A non-numeric key or a missing row leaves the defaults.
                    bool isSuccess = int.TryParse(cycBindingBaseKey.BaseKey, out int baseCyc);
                    if (isSuccess)
                    {
                        if (cycBll.GetModel(t => t.CYC == baseCyc && t.TaskId == taskId && t.PointId == pointId, out Cyc cyc_))
                        {
                            x = cyc_.N;
                            y = cyc_.E;
                            z = cyc_.Z;
                        }
                    }
                }
                // This mileage text is used when the study point has none or cannot be read.
                string bannerMilltitle = "K0+00";
                string mileage = null;
                if (spbll.GetFrist(e => e.Mileage, e => e.ID == d.PointId, out mileage))
                {
                    bannerMilltitle = mileage;
                }
                // The columns follow the header row, with coordinates and deltas at four decimals
                // and the Note column fixed to "SB".
                var objs = new string[] { d.POINT_NAME, x.ToString("F4"), y.ToString("F4"), z.ToString("F4"), d.N.ToString("F4"), d.E.ToString("F4"), d.Z.ToString("F4"), d.This_dN.ToString("F4"), d.This_dE.ToString("F4"), d.This_dZ.ToString("F4"), d.Ac_dN.ToString("F4"), d.Ac_dE.ToString("F4"), d.Ac_dZ.ToString("F4"),d.Time.ToString("yyyy-MM-dd HH:mm:ss"),"SB",bannerMilltitle };
                builder.AppendLine(string.Join(",", objs));
            }

            return builder.ToString();
        }
        /// <summary>
        /// 导出成果数据
        /// </summary>
        /// <returns></returns>
        private CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            // These shared selections are replaced so that GetResultDataStr and EnCoding use this
            // collection's task and project.
            SelectTask = dataCollection.Task;
            SelectProject = dataCollection.TMOSProject;
            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Create, System.IO.FileAccess.Write))
                {
                    // DataCyc selects which cycle's base bindings apply to the collection's rows.
                    string datastr = GetResultDataStr( dataCollection.Cycs, dataCollection.DataCyc);
                    byte[] bs = (byte[])EnCoding.GetBytes(datastr);
                    fs.Write(bs, 0, bs.Length);
                }
                res.Content.Add(tempFile);
                res.IsSuccess = true;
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
