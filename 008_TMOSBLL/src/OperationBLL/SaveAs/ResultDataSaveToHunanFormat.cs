/*
 * Exports cycle result records as comma-separated text lines, each led by a ten-digit station
 * code. A static constructor loads the last-used code from ServiceInfo.ini in the application base
 * directory, and each new instance offers it as the default UserData. OutPut validates the code,
 * saves it back to the ini file, and queries the selected task's cycles within the chosen range.
 * It then groups them by CYC and writes one file per group through SaveFile, while SaveAs writes a
 * supplied collection to a single given path.
 */
using QuariLor;
using System;
using System.Text;
using AlveTix;
using System.Collections.Generic;
using QuariLor.TraverseNet.Adjust;
using System.Threading.Tasks;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 结果数据保存为湖南长沙水库格式
    /// </summary>
    public class ResultDataSaveToHunanFormat : ResultDSaveAs, IResultDSaveAs, ISaveAs, IPlatFromResultDSaveAs
    {
        public const string NAME = "湖南长沙水库";
        private const string SECTION = "HuNanChangSha";
        private const string KEY = "StationCode";
        /// <summary>
        /// Shared by all instances: set from the ini file once and overwritten by each valid
        /// export, so later instances start with the last code used.
        /// </summary>
        private static string DefaultInstrumentCode = string.Empty;
        public static string RootPath = AppDomain.CurrentDomain.BaseDirectory;
        public ResultDataSaveToHunanFormat()
        {
            Name = NAME;
            NeedUserData = true;
            UserDataTips = "测站编码";
            UserData = "1281646591";
            FileType = "txt";
            // Only a non-empty ini value replaces the built-in default; a missing key keeps the
            // literal above.
            if (!string.IsNullOrEmpty(DefaultInstrumentCode))
            {
                UserData = DefaultInstrumentCode;
            }
        }
        /// <summary>
        /// Runs once before the type is first used, so the ini value is loaded before any
        /// constructor reads DefaultInstrumentCode.
        /// </summary>
        static ResultDataSaveToHunanFormat()
        {
            INIHelper iNIHelper = new INIHelper
            {
                IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini")
            };
            DefaultInstrumentCode = iNIHelper.IniReadValue(SECTION, KEY);
        }
        private static void SaveSetting()
        {
            INIHelper iNIHelper = new INIHelper
            {
                IniPath = System.IO.Path.Combine(RootPath, "ServiceInfo.ini")
            };
            iNIHelper.IniWriteValue(SECTION, KEY, DefaultInstrumentCode);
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
            // Requires exactly ten ASCII digits; "12345" or a code containing a space returns an
            // error result before anything is saved or written.
            if (string.IsNullOrEmpty(UserData) || UserData.Length != 10 || !UserData.All(c => c >= '0' && c <= '9'))
            {
                return new CommonExecuteResult<List<string>>(new Exception("必须填写测站编码，为10位数字"));
            }
            // The code is stored and written to the ini file only after validation passes, so an
            // invalid entry never replaces the saved default.
            DefaultInstrumentCode = UserData;
            SaveSetting();
            var result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            var cycBLL = new CycBLL(TaskExtend.GetAdjustorName(SelectTask), SelectProject.DBName)
            {
                MsgBroadCast = (msg, sender) =>
                {
                    LastError = msg;
                }
            };
            //获取计算结果数据
            if (!cycBLL.List(t => t.TaskId == SelectTask.ID && t.CYC >= SelectStartCyc && t.CYC <= SelectEndCyc, out var cycs))
            {
                result.InnerException = cycBLL.LastException;
                return result;
            }
            // The cycle filter includes both ends: start 3 and end 5 give cycles 3, 4 and 5, each
            // written to its own file whose name repeats the cycle, such as "...5-5.txt".
            var groups = cycs.GroupBy(t => t.CYC);//按循环分组处理
            foreach (var group in groups)
            {
                var tempFileName = System.IO.Path.Combine(FileDir, $"{SelectProject.ProjectName}_{SelectTask.TaskName}{NAME}{group.Key}-{group.Key}.txt");
                var r = SaveFile(tempFileName, group);
                // A group whose file fails is skipped; success needs at least one written file, so
                // an empty range gives IsSuccess false with an empty list.
                if (r.IsSuccess)
                {
                    result.Content.Add(tempFileName);
                }
            }
            result.IsSuccess = result.Content.Count > 0;
            return result;
        }

        private CommonExecuteResult<string> SaveFile(string tempFileName, IEnumerable<Cyc> cycs)
        {
            var stringBuilder = new StringBuilder();
            foreach (var cyc in cycs)
            {
                // Scales by 10000 and truncates toward zero: 0.12345 becomes 1234, printed as
                // "00001234". A zero result, including any value below 0.0001, is written as 1.
                var sa = (int)(cyc.dAvgHar * 10000);
                if (sa == 0)
                {
                    sa = 1;
                }
                // Line order: station code, the scaled field, three Ac_d values to two decimals, Z
                // to four decimals, then the time to the second.
                stringBuilder.AppendLine(string.Join(",", UserData, sa.ToString("D8"), cyc.Ac_dE.ToString("F2"), cyc.Ac_dN.ToString("F2"), cyc.Ac_dZ.ToString("F2"), cyc.Z.ToString("F4"), cyc.Time.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            var r = FileHelper.CreateFile(tempFileName, stringBuilder.ToString());
            if (!r.IsSuccess)
            {
                return new CommonExecuteResult<string>(tempFileName) { IsSuccess = r.IsSuccess, InnerException = r.InnerException };
            }

            // Inserts "_Convert" before ".txt" and deletes any file at that name, ignoring any
            // failure to delete; the result returned carries this derived name.
            var newFileName = tempFileName.Replace(".txt", "_Convert" + ".txt");
            try
            {
                System.IO.File.Delete(newFileName);
            }
            catch
            {
            }
            return new CommonExecuteResult<string>(newFileName)
            {
                IsSuccess = true,
                InnerException = r.InnerException
            };
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }
        /// <summary>
        /// Writes every cycle in the collection to the single given file, with no grouping and no
        /// station-code check.
        /// </summary>
        private CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            var result = SaveFile(tempFile, dataCollection.Cycs);
            return new CommonExecuteResult<List<string>>()
            {
                Content = new List<string> { result.Content },
                IsSuccess = result.IsSuccess,
                InnerException = result.InnerException
            };
        }
    }
}
