/*
 * Writes survey observation records as a comma-separated text file, one "Start"…"End" block per
 * cycle. outPut loads each cycle of the selected task from the project database, and saveAs takes
 * records already held in a DataCollection. Both go through SaveFile, which orders the records,
 * builds the block in GetString and appends it to the target file. A block holds an optional
 * Station line, an optional Backsight line derived from the first record, then one Measure line
 * per record.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 将文件保存佛山tm30
    /// </summary>
    public class OrgldSaveToFoshanleicaTM30 : OrglDSaveAs, IOrglDSaveAs, ISaveAs, TMOS_BLL.UpLoadToPlatFrom.IPlatFormOrglDSaveAs
    {
        public const string NAME = "Foshan-leica-TM30/TM50";

        public OrgldSaveToFoshanleicaTM30()
        {
            Name = NAME;
            FileType = "txt";
        }
        /// <summary>
        /// Appends one block to FileName for each cycle that has records, skipping cycles whose
        /// query fails or comes back empty. Each SaveFile call replaces result, so the returned
        /// result describes only the last cycle written. If every cycle is skipped, Content stays
        /// empty and this code never marks the result successful.
        /// </summary>
        public CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            OriginalDataBLL bll = new OriginalDataBLL(SelectProject.DBName);
            // Both ends are included, so a start of 3 and an end of 5 export cycles 3, 4 and 5.
            for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
            {
                if (!bll.List(d => d.CYC == cyc && d.TaskId == SelectTask.ID, out List<OriginalData> cycDatas))
                {
                    continue;
                }
                if (cycDatas.Count < 1)
                {
                    continue;
                }
                result = SaveFile(FileName, cycDatas);
            }
            return result;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        /// <summary>
        /// GetString reads SelectProject.DBName, so SelectProject must be set before this runs.
        /// Because the write appends, repeated calls stack blocks in the same file instead of
        /// replacing it.
        /// </summary>
        CommonExecuteResult<List<string>> SaveFile(string fileName, List<OriginalData> datas)
        {

            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            //执行数据按测站和测回排序
            datas = OrglDSaveAs.ArrangeByChMethod(datas);
            //将数据转为字符串
            StringBuilder sb = GetString(datas, SelectProject.DBName);
            //追加方式写入字符串
            CommonExecuteResult saveRes = FileHelper.AppendString(fileName, sb.ToString(), true);
            // On a failed write the exception is passed on and Content stays empty, so no file
            // name is reported.
            if (!saveRes.IsSuccess)
            {
                result.InnerException = saveRes.InnerException;
                return result;
            }
            result.IsSuccess = true;
            result.Content.Add(fileName);
            return result;
        }



        /// <summary>
        /// Expects a non-empty list, because the first record supplies the cycle, station and task
        /// for the station lookup and also serves as the backsight. If no station information is
        /// found, only Measure lines appear between Start and End.
        /// </summary>
        public static StringBuilder GetString(List<OriginalData> datas, string dbName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Start");
            //先添加一个测站数据与后视数据
            //测站
            if (AppendStInfo(sb, datas[0].CYC, datas[0].StationId, dbName, datas[0].TaskId, out CycInfo st))
            {
                //后视
                AppendBackSight(sb, st, datas[0], dbName);
            }
            AppendOneCycOrglData(sb, datas);
            sb.AppendLine("End");
            return sb;
        }

        /// <summary>
        /// Point name, coordinates and target height come from the stored known point. Azimuth and
        /// vertical angle are computed from those coordinates and the station's coordinates and
        /// instrument height. Only the slope distance is the measured SD. Nothing is written if the
        /// known point is not found.
        /// </summary>
        static void AppendBackSight(StringBuilder sb, CycInfo st, OriginalData backSight, string dbName)
        {
            if (backSight == null || st == null)
            {
                return;
            }
            //获取后视已知点的信息
            StudyPointBLL bll = new StudyPointBLL(dbName);
            if (bll.GetModel(s => s.ID == backSight.PointId, out StudyPoint studyPoint))
            {
                //格式说明：第一列固定为backsight，接着的为后视已知点：点名,E,N,H,测站点到后视点的方位角,后视点的高度角,后视点的斜距,目标高
                //得到后视边的方位角
                sb.AppendLine($"Backsight,{studyPoint.POINT_NAME},{studyPoint.E.ToString("f4")},{studyPoint.N.ToString("f4")},{studyPoint.Z.ToString("f4")}," +
                    //方位角
                    $"{AngCoordCaculater.GetAzimuth(st.N, st.E, studyPoint.N, studyPoint.E).ToString("f4")}," +
                    //高度角
                    $"{AngCoordCaculater.GetTargetVarPosition(st.Z, st.STATION_HIGHT, studyPoint.Z, studyPoint.TargetHeight, AngCoordCaculater.GetHD(st.N, st.E, studyPoint.N, studyPoint.E)).ToString("f4")}," +
                    //斜距
                    $"{backSight.SD.ToString("f4")}," +
                    //目标高
                    $"{studyPoint.TargetHeight.ToString("f4")}");
            }
        }


        /// <summary>
        /// Returns false only when the query fails. A successful query with no match returns true
        /// with st null, so no Station line is written and AppendBackSight then writes nothing.
        /// </summary>
        static bool AppendStInfo(StringBuilder sb, int Cyc, long StationId, string dbName, long TaskId, out CycInfo st)
        {
            CycInfoBLL bll = new CycInfoBLL(dbName);
            if (!bll.GetModel(ss => ss.PointId == StationId && ss.CYC == Cyc && ss.TaskId == TaskId, out st))
            {
                return false;
            }
            if (st != null)
            {
                AppendStInfo(sb, st);
            }
            return true;
        }
        public static void AppendStInfo(StringBuilder sb, CycInfo st)
        {
            //格式说明：第一列为信息类型 station也就是测站信息，第二列为点名，后续为该点E,N,H,仪器高
            //测站信息
            sb.AppendLine($"Station,{st.STATION_NAME},{st.E.ToString("f4")},{st.N.ToString("f4")},{st.Z.ToString("f4")},{st.STATION_HIGHT.ToString("f4")}");
        }
        public static void AppendOneCycOrglData(StringBuilder sb, List<OriginalData> datas)
        {
            foreach (OriginalData d in datas)
            {
                AppendOneOriginalData(sb, d);
            }
        }
        /// <summary>
        /// Coordinates, distance and target height get four decimals and the two angles five, so a
        /// Har of 123.4 becomes "123.40000" and an E of 2500 becomes "2500.0000".
        /// </summary>
        private static void AppendOneOriginalData(StringBuilder sb, OriginalData d)
        {
            sb.AppendLine($"Measure,{d.POINT_NAME},{d.E.ToString("f4")},{d.N.ToString("f4")},{d.Z.ToString("f4")}" +
                $",{d.Har.ToString("f5")},{d.Var.ToString("f5")},{d.SD.ToString("f4")},{d.TargetHeight.ToString("f4")}");
        }

        /// <summary>
        /// Copies the project and task into the shared selection fields that SaveFile and GetString
        /// read, then writes all the collection's records as one block.
        /// </summary>
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            SelectProject = dataCollection.TMOSProject;
            SelectTask = dataCollection.Task;
            return SaveFile(tempFile, dataCollection.OriginalDatas);
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }
    }
}
