/*
 * Exports raw observations, one text file per cycle, in a Start/Station/Backsight or
 * Rese/Measure/End line format. Derived classes choose the observation method, which decides how a
 * cycle's rows are arranged. OutPut runs outPut on a worker thread. outPut first stores the user's
 * instrument data as the shared static default and writes it to ServiceInfo.ini. It then reads
 * each cycle's OriginalData and hands the rows to SaveFile. SaveFile writes the header and
 * instrument line, calls AppendStInfo for the station block, then adds every arranged observation
 * through AppendMeasureData, which leaves out points in NotOutputPoints. The static
 * DefaultUserData is read from the INI once per process and updated on every export.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 基础类，广州平台原始数据导出
    /// </summary>
    public abstract class BaseOrglDSaveAsGuangZhou : OrglDSaveAs
    {
        private static string RootPath;


        /// <summary>
        /// 测站的机身号
        /// </summary>
        public static string InstrumentId = "266481";

        const string SECTION = "GuangZhouPlatForm";
        const string KEY = "UserData";
        /// <summary>
        /// Field initializers run before the static constructor body, so a non-empty INI value
        /// replaces the built-in default, while an empty or missing one keeps it.
        /// </summary>
        static BaseOrglDSaveAsGuangZhou()
        {
            RootPath = AppDomain.CurrentDomain.BaseDirectory;
            INIHelper iniHelper = new INIHelper()
            {
                IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini")
            };
            var res = iniHelper.IniReadValue(SECTION, KEY);
            if (!string.IsNullOrEmpty(res))
            {
                DefaultUserData = res;
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        static void SaveSetting() 
        {
            INIHelper iniHelper = new INIHelper()
            {
                IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini")
            };
            iniHelper.IniWriteValue(SECTION, KEY, DefaultUserData);
        }
        /// <summary>
        /// 默认用户数据
        /// </summary>
        static string DefaultUserData = "SOUTH,266481,NS10,1";
        /// <summary>
        /// 观测方法
        /// </summary>
        protected MsMethod MsMethod { get; set; } = MsMethod.CH;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseOrglDSaveAsGuangZhou()
        {
            EnableSelectNotOuputPoints = true;
            NeedUserData = true;
            UserDataTips = "品牌,机身号,型号,精度";
            // New exporters start from the last exported instrument data held in the static field,
            // not from the INI.
            UserData = DefaultUserData;
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <returns></returns>
        private CommonExecuteResult<List<string>> outPut()
        {
            // The data is saved before anything is exported, so it is kept even if the export then
            // fails.
            DefaultUserData = UserData;
            SaveSetting();
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            OriginalDataBLL originalDataBLL = new OriginalDataBLL(SelectProject.DBName);
            string path = FileDir;
            // Cycles from SelectStartCyc to SelectEndCyc inclusive are exported. A cycle whose
            // query fails is skipped without a file.
            for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
            {
                if (!originalDataBLL.List(d => d.CYC == cyc && d.TaskId == SelectTask.ID, out List<OriginalData> oris))
                {
                    continue;
                }
                // For project "P1", task "T1" and cycle 3 the base name is "P1T1第3周期.txt" in
                // FileDir, passed through SetFileNameNoRepeat.
                string filePath = FileHelper.SetFileNameNoRepeat(System.IO.Path.Combine(path, $"{SelectProject.ProjectName}{SelectTask.TaskName}第{cyc}周期.txt"));
                var saveRes = SaveFile(filePath, oris);
                // Only a single-cycle export reports a failure. In a range, failed cycles add
                // nothing to Content.
                if (!saveRes.IsSuccess && SelectStartCyc == SelectEndCyc)
                {
                    return saveRes;
                }
                // SaveFile creates Content before any early return, so AddRange always gets a
                // list.
                res.Content.AddRange(saveRes.Content);
            }
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 输出，异步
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
        /// 保存文件
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="oneCycDatas"></param>
        /// <returns></returns>
        private CommonExecuteResult<List<string>> SaveFile(string tempFile, List<OriginalData> oneCycDatas)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            var sb = new StringBuilder();
            // Later steps read datas[0], so an empty cycle must stop here.
            if (oneCycDatas.Count < 1)
            {
                res.InnerException = new Exception("没有数据");
                return res;
            }
            // The arranged list drives the measurement lines written below, while the station
            // block reads the unarranged rows.
            var arrangedDatas = MsMethod == MsMethod.CH ? ArrangeByChMethod(oneCycDatas) : ArrangeByFullCircleMethod(oneCycDatas);
            //头部
            sb.AppendLine(@"Start");
            if (!string.IsNullOrEmpty(UserData))
            {
                // The expected form is brand, instrument id, model, precision. For example
                // "SOUTH,266481,NS10,1" becomes `SOUTH,266481,NS10 1"`. With fewer than four
                // non-empty fields, no instrument line is written at all.
                var userDatas = UserData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (userDatas.Length > 3)
                {
                    sb.AppendLine(userDatas[0] + "," + userDatas[1] + "," + userDatas[2] + " " + userDatas[3] + "\"");
                }
            }
            else
                sb.AppendLine("Leica,1620777,TS15 1\"");
            var stRes = AppendStInfo(sb, arrangedDatas);
            if (!stRes.IsSuccess)
            {
                res.InnerException = new Exception("输出测站错误");
                return res;
            }
            foreach (var d in arrangedDatas)
            {
                AppendMeasureData(sb, d);
            }
            sb.AppendLine(@"End");
            try
            {
                byte[] data = new UTF8Encoding(true).GetBytes(sb.ToString());
                System.IO.File.WriteAllBytes(tempFile, data);
                res.Content.Add(tempFile);
                res.IsSuccess = true;
                return res;
            }
            catch (Exception ex)
            {
                res.InnerException = ex;
                return res;
            }
        }
        /// <summary>
        /// 往StringBuilder中加入测站信息和仪器高信息
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="datas">一个周期的数据</param>
        /// <returns></returns>
        protected virtual CommonExecuteResult AppendStInfo(StringBuilder sb, List<OriginalData> datas)
        {
            // The station, cycle and task are all taken from the first row, on the assumption that
            // every row of the cycle shares them.
            long stationId = datas[0].StationId;
            int cyc = datas[0].CYC;
            long taskId = datas[0].TaskId;
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            if (!cycInfoBLL.GetModel(ss => ss.PointId == stationId && ss.CYC == cyc && ss.TaskId == taskId, out CycInfo st) || st == null)
            {
                return new CommonExecuteResult(new Exception("没有测站信息"));
            }
            sb.AppendLine(string.Join(",", new string[]{ "Station",st.STATION_NAME,
                    st.E.ToString("F4"),
                    st.N.ToString("F4"),
                    st.Z.ToString("F4"),
                    st.STATION_HIGHT.ToString("F4")
                }));
            // With a known backsight, a Backsight line and then the first row as a Measure line
            // are written. Because the first row is also in the arranged list, it can be written
            // again below.
            if (st.DirMethod == TsControlor.BLL.DirMethod.KnownBs)
            {
                var bsRes = AppendKnowBs(sb, st, datas[0]);
                if (!bsRes.IsSuccess)
                    return bsRes;
                AppendMeasureData(sb, datas[0]);
            }
            else
            {
                // Otherwise the resection records are written, each followed by the first
                // observation of the same point, if the cycle has one.
                var infos = AppendResectionRecord(sb, st);
                foreach (var resp in infos)
                {
                    //找到测量时的坐标
                    var d = datas.FirstOrDefault((t) => t.PointId == resp.PointId);
                    if (d != null)
                    {
                        AppendMeasureData(sb, d);
                    }
                }
            }
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 后视已知信息，可能是后视点，也可能是后视测量
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="st"></param>
        /// <param name="bsd"></param>
        /// <returns></returns>
        private CommonExecuteResult AppendKnowBs(StringBuilder sb, CycInfo st, OriginalData bsd)
        {
            StudyPointBLL studyPointBLL = new StudyPointBLL(SelectProject.DBName);
            long bsId = st.BackSightId;
            // If the station's recorded backsight id does not resolve, the point of the first
            // observation is used as the backsight instead.
            if (!studyPointBLL.GetModel(t => t.ID == bsId, out StudyPoint bs) || bs == null)
            {
                bsId = bsd.PointId;
                if (!studyPointBLL.GetModel(t => t.ID == bsId, out bs) || bs == null)
                {
                    return new CommonExecuteResult(new Exception("没有后视信息"));
                }
            }
            // 计算后视点的期望角度和距离
            QuariLor.AngCoordCaculater.SetPointsAngleSD(bs, new Model.StInfo(st));
            // The Expected values written here are the ones filled in on bs by the
            // SetPointsAngleSD call above.
            sb.AppendLine(string.Join(",", new string[] { "Backsight",bs.POINT_NAME,
                bs.E.ToString("F4"),
                bs.N.ToString("F4"),
                bs.Z.ToString("F4"),
                bs.ExpectedLHar.ToString("F4"),
                bs.ExpectedLVar.ToString("F4"),
                bs.ExpectedSd.ToString("F4"),
                st.BackSightTargetHeight.ToString("F4")
            }));

            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 已知数据
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        private IEnumerable<ResectionRecord> AppendResectionRecord(StringBuilder sb, CycInfo st)
        {
            // The sequence is enumerated twice here and once more by the caller.
            IEnumerable<ResectionRecord> infos = ProvideResectionRecords(st.ResectionRecordId);
            foreach (var item in infos)
            {
                // Angles and distance are written with four decimals, and each line ends with a
                // fixed 3.
                sb.AppendLine($@"Rese,{item.POINT_NAME},{item.Har:F4},{item.Var:F4},{item.SD:F4},3");
            }
            //分两次循环，使同类指令连续输出
            foreach (var item in infos)
            {
                // Known coordinates are written with four decimals and the inversed coordinates
                // with five.
                sb.AppendLine($@"ReseBS,{item.POINT_NAME},{item.E:F4},{item.N:F4},{item.Z:F4},3D,{item.InversedE:F5},{item.InversedN:F5},{item.InversedZ:F5}");
            }
            return infos;
        }
        /// <summary>
        /// 提供自由定向站记录，虚拟的功能
        /// </summary>
        /// <param name="ResectionRecordId"></param>
        public virtual IEnumerable<ResectionRecord> ProvideResectionRecords(string ResectionRecordId)
        {
            ResectionRecordBLL resectionRecordBLL = new ResectionRecordBLL(SelectProject.DBName);
            // An empty or null id yields an empty list. The boolean returned by List is not
            // checked, so whatever it leaves in res is returned.
            if (!string.IsNullOrEmpty(ResectionRecordId))
            {
                resectionRecordBLL.List(s => s.ResectionRecordId == ResectionRecordId,out var res);
                return res;
            }
            return new List<ResectionRecord>();
        }
        /// <summary>
        /// 在stringbuilder中加入测量数据
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="d"></param>
        protected void AppendMeasureData(StringBuilder sb, OriginalData d)
        {
            // Excluded points are filtered here, which covers measurement lines written both from
            // the station block and from the main loop.
            if (NotOutputPoints.Contains(d.PointId)) return;
            sb.AppendLine(string.Join(",", new string[] { "Measure",d.POINT_NAME,
                d.E.ToString("F4"),
                d.N.ToString("F4"),
                d.Z.ToString("F4"),
                d.Har.ToString("F4"),
                d.Var.ToString("F4"),
                d.SD.ToString("F4"),
                d.TargetHeight.ToString("F4"),
                (d.Var<180?"1":"2"),
                d.SEARCH_TIME.ToString("yyyy-MM-dd HH:mm:ss")
            }));
        }
    }
}
