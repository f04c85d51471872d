using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 类型安全的 Clone 工具集：逐属性拷贝模型，以及将 DataRow 映射为模型。
    /// </summary>
    public static partial class CloneTool
    {
        #region DataRow -> Model
        /// <summary>
        /// 将 DataRow 映射为 MODEL.ReferCoord（参考坐标点表）
        /// 映射范围：BaseReferCoordinate（ID/ReferName）+ AdjustCoordinate（POINT_NAME、AvgSd、AvgHar、AvgVar、N/E/Z、IsControlPoint、TaskId、PointId、StationId 及精度信息）
        /// 说明：DataRow 中不存在的列直接跳过，保持字段默认值。
        /// </summary>
        public static ReferCoord ToReferCoord(this DataRow row)
        {
            // Any exception in the block, including a null row, is swallowed and the method
            // returns null, so callers must check the result for null.
            try
            {
                // Each field keeps its constructor default unless its column exists and its value
                // converts. One bad cell never fails the whole row.
                ReferCoord model = new ReferCoord();

                // A DBNull cell is not null, so it passes the null check. Its ToString() gives an
                // empty string, TryParse fails, and ID stays at its default.
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    // Parsing goes through ToString(), so a column typed as decimal that holds
                    // 12.0 fails long.TryParse and ID stays at its default.
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }

                if (row.Table.Columns.Contains("ReferName"))
                {
                    var v = row["ReferName"];
                    // A DBNull cell passes this check and ReferName becomes an empty string, not
                    // null. Code that tests for "no name" must treat both as empty.
                    if (v != null)
                        model.ReferName = row["ReferName"].ToString();
                }

                if (row.Table.Columns.Contains("AvgSd"))
                {
                    var v = row["AvgSd"];
                    // double.TryParse uses the current culture. A value stored as 1.5 becomes text
                    // like "1,5" under some cultures, and the same culture is used to parse it
                    // back.
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.AvgSd = d;
                }

                if (row.Table.Columns.Contains("AvgHar"))
                {
                    var v = row["AvgHar"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.AvgHar = d;
                }

                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var v = row["AvgVar"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.AvgVar = d;
                }

                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var v = row["POINT_NAME"];
                    if (v != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }

                // N, E and Z are parsed one by one. If one cell is unreadable, only that axis
                // keeps its default, so the coordinate can come out partly filled.
                if (row.Table.Columns.Contains("N"))
                {
                    var v = row["N"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.N = d;
                }

                if (row.Table.Columns.Contains("E"))
                {
                    var v = row["E"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.E = d;
                }

                if (row.Table.Columns.Contains("Z"))
                {
                    var v = row["Z"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Z = d;
                }

                // The column may hold a boolean or a numeric flag, depending on the source table.
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var v = row["IsControlPoint"];
                    if (v != null)
                    {
                        // bool.TryParse accepts "True" or "false" in any letter case. Otherwise
                        // only the exact text "1" counts as true, and "0", "", "2" or "yes" all
                        // become false.
                        if (!bool.TryParse(v.ToString(), out var b))
                            b = v.ToString() == "1";
                        // An unparsable value sets false here instead of keeping the default,
                        // unlike the numeric fields above.
                        model.IsControlPoint = b;
                    }
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var v = row["TaskId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.TaskId = id;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var v = row["PointId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.PointId = id;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var v = row["StationId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.StationId = id;
                }

                if (row.Table.Columns.Contains("AccXy"))
                {
                    var v = row["AccXy"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.AccXy = d;
                }

                if (row.Table.Columns.Contains("AccZ"))
                {
                    var v = row["AccZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.AccZ = d;
                }

                if (row.Table.Columns.Contains("SpdN"))
                {
                    var v = row["SpdN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.SpdN = d;
                }

                if (row.Table.Columns.Contains("SpdE"))
                {
                    var v = row["SpdE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.SpdE = d;
                }

                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var v = row["SpdZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.SpdZ = d;
                }

                // Columns not listed here, such as any extra fields of ReferCoord, are never
                // filled from the row.
                return model;
            }
            catch
            {
                // A null return cannot be told apart from a row that failed to convert. Only an
                // exception leads here, because the parse failures above are handled without
                // throwing.
                return null;
            }
        }
        #endregion

        #region DAL 模型拷贝
        /// <summary>
        /// 拷贝点名替换设置模型（ReportPointNameReplace 继承自 BasePointNameResetSetting）
        /// 复制目标模型的 ID、SourcePointName、TargetPointName 及 TaskId 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.ReportPointNameReplace model) where I : TMOS_DAL.MODEL.ReportPointNameReplace, new()
        {
            I to = new I();
            // The ID is copied as well, so the result is the same record, not a fresh one to
            // insert. Reset ID first if a new row is wanted.
            to.ID = model.ID;
            to.SourcePointName = model.SourcePointName;
            to.TargetPointName = model.TargetPointName;
            to.TaskId = model.TaskId;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.ReportPointNameReplace
        /// </summary>
        public static TMOS_DAL.MODEL.ReportPointNameReplace ToReportPointNameReplace(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                var model = new TMOS_DAL.MODEL.ReportPointNameReplace();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("SourcePointName"))
                {
                    var v = row["SourcePointName"];
                    if (v != null)
                        model.SourcePointName = row["SourcePointName"].ToString();
                }
                if (row.Table.Columns.Contains("TargetPointName"))
                {
                    var v = row["TargetPointName"];
                    if (v != null)
                        model.TargetPointName = row["TargetPointName"].ToString();
                }
                // TaskId: long 类型（BasePointNameResetSetting）
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var v = row["TaskId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.TaskId = id;
                }
                // Missing columns leave the property defaults, so an empty source name is possible
                // and is passed on as is.
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝自由设站计算记录模型
        /// 复制目标模型的 ID、SEARCH_TIME、PointId 及所有继承自 BaseResectionRecord 的属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.ResectionRecord model) where I : TMOS_DAL.MODEL.ResectionRecord, new()
        {
            I to = new I();
            to.ID = model.ID;
            // SEARCH_TIME is copied by value, so the copy keeps the exact ticks. The row mapping
            // below may lose part of the time.
            to.SEARCH_TIME = model.SEARCH_TIME;
            to.PointId = model.PointId;
            // TsControlor.Model.BaseResectionRecord 属性
            to.POINT_NAME = model.POINT_NAME;
            to.Har = model.Har;
            to.Var = model.Var;
            to.SD = model.SD;
            to.HD = model.HD;
            to.VD = model.VD;
            to.N = model.N;
            to.E = model.E;
            to.Z = model.Z;
            to.TargetHeight = model.TargetHeight;
            to.InversedN = model.InversedN;
            to.InversedE = model.InversedE;
            to.InversedZ = model.InversedZ;
            // ResectionRecordId is a string here, while the other ids in this file are long
            // values.
            to.ResectionRecordId = model.ResectionRecordId;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.ResectionRecord
        /// 包括自身字段及继承自 BaseResectionRecord 的字段。
        /// </summary>
        public static TMOS_DAL.MODEL.ResectionRecord ToResectionRecord(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                var model = new TMOS_DAL.MODEL.ResectionRecord();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    var v = row["SEARCH_TIME"];
                    // The DateTime is turned into text and parsed again with the current culture.
                    // The default text form has no fractional seconds, so 10:15:30.750 comes back
                    // as 10:15:30.
                    if (v != null && DateTime.TryParse(v.ToString(), out var dt))
                        model.SEARCH_TIME = dt;
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var v = row["PointId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.PointId = id;
                }

                // TsControlor.Model.BaseResectionRecord 属性
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var v = row["POINT_NAME"];
                    if (v != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }
                // Har, Var, SD, HD and VD are each parsed on their own. No check is made that they
                // agree with each other.
                if (row.Table.Columns.Contains("Har"))
                {
                    var v = row["Har"];
                    // The double goes through ToString() and back. On .NET Framework the default
                    // form keeps 15 significant digits, so the last digit of a full-precision
                    // value can change.
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Har = d;
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    var v = row["Var"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Var = d;
                }
                if (row.Table.Columns.Contains("SD"))
                {
                    var v = row["SD"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.SD = d;
                }
                if (row.Table.Columns.Contains("HD"))
                {
                    var v = row["HD"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.HD = d;
                }
                if (row.Table.Columns.Contains("VD"))
                {
                    var v = row["VD"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.VD = d;
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var v = row["N"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.N = d;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var v = row["E"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.E = d;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var v = row["Z"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Z = d;
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var v = row["TargetHeight"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.TargetHeight = d;
                }
                // If an Inversed column is missing or empty, its value stays at the default and
                // looks the same as a real zero.
                if (row.Table.Columns.Contains("InversedN"))
                {
                    var v = row["InversedN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.InversedN = d;
                }
                if (row.Table.Columns.Contains("InversedE"))
                {
                    var v = row["InversedE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.InversedE = d;
                }
                if (row.Table.Columns.Contains("InversedZ"))
                {
                    var v = row["InversedZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.InversedZ = d;
                }
                if (row.Table.Columns.Contains("ResectionRecordId"))
                {
                    var v = row["ResectionRecordId"];
                    // A DBNull cell gives an empty string, which is different from a missing
                    // column, which leaves the property at its default.
                    if (v != null)
                        model.ResectionRecordId = row["ResectionRecordId"].ToString();
                }
                // Columns with other names are ignored, so a query that renames or aliases a
                // column leaves that property unset.
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝扫描点模型
        /// 复制目标模型的 ID、StationId、N、E、Z、Har、Var、Sd 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.ScanPoint model) where I : TMOS_DAL.MODEL.ScanPoint, new()
        {
            // The ID is copied too, so the copy refers to the same stored point.
            I to = new I();
            to.ID = model.ID;
            to.StationId = model.StationId;
            to.N = model.N;
            to.E = model.E;
            to.Z = model.Z;
            to.Har = model.Har;
            to.Var = model.Var;
            to.Sd = model.Sd;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.ScanPoint
        /// </summary>
        public static TMOS_DAL.MODEL.ScanPoint ToScanPoint(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                var model = new TMOS_DAL.MODEL.ScanPoint();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var v = row["StationId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.StationId = id;
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var v = row["N"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.N = d;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var v = row["E"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.E = d;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var v = row["Z"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Z = d;
                }
                if (row.Table.Columns.Contains("Har"))
                {
                    var v = row["Har"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Har = d;
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    var v = row["Var"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Var = d;
                }
                // The column is named "Sd" here and "SD" in ToResectionRecord. A DataTable column
                // lookup ignores case, so both forms are found.
                if (row.Table.Columns.Contains("Sd"))
                {
                    var v = row["Sd"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Sd = d;
                }
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝三维剖面模型（SectionThreeD）
        /// 复制目标模型的 ID、NAME、BeginN、BeginE、BeginZ、EndN、EndE、EndZ、TaskId 及 SelectPoint 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.SectionThreeD model) where I : TMOS_DAL.MODEL.SectionThreeD, new()
        {
            // Only the properties listed are copied.
            I to = new I();
            to.ID = model.ID;
            to.NAME = model.NAME;
            to.BeginN = model.BeginN;
            to.BeginE = model.BeginE;
            to.BeginZ = model.BeginZ;
            to.EndN = model.EndN;
            to.EndE = model.EndE;
            to.EndZ = model.EndZ;
            to.TaskId = model.TaskId;
            // SelectPoint is assigned as is. If it is a reference type, the copy and the source
            // share the same object.
            to.SelectPoint = model.SelectPoint;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.SectionThreeD
        /// 注意：SelectPoint 不从 DataRow 映射，保持默认值
        /// </summary>
        public static TMOS_DAL.MODEL.SectionThreeD ToSectionThreeD(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                // SelectPoint is never read from the row, so it always keeps its constructor
                // default here.
                var model = new TMOS_DAL.MODEL.SectionThreeD();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("NAME"))
                {
                    var v = row["NAME"];
                    if (v != null)
                        model.NAME = row["NAME"].ToString();
                }
                if (row.Table.Columns.Contains("BeginN"))
                {
                    var v = row["BeginN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.BeginN = d;
                }
                if (row.Table.Columns.Contains("BeginE"))
                {
                    var v = row["BeginE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.BeginE = d;
                }
                if (row.Table.Columns.Contains("BeginZ"))
                {
                    var v = row["BeginZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.BeginZ = d;
                }
                if (row.Table.Columns.Contains("EndN"))
                {
                    var v = row["EndN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.EndN = d;
                }
                if (row.Table.Columns.Contains("EndE"))
                {
                    var v = row["EndE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.EndE = d;
                }
                if (row.Table.Columns.Contains("EndZ"))
                {
                    var v = row["EndZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.EndZ = d;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var v = row["TaskId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.TaskId = id;
                }
                // The begin and end points are not checked. A row with no end columns gives a
                // section that ends at the default coordinates.
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝数据发送失败记录模型
        /// 复制目标模型的 ID、CYC、TaskId、ReTryTime、PlatFormInfoId 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.SendDataFailRecord model) where I : TMOS_DAL.MODEL.SendDataFailRecord, new()
        {
            // The ID is copied, so the copy stands for the same failed upload.
            I to = new I();
            to.ID = model.ID;
            to.CYC = model.CYC;
            to.TaskId = model.TaskId;
            to.ReTryTime = model.ReTryTime;
            to.PlatFormInfoId = model.PlatFormInfoId;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.SendDataFailRecord
        /// </summary>
        public static TMOS_DAL.MODEL.SendDataFailRecord ToSendDataFailRecord(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                var model = new TMOS_DAL.MODEL.SendDataFailRecord();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var v = row["CYC"];
                    // CYC is parsed as int. A stored value above int.MaxValue, such as 3000000000,
                    // fails to parse and CYC keeps its default.
                    if (v != null && int.TryParse(v.ToString(), out var d))
                        model.CYC = d;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var v = row["TaskId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.TaskId = id;
                }
                if (row.Table.Columns.Contains("ReTryTime"))
                {
                    var v = row["ReTryTime"];
                    // ReTryTime is parsed as int too, so a decimal text like "2.0" fails and keeps
                    // the default.
                    if (v != null && int.TryParse(v.ToString(), out var sec))
                        model.ReTryTime = sec;
                }
                if (row.Table.Columns.Contains("PlatFormInfoId"))
                {
                    var v = row["PlatFormInfoId"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.PlatFormInfoId = id;
                }
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝预警值模型（AlarmValue）
        /// 复制目标模型的 ID、ALarmValueName、This_rN/E/Z、Ac_rN/E/Z 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.AlarmValue model) where I : TMOS_DAL.MODEL.AlarmValue, new()
        {
            I to = new I();
            to.ID = model.ID;
            to.ALarmValueName = model.ALarmValueName;
            to.This_rN = model.This_rN;
            to.This_rE = model.This_rE;
            to.This_rZ = model.This_rZ;
            to.Ac_rN = model.Ac_rN;
            to.Ac_rE = model.Ac_rE;
            to.Ac_rZ = model.Ac_rZ;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.AlarmValue
        /// 注意：列名为 ALarmValueName（大写 ALarm）
        /// </summary>
        public static TMOS_DAL.MODEL.AlarmValue ToAlarmValue(this System.Data.DataRow row)
        {
            // A null row or any other exception makes this method return null.
            try
            {
                var model = new TMOS_DAL.MODEL.AlarmValue();
                if (row.Table.Columns.Contains("ID"))
                {
                    var v = row["ID"];
                    if (v != null && long.TryParse(v.ToString(), out var id))
                        model.ID = id;
                }
                // The column name must match ALarmValueName, apart from letter case, because the
                // DataTable lookup ignores case. A differently spelled alias is skipped without
                // notice.
                if (row.Table.Columns.Contains("ALarmValueName"))
                {
                    var v = row["ALarmValueName"];
                    if (v != null)
                        model.ALarmValueName = row["ALarmValueName"].ToString();
                }
                // A missing threshold column leaves its value at the default, which cannot be told
                // apart from a threshold that is set to zero.
                if (row.Table.Columns.Contains("This_rN"))
                {
                    var v = row["This_rN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.This_rN = d;
                }
                if (row.Table.Columns.Contains("This_rE"))
                {
                    var v = row["This_rE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.This_rE = d;
                }
                if (row.Table.Columns.Contains("This_rZ"))
                {
                    var v = row["This_rZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.This_rZ = d;
                }
                if (row.Table.Columns.Contains("Ac_rN"))
                {
                    var v = row["Ac_rN"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Ac_rN = d;
                }
                if (row.Table.Columns.Contains("Ac_rE"))
                {
                    var v = row["Ac_rE"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Ac_rE = d;
                }
                if (row.Table.Columns.Contains("Ac_rZ"))
                {
                    var v = row["Ac_rZ"];
                    if (v != null && double.TryParse(v.ToString(), out var d))
                        model.Ac_rZ = d;
                }
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 拷贝监测项目模型（TMOSProject）
        /// 复制目标模型的 ID、ProjectName、DBName、Owner、BuildData、ReMark、
        /// NotAllowAutoStartUp、NCoordinatePre、NVariationPre、ImageMap*、
        /// RotateAngle、PointCount、TaskCount 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.TMOSProject model) where I : TMOS_DAL.MODEL.TMOSProject, new()
        {
            // Only the properties listed are copied. PointCount and TaskCount are carried over as
            // they are and are not recounted.
            I to = new I();
            // The ID and DBName are copied, so the copy points to the same stored project and
            // database.
            to.ID = model.ID;
            to.ProjectName = model.ProjectName;
            to.DBName = model.DBName;
            to.Owner = model.Owner;
            to.BuildData = model.BuildData;
            to.ReMark = model.ReMark;
            to.NotAllowAutoStartUp = model.NotAllowAutoStartUp;
            to.NCoordinatePre = model.NCoordinatePre;
            to.NVariationPre = model.NVariationPre;
            // The four ImageMap corners are copied one by one. Leaving one out would make the
            // copy's map corners no longer match.
            to.ImageMapX1 = model.ImageMapX1;
            to.ImageMapY1 = model.ImageMapY1;
            to.ImageMapX2 = model.ImageMapX2;
            to.ImageMapY2 = model.ImageMapY2;
            to.RotateAngle = model.RotateAngle;
            to.PointCount = model.PointCount;
            to.TaskCount = model.TaskCount;
            return to;
        }
        #endregion
    }
}
