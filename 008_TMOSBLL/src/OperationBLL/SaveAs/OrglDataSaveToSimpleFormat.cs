/*
 * Exports a task's original survey observations to a comma-separated text format, one record per
 * line, and parses such lines back into OriginalData. OutPut reads the records for the selected
 * task and cycle range and writes a new file at FileName. SaveAs instead appends the records of a
 * supplied DataCollection to a temporary file. Both paths format each record with ToSimpleFormat,
 * whose 34-column order is the same as BackUpFileCsvTitle and the one GetFromSimpleFormat reads.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using System.Collections.Generic;
using TMOS_DAL.MODEL;
using System.IO;
using AlveTix;
using System.Text;
using TMOS_BLL.Model;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 原始数据备份文件格式转单次转储文件格式
    /// </summary>
    public class OrglDataSaveToSimpleFormatBLL : OrglDSaveAs, IOrglDSaveAs, ISaveAs, TMOS_BLL.UpLoadToPlatFrom.IPlatFormOrglDSaveAs
    {
        public OrglDataSaveToSimpleFormatBLL()
        {
            // Display name and file extension for this export format, read by the shared save-as
            // machinery.
            this.Name = "TMOS内部格式";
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
                CommonExecuteResult<List<string>> r = new CommonExecuteResult<List<string>>();
                r.Content = new List<string>();
                // Error messages the data layer broadcasts are kept in LastError, so a failed
                // query still leaves a readable message.
                OriginalDataBLL _bll = new OriginalDataBLL(SelectProject.DBName) { MsgBroadCast = (string msg, object sender) => { LastError = msg; } };
                // Only records of the selected task whose cycle lies inclusively between
                // SelectStartCyc and SelectEndCyc are exported; for a range of 3 to 5, cycles 3, 4
                // and 5 are included.
                if (!_bll.List(d => d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc && d.TaskId == SelectTask.ID, out List<OriginalData> ds))
                {
                    // A failed query returns with IsSuccess left unset and the data layer's
                    // exception attached.
                    r.InnerException = _bll.LastException;
                    return r;
                }
                StringBuilder stringBuilder = new StringBuilder();
                try
                {
                    // FileMode.Create truncates any existing file, so each export replaces the
                    // previous contents.
                    using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter w = new StreamWriter(fs);
                        foreach (var item in ds)
                        {
                            // The task name written into each row comes from the task field, not
                            // from SelectTask.
                            w.WriteLine(OrglDataSaveToSimpleFormat.ToSimpleFormat(item, task.TaskName));
                        }
                        // The writer is flushed and closed before the using block disposes the
                        // stream, so buffered lines reach the file first.
                        w.Flush();
                        w.Close();
                    }
                    r.IsSuccess = true;
                    // On success the content is a one-element list holding the written path.
                    r.Content.Add(FileName);
                    return r;
                }
                catch (Exception e)
                {
                    // Any I/O failure is reported through LastError and InnerException rather than
                    // thrown to the caller.
                    LastError = e.Message;
                    r.InnerException = e;
                    return r;
                }
            });
        }
        /// <summary>
        /// OutPut by PlatFormOrglDSaveAs
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                // All lines are built in memory first, so the file is written in one call after
                // every record is formatted.
                StringBuilder sb = new StringBuilder();
                foreach (var item in dataCollection.OriginalDatas)
                {
                    sb.AppendLine(OrglDataSaveToSimpleFormat.ToSimpleFormat(item, dataCollection.Task.TaskName));
                }
                // The formatted text is handed to FileHelper.AppendString for the temporary file,
                // and its result decides success or failure.
                CommonExecuteResult r = FileHelper.AppendString(tempFile, sb.ToString(), true);
                if (r.IsSuccess)
                    return new CommonExecuteResult<List<string>>()
                    {
                        IsSuccess = true,
                        Content = new List<string>() { tempFile }
                    };
                else
                    return new CommonExecuteResult<List<string>>(r.InnerException);
            });
        }
    }
    /// <summary>
    /// 单次转储类
    /// </summary>
    public static class OrglDataSaveToSimpleFormat
    {
        /// <summary>
        /// 用于校验
        /// </summary>
        public static string BackUpFileCsvTitle
        {
            // The header names the 34 columns in the order ToSimpleFormat writes them and
            // GetFromSimpleFormat reads them.
            get;
        } = string.Join(",", new string[]{
                    "点名", "N(m)", "E(m)", "Z(m)", "HA(DMS)", "VA(DMS)", "SD(m)", "目标高(m)", "测站名", "周期",
                    "测回", "PID", "任务名", "TID", "SID",
                    "dN(mm)", "dE(mm)", "dZ(mm)", "HA(deg)", "VA(deg)", "HA精度(sec)", "VA精度(sec)", "SD精度(mm)",
                    "HA重合读数差(sec)", "VA重合读数差(sec)", "SD重合读数差(mm)",
                    "纵向倾斜(sec)", "横向倾斜(sec)", "时间","Code","2C(sec)","指标查(sec)","dSd(mm)","温度"});
        /// <summary>
        /// 从简短格式转成OrglData格式
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static OriginalData GetFromSimpleFormat(string input)
        {
            // Semicolons are stripped and empty fields are kept, so a blank column keeps every
            // later column in its place.
            string[] rs = input.Replace(";", "").Split(new char[] { ',' }, StringSplitOptions.None);
            // Lines with fewer than 28 fields cannot fill the mandatory columns and yield null.
            if (rs.Length < 28)
                return null;
            // Column 12, the task name, is skipped; the record keeps only the numeric TaskId from
            // column 13. Unparsable numbers become 0.
            OriginalData p = new OriginalData
            {
                POINT_NAME = rs[0].Trim(),
                N = ToD(rs[1].Trim()), E = ToD(rs[2].Trim()), Z = ToD(rs[3].Trim()),
                POINT_HAR = rs[4].Trim(), POINT_VAR = rs[5].Trim(), SD = ToD(rs[6].Trim()), TargetHeight = ToD(rs[7].Trim()),
                StationName = rs[8].Trim(),
                CYC = ToI(rs[9].Trim()), CH = ToI(rs[10].Trim()), PointId = ToI(rs[11].Trim()),
                TaskId = ToI(rs[13].Trim()), StationId = ToI(rs[14].Trim()),
                dN = ToD(rs[15].Trim()), dE = ToD(rs[16].Trim()), dZ = ToD(rs[17].Trim()),
                Har = ToD(rs[18].Trim()), Var = ToD(rs[19].Trim()), HarAcc = ToD(rs[20].Trim()), VarAcc = ToD(rs[21].Trim()), SdAcc = ToD(rs[22].Trim()),
                MaxHarDiff = ToD(rs[23].Trim()), MaxVarDiff = ToD(rs[24].Trim()), MaxSdDiff = ToD(rs[25].Trim()),
                LenIncl = ToD(rs[26].Trim()), CrossIncl = ToD(rs[27].Trim()),
                SEARCH_TIME = rs.Length>=29?ToDate(rs[28]):DateTime.Now,
                EncrypCode = rs.Length >= 30 ? rs[29] : string.Empty,
                DoubleC= rs.Length >= 31 ? ToD(rs[30]):0,
                IndexError = rs.Length >= 32 ? ToD(rs[31]) : 0,
                LRdSd= rs.Length >= 33 ? ToD(rs[32]) : 0,
                Temperature= rs.Length >= 34 ? (float)ToD(rs[33]) : 0
            };
            // A record with zero slope distance is rejected, which also covers a blank or
            // unparsable SD field.
            if (p.SD == 0)
                return null;
            return p;
        }
        private static DateTime ToDate(string input)
        {
            // An unparsable timestamp falls back to the current time instead of failing the whole
            // line.
            return DateTime.TryParse(input, out DateTime d) ? d : DateTime.Now;
        }
        private static int ToI(string input)
        {
            // Unparsable integers become 0, which lets a blank cycle or id column pass silently.
            return int.TryParse(input, out int i) ? i : 0;
        }
        private static double ToD(string input)
        {
            // Parsing uses the current culture, the same culture that ToString uses when writing.
            return double.TryParse(input, out double i) ? i : 0;
        }
        /// <summary>
        /// 转成BLB参数可识别的简单格式,便于解析
        /// </summary>
        public static string ToSimpleFormat(OriginalData p, string taskName)
        {
            // The code is recalculated before formatting, so the exported EncrypCode column
            // reflects the record's current values.
            p.CulEncrypCode();
            // Coordinates and angles are written with five decimals and differences and accuracies
            // with two; SD, TargetHeight and SEARCH_TIME use their default string form.
            return string.Join(",", new object[] {                    
                    p.POINT_NAME, p.N.ToString("F5"),p.E.ToString("F5"),p.Z.ToString("F5"),
                    p.POINT_HAR, p.POINT_VAR, p.SD,p.TargetHeight,p.StationName,
                    p.CYC,p.CH,p.PointId, taskName, p.TaskId,p.StationId,
                    p.dN.ToString("F2"),p.dE.ToString("F2"),p.dZ.ToString("F2"),
                    p.Har.ToString("F5"), p.Var.ToString("F5"), p.HarAcc.ToString("F2"), p.VarAcc.ToString("F2"), p.SdAcc.ToString("F2"),
                    p.MaxHarDiff.ToString("F2"), p.MaxVarDiff.ToString("F2"), p.MaxSdDiff.ToString("F2"),
                    p.LenIncl.ToString("F5"), p.CrossIncl.ToString("F5"),p.SEARCH_TIME,p.EncrypCode,
                    p.DoubleC.ToString("F2"),p.IndexError.ToString("F2"),p.LRdSd.ToString("F2"),p.Temperature.ToString("F2")
                    });
        }
    }
}
