/*
 * Writes one raw observation file per selected cycle for a total station. OutPut loads each
 * cycle's DataCollection and passes it to GetFileContent, which reads study points with their
 * reflectors attached. For each station it writes a header line, then the observations grouped by
 * round: each round number on its own line, followed by one GetLine row per observed point. The
 * first write failure stops the whole run.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace AlteNia
{
    public class BrataVelSaveAsOrglData : OrglDSaveAs
    {
        public BrataVelSaveAsOrglData()
        {
            Name = "示例设计院全站仪数据文件";
            FileType = "txt";
        }
        /// <summary>
        /// 输出文件
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                string folder = Path.GetDirectoryName(FileName);
                List<string> files = new List<string>(SelectEndCyc - SelectStartCyc);
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    DataCollection dataCollection = AfterMsOneCycHandler
                        .GetDataCollection(SelectProject, SelectTask, i);
                    string file = Path.Combine(folder, $"{SelectTask.TaskName}第{i}周期原始数据.txt");
                    try
                    {
                        File.WriteAllText(file, GetFileContent(dataCollection));
                        files.Add(file);
                    }
                    catch (Exception e)
                    {
                        // The first failure ends the export and returns the exception; files
                        // already written stay on disk but are not reported.
                        return new CommonExecuteResult<List<string>>(e);
                    }
                }
                return new CommonExecuteResult<List<string>>(files);
            });
        }
        /// <summary>
        /// 读取测点并关联棱镜
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static List<StudyPoint> GetStudyPoints(string dbName)
        {
            // If the point list cannot be read, the points are returned without reflector lookup;
            // built-in reflectors come before custom ones, so the first match by ID or name
            // prefers a built-in one.
            if (!new StudyPointBLL(dbName).ListAll(out var points)) return points;
            var reflectorBLL = new TMOSReflectorDefineBLL(dbName);
            var reflectors = new List<TMOSReflectorDefine>(TMOSReflectorDefineBLL.DefaultReflectors);
            if (reflectorBLL.ListAll(out var customReflector)) reflectors.AddRange(customReflector);

            foreach (var sp in points)
            {
                sp.Reflector = reflectors.FirstOrDefault(t => t.ID == sp.ReflectorId || t.NAME == sp.ReflectorName);
            }
            return points;
        }
        public static string GetFileContent(DataCollection dataCollection)
        {
            StringBuilder sb = new StringBuilder(10000);
            var points = GetStudyPoints(dataCollection.TMOSProject.DBName);
            foreach (CycInfo stInfo in dataCollection.CycInfos)
            {
                // A station's observations are those whose StationId equals the station's PointId;
                // the query is re-run by each later call on it.
                var stOris = dataCollection.OriginalDatas.Where(t => t.StationId == stInfo.PointId);
                if (!stOris.Any()) continue;
                // Rounds are zero-based CH values, so the round count is the highest CH plus one.
                // A station with no observations is skipped above.
                int period = stOris.Max(t => t.CH) + 1;
                // The station is flagged when any vertical reading exceeds 180, and the flag
                // becomes 1 in the header; a reading of exactly 180 does not set it.
                bool isMBC = stOris.FirstOrDefault(t => t.Var > 180) != null;
                //0 测站信息
                sb.AppendLine($"{stInfo.STATION_NAME},{stInfo.StartTime:yyyy-MM-dd HH:mm:ss}," +
                    $"{stInfo.STATION_NAME + "_JC"},1,{stInfo.STATION_HIGHT},{(isMBC ? 1 : 0)},{period},0");
                //1 测回序号,后面的观测数据按照CH分组
                foreach (var oris in stOris.GroupBy(t => t.CH))
                {
                    // Rounds appear in the order their CH first occurs and are written one-based,
                    // so CH 0 is written as 1.
                    sb.AppendLine($"{oris.Key + 1}");
                    //2 观测点信息
                    foreach (OriginalData d in oris)
                    {
                        var point = points.FirstOrDefault(t => t.ID == d.PointId);
                        // Observations whose point is not in the study point list are dropped from
                        // the round without a placeholder line.
                        if (point == null) continue;
                        sb.AppendLine(GetLine(stInfo, d, point));
                    }
                }
            }
            return sb.ToString();
        }

        private static string GetLine(CycInfo stInfo, OriginalData d, StudyPoint sp)
        {
            // Offset, humidity and wavelength are fixed values on every line, a point with no
            // reflector gets prism constant 0.00, and the last field is 1 when the vertical
            // reading is under 180 and 2 otherwise, so exactly 180 gives 2.
            return $"{d.POINT_NAME}" +
                $",{(d.SEARCH_TIME.ToString("yyyy-MM-dd HH:mm:ss"))}" //3 观测时间
            + $",{MathTool.DegToRad(d.Har).ToString("F5")}"//4 角度（弧度）
            + $",{MathTool.DegToRad(d.Var).ToString("F5")}"//5
            + $",{d.SD.ToString("F5")}"//6 距离
            + $",{sp.TargetHeight.ToString("F5")}"//7 棱镜高
            + $",{(sp.Reflector?.Prism_Constant ?? 0).ToString("F2")}"//8 棱镜常数
            + $",{0.00}"//9 棱镜偏距
            + $",{stInfo.Temperature}"//10 摄氏度
            + $",{stInfo.Pressure}"//11 mmhg
            + $",{69.54}"//12 湿度
            + $",{8.3416}"//13 光线波长
            + $",{((d.Var < 180) ? 1 : 2)}";//14是否是盲测 盲测值为1，非盲测为2
        }
    }

}
