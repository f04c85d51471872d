/*
 * Exports survey observations to text files, one per cycle, for the platform named by NAME, and
 * parses text in that line format back into a data collection. outPut loads each selected cycle's
 * observations, station rows and uploaded study points from the project database, and FillDatas
 * writes them into a StringBuilder that becomes one file. saveAs does the same for a single
 * DataCollection the caller supplies. ParserOrglData reads lines tagged Station, KnoBS, SetAzi and
 * Measure, and the last three attach to the most recent Station line, so line order matters. A
 * static IsUseSpCoord flag is read from ServiceInfo.ini once and written back on every outPut.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using QuariLor;
using QuariLor.TraverseNet.Model;
using QuariLor.TraverseNet;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 保存为深圳平台要求的格式
    /// </summary>
    public class OrglDSaveToShenZhen : BaseOrglDSaveToShenZhen, IDownLoadDataParser, UpLoadToPlatFrom.IPlatFormOrglDSaveAs, IResectionRecordProvider
    {
        #region 常量

        /// <summary>
        /// 名称
        /// </summary>
        public const string NAME = "深圳平台";
        #endregion

        #region 构造函数
        public OrglDSaveToShenZhen() : base()
        {
            Name = NAME;
            // Pointing the provider at this instance lets code holding the provider reach
            // ProvideResectionRecords below.
            ResectionRecordProvider = this;
        }
        #endregion

        #region 私有变量

        /// <summary>
        /// Application base directory, set once by the static constructor; both reading and writing
        /// of ServiceInfo.ini locate the file from it.
        /// </summary>
        private static string RootPath;
        #endregion

        #region 配置文件

        private const string SECTION = "ShenZhen";//节点

        private const string INSTRUMENTCODE = "InstrumentCode";//仪器机身号

        private const string ISUSESPCOORD = "IsUseSpCoord";//是否使用辅助电磁波


        #endregion
        /// <summary>
        /// Runs once before the type is first used. If the key is missing or not an integer,
        /// IsUseSpCoord keeps its current value; "1" sets it true and any other integer, such as
        /// "2", sets it false.
        /// </summary>
        static OrglDSaveToShenZhen()
        {
            RootPath = AppDomain.CurrentDomain.BaseDirectory;
            INIHelper ini = new INIHelper() { IniPath = Path.Combine(RootPath, "ServiceInfo.ini") };
            string isUse = ini.IniReadValue(SECTION, ISUSESPCOORD);
            int use;
            if (int.TryParse(isUse, out use))
            {
                IsUseSpCoord = use == 1;
            }
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();

            // UserData is required; when it is null or empty the method fails with LastError set,
            // before any query or file write.
            if (string.IsNullOrEmpty(UserData))
            {
                res.InnerException = new Exception(LastError = "必须填写机身号");
                return res;
            }
            // Any '1' character anywhere in UserData switches the flag on, so "A10" gives true and
            // "A20" gives false; SaveSetting then stores it so the static constructor reads it
            // back on the next load of the type.
            IsUseSpCoord = UserData.Contains("1") ? true : false;
            SaveSetting();
            OriginalDataBLL originalDataBLL = new OriginalDataBLL(SelectProject.DBName);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            TMOSReflectorDefineBLL tMOSReflectorDefineBLL = new TMOSReflectorDefineBLL(SelectProject.DBName);
            StudyPointUpDateRecordBLL studyPointUpDateRecordBLL = new StudyPointUpDateRecordBLL(SelectProject.DBName);

            // Only the folder of FileName is used; each cycle gets its own file name built below.
            string fileFolder = Path.GetDirectoryName(FileName);
            StringBuilder sb = new StringBuilder();

            var taskid = SelectTask.ID;
            List<OriginalData> orglDatas;


            // Cycles run from SelectStartCyc to SelectEndCyc inclusive; a cycle is skipped without
            // a file or error if any of its three queries reports failure.
            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                if (!originalDataBLL.List(s => s.CYC == i && s.TaskId == taskid, out orglDatas))
                    continue;
                List<CycInfo> stations;
                if (!cycInfoBLL.List(s => s.CYC == i && s.TaskId == taskid, out stations))
                    continue;

                List<Csp> uploadStudyPoints;
                if (!studyPointUpDateRecordBLL.ListALLSp(taskid, i, out uploadStudyPoints))
                    continue;

                // The StringBuilder is filled only after all three queries succeed, so skipped
                // cycles never leave text behind for the next one.
                FillDatas(sb, orglDatas, stations, uploadStudyPoints);
                // For task "T1", cycle 3 and FileType "txt" the path is the FileName folder plus
                // "T1第3周期.txt".
                string fileName = Path.Combine(fileFolder, string.Format("{0}第{1}周期.{2}", SelectTask.TaskName, i, FileType));
                // CreateFile writes the file afresh, as saveAs does.
                var r = FileHelper.CreateFile(fileName, sb.ToString());
                // The result turns successful as soon as any one cycle's file is written; a failed
                // write just leaves that file out of Content, and ActualOutputFile ends as the
                // last file written.
                if (r.IsSuccess)
                {
                    res.IsSuccess = true;
                    res.Content.Add(fileName);
                    ActualOutputFile = fileName;
                }
                // Cleared so the next cycle's file holds only that cycle's text.
                sb.Clear();
            }
            return res;
        }

        /// <summary>
        /// Runs the export on a thread-pool thread so the caller can await it.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() => outPut());
        }


        /// <summary>
        /// Stores the flag as "1" or "0", the form the static constructor parses.
        /// </summary>
        private static void SaveSetting()
        {
            INIHelper ini = new INIHelper() { IniPath = Path.Combine(RootPath, "ServiceInfo.ini") };
            ini.IniWriteValue(SECTION, ISUSESPCOORD, IsUseSpCoord ? "1" : "0");
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() => saveAs(tempFile, dataCollection));
        }

        /// <summary>
        /// SelectProject is taken from the collection, so later ProvideResectionRecords calls use
        /// that project's database; the collection's AjdIniCsPoints play the role of study points.
        /// A failed write returns the writer's exception with IsSuccess false.
        /// </summary>
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            SelectProject = dataCollection.TMOSProject;
            StringBuilder sb = new StringBuilder();

            FillDatas(sb, dataCollection.OriginalDatas, dataCollection.CycInfos, dataCollection.AjdIniCsPoints);

            //写入文件
            var r = FileHelper.CreateFile(tempFile, sb.ToString());
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            res.Content.Add(tempFile);
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// A null or empty id yields an empty list without touching the database; otherwise the
        /// records with that id are listed, and the list call's success flag is not checked.
        /// </summary>
        public virtual IEnumerable<BaseResectionRecord> ProvideResectionRecords(string ResectionRecordId)
        {
            ResectionRecordBLL resectionRecordBLL = new ResectionRecordBLL(SelectProject.DBName);
            if (!string.IsNullOrEmpty(ResectionRecordId))
            {
                List<ResectionRecord> resectionRecords;
                resectionRecordBLL.List(s => s.ResectionRecordId == ResectionRecordId, out resectionRecords);
                return resectionRecords;
            }
            else
            {
                return new List<BaseResectionRecord>();
            }
        }

        #region 04格式文件解析
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="orglDataString"></param>
        /// <returns></returns>
        public BaseDataCollection ParserOrglData(string orglDataString)
        {
            BaseDataCollection dataCollection = new BaseDataCollection();
            // Splitting on both CR and LF with empty entries removed accepts CRLF and LF line
            // ends. Commas are split the same way, so columns are counted after empty fields are
            // dropped.
            string[] lines = orglDataString.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var columns = line.Split(new char[] {','},StringSplitOptions.RemoveEmptyEntries);
                // Each line is offered to the four readers in turn and the first that claims it
                // wins; lines with another tag or too few columns are ignored.
                if (getCycInfo(columns, dataCollection))
                    continue;
                if (getKnowBs(columns, dataCollection))
                    continue;
                if (getSetAzi(columns, dataCollection))
                    continue;
                if (getOrglData(columns, dataCollection))
                    continue;
            }
            // Called once after every line is read, so it sees all stations and observations
            // together.
            dataCollection.UpdateCycInfoTimes();
            return dataCollection;
        }

        /// <summary>
        /// Expects Station,name,E,N,Z,height with at least six columns; a number that fails to
        /// parse leaves the field at its default. For "Station,S1,100.5,200.25,10,1.5" this gives
        /// E=100.5, N=200.25, Z=10 and STATION_HIGHT=1.5.
        /// </summary>
        private static bool getCycInfo(string[] columns, BaseDataCollection dataCollection)
        {
            if (columns.Length < 6 || columns[0].Trim() != "Station")
                return false;
            CycInfo cycInfo = new CycInfo();
            cycInfo.STATION_NAME = columns[1].Trim();
            double e;
            if (double.TryParse(columns[2], out e))
            {
                cycInfo.E = e;
            }
            double n;
            if (double.TryParse(columns[3], out n))
            {
                cycInfo.N = n;
            }
            double z;
            if (double.TryParse(columns[4], out z))
            {
                cycInfo.Z = z;
            }
            double h;
            if (double.TryParse(columns[5], out h))
            {
                cycInfo.STATION_HIGHT = h;
            }
            dataCollection.CycInfos.Add(cycInfo);
            return true;
        }

        /// <summary>
        /// Needs at least eight columns but reads only 1–5 and, when a ninth is present, the target
        /// height from column 8. Without a prior Station the line is still claimed and ignored.
        /// </summary>
        private static bool getKnowBs(string[] columns, BaseDataCollection dataCollection)
        {
            if (columns.Length < 8 || columns[0].Trim() != "KnoBS")
                return false;
            if (dataCollection.CycInfos.Count < 1)
                return true;
            var cycInfo = dataCollection.CycInfos[dataCollection.CycInfos.Count - 1];
            cycInfo.BACKSIGNT_NAME = columns[1];
            double bse;
            if (double.TryParse(columns[2], out bse))
            {
                cycInfo.BackSightE = bse;
            }
            double bsn;
            if (double.TryParse(columns[3], out bsn))
            {
                cycInfo.BackSightN = bsn;
            }
            double bsz;
            if (double.TryParse(columns[4], out bsz))
            {
                cycInfo.BackSightZ = bsz;
            }
            double bah;
            if (double.TryParse(columns[5], out bah))
            {
                cycInfo.BACKSIGNT_ANGLE = bah;
            }
            double th;
            if (columns.Length > 8 && double.TryParse(columns[8], out th))
            {
                cycInfo.BackSightTargetHeight = th;
            }
            return true;
        }

        /// <summary>
        /// Reads only the name in column 1 and the angle in column 2, although five columns are
        /// required; it overwrites any backsight name and angle a KnoBS line set on the same
        /// station.
        /// </summary>
        private static bool getSetAzi(string[] columns, BaseDataCollection dataCollection)
        {
            if (columns.Length < 5 || columns[0].Trim() != "SetAzi")
                return false;
            if (dataCollection.CycInfos.Count < 1)
                return true;
            var cycInfo = dataCollection.CycInfos[dataCollection.CycInfos.Count - 1];
            cycInfo.BACKSIGNT_NAME = columns[1];
            double bah;
            if (double.TryParse(columns[2], out bah))
            {
                cycInfo.BACKSIGNT_ANGLE = bah;
            }
            return true;
        }

        /// <summary>
        /// Needs at least ten columns; column 9 is not read and the time in column 10 is used only
        /// if present. The observation takes its station name from the latest Station line, and
        /// POINT_HAR and POINT_VAR are derived from the parsed Har and Var by FormatHelper.
        /// </summary>
        private static bool getOrglData(string[] columns, BaseDataCollection dataCollection)
        {
            if (columns.Length < 10 || columns[0].Trim() != "Measure")
                return false;
            if (dataCollection.CycInfos.Count < 1)
                return true;
            var cycInfo = dataCollection.CycInfos[dataCollection.CycInfos.Count - 1];
            var orglData = new OriginalData();
            orglData.POINT_NAME = columns[1];
            double e;
            if (double.TryParse(columns[2], out e))
            {
                orglData.E = e;
            }
            double n;
            if (double.TryParse(columns[3], out n))
            {
                orglData.N = n;
            }
            double z;
            if (double.TryParse(columns[4], out z))
            {
                orglData.Z = z;
            }
            double har;
            if (double.TryParse(columns[5], out har))
            {
                orglData.Har = har;
            }
            double varr;
            if (double.TryParse(columns[6], out varr))
            {
                orglData.Var = varr;
            }
            double sd;
            if (double.TryParse(columns[7], out sd))
            {
                orglData.SD = sd;
            }
            double th;
            if (double.TryParse(columns[8], out th))
            {
                orglData.TargetHeight = th;
            }
            DateTime dt;
            if (columns.Length > 10 && DateTime.TryParse(columns[10], out dt))
            {
                orglData.SEARCH_TIME = dt;
            }
            orglData.StationName = cycInfo.STATION_NAME;
            orglData.POINT_HAR = FormatHelper.DegreeAngToStringAng(orglData.Har);
            orglData.POINT_VAR = FormatHelper.DegreeAngToStringAng(orglData.Var);
            dataCollection.OriginalDatas.Add(orglData);
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Writes the same text as its base, then adds one BasePt line for each control point.
    /// </summary>
    public class OrglDSaveToShenZhenEx : OrglDSaveToShenZhen
    {
        public OrglDSaveToShenZhenEx() : base()
        {
            Name = "深圳平台扩展";
            ResectionRecordProvider = this;
        }

        protected override void FillDatas(StringBuilder sb, IEnumerable<OriginalData> orglDatas, IEnumerable<CycInfo> stations, IEnumerable<IAdjIniPoint> studyPoints)
        {
            base.FillDatas(sb, orglDatas, stations, studyPoints);
            // Only study points whose IsControlPoint is true get a line.
            var controlPoints = studyPoints.Where(t => t.IsControlPoint);
            foreach (var point in controlPoints)
            {
                // Fields are name, E, N, Z and target height with four decimals each.
                sb.AppendLine(string.Format("BasePt,{0},{1:F4},{2:F4},{3:F4},{4:F4}", point.POINT_NAME, point.E, point.N, point.Z,point.TargetHeight));
            }
        }
    }
}
