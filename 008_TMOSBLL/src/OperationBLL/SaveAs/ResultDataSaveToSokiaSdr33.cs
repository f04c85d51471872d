/*
 * Builds fixed-width SDR33 text from original angle and distance observations and writes one file
 * per cycle and round. outPut loads the points, observations and station info for each selected
 * cycle of the selected task. It groups the observations by CH and passes each group to
 * To_NEW_SDR33, which writes the header records and then calls AppendSDR33 once per station;
 * ZhengXu and FangXu pad or cut every field to a fixed width. saveAs builds text for only the
 * first CH group of an in-memory collection and writes it into one given file. The user's
 * instrument code lives in the static DefaultInstrumentCode, which is read from ServiceInfo.ini
 * when the type is first used and written back by outPut.
 */
using QuariLor;
using QuariLor.TraverseNet.Model;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 索佳SDR33原始数据
    /// </summary>
    public class ResultDataSaveToSokiaSdr33 : OrglDSaveAs, IPlatFormOrglDSaveAs
    {
        /// <summary>
        /// Base folder of the running application; ServiceInfo.ini is read and written here.
        /// </summary>
        public static string RootPath = AppDomain.CurrentDomain.BaseDirectory;
        const string SECTION = "Sdr33";
        const string KEY = "Sdr33InstrumentCode";
        /// <summary>
        /// Instrument code shared by all instances: the static constructor fills it, each new
        /// instance copies it into UserData, and outPut replaces it before saving the setting.
        /// </summary>
        static string DefaultInstrumentCode = string.Empty;

        /// <summary>
        /// Makes the caller ask for the instrument code, pre-filled with the last saved value, and
        /// lets them pick points to leave out.
        /// </summary>
        public ResultDataSaveToSokiaSdr33()
        {
			NeedUserData = true;
			UserDataTips = "仪器机身号";
			Name = "索佳SDR33格式";
			UserData = DefaultInstrumentCode;
			FileType = "SDR";
            //可以选择哪些不输出
            EnableSelectNotOuputPoints = true;
        }

        /// <summary>
        /// Runs once before the type is first used, so every instance constructor already sees the
        /// code read from the Sdr33 section.
        /// </summary>
        static ResultDataSaveToSokiaSdr33()
        {
            INIHelper iniHelper = new INIHelper();
            iniHelper.IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini");
            DefaultInstrumentCode = iniHelper.IniReadValue(SECTION, KEY);
        }

        /// <summary>
        /// Writes DefaultInstrumentCode to the same file, section and key the static constructor
        /// reads, so the next run pre-fills it.
        /// </summary>
        static void SaveSetting()
        {
            INIHelper iniHelper = new INIHelper();
            iniHelper.IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini");
            iniHelper.IniWriteValue(SECTION, KEY, DefaultInstrumentCode);
        }

        /// <summary>
        /// 把2位数字月份转换为英文缩写
        /// </summary>
        /// <param name="mon"></param>
        /// <returns></returns>
        private static string IntMon_To_StrMon(string mon)
        {
            // Only exact two-digit strings match: "10" gives "Oct", while "1" or "13" falls to the
            // default and leaves an empty month field.
            switch (mon)
            {
                case "01":
                    return "Jan";
                case "02":
                    return "Feb";
                case "03":
                    return "Mar";
                case "04":
                    return "Apr";
                case "05":
                    return "May";
                case "06":
                    return "Jun";
                case "07":
                    return "Jul";
                case "08":
                    return "Aug";
                case "09":
                    return "Sep";
                case "10":
                    return "Oct";
                case "11":
                    return "Nov";
                case "12":
                    return "Dec";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 转换为sdr33文件
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Datas"></param>
        /// <param name="cycInfo"></param>
        /// <param name="StudyPoints"></param>
        /// <param name="InstrumentCODE"></param>
        /// <param name="Content"></param>
        /// <returns></returns>
        public bool To_NEW_SDR33(string FileName, List<OriginalData> Datas, List<CycInfo> cycInfo, List<StudyPoint> StudyPoints, string InstrumentCODE, out string Content)
        {
            // Reorders by the base class rule before Datas[0] is read, so the header date and the
            // first observation come from the reordered list.
            Datas = ArrangeByChMethod(Datas);
            // Without station info no file is built; Content must still be assigned because it is
            // an out parameter.
            if (cycInfo.Count == 0)
            {
                Content = "";
                return false;
            }
            StringBuilder sb = new StringBuilder();
            double objectheight = 0;
            // The text opens with an STX control character on its own line and closes with ETX
            // plus "00000" after all stations.
            sb.AppendLine('\u0002'.ToString());
           //1. 记录名："00"
           //2.格式："NM" /" 78"
           //3.类型:"SDR33_v04.02 "/"SET510 V06-10"
            //4. ""
            //5.日期（由）"2018"(21)(22)"-"
            //6. 月（by）(23)"Jan" 结束"-"
            //7.日"01"末尾(25)(26)
            //8. 小时 "11:41:23"(28)到(33)
            //9."1" (34)高度单位
            //10." "(35)角位
            //11." "(36)
            //12.“3”(37):空调 (37)------3传感器平放设置开着
            //13."1"(38)-----1测距(39)
            //14."1"(40) 两个外部电池连接

            //匹配 "2017/10/24 11:12 2,Point009,Tolerance1, ,FS,,1.517,0.0711,0,0.000,0.000,0" 的日期
            Match m = Regex.Match(Datas[0].SEARCH_TIME.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture), "^(\\d\\d\\d\\d)/(\\d\\d)/(\\d\\d)\\s(\\d\\d\\:\\d\\d)");

            // The first observation's time is printed in a fixed invariant pattern and split back
            // by the regex groups: for 2017/10/24 11:12, Day is "24", Mon "Oct", Time "11:12"
            // (padded to "11:12 ") and Year keeps the last two digits, "17".
            string Day = m.Groups[3].Value.ToString();//日
            string Mon = IntMon_To_StrMon(m.Groups[2].Value.ToString());//月
            string Time = m.Groups[4].Value.ToString();//时间
            string Year = m.Groups[1].Value[2].ToString() + m.Groups[1].Value[3].ToString();//年
            //观测者姓名、观测者单位、观测员、记录员、气象观测员、天气可以后面再编辑
            sb.AppendLine(ZhengXu("00", 2) + ZhengXu("NM", 2) + ZhengXu("SDR33 V04-04.02 ", 16) + ZhengXu("    ", 4) + ZhengXu(Day, 2) + "-" + ZhengXu(Mon, 3) + "-" + ZhengXu(Year, 2) + " " + ZhengXu(Time, 6) + ZhengXu("1", 1) + ZhengXu("1", 1) + ZhengXu("3", 1) + ZhengXu("1", 1) + ZhengXu("1", 1) + ZhengXu("1", 1));

            //1.记录名："10"
            //2.常数1.00000000
            //3.：
            //4.类型:"SET510 V06-10"/”SOKKIA SET510_V06-10 “
            //5.机身号:"50050"/”0007E5 “
            //6.文件名
            //7.坐标系统
            //8.作业文件名
            //9.测试员
            //10.数据处理状态
            //11.空格
            //12.空格
            //13.总温度
            //14.总气压
            //15."1" (37),单位(mm,cm,dm,m,ft,in,usft,chain,link)
            //16."2" (38),角位=dddmm.........(6-digit)
            //17."1"(39) 第一施加改正（P1AMR)
            //18."1"(40) 大气改正单位  
            sb.AppendLine(ZhengXu("10", 2) + ZhengXu("NM", 2) + ZhengXu(FileName, 16) + ZhengXu("1", 1) + ZhengXu("2", 1) + ZhengXu("1", 1) + ZhengXu("1", 1) + ZhengXu("1", 1) + ZhengXu("1", 1));

            //下面为工作参数记录
            sb.AppendLine(ZhengXu("06", 2) + ZhengXu("NM", 2) + ZhengXu("1.00000000", 16));
            // Instrument record: the type from the first cycle info entry plus " V01-27 ", cut or
            // padded to 16, and the code cut or padded to 6, are both written twice. objectheight
            // stays 0, so the last field is "0.000" left-aligned in 16.
            sb.AppendLine(ZhengXu("01", 2) + ZhengXu("NM", 2) + ZhengXu(":", 1) + ZhengXu(string.Format("{0} V01-27 ",cycInfo[0].InstrumentType), 16) + ZhengXu(InstrumentCODE, 6) + ZhengXu(string.Format("{0} V01-27 ", cycInfo[0].InstrumentType), 16) + ZhengXu(InstrumentCODE, 6) + ZhengXu("3", 1) + ZhengXu("1", 1) + ZhengXu(" ", 16) + ZhengXu(" ", 16) + ZhengXu(objectheight.ToString("F3"), 16));
            //遍历每个站的每个点
            var stDatas = Datas.GroupBy(s => s.StationId);
            // Observations are grouped by StationId in first-seen order, and each group finds its
            // cycle info by matching PointId to the station id.
            foreach (var onStDatas in stDatas)
            {
                // When no cycle info matches, a new CycInfo holding only the first observation's
                // station name is used, so the station is still written.
                var stCycInfo = cycInfo.Find(s => s.PointId == onStDatas.Key) ?? new CycInfo { STATION_NAME = onStDatas.ElementAt(0).StationName };
                // One failing station discards all text built so far and returns false with empty
                // content; the reason is left in LastError.
                if (!AppendSDR33(sb, onStDatas.ToList(), stCycInfo, StudyPoints))
                {
                    Content = "";
                    return false;
                }
            }
            // Content receives the built text only on this path, after every station succeeded.
            sb.AppendLine("\u0003" + "00000");
            Content = sb.ToString();
            return true;
        }
        /// <summary>
        /// 把测站的观测数据转换为SDR33
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="Datas"></param>
        /// <param name="cycInfo"></param>
        /// <param name="StudyPoints"></param>
        /// <returns></returns>
        private bool AppendSDR33(StringBuilder sb, List<OriginalData> Datas, CycInfo cycInfo, List<StudyPoint> StudyPoints)
        {
            //观测次数最多的点当后视点
            string bsPoint = Datas.GroupBy(c => c.POINT_NAME).OrderByDescending(g => g.Count()).First().Key;
            // The point with the most observations on this station is the backsight; on a tie
            // OrderByDescending keeps group order, so the name seen first wins. Its coordinates
            // must exist among the study points.
            StudyPoint Bsp = StudyPoints.Find(s => s.POINT_NAME == bsPoint);
            if (Bsp == null)
            {
                LastError = "找不到基准方向" + bsPoint + "点";
                return false;
            }
            // Station record: the name is right-aligned, and N, E, Z and STATION_HIGHT at four
            // decimals are each left-aligned in 16 characters, followed by an empty 16-character
            // field.
            sb.AppendLine(ZhengXu("02",2) + ZhengXu("TP",2) + FangXu(cycInfo.STATION_NAME,16) + ZhengXu(cycInfo.N.ToString("F4"),16) + ZhengXu(cycInfo.E.ToString("F4"),16) + ZhengXu(cycInfo.Z.ToString("F4"),16) + ZhengXu(cycInfo.STATION_HIGHT.ToString("F4"),16) + ZhengXu(string.Empty,16));
            // Backsight record with the backsight point's known N, E and Z in the same field
            // layout.
            sb.AppendLine(ZhengXu("08",2) + ZhengXu("KI",2) + FangXu(Bsp.POINT_NAME,16) + ZhengXu(Bsp.N.ToString("F4"),16) + ZhengXu(Bsp.E.ToString("F4"),16) + ZhengXu(Bsp.Z.ToString("F4"),16) + ZhengXu(string.Empty,16));
            // Azimuth from the station to the backsight, computed from both coordinate pairs at
            // five decimals; it is reused in the 07 record and in the first 09F1 record.
            string Az = AngCoordCaculater.GetAzimuth(cycInfo.N, cycInfo.E, Bsp.N, Bsp.E).ToString("F5");
            //取后视点盘左的水平角
            string Var = Datas.Find(p=>p.POINT_NAME == Bsp.POINT_NAME && p.Var < 180).Har.ToString("F5");
            // Pairs the computed azimuth with the horizontal reading of the first backsight
            // observation whose Var is below 180.
            sb.AppendLine(ZhengXu("07",2) + ZhengXu("TP", 2) + FangXu(cycInfo.STATION_NAME,16) + FangXu(Bsp.POINT_NAME,16) + ZhengXu(Az,16) + ZhengXu(Var, 16));
            //压缩前3个测回的水平角:“TC” “KM” 和”KT” 。有用的标识“KT”已经去除了
            sb.AppendLine(ZhengXu("03NM0.000", 20));

            // Extra face-left record built from the station's first observation. Its distance is
            // raised by 0.0001, its vertical angle by 0.00001, and the azimuth sits in the
            // horizontal field, with no round field. It is written even when that point is
            // excluded, and the loop below writes the same observation again.
            sb.AppendLine("09F1" + FangXu(cycInfo.STATION_NAME, 16) + FangXu(Datas[0].POINT_NAME, 16) + ZhengXu((Datas[0].SD + 0.0001).ToString("F4"), 16) + ZhengXu((Datas[0].Var+0.00001).ToString("F5"), 16) + ZhengXu(Az, 16) + ZhengXu(string.Empty, 16));
            // Writes every observation in input order, except those whose PointId is in
            // NotOutputPoints.
            for (int i = 0; i < Datas.Count; i++)
            {
                double Hor = Datas[i].Har;//横轴分量，右旋加
                double Head = Datas[i].Var;//垂直分量，顶加
                //排除掉不输出的对象
                if (NotOutputPoints.Contains(Datas[i].PointId))
                {
                    continue;
                }
                string m = "";
                // A vertical angle below 180 counts as F1 and 180 or more as F2: Var 91.5 gives
                // 09F1, while 268.5 gives 09F2.
                if (Head < 180)
                {
                    m = "09F1";//F1表示盘左  F2表示盘右
                }
                else
                {
                    m = "09F2";
                }
                // Observation record: station and target right-aligned, distance at four decimals,
                // vertical then horizontal at five, and the round number CH, each in a
                // 16-character field.
                sb.AppendLine(m + FangXu(cycInfo.STATION_NAME, 16) + FangXu(Datas[i].POINT_NAME, 16) + ZhengXu(Datas[i].SD.ToString("F4"), 16) + ZhengXu(Head.ToString("F5"), 16) + ZhengXu(Hor.ToString("F5"), 16) + ZhengXu(Datas[i].CH.ToString(), 16));
            }
            return true;
        }

        /// <summary>
        /// 用空格初始化
        /// </summary>
        /// <param name="chars"></param>
        private static void initialise_Chars(char[] chars)
        {
            // Pre-fills with spaces so any cell the copy loops leave untouched becomes padding.
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = ' ';
            }
        }

        /// <summary>
        /// 正序
        /// </summary>
        /// <param name="Input"></param>
        /// <param name="output_Length"></param>
        /// <returns></returns>
        private static string ZhengXu(string Input, int output_Length)
        {
            // Left-aligns Input in exactly output_Length characters: ZhengXu("NM", 4) gives "NM
            // ", and ZhengXu("ABCDE", 3) gives "ABC", dropping the rest.
            char[] chars = new char[output_Length];
            initialise_Chars(chars);
            for (int i = 0; i < output_Length; i++)
            {
                if (i < Input.Length)
                {
                    chars[i] = Input[i];
                }
                else
                {
                    break;
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// 逆序
        /// </summary>
        /// <param name="Input"></param>
        /// <param name="output_Length"></param>
        /// <returns></returns>
        private static string FangXu(string Input, int output_Length)
        {
            // Right-aligns Input by copying from its last character backwards. The loop stops at i
            // > 0, so index 0 is never written: FangXu("ST1", 16) gives 13 spaces then "ST1", and
            // a 20-character name keeps only its last 15 characters behind one leading space.
            char[] chars = new char[output_Length];
            initialise_Chars(chars);
            for (int i = output_Length - 1, j = 1; i > 0; i--)
            {
                if (Input.Length - j >= 0)
                {
                    chars[i] = Input[Input.Length - j];
                }
                else
                {
                    break;
                }
                j++;
            }
            return new string(chars);
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // Runs the blocking export on a thread-pool thread.
            return await Task.Run(() => outPut());
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
            r.Content = new List<string>();

            // A code is required; returning here also keeps an empty code from being saved as the
            // default.
            if (string.IsNullOrEmpty(UserData))
            {
                r.InnerException = new Exception("必须填写机身号");
                return r;
            }

            // The code is saved before any data is read, so it is kept even if the export then
            // fails.
            DefaultInstrumentCode = UserData;
            SaveSetting();

            OriginalDataBLL originalDataBLL = new OriginalDataBLL(SelectProject.DBName);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            TMOSReflectorDefineBLL define = new TMOSReflectorDefineBLL(SelectProject.DBName);
            StudyPointBLL studyPointBLL = new StudyPointBLL(SelectProject.DBName);
            List<StudyPoint> orglPsList;
            // Project study points are loaded once and reused for every cycle to look up backsight
            // coordinates.
            if (!studyPointBLL.ListAll(out orglPsList))
            {
                r.InnerException = studyPointBLL.LastException;
                return r;
            }

            bool success = false;
            // Both ends of the cycle range are included; a cycle whose observations or station
            // info cannot be listed is skipped without an error.
            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                List<OriginalData> orglDs;
                if (!originalDataBLL.List(c => c.CYC == i && c.TaskId == SelectTask.ID, out orglDs)) continue;
                List<CycInfo> cycInfo;
                if (!cycInfoBLL.List(c => c.CYC == i && c.TaskId == SelectTask.ID, out cycInfo)) continue;

                // One file per CH value, named with ps.Key + 1: cycle 3 with CH 0 gives
                // "{task}第3周期1测回.SDR" in the folder of FileName.
                var gPs = orglDs.GroupBy(c => c.CH);

                foreach (var ps in gPs)
                {
                    //根据设定的输出路径、任务名、周期和测回生成文件名
                    string outpuDirectoryName = System.IO.Path.GetDirectoryName(FileName);
                    string outputFileName = System.IO.Path.Combine(outpuDirectoryName, string.Format("{0}第{1}周期{2}测回.SDR", SelectTask.TaskName,
                        i, ps.Key + 1));

                    string writeContent;
                    // The header's file name field gets today's date as yyyyMMdd, not the output
                    // file name.
                    success = To_NEW_SDR33(DateTime.Now.ToString("yyyyMMdd"), ps.ToList(), cycInfo, orglPsList, UserData, out writeContent);
                    if (!success) continue;

                    // An existing file is deleted first; if that fails, only this round is
                    // skipped.
                    if (System.IO.File.Exists(outputFileName))
                    {
                        try
                        {
                            System.IO.File.Delete(outputFileName);
                        }
                        catch { continue; }
                    }
                    var writeResult = AlveTix.FileHelper.WriteString(outputFileName, writeContent);
                    // IsSuccess becomes true once any file is written and stays true, so a partial
                    // export still reports success; ActualOutputFile holds the last file written.
                    if (writeResult.IsSuccess)
                    {
                        r.Content.Add(outputFileName);
                        r.IsSuccess = true;
                        this.ActualOutputFile = outputFileName;
                    }
                }
            }
            // If no round was written, the result reports failure with no InnerException set in
            // this method.
            return r;
        }

        /// <summary>
        /// Exports only the first CH group of the collection to tempFile, with no cycle loop and no
        /// INI update.
        /// </summary>
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
            r.Content = new List<string>();
            StudyPointBLL studyPointBLL = new StudyPointBLL(dataCollection.TMOSProject.DBName);
            List<StudyPoint> orglPsList;
            if (!studyPointBLL.ListAll(out orglPsList))
            {
                r.InnerException = studyPointBLL.LastException;
                return r;
            }

            //和一级按分划排序会保存一样
            var fisCh = dataCollection.OriginalDatas.GroupBy(s => s.CH).First();
         
            bool success = To_NEW_SDR33(DateTime.Now.ToString("yyyyMMdd"), fisCh.ToList(), dataCollection.CycInfos, orglPsList, UserData, out string writeContent);
            // A failed conversion returns with no InnerException; any reason is in LastError.
            if (!success)
            {
                return r;
            }

            var writeResult = FileHelper.WriteString(tempFile, writeContent);
            if (!writeResult.IsSuccess)
            {
                r.InnerException = writeResult.InnerException;
                return r;
            }
            r.Content.Add(tempFile);
            r.IsSuccess = true;

            return r;
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() => saveAs(tempFile, dataCollection));
        }
    }
}
