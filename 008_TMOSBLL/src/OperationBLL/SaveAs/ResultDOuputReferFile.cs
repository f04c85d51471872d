/*
 * Writes a comma-separated text file of averaged observations for one cycle of the selected task.
 * It loads all study points and that cycle's Ch records, averages them per station and target
 * through GetAvgCYCbyStGroup, and joins each average with its study point's coordinates. The lines
 * go to FileName through FileHelper.AppendString. Any load or write failure returns early with the
 * exception, and IsSuccess stays unset.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public class ResultDOuputReferFile : ResultDSaveAs, IResultDSaveAs
    {
        #region 定义成等价几种结果
        public ResultDOuputReferFile()
        {
            Name = "学习点推算文件";
            FileType = "txt";
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
        private CommonExecuteResult<List<string>> outPut()
        {

            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            // Both BLL objects route their broadcast messages into LastError, so it holds
            // whichever message came last.
            var chbll = new ChBLL(SelectProject.DBName) { MsgBroadCast = (msg, sender) => LastError = msg };
            var spbll = new StudyPointBLL(SelectProject.DBName) { MsgBroadCast = (msg, sender) => LastError = msg };
            if (!spbll.ListAll(out List<StudyPoint> sps))
            {
                res.InnerException = spbll.LastException;
                return res;
            }
            // Both bounds are SelectStartCyc, so only the records of that single cycle for the
            // selected task are read.
            if (!chbll.List(c => c.CYC >= SelectStartCyc && c.CYC <= SelectStartCyc && c.TaskId == SelectTask.ID, out List<Ch> allonepointChs))
            {
                res.InnerException = chbll.LastException;
                return res;
            }
            var datas = Model.MathMethod.CycStatistics.GetAvgCYCbyStGroup(allonepointChs);
            var writer = new StringBuilder();

            foreach (var csp in datas)
            {
                if (!spbll.GetModel(p => p.ID == csp.PointId, out var sptemp))
                {
                    continue;
                }
                // Line layout: point name, averaged horizontal angle, vertical angle and slope
                // distance, then the study point's N, E and Z, the station name and a constant 1.
                // Averages whose PointId matches no study point are skipped above and produce no
                // line.
                writer.AppendLine(String.Format("{0},{1},{2},{3},{4},{5},{6},{7},1", csp.POINT_NAME, csp.dAvgHar, csp.dAvgVar, csp.dAvgSD,
                    sptemp.N, sptemp.E, sptemp.Z, csp.StationName));
            }

            var resused = FileHelper.AppendString(FileName, writer.ToString());
            if (!resused.IsSuccess)
            {
                res.InnerException = resused.InnerException;
                return res;
            }
            res.Content.Add(FileName);
            res.IsSuccess = true;
            return res;
        }

        #endregion
    }

}
