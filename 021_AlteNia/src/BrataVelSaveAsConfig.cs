/*
 * Writes one INI-style configuration text per selected cycle for a total station. OutPut loads
 * each cycle's DataCollection and passes it to GetFileContent. GetFileContent reads the project's
 * study points once through GetStudyPoints, which attaches their reflectors, and then emits four
 * sections in fixed order: Point, TPSConfig, PointGroup and PointGroupItems. Every section looks
 * points up by ID in that one list, so observations or stations with no matching study point are
 * left out of each section.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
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
    /// <summary>
    /// 配置格式
    /// </summary>
    public class BrataVelSaveAsConfig : OrglDSaveAs
    {
        public BrataVelSaveAsConfig()
        {
            Name = "示例设计院全站仪配置文件";
            FileType = "ini";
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
                // Cycles run from SelectStartCyc to SelectEndCyc inclusive, so a range of 3 to 5
                // yields three files; the initial capacity is only a size hint.
                List<string> files = new List<string>(SelectEndCyc - SelectStartCyc);
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    DataCollection dataCollection = AfterMsOneCycHandler
                        .GetDataCollection(SelectProject, SelectTask, i);
                    // Each file goes into the folder of FileName under a name built from the task
                    // name and cycle number, so the file name part of FileName is not used.
                    string file = Path.Combine(folder, $"{SelectTask.TaskName}第{i}周期配置文件.ini");
                    // Only content building and writing are inside the try: a cycle whose file
                    // cannot be written is left out of the returned list and the loop moves on,
                    // while a failure loading the cycle's data is not caught here.
                    try
                    {
                        File.WriteAllText(file, GetFileContent(dataCollection));
                        files.Add(file);
                    }
                    catch { }
                }
                return new CommonExecuteResult<List<string>>(files);
            });
        }
        /// <summary>
        /// 读取测点并关联棱镜
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        private static List<StudyPoint> GetStudyPoints(string dbName)
        {
            // When the point list cannot be read, the points are returned as ListAll gave them,
            // with no reflector lookup.
            if (!new StudyPointBLL(dbName).ListAll(out var points)) return points;
            var reflectorBLL = new TMOSReflectorDefineBLL(dbName);
            // Built-in reflectors are put in first and custom ones appended, so when both match a
            // point the built-in one is chosen.
            var reflectors = new List<TMOSReflectorDefine>(TMOSReflectorDefineBLL.DefaultReflectors);
            if (reflectorBLL.ListAll(out var customReflector)) reflectors.AddRange(customReflector);

            foreach (var sp in points)
            {
                // A reflector matches on ID or on name; with no match, Reflector stays null.
                sp.Reflector = reflectors.FirstOrDefault(t => t.ID == sp.ReflectorId || t.NAME == sp.ReflectorName);
            }
            return points;
        }
        public static string GetFileContent(DataCollection dataCollection)
        {
            //先写入点
            StringBuilder sb = new StringBuilder(10000);
            var points = GetStudyPoints(dataCollection.TMOSProject.DBName);
            // Point IDs are gathered without duplicates in first-seen order: observed points
            // first, then station points, so a station that is also observed keeps its observation
            // position.
            List<long> pids = new List<long>(dataCollection.OriginalDatas.Count + dataCollection.CycInfos.Count);
            foreach (OriginalData d in dataCollection.OriginalDatas)
            {
                if (pids.Contains(d.PointId)) continue;
                else
                    pids.Add(d.PointId);
            }
            foreach (CycInfo d in dataCollection.CycInfos)
            {
                if (pids.Contains(d.PointId)) continue;
                else
                    pids.Add(d.PointId);
            }
            sb.AppendLine($"Point");
            //1	控制点	
            //2	测站点	
            //3	普通点
            //6	控制站
            //7 公共点 
            foreach (long pid in pids)
            {
                StudyPoint point = points.FirstOrDefault(t => t.ID == pid);
                if (point == null) continue;
                // Later checks override earlier ones: a control point that is also public becomes
                // 7, any station becomes 6 if it is a control point or 2 otherwise whatever its
                // public flag, and a point with no flags stays 3.
                int ctrlType = 3;
                if (point.IsControlPoint) ctrlType = 1;
                if (point.IsPublicPoint) ctrlType = 7;
                if (point.IsStation)
                {
                    if (point.IsControlPoint)
                    {
                        ctrlType = 6;
                    }
                    else
                    {
                        ctrlType = 2;
                    }
                }
                // A point without a matching reflector is written as noref.
                sb.AppendLine($"{point.POINT_NAME},{((point.Reflector?.haveRefl == true) ? "atr" : "noref")},{point.N},{point.E},{point.Z},{ctrlType}");
            }

            var instrumentBLL = new InstrumentBLL(dataCollection.TMOSProject.DBName);
            instrumentBLL.ListAll(out var instruments);
            //通用配置参数
            sb.AppendLine($"TPSConfig");
            // Instruments are matched to each station by name or by ID; a station with no study
            // point or no matching instrument gets no TPSConfig row.
            foreach (CycInfo item in dataCollection.CycInfos)
            {
                long pid = item.PointId;
                StudyPoint sp = points.FirstOrDefault(t => t.ID == pid);
                if (sp == null) continue;
                Instrument instrument = instruments.FirstOrDefault(t => t.Name == sp.Instrument_Name || t.ID == sp.InstrumentID);
                if (instrument == null) continue;
                sb.AppendLine($"{sp.POINT_NAME},{sp.N},{sp.E},{sp.Z},{instrument.Name}");
            }

            //PointGroup 定义
            //PointGroupItems 定义 关系
            sb.AppendLine($"PointGroup");
            // Each station gets one group named after the station with suffix _JC; its point count
            // is taken from all observations in the collection, not only this station's, so every
            // station row shows the same count of distinct known points.
            foreach (CycInfo item in dataCollection.CycInfos)
            {
                List<long> groupPids = new List<long>(dataCollection.Chs.Count);
                foreach (OriginalData od in dataCollection.OriginalDatas)
                {
                    StudyPoint groupPoint = points.FirstOrDefault(t => t.ID == od.PointId);
                    if (groupPoint == null) continue;
                    if (!groupPids.Contains(groupPoint.ID))
                    {
                        groupPids.Add(groupPoint.ID);
                    }
                    else continue;
                }
                // The round count is the highest CH plus one, so CH values 0 to 2 give 3; Max
                // throws if the collection has no observations.
                var maxCh = dataCollection.OriginalDatas.Max(t => t.CH) + 1;
                sb.AppendLine($"{item.STATION_NAME + "_JC"},{groupPids.Count},1,{maxCh},1");
            }
            sb.AppendLine($"PointGroupItems");
            // Each station's group lists every distinct point name from the observations, numbered
            // from 1 in first-seen order with i restarting per station, and marks control points
            // with 1.
            foreach (CycInfo item in dataCollection.CycInfos)
            {
                List<string> containPoints = new List<string>(dataCollection.Chs.Count);
                int i = 0;
                foreach (OriginalData od in dataCollection.OriginalDatas)
                {
                    StudyPoint point = points.FirstOrDefault(t => t.ID == od.PointId);
                    if (point == null) continue;
                    if (containPoints.Contains(point.POINT_NAME)) continue;
                    containPoints.Add(point.POINT_NAME);
                    sb.AppendLine($"{point.POINT_NAME},{item.STATION_NAME + "_JC"},{++i},{(point.IsControlPoint ? "1" : "0")}");
                }
            }
            return sb.ToString();
        }
    }
}
