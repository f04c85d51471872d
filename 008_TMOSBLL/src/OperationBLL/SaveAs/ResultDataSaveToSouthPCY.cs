/*
 * Writes calculated cycle results into a two-section text file: [STATION] holds point coordinates,
 * and [OBSER] holds averaged directions and distances per station. outPut fetches results and
 * usable points for SelectStartCyc alone and hands them to the static OutPutXYFile. OutPutXYFile
 * accepts any point type implementing IAdjIniPoint.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public class ResultDataSaveToSouthPCY : ResultDSaveAs
    {
        public ResultDataSaveToSouthPCY()
        {
			Name = "平差易";
			FileType = "txt";
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() => outPut());
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
            r.Content = new List<string>();

            List<CulCyc> ResultDatas;
            CommonExecuteResult rr = GetCulCycAndUsefulSps(SelectStartCyc, out ResultDatas, out List<Csp> sps);
            if (!rr.IsSuccess)
            {
                r.InnerException = rr.InnerException;
                return r;
            }
            var result = OutPutXYFile(sps, ResultDatas, FileName);
            if (!result.IsSuccess)
            {
                r.InnerException = result.InnerException;
                return r;
            }
            r.Content.Add(FileName);
            r.IsSuccess = true;
            return r;
        }

        /// <summary>
        /// 输出原始方向观测平差易格式文件
        /// </summary>
        public static CommonExecuteResult OutPutXYFile<T>(List<T> sps,List<CulCyc> ResultDatas, string FileName) where T : IAdjIniPoint
        {
            CommonExecuteResult r = new CommonExecuteResult();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[STATION]");
            var Names = ResultDatas.Select(c => c.StationName).Distinct();
            // One line per point: name, "11" for a control point or "00" otherwise, then N, E and
            // Z at four decimals with a trailing comma.
            foreach (var p in sps)
            {
                //和快速平差保持一致
                sb.AppendLine(string.Format("{0},{1},{2:f4},{3:f4},{4:f4},", p.POINT_NAME,p.IsControlPoint?"11":"00", p.N, p.E, p.Z));
            }
            sb.AppendLine("[OBSER]");

            //根据零方向角排序
            var resD = ResultDatas.OrderBy(s => s.dAvgZeroAng).GroupBy(s => s.StationName).Select(S => S);
            // Sorting by zero-direction angle before grouping keeps each station's directions
            // ascending, and stations follow the order of their smallest angle, since GroupBy
            // keeps first-seen order.
            foreach (var and in resD)
            {
                foreach (var d in and)
                {
                    // Each line holds station, point, the angle text from FormatHelper and the
                    // mean horizontal distance at three decimals.
                    sb.AppendLine(string.Format("{0},{1},{2},{3:f3}", and.Key, d.POINT_NAME, FormatHelper.DegreeAngToStringAng(d.dAvgZeroAng), d.AvgHD));
                }
            }
            sb.AppendLine("\r\n");
            // The text is appended, so an existing file at FileName keeps its content and gets
            // these sections at its end.
            var result = FileHelper.AppendString(FileName, sb.ToString());
            if (!result.IsSuccess)
            {
                r.InnerException = result.InnerException;
                return r;
            }
            r.IsSuccess = true;
            return r;
        }
    }
}
