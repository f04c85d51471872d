/*
 * Converts database rows and existing model objects into new model instances for reference
 * coordinates, point-name replacement settings, resection records, scan points, 3D sections,
 * failed data-send records, alarm values and projects. Each DataRow mapper follows one pattern. It
 * creates a default model. Then, for each known column present in the row's table, it turns the
 * cell into text and parses that text into the property's type. It keeps the default when the
 * column is absent or the text does not parse. Every mapper swallows any exception and returns
 * null, so callers must check the result. Each Clone<I> builds a fresh instance of the requested
 * type and assigns a fixed list of properties from the source, with no state shared between calls.
 */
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
            // The catch below turns every failure into null. That includes a null row, because
            // reading row.Table throws, and a property setter that throws. The model is returned
            // only at the end, so a half-filled model never escapes from a failure.
            try
            {
                // Properties start at whatever ReferCoord's constructor gives them. Each block
                // below overwrites a property only after its value has been read and parsed, so
                // one unreadable cell keeps that default instead of failing the whole row.
                ReferCoord model = new ReferCoord();

                // Checking the column first lets this mapper read result sets that select only
                // some fields. Indexing a missing column would throw, and the catch would then
                // turn the whole row into null.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    // A database NULL arrives as DBNull rather than null, so this null check
                    // passes. DBNull prints as empty text, so long.TryParse fails and ID keeps its
                    // default. Text such as "12.0" from a decimal column also fails to parse as
                    // long and leaves ID unchanged.
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }

                if (row.Table.Columns.Contains("ReferName"))
                {
                    var referNameValue = row["ReferName"];
                    // String properties skip the parse step. A DBNull cell becomes an empty string
                    // here, not null, and any other value becomes whatever its ToString prints.
                    if (referNameValue != null)
                        model.ReferName = row["ReferName"].ToString();
                }

                if (row.Table.Columns.Contains("AvgSd"))
                {
                    var avgSdValue = row["AvgSd"];
                    // Going through text means any numeric column type, or numeric text, is
                    // accepted: an integer cell 5 prints "5" and becomes 5.0. Both ToString and
                    // double.TryParse use the current culture.
                    if (avgSdValue != null && double.TryParse(avgSdValue.ToString(), out var avgSd))
                        model.AvgSd = avgSd;
                }

                if (row.Table.Columns.Contains("AvgHar"))
                {
                    var avgHarValue = row["AvgHar"];
                    // Same rule as AvgSd: the property is set only when the cell's text parses as
                    // a double.
                    if (avgHarValue != null && double.TryParse(avgHarValue.ToString(), out var avgHar))
                        model.AvgHar = avgHar;
                }

                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var avgVarValue = row["AvgVar"];
                    if (avgVarValue != null && double.TryParse(avgVarValue.ToString(), out var avgVar))
                        model.AvgVar = avgVar;
                }

                // POINT_NAME is read as text, so a DBNull cell gives an empty name rather than
                // keeping the default.
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }

                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    // N, E and Z are read independently. If one of them fails to parse, the other
                    // two are still set, so a model can hold a coordinate where only some
                    // components came from the row.
                    if (nValue != null && double.TryParse(nValue.ToString(), out var n))
                        model.N = n;
                }

                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    if (eValue != null && double.TryParse(eValue.ToString(), out var e))
                        model.E = e;
                }

                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    if (zValue != null && double.TryParse(zValue.ToString(), out var z))
                        model.Z = z;
                }

                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var isControlPointValue = row["IsControlPoint"];
                    // IsControlPoint accepts two encodings. bool.TryParse takes "True" or "False"
                    // in any letter case, which is how a boolean column prints. Failing that, only
                    // the exact text "1" counts as true. So an integer 1 gives true, 0 or 2 gives
                    // false, and a DBNull cell, with empty text, gives false.
                    if (isControlPointValue != null)
                    {
                        if (!bool.TryParse(isControlPointValue.ToString(), out var isControlPoint))
                            isControlPoint = isControlPointValue.ToString() == "1";
                        // Unlike the other fields, a present but unreadable value is still
                        // written, as false, rather than leaving the default in place.
                        model.IsControlPoint = isControlPoint;
                    }
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    // TaskId, PointId and StationId parse as long. A key with a fractional part,
                    // or one beyond long.MaxValue, fails and keeps the default.
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out var taskId))
                        model.TaskId = taskId;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out var pointId))
                        model.PointId = pointId;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out var stationId))
                        model.StationId = stationId;
                }

                // AccXy, AccZ and the three Spd fields below follow the same parse-or-keep-default
                // rule as the other doubles. Each is optional and independent of the rest.
                if (row.Table.Columns.Contains("AccXy"))
                {
                    var accXyValue = row["AccXy"];
                    if (accXyValue != null && double.TryParse(accXyValue.ToString(), out var accXy))
                        model.AccXy = accXy;
                }

                if (row.Table.Columns.Contains("AccZ"))
                {
                    var accZValue = row["AccZ"];
                    if (accZValue != null && double.TryParse(accZValue.ToString(), out var accZ))
                        model.AccZ = accZ;
                }

                if (row.Table.Columns.Contains("SpdN"))
                {
                    var spdNValue = row["SpdN"];
                    if (spdNValue != null && double.TryParse(spdNValue.ToString(), out var spdN))
                        model.SpdN = spdN;
                }

                if (row.Table.Columns.Contains("SpdE"))
                {
                    var spdEValue = row["SpdE"];
                    if (spdEValue != null && double.TryParse(spdEValue.ToString(), out var spdE))
                        model.SpdE = spdE;
                }

                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var spdZValue = row["SpdZ"];
                    if (spdZValue != null && double.TryParse(spdZValue.ToString(), out var spdZ))
                        model.SpdZ = spdZ;
                }

                // Reached only when no block threw. Each property is now either parsed from its
                // column or still at its default.
                return model;
            }
            catch
            {
                // A null result cannot tell a null row apart from a failing setter, so callers
                // that need the reason must validate the row themselves before calling.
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
            to.ID = model.ID;
            to.SourcePointName = model.SourcePointName;
            to.TargetPointName = model.TargetPointName;
            // TaskId is the last of the four properties copied. Anything else on the source object
            // is not carried over.
            to.TaskId = model.TaskId;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.ReportPointNameReplace
        /// </summary>
        public static TMOS_DAL.MODEL.ReportPointNameReplace ToReportPointNameReplace(this System.Data.DataRow row)
        {
            try
            {
                // Same column-by-column pattern as ToReferCoord. Only ID, SourcePointName,
                // TargetPointName and TaskId are read, and any other columns in the row are
                // ignored.
                var model = new TMOS_DAL.MODEL.ReportPointNameReplace();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("SourcePointName"))
                {
                    var sourcePointNameValue = row["SourcePointName"];
                    // Both point names are taken as text, so a DBNull cell yields an empty string
                    // for that name rather than its default.
                    if (sourcePointNameValue != null)
                        model.SourcePointName = row["SourcePointName"].ToString();
                }
                if (row.Table.Columns.Contains("TargetPointName"))
                {
                    var targetPointNameValue = row["TargetPointName"];
                    if (targetPointNameValue != null)
                        model.TargetPointName = row["TargetPointName"].ToString();
                }
                // TaskId: long 类型（BasePointNameResetSetting）
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out var taskId))
                        model.TaskId = taskId;
                }
                // Reached only when no block threw. Each of the four properties is either parsed
                // or left at its default.
                return model;
            }
            catch
            {
                // Any exception in the mapping, including a null row, gives null instead of a
                // partially filled setting.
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
            // TargetHeight travels with the observation values so the copy carries everything
            // ToResectionRecord can read.
            to.TargetHeight = model.TargetHeight;
            to.InversedN = model.InversedN;
            to.InversedE = model.InversedE;
            to.InversedZ = model.InversedZ;
            // ResectionRecordId is assigned as it stands. ToResectionRecord fills it from its
            // column as text, never parsed.
            to.ResectionRecordId = model.ResectionRecordId;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.ResectionRecord
        /// 包括自身字段及继承自 BaseResectionRecord 的字段。
        /// </summary>
        public static TMOS_DAL.MODEL.ResectionRecord ToResectionRecord(this System.Data.DataRow row)
        {
            try
            {
                // Reads the same fields that Clone<I> copies. So a record mapped here and then
                // cloned carries every value the row supplied.
                var model = new TMOS_DAL.MODEL.ResectionRecord();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    var searchTimeValue = row["SEARCH_TIME"];
                    // SEARCH_TIME goes through text and DateTime.TryParse in the current culture.
                    // A DBNull cell or unrecognised text leaves SEARCH_TIME at its default.
                    if (searchTimeValue != null && DateTime.TryParse(searchTimeValue.ToString(), out var searchTime))
                        model.SEARCH_TIME = searchTime;
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out var pointId))
                        model.PointId = pointId;
                }

                // TsControlor.Model.BaseResectionRecord 属性
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }
                // Har, Var, SD, HD and VD each parse on their own. A failure in one leaves only
                // that property at its default.
                if (row.Table.Columns.Contains("Har"))
                {
                    var harValue = row["Har"];
                    if (harValue != null && double.TryParse(harValue.ToString(), out var har))
                        model.Har = har;
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    var varValue = row["Var"];
                    // The parsed value is stored under a local name that differs from the column,
                    // but it fills the Var property.
                    if (varValue != null && double.TryParse(varValue.ToString(), out var varAngle))
                        model.Var = varAngle;
                }
                if (row.Table.Columns.Contains("SD"))
                {
                    var sdValue = row["SD"];
                    if (sdValue != null && double.TryParse(sdValue.ToString(), out var sd))
                        model.SD = sd;
                }
                if (row.Table.Columns.Contains("HD"))
                {
                    var hdValue = row["HD"];
                    if (hdValue != null && double.TryParse(hdValue.ToString(), out var hd))
                        model.HD = hd;
                }
                if (row.Table.Columns.Contains("VD"))
                {
                    var vdValue = row["VD"];
                    if (vdValue != null && double.TryParse(vdValue.ToString(), out var vd))
                        model.VD = vd;
                }
                // N, E and Z here are independent of InversedN/E/Z below. Each triple is read from
                // its own columns.
                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    if (nValue != null && double.TryParse(nValue.ToString(), out var n))
                        model.N = n;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    if (eValue != null && double.TryParse(eValue.ToString(), out var e))
                        model.E = e;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    if (zValue != null && double.TryParse(zValue.ToString(), out var z))
                        model.Z = z;
                }
                // TargetHeight follows the same double rule: an empty or unreadable cell keeps the
                // default.
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var targetHeightValue = row["TargetHeight"];
                    if (targetHeightValue != null && double.TryParse(targetHeightValue.ToString(), out var targetHeight))
                        model.TargetHeight = targetHeight;
                }
                // InversedN/E/Z are parsed like N/E/Z but kept as separate properties. Nothing in
                // this method derives one triple from the other.
                if (row.Table.Columns.Contains("InversedN"))
                {
                    var inversedNValue = row["InversedN"];
                    if (inversedNValue != null && double.TryParse(inversedNValue.ToString(), out var inversedN))
                        model.InversedN = inversedN;
                }
                if (row.Table.Columns.Contains("InversedE"))
                {
                    var inversedEValue = row["InversedE"];
                    if (inversedEValue != null && double.TryParse(inversedEValue.ToString(), out var inversedE))
                        model.InversedE = inversedE;
                }
                if (row.Table.Columns.Contains("InversedZ"))
                {
                    var inversedZValue = row["InversedZ"];
                    if (inversedZValue != null && double.TryParse(inversedZValue.ToString(), out var inversedZ))
                        model.InversedZ = inversedZ;
                }
                if (row.Table.Columns.Contains("ResectionRecordId"))
                {
                    var resectionRecordIdValue = row["ResectionRecordId"];
                    // ResectionRecordId is a string property, so the cell text is used without
                    // parsing. A numeric 42 becomes "42", and DBNull becomes an empty string.
                    if (resectionRecordIdValue != null)
                        model.ResectionRecordId = row["ResectionRecordId"].ToString();
                }
                // Reached only when no block threw. Each mapped property is either parsed from its
                // column or still at its default.
                return model;
            }
            catch
            {
                // Any exception during mapping yields null for the whole record.
                return null;
            }
        }

        /// <summary>
        /// 拷贝扫描点模型
        /// 复制目标模型的 ID、StationId、N、E、Z、Har、Var、Sd 属性
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.ScanPoint model) where I : TMOS_DAL.MODEL.ScanPoint, new()
        {
            // Copies eight properties. This model's distance property is Sd, while ResectionRecord
            // uses SD, and each mapper reads a column spelled like its own property.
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
            try
            {
                // Only ID, StationId, the N/E/Z coordinates, Har, Var and Sd are read. Other
                // columns are ignored.
                var model = new TMOS_DAL.MODEL.ScanPoint();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out var stationId))
                        model.StationId = stationId;
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    if (nValue != null && double.TryParse(nValue.ToString(), out var n))
                        model.N = n;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    if (eValue != null && double.TryParse(eValue.ToString(), out var e))
                        model.E = e;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    if (zValue != null && double.TryParse(zValue.ToString(), out var z))
                        model.Z = z;
                }
                if (row.Table.Columns.Contains("Har"))
                {
                    var harValue = row["Har"];
                    if (harValue != null && double.TryParse(harValue.ToString(), out var har))
                        model.Har = har;
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    var varValue = row["Var"];
                    if (varValue != null && double.TryParse(varValue.ToString(), out var varAngle))
                        model.Var = varAngle;
                }
                // Column name "Sd" matches this model's property spelling, not the "SD" used by
                // ToResectionRecord.
                if (row.Table.Columns.Contains("Sd"))
                {
                    var sdValue = row["Sd"];
                    if (sdValue != null && double.TryParse(sdValue.ToString(), out var sd))
                        model.Sd = sd;
                }
                // Reached only when no block threw. Each of the eight properties is either parsed
                // or left at its default.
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
            // SelectPoint is copied here by plain assignment, even though ToSectionThreeD never
            // fills it. So a clone keeps whatever SelectPoint the source held.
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
            to.SelectPoint = model.SelectPoint;
            return to;
        }

        /// <summary>
        /// 将 DataRow 映射为 MODEL.SectionThreeD
        /// 注意：SelectPoint 不从 DataRow 映射，保持默认值
        /// </summary>
        public static TMOS_DAL.MODEL.SectionThreeD ToSectionThreeD(this System.Data.DataRow row)
        {
            try
            {
                // Begin and end points are parsed one coordinate at a time. If one component
                // fails, the others are still set, so a section may come back with some
                // coordinates at their defaults.
                var model = new TMOS_DAL.MODEL.SectionThreeD();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                // NAME is text, so a DBNull cell gives an empty name.
                if (row.Table.Columns.Contains("NAME"))
                {
                    var nameValue = row["NAME"];
                    if (nameValue != null)
                        model.NAME = row["NAME"].ToString();
                }
                if (row.Table.Columns.Contains("BeginN"))
                {
                    var beginNValue = row["BeginN"];
                    if (beginNValue != null && double.TryParse(beginNValue.ToString(), out var beginN))
                        model.BeginN = beginN;
                }
                if (row.Table.Columns.Contains("BeginE"))
                {
                    var beginEValue = row["BeginE"];
                    if (beginEValue != null && double.TryParse(beginEValue.ToString(), out var beginE))
                        model.BeginE = beginE;
                }
                if (row.Table.Columns.Contains("BeginZ"))
                {
                    var beginZValue = row["BeginZ"];
                    if (beginZValue != null && double.TryParse(beginZValue.ToString(), out var beginZ))
                        model.BeginZ = beginZ;
                }
                if (row.Table.Columns.Contains("EndN"))
                {
                    var endNValue = row["EndN"];
                    if (endNValue != null && double.TryParse(endNValue.ToString(), out var endN))
                        model.EndN = endN;
                }
                if (row.Table.Columns.Contains("EndE"))
                {
                    var endEValue = row["EndE"];
                    if (endEValue != null && double.TryParse(endEValue.ToString(), out var endE))
                        model.EndE = endE;
                }
                if (row.Table.Columns.Contains("EndZ"))
                {
                    var endZValue = row["EndZ"];
                    if (endZValue != null && double.TryParse(endZValue.ToString(), out var endZ))
                        model.EndZ = endZ;
                }
                // TaskId parses as long. A fractional or out-of-range value leaves it at the
                // default.
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out var taskId))
                        model.TaskId = taskId;
                }
                // Reached only when no block threw. SelectPoint is untouched and every mapped
                // property is parsed or default.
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
            try
            {
                var model = new TMOS_DAL.MODEL.SendDataFailRecord();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    // CYC and ReTryTime are int. A value such as 3000000000 is above int.MaxValue,
                    // so int.TryParse fails and the default stays. ID, TaskId and PlatFormInfoId
                    // accept the full long range.
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out var cyc))
                        model.CYC = cyc;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out var taskId))
                        model.TaskId = taskId;
                }
                if (row.Table.Columns.Contains("ReTryTime"))
                {
                    var reTryTimeValue = row["ReTryTime"];
                    // ReTryTime uses the same int rule as CYC: text like "2.0" from a decimal
                    // column fails to parse and keeps the default.
                    if (reTryTimeValue != null && int.TryParse(reTryTimeValue.ToString(), out var reTryTime))
                        model.ReTryTime = reTryTime;
                }
                if (row.Table.Columns.Contains("PlatFormInfoId"))
                {
                    var platFormInfoIdValue = row["PlatFormInfoId"];
                    if (platFormInfoIdValue != null && long.TryParse(platFormInfoIdValue.ToString(), out var platFormInfoId))
                        model.PlatFormInfoId = platFormInfoId;
                }
                // Reached only when no block threw. Each of the five properties is parsed or
                // default.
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
            // Copies the name plus two N/E/Z triples, This_r* and Ac_r*, each as a separate
            // property.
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
            try
            {
                var model = new TMOS_DAL.MODEL.AlarmValue();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                        model.ID = id;
                }
                // The column name is matched with the same spelling as the property,
                // ALarmValueName.
                if (row.Table.Columns.Contains("ALarmValueName"))
                {
                    var aLarmValueNameValue = row["ALarmValueName"];
                    if (aLarmValueNameValue != null)
                        model.ALarmValueName = row["ALarmValueName"].ToString();
                }
                // The six threshold values parse independently as doubles, so one unreadable cell
                // leaves only that value at its default.
                if (row.Table.Columns.Contains("This_rN"))
                {
                    var thisRNValue = row["This_rN"];
                    if (thisRNValue != null && double.TryParse(thisRNValue.ToString(), out var thisRN))
                        model.This_rN = thisRN;
                }
                if (row.Table.Columns.Contains("This_rE"))
                {
                    var thisREValue = row["This_rE"];
                    if (thisREValue != null && double.TryParse(thisREValue.ToString(), out var thisRE))
                        model.This_rE = thisRE;
                }
                if (row.Table.Columns.Contains("This_rZ"))
                {
                    var thisRZValue = row["This_rZ"];
                    if (thisRZValue != null && double.TryParse(thisRZValue.ToString(), out var thisRZ))
                        model.This_rZ = thisRZ;
                }
                if (row.Table.Columns.Contains("Ac_rN"))
                {
                    var acRNValue = row["Ac_rN"];
                    if (acRNValue != null && double.TryParse(acRNValue.ToString(), out var acRN))
                        model.Ac_rN = acRN;
                }
                if (row.Table.Columns.Contains("Ac_rE"))
                {
                    var acREValue = row["Ac_rE"];
                    if (acREValue != null && double.TryParse(acREValue.ToString(), out var acRE))
                        model.Ac_rE = acRE;
                }
                if (row.Table.Columns.Contains("Ac_rZ"))
                {
                    var acRZValue = row["Ac_rZ"];
                    if (acRZValue != null && double.TryParse(acRZValue.ToString(), out var acRZ))
                        model.Ac_rZ = acRZ;
                }
                // Reached only when no block threw. The name and each of the six values are either
                // read from the row or still default.
                return model;
            }
            catch
            {
                // Any exception during mapping yields null for the whole alarm value.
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
            // Copies sixteen properties, including the four ImageMap corner values and
            // RotateAngle. There is no try/catch, so a null model throws rather than returning
            // null.
            I to = new I();
            to.ID = model.ID;
            to.ProjectName = model.ProjectName;
            to.DBName = model.DBName;
            to.Owner = model.Owner;
            to.BuildData = model.BuildData;
            to.ReMark = model.ReMark;
            to.NotAllowAutoStartUp = model.NotAllowAutoStartUp;
            to.NCoordinatePre = model.NCoordinatePre;
            to.NVariationPre = model.NVariationPre;
            to.ImageMapX1 = model.ImageMapX1;
            to.ImageMapY1 = model.ImageMapY1;
            to.ImageMapX2 = model.ImageMapX2;
            to.ImageMapY2 = model.ImageMapY2;
            to.RotateAngle = model.RotateAngle;
            // PointCount and TaskCount are copied as stored on the source. Nothing here recounts
            // them, so the clone shows the same counts even if they are stale.
            to.PointCount = model.PointCount;
            to.TaskCount = model.TaskCount;
            // The result is a separate object of type I. Later assignments to its properties do
            // not replace the source's properties.
            return to;
        }
        #endregion
    }
}
