/*
 * Converts the models CycInfo, PlatformInfo, AutoReportRegist and SMSModuleParam between ADO.NET
 * DataRow objects and typed instances, and copies instances property by property. Each of the four
 * models has a pair of members. The first is a generic Clone extension that builds a new instance
 * of the model type or of a derived type. The second is a To… extension that reads a DataRow one
 * named column at a time. For each model, the reader fills exactly the properties its Clone
 * copies, so adding a property to a model means extending both members of its pair.
 */
namespace TMOS_BLL
{
    using AlveTix.GalrerenComunication;
    using System;
    using System.Data;
    using TMOS_DAL.MODEL;
    using TsControl.Model;
    using TsControlor.BLL;

    public static partial class CloneTool
    {
        public static I Clone<I>(this CycInfo model) where I: CycInfo, new()
        {
            // The object initializer runs after the constructor, so these values overwrite any
            // defaults it set. Value-type properties are copied, while reference-type properties
            // leave both objects pointing at the same instance.
            return new I { 
                ID = model.ID,
                CYC = model.CYC,
                N = model.N,
                E = model.E,
                Z = model.Z,
                STATION_HIGHT = model.STATION_HIGHT,
                BACKSIGNT_NAME = model.BACKSIGNT_NAME,
                BACKSIGNT_ANGLE = model.BACKSIGNT_ANGLE,
                InstrumentType = model.InstrumentType,
                STATION_NAME = model.STATION_NAME,
                Remark = model.Remark,
                TsName = model.TsName,
                Time = model.Time,
                StartTime = model.StartTime,
                EndTime = model.EndTime,
                TaskId = model.TaskId,
                PointId = model.PointId,
                BackSightId = model.BackSightId,
                DirMethod = model.DirMethod,
                IsCpUnStable = model.IsCpUnStable,
                IsCheckedCp = model.IsCheckedCp,
                ResectionRecordId = model.ResectionRecordId,
                BackSightTargetHeight = model.BackSightTargetHeight,
                BackSightN = model.BackSightN,
                BackSightE = model.BackSightE,
                BackSightZ = model.BackSightZ,
                Temperature = model.Temperature,
                Pressure = model.Pressure,
                Humidity = model.Humidity,
                IsSetTempPressInToTs = model.IsSetTempPressInToTs,
                InstrumentId = model.InstrumentId,
                CrossIncline = model.CrossIncline,
                LengthIncline = model.LengthIncline,
                EarthR = model.EarthR,
                AtmosphRfrtIndexK = model.AtmosphRfrtIndexK
            };
        }

        /// <summary>
        /// Builds a CycInfo by looking up columns by fixed names. Each column that exists and whose
        /// text parses is written to the matching property. A missing column or a failed parse
        /// leaves that property at the constructor's value. Every value goes through ToString
        /// before parsing, so a numeric column and a text column holding the same digits give the
        /// same result. Any exception makes the method return null and discards whatever was
        /// already filled, so callers must check the result for null.
        /// </summary>
        public static CycInfo ToCycInfo(this DataRow row)
        {
            // The single try wraps every column read, so one failing read loses the whole record
            // rather than returning a partly filled one.
            try
            {
                // This instance is only returned after every column has been processed. Properties
                // whose columns are absent or unparsable keep whatever this constructor set.
                CycInfo info = new CycInfo();
                // Checking Columns first lets the same method read result sets that select only
                // some of these columns. Indexing an absent name would throw, and through the
                // catch the whole row would become null.
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    // The indexer returns DBNull.Value rather than null for a database null, so
                    // the null test alone does not screen it out. DBNull's text is empty, TryParse
                    // fails, and ID stays unchanged. Text such as "12.5" also fails long.TryParse,
                    // so a fractional value is never truncated into an integer id.
                    if ((idValue != null) && long.TryParse(idValue.ToString(), out long id))
                    {
                        info.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object cycValue = row["CYC"];
                    // CYC is parsed as int. Text outside the int range, for example "3000000000",
                    // fails the parse and leaves CYC unchanged instead of overflowing.
                    if ((cycValue != null) && int.TryParse(cycValue.ToString(), out int cyc))
                    {
                        info.CYC = cyc;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object nValue = row["N"];
                    // double.TryParse uses the current culture, as does the ToString before it, so
                    // a double column's text parses back under the same culture. Text stored in a
                    // text column is read under that culture too. With '.' as the decimal
                    // separator, "1,5" is read as 15, because the default number style accepts
                    // thousands separators.
                    if ((nValue != null) && double.TryParse(nValue.ToString(), out double n))
                    {
                        info.N = n;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object eValue = row["E"];
                    if ((eValue != null) && double.TryParse(eValue.ToString(), out double e))
                    {
                        info.E = e;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object zValue = row["Z"];
                    if ((zValue != null) && double.TryParse(zValue.ToString(), out double z))
                    {
                        info.Z = z;
                    }
                }
                if (row.Table.Columns.Contains("STATION_HIGHT"))
                {
                    object stationHightValue = row["STATION_HIGHT"];
                    if ((stationHightValue != null) && double.TryParse(stationHightValue.ToString(), out double stationHight))
                    {
                        info.STATION_HIGHT = stationHight;
                    }
                }
                if (row.Table.Columns.Contains("BACKSIGNT_NAME"))
                {
                    object backsigntNameValue = row["BACKSIGNT_NAME"];
                    if (backsigntNameValue != null)
                    {
                        // For text properties a database null becomes an empty string, since
                        // DBNull's ToString returns empty. So this reader never sets
                        // BACKSIGNT_NAME to null. It is null only when the column is absent and
                        // the constructor left it null. The second indexer call reads the same
                        // value as backsigntNameValue.
                        info.BACKSIGNT_NAME = row["BACKSIGNT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BACKSIGNT_ANGLE"))
                {
                    object backsigntAngleValue = row["BACKSIGNT_ANGLE"];
                    if ((backsigntAngleValue != null) && double.TryParse(backsigntAngleValue.ToString(), out double backsigntAngle))
                    {
                        // BACKSIGNT_ANGLE is stored exactly as parsed. No unit conversion or range
                        // normalisation happens here.
                        info.BACKSIGNT_ANGLE = backsigntAngle;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentType"))
                {
                    object instrumentTypeValue = row["InstrumentType"];
                    if ((instrumentTypeValue != null) && int.TryParse(instrumentTypeValue.ToString(), out int instrumentType))
                    {
                        // The parsed integer is cast to InstrumentType with no check here, so a
                        // stored number matching no named value is still assigned.
                        info.InstrumentType = (InstrumentType) instrumentType;
                    }
                }
                if (row.Table.Columns.Contains("STATION_NAME"))
                {
                    object stationNameValue = row["STATION_NAME"];
                    if (stationNameValue != null)
                    {
                        info.STATION_NAME = row["STATION_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Remark"))
                {
                    object remarkValue = row["Remark"];
                    if (remarkValue != null)
                    {
                        info.Remark = row["Remark"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TsName"))
                {
                    object tsNameValue = row["TsName"];
                    if (tsNameValue != null)
                    {
                        info.TsName = row["TsName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    object timeValue = row["Time"];
                    // Date values go through their text form in the current culture and back. A
                    // text column holding a date in a pattern that culture does not recognise
                    // leaves Time unchanged.
                    if ((timeValue != null) && DateTime.TryParse(timeValue.ToString(), out DateTime time))
                    {
                        info.Time = time;
                    }
                }
                if (row.Table.Columns.Contains("StartTime"))
                {
                    object startTimeValue = row["StartTime"];
                    if ((startTimeValue != null) && DateTime.TryParse(startTimeValue.ToString(), out DateTime startTime))
                    {
                        info.StartTime = startTime;
                    }
                }
                if (row.Table.Columns.Contains("EndTime"))
                {
                    object endTimeValue = row["EndTime"];
                    if ((endTimeValue != null) && DateTime.TryParse(endTimeValue.ToString(), out DateTime endTime))
                    {
                        info.EndTime = endTime;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if ((taskIdValue != null) && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        // TaskId, PointId and BackSightId follow the same long rule as ID: empty,
                        // fractional or out-of-range text leaves the property unchanged.
                        info.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    if ((pointIdValue != null) && long.TryParse(pointIdValue.ToString(), out long pointId))
                    {
                        info.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("BackSightId"))
                {
                    object backSightIdValue = row["BackSightId"];
                    if ((backSightIdValue != null) && long.TryParse(backSightIdValue.ToString(), out long backSightId))
                    {
                        info.BackSightId = backSightId;
                    }
                }
                if (row.Table.Columns.Contains("DirMethod"))
                {
                    object dirMethodValue = row["DirMethod"];
                    if ((dirMethodValue != null) && int.TryParse(dirMethodValue.ToString(), out int dirMethod))
                    {
                        // DirMethod, like InstrumentType, receives the raw parsed integer through
                        // a cast without any check against defined values.
                        info.DirMethod = (DirMethod) dirMethod;
                    }
                }
                if (row.Table.Columns.Contains("IsCpUnStable"))
                {
                    object isCpUnStableValue = row["IsCpUnStable"];
                    if (isCpUnStableValue != null)
                    {
                        // Booleans accept two encodings. bool.TryParse takes "True" or "False" in
                        // any letter case, which is how a bit or bool column prints. Failing that,
                        // only the exact text "1" counts as true. So 1 gives true, while 0, 2,
                        // "yes" and a database null all give false.
                        if (!bool.TryParse(isCpUnStableValue.ToString(), out bool isCpUnStable))
                        {
                            isCpUnStable = isCpUnStableValue.ToString() == "1";
                        }
                        // Unlike the numeric fields, a boolean whose text does not parse is still
                        // written, as false, rather than left at the constructor's value.
                        info.IsCpUnStable = isCpUnStable;
                    }
                }
                if (row.Table.Columns.Contains("IsCheckedCp"))
                {
                    object isCheckedCpValue = row["IsCheckedCp"];
                    if (isCheckedCpValue != null)
                    {
                        if (!bool.TryParse(isCheckedCpValue.ToString(), out bool isCheckedCp))
                        {
                            isCheckedCp = isCheckedCpValue.ToString() == "1";
                        }
                        info.IsCheckedCp = isCheckedCp;
                    }
                }
                if (row.Table.Columns.Contains("ResectionRecordId"))
                {
                    object resectionRecordIdValue = row["ResectionRecordId"];
                    if (resectionRecordIdValue != null)
                    {
                        // ResectionRecordId is taken as text, so a numeric column arrives in its
                        // ToString form; for example, 42 becomes "42". A database null becomes an
                        // empty string.
                        info.ResectionRecordId = row["ResectionRecordId"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BackSightTargetHeight"))
                {
                    object backSightTargetHeightValue = row["BackSightTargetHeight"];
                    if ((backSightTargetHeightValue != null) && double.TryParse(backSightTargetHeightValue.ToString(), out double backSightTargetHeight))
                    {
                        info.BackSightTargetHeight = backSightTargetHeight;
                    }
                }
                if (row.Table.Columns.Contains("BackSightN"))
                {
                    object backSightNValue = row["BackSightN"];
                    if ((backSightNValue != null) && double.TryParse(backSightNValue.ToString(), out double backSightN))
                    {
                        info.BackSightN = backSightN;
                    }
                }
                if (row.Table.Columns.Contains("BackSightE"))
                {
                    object backSightEValue = row["BackSightE"];
                    if ((backSightEValue != null) && double.TryParse(backSightEValue.ToString(), out double backSightE))
                    {
                        info.BackSightE = backSightE;
                    }
                }
                if (row.Table.Columns.Contains("BackSightZ"))
                {
                    object backSightZValue = row["BackSightZ"];
                    if ((backSightZValue != null) && double.TryParse(backSightZValue.ToString(), out double backSightZ))
                    {
                        info.BackSightZ = backSightZ;
                    }
                }
                if (row.Table.Columns.Contains("Temperature"))
                {
                    object temperatureValue = row["Temperature"];
                    if ((temperatureValue != null) && double.TryParse(temperatureValue.ToString(), out double temperature))
                    {
                        info.Temperature = temperature;
                    }
                }
                if (row.Table.Columns.Contains("Pressure"))
                {
                    object pressureValue = row["Pressure"];
                    if ((pressureValue != null) && double.TryParse(pressureValue.ToString(), out double pressure))
                    {
                        info.Pressure = pressure;
                    }
                }
                if (row.Table.Columns.Contains("Humidity"))
                {
                    object humidityValue = row["Humidity"];
                    if ((humidityValue != null) && double.TryParse(humidityValue.ToString(), out double humidity))
                    {
                        info.Humidity = humidity;
                    }
                }
                if (row.Table.Columns.Contains("IsSetTempPressInToTs"))
                {
                    object isSetTempPressInToTsValue = row["IsSetTempPressInToTs"];
                    if (isSetTempPressInToTsValue != null)
                    {
                        if (!bool.TryParse(isSetTempPressInToTsValue.ToString(), out bool isSetTempPressInToTs))
                        {
                            isSetTempPressInToTs = isSetTempPressInToTsValue.ToString() == "1";
                        }
                        // IsSetTempPressInToTs follows the same two-encoding rule: "True"/"False",
                        // else "1" for true and anything else, including empty, for false.
                        info.IsSetTempPressInToTs = isSetTempPressInToTs;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    object instrumentIdValue = row["InstrumentId"];
                    if (instrumentIdValue != null)
                    {
                        // InstrumentId is a text property here even though the other id fields are
                        // parsed as long. Its value is copied as text with no parsing.
                        info.InstrumentId = row["InstrumentId"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CrossIncline"))
                {
                    object crossInclineValue = row["CrossIncline"];
                    if ((crossInclineValue != null) && double.TryParse(crossInclineValue.ToString(), out double crossIncline))
                    {
                        info.CrossIncline = crossIncline;
                    }
                }
                if (row.Table.Columns.Contains("LengthIncline"))
                {
                    object lengthInclineValue = row["LengthIncline"];
                    if ((lengthInclineValue != null) && double.TryParse(lengthInclineValue.ToString(), out double lengthIncline))
                    {
                        info.LengthIncline = lengthIncline;
                    }
                }
                if (row.Table.Columns.Contains("EarthR"))
                {
                    object earthRValue = row["EarthR"];
                    if ((earthRValue != null) && double.TryParse(earthRValue.ToString(), out double earthR))
                    {
                        info.EarthR = earthR;
                    }
                }
                if (row.Table.Columns.Contains("AtmosphRfrtIndexK"))
                {
                    object atmosphRfrtIndexKValue = row["AtmosphRfrtIndexK"];
                    if ((atmosphRfrtIndexKValue != null) && double.TryParse(atmosphRfrtIndexKValue.ToString(), out double atmosphRfrtIndexK))
                    {
                        // AtmosphRfrtIndexK is the last column read. A failure anywhere above
                        // would already have sent control to the catch.
                        info.AtmosphRfrtIndexK = atmosphRfrtIndexK;
                    }
                }
                // Reached only when no read or setter threw, so the returned object reflects every
                // column present in the row.
                return info;
            }
            catch
            {
                // Any exception from the indexer or a property setter ends here. This includes a
                // null row, which fails on row.Table, and a row in the Deleted state, whose values
                // throw when indexed. The caller receives null and no partly built object.
                return null;
            }
        }

        public static I Clone<I>(this PlatformInfo model) where I: PlatformInfo, new()
        {
            return new I { 
                ID = model.ID,
                IsUpLoadOriginalData = model.IsUpLoadOriginalData,
                IsUpLoadResltData = model.IsUpLoadResltData,
                IsUpLoadAccordingToTeam = model.IsUpLoadAccordingToTeam,
                TeamId = model.TeamId,
                TeamName = model.TeamName,
                PlatFormDisplayName = model.PlatFormDisplayName,
                PlatformName = model.PlatformName,
                Ip = model.Ip,
                Port = model.Port,
                UserName = model.UserName,
                PassWord = model.PassWord,
                UserData = model.UserData,
                TaskId = model.TaskId,
                Url = model.Url,
                CycDataUrl = model.CycDataUrl,
                OrglDFormat = model.OrglDFormat,
                ResultDFormat = model.ResultDFormat,
                Description = model.Description
            };
        }

        /// <summary>
        /// Reads a PlatformInfo from a row with the same rules as ToCycInfo. Absent columns and
        /// unparsable text leave properties as constructed. Text columns turn a database null into
        /// an empty string. Booleans accept "True"/"False" or "1". Any exception yields null
        /// instead of an object.
        /// </summary>
        public static PlatformInfo ToPlatformInfo(this DataRow row)
        {
            try
            {
                PlatformInfo info = new PlatformInfo();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    // A database null or fractional text leaves ID unchanged, as in the other
                    // readers.
                    if ((idValue != null) && long.TryParse(idValue.ToString(), out long id))
                    {
                        info.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadOriginalData"))
                {
                    object isUpLoadOriginalDataValue = row["IsUpLoadOriginalData"];
                    if (isUpLoadOriginalDataValue != null)
                    {
                        if (!bool.TryParse(isUpLoadOriginalDataValue.ToString(), out bool isUpLoadOriginalData))
                        {
                            // Fallback for columns stored as integers: "1" gives true. Any other
                            // text that bool.TryParse rejected, such as "0" or empty, gives false,
                            // and the property is written with false.
                            isUpLoadOriginalData = isUpLoadOriginalDataValue.ToString() == "1";
                        }
                        info.IsUpLoadOriginalData = isUpLoadOriginalData;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadResltData"))
                {
                    object isUpLoadResltDataValue = row["IsUpLoadResltData"];
                    if (isUpLoadResltDataValue != null)
                    {
                        if (!bool.TryParse(isUpLoadResltDataValue.ToString(), out bool isUpLoadResltData))
                        {
                            isUpLoadResltData = isUpLoadResltDataValue.ToString() == "1";
                        }
                        info.IsUpLoadResltData = isUpLoadResltData;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadAccordingToTeam"))
                {
                    object isUpLoadAccordingToTeamValue = row["IsUpLoadAccordingToTeam"];
                    if (isUpLoadAccordingToTeamValue != null)
                    {
                        if (!bool.TryParse(isUpLoadAccordingToTeamValue.ToString(), out bool isUpLoadAccordingToTeam))
                        {
                            isUpLoadAccordingToTeam = isUpLoadAccordingToTeamValue.ToString() == "1";
                        }
                        info.IsUpLoadAccordingToTeam = isUpLoadAccordingToTeam;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    object teamIdValue = row["TeamId"];
                    if ((teamIdValue != null) && long.TryParse(teamIdValue.ToString(), out long teamId))
                    {
                        // TeamId is parsed as long; a value such as "7.0" fails and keeps the
                        // constructor's TeamId.
                        info.TeamId = teamId;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    object teamNameValue = row["TeamName"];
                    if (teamNameValue != null)
                    {
                        info.TeamName = row["TeamName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PlatFormDisplayName"))
                {
                    object platFormDisplayNameValue = row["PlatFormDisplayName"];
                    if (platFormDisplayNameValue != null)
                    {
                        info.PlatFormDisplayName = row["PlatFormDisplayName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PlatformName"))
                {
                    object platformNameValue = row["PlatformName"];
                    if (platformNameValue != null)
                    {
                        info.PlatformName = row["PlatformName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Ip"))
                {
                    object ipValue = row["Ip"];
                    if (ipValue != null)
                    {
                        // Ip is copied as text without any address validation, so any string the
                        // column holds is accepted.
                        info.Ip = row["Ip"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Port"))
                {
                    object portValue = row["Port"];
                    // Port is read as int. Text like "8080" parses to 8080, while an empty value
                    // from a database null, or a number beyond the int range, leaves Port
                    // unchanged. No check here limits it to a valid port range.
                    if ((portValue != null) && int.TryParse(portValue.ToString(), out int port))
                    {
                        info.Port = port;
                    }
                }
                if (row.Table.Columns.Contains("UserName"))
                {
                    object userNameValue = row["UserName"];
                    if (userNameValue != null)
                    {
                        info.UserName = row["UserName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object passWordValue = row["PassWord"];
                    if (passWordValue != null)
                    {
                        // PassWord is copied exactly as the column stores it; no transformation is
                        // applied here.
                        info.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object userDataValue = row["UserData"];
                    if (userDataValue != null)
                    {
                        info.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if ((taskIdValue != null) && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        info.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("Url"))
                {
                    object urlValue = row["Url"];
                    if (urlValue != null)
                    {
                        info.Url = row["Url"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CycDataUrl"))
                {
                    object cycDataUrlValue = row["CycDataUrl"];
                    if (cycDataUrlValue != null)
                    {
                        info.CycDataUrl = row["CycDataUrl"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("OrglDFormat"))
                {
                    object orglDFormatValue = row["OrglDFormat"];
                    if (orglDFormatValue != null)
                    {
                        // OrglDFormat and ResultDFormat are taken as plain text; nothing here
                        // checks their content.
                        info.OrglDFormat = row["OrglDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("ResultDFormat"))
                {
                    object resultDFormatValue = row["ResultDFormat"];
                    if (resultDFormatValue != null)
                    {
                        info.ResultDFormat = row["ResultDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Description"))
                {
                    object descriptionValue = row["Description"];
                    if (descriptionValue != null)
                    {
                        info.Description = row["Description"].ToString();
                    }
                }
                // Returned only after every present column has been applied without an exception.
                return info;
            }
            catch
            {
                // As in the other readers, any exception becomes a null result, so callers need a
                // null check before using the PlatformInfo.
                return null;
            }
        }

        public static I Clone<I>(this AutoReportRegist model) where I: AutoReportRegist, new()
        {
            return new I { 
                ID = model.ID,
                SettingName = model.SettingName,
                SettingId = model.SettingId,
                ReportName = model.ReportName,
                TaskId = model.TaskId,
                RemoveDBNullRow = model.RemoveDBNullRow,
                CycRange = model.CycRange,
                TeamId = model.TeamId,
                IsOutPutChart = model.IsOutPutChart,
                UserData = model.UserData,
                IsUsePointNameReplace = model.IsUsePointNameReplace,
                IsUseOutputFilter = model.IsUseOutputFilter,
                FilterLevel = model.FilterLevel,
                TeamName = model.TeamName
            };
        }

        /// <summary>
        /// Reads an AutoReportRegist from a row column by column with the shared rules. Missing or
        /// unparsable values keep the constructor's value, except booleans, which fall back to
        /// false. Text fields get an empty string for a database null. Any exception returns null.
        /// </summary>
        public static AutoReportRegist ToAutoReportRegist(this DataRow row)
        {
            try
            {
                AutoReportRegist regist = new AutoReportRegist();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if ((idValue != null) && long.TryParse(idValue.ToString(), out long id))
                    {
                        regist.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("SettingName"))
                {
                    object settingNameValue = row["SettingName"];
                    if (settingNameValue != null)
                    {
                        regist.SettingName = row["SettingName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SettingId"))
                {
                    object settingIdValue = row["SettingId"];
                    if ((settingIdValue != null) && long.TryParse(settingIdValue.ToString(), out long settingId))
                    {
                        // SettingId is a long, parsed the same way as ID, so a name-like or empty
                        // value leaves it unchanged.
                        regist.SettingId = settingId;
                    }
                }
                if (row.Table.Columns.Contains("ReportName"))
                {
                    object reportNameValue = row["ReportName"];
                    if (reportNameValue != null)
                    {
                        regist.ReportName = row["ReportName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if ((taskIdValue != null) && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        regist.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("RemoveDBNullRow"))
                {
                    object removeDBNullRowValue = row["RemoveDBNullRow"];
                    if (removeDBNullRowValue != null)
                    {
                        if (!bool.TryParse(removeDBNullRowValue.ToString(), out bool removeDBNullRow))
                        {
                            // Only "True"/"False" in any case, or exactly "1", set RemoveDBNullRow
                            // to true or false meaningfully. Everything else yields false.
                            removeDBNullRow = removeDBNullRowValue.ToString() == "1";
                        }
                        regist.RemoveDBNullRow = removeDBNullRow;
                    }
                }
                if (row.Table.Columns.Contains("CycRange"))
                {
                    object cycRangeValue = row["CycRange"];
                    if ((cycRangeValue != null) && int.TryParse(cycRangeValue.ToString(), out int cycRange))
                    {
                        // CycRange is parsed as a whole int. "3" gives 3, but "3.0" fails
                        // int.TryParse and CycRange keeps its constructor value.
                        regist.CycRange = cycRange;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    object teamIdValue = row["TeamId"];
                    if ((teamIdValue != null) && long.TryParse(teamIdValue.ToString(), out long teamId))
                    {
                        regist.TeamId = teamId;
                    }
                }
                if (row.Table.Columns.Contains("IsOutPutChart"))
                {
                    object isOutPutChartValue = row["IsOutPutChart"];
                    if (isOutPutChartValue != null)
                    {
                        if (!bool.TryParse(isOutPutChartValue.ToString(), out bool isOutPutChart))
                        {
                            isOutPutChart = isOutPutChartValue.ToString() == "1";
                        }
                        regist.IsOutPutChart = isOutPutChart;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object userDataValue = row["UserData"];
                    if (userDataValue != null)
                    {
                        regist.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsUsePointNameReplace"))
                {
                    object isUsePointNameReplaceValue = row["IsUsePointNameReplace"];
                    if (isUsePointNameReplaceValue != null)
                    {
                        if (!bool.TryParse(isUsePointNameReplaceValue.ToString(), out bool isUsePointNameReplace))
                        {
                            isUsePointNameReplace = isUsePointNameReplaceValue.ToString() == "1";
                        }
                        regist.IsUsePointNameReplace = isUsePointNameReplace;
                    }
                }
                if (row.Table.Columns.Contains("IsUseOutputFilter"))
                {
                    object isUseOutputFilterValue = row["IsUseOutputFilter"];
                    if (isUseOutputFilterValue != null)
                    {
                        if (!bool.TryParse(isUseOutputFilterValue.ToString(), out bool isUseOutputFilter))
                        {
                            isUseOutputFilter = isUseOutputFilterValue.ToString() == "1";
                        }
                        regist.IsUseOutputFilter = isUseOutputFilter;
                    }
                }
                if (row.Table.Columns.Contains("FilterLevel"))
                {
                    object filterLevelValue = row["FilterLevel"];
                    if ((filterLevelValue != null) && int.TryParse(filterLevelValue.ToString(), out int filterLevel))
                    {
                        // The parsed int is cast to AlarmLeval with no range check here, so an
                        // undefined number is assigned as is.
                        regist.FilterLevel = (AlarmLeval) filterLevel;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    object teamNameValue = row["TeamName"];
                    if (teamNameValue != null)
                    {
                        // TeamName is copied as text. A database null becomes an empty string, not
                        // null.
                        regist.TeamName = row["TeamName"].ToString();
                    }
                }
                // Returned once every present column has been processed without an exception.
                return regist;
            }
            catch
            {
                // Any exception becomes null; the partly filled regist is discarded.
                return null;
            }
        }

        public static I Clone<I>(this SMSModuleParam model) where I: SMSModuleParam, new()
        {
            return new I { 
                ID = model.ID,
                ComSmsHardwareType = model.ComSmsHardwareType,
                SendSMSMethod = model.SendSMSMethod,
                COM = model.COM,
                Connect_METHOD = model.Connect_METHOD,
                BaudRate = model.BaudRate,
                DataBits = model.DataBits,
                StopBits = model.StopBits,
                Parity = model.Parity,
                Platform = model.Platform,
                Uid = model.Uid,
                PassWord = model.PassWord,
                Name = model.Name,
                Parmeters = model.Parmeters
            };
        }

        /// <summary>
        /// Reads an SMSModuleParam from a row with the shared rules: absent columns and unparsable
        /// numbers leave properties as constructed, and text fields get an empty string for a
        /// database null. Four properties are integers cast without checks. Any exception returns
        /// null.
        /// </summary>
        public static SMSModuleParam ToSMSModuleParam(this DataRow row)
        {
            try
            {
                SMSModuleParam param = new SMSModuleParam();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if ((idValue != null) && long.TryParse(idValue.ToString(), out long id))
                    {
                        param.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("ComSmsHardwareType"))
                {
                    object comSmsHardwareTypeValue = row["ComSmsHardwareType"];
                    if (comSmsHardwareTypeValue != null)
                    {
                        // ComSmsHardwareType is stored as text, not parsed, so any value the
                        // column holds is accepted.
                        param.ComSmsHardwareType = row["ComSmsHardwareType"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SendSMSMethod"))
                {
                    object sendSMSMethodValue = row["SendSMSMethod"];
                    if ((sendSMSMethodValue != null) && int.TryParse(sendSMSMethodValue.ToString(), out int sendSMSMethod))
                    {
                        // SendSMSMethod receives the parsed integer through a cast; nothing here
                        // rejects numbers outside its defined values.
                        param.SendSMSMethod = (SendSMSMethod) sendSMSMethod;
                    }
                }
                if (row.Table.Columns.Contains("COM"))
                {
                    object comValue = row["COM"];
                    if (comValue != null)
                    {
                        // COM is copied as text with no check that it names an existing port.
                        param.COM = row["COM"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Connect_METHOD"))
                {
                    object connectMethodValue = row["Connect_METHOD"];
                    if ((connectMethodValue != null) && int.TryParse(connectMethodValue.ToString(), out int connectMethod))
                    {
                        // Connect_METHOD is cast from the parsed int to ConnectMethod the same
                        // way, without any validation.
                        param.Connect_METHOD = (ConnectMethod) connectMethod;
                    }
                }
                if (row.Table.Columns.Contains("BaudRate"))
                {
                    object baudRateValue = row["BaudRate"];
                    if ((baudRateValue != null) && int.TryParse(baudRateValue.ToString(), out int baudRate))
                    {
                        // BaudRate is parsed as int, for example "9600" gives 9600. Text with a
                        // fraction or beyond the int range leaves it unchanged, and no set of
                        // allowed rates is enforced here.
                        param.BaudRate = baudRate;
                    }
                }
                if (row.Table.Columns.Contains("DataBits"))
                {
                    object dataBitsValue = row["DataBits"];
                    if ((dataBitsValue != null) && int.TryParse(dataBitsValue.ToString(), out int dataBits))
                    {
                        // DataBits is taken as any parsable integer; no range is enforced here.
                        param.DataBits = dataBits;
                    }
                }
                if (row.Table.Columns.Contains("StopBits"))
                {
                    object stopBitsValue = row["StopBits"];
                    if ((stopBitsValue != null) && int.TryParse(stopBitsValue.ToString(), out int stopBits))
                    {
                        // StopBits and Parity are stored as integers and cast directly. A value
                        // that parses always reaches the property, whether or not it names a
                        // defined member.
                        param.StopBits = (StopBits) stopBits;
                    }
                }
                if (row.Table.Columns.Contains("Parity"))
                {
                    object parityValue = row["Parity"];
                    if ((parityValue != null) && int.TryParse(parityValue.ToString(), out int parity))
                    {
                        param.Parity = (Parity) parity;
                    }
                }
                if (row.Table.Columns.Contains("Platform"))
                {
                    object platformValue = row["Platform"];
                    if (platformValue != null)
                    {
                        param.Platform = row["Platform"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Uid"))
                {
                    object uidValue = row["Uid"];
                    if (uidValue != null)
                    {
                        param.Uid = row["Uid"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object passWordValue = row["PassWord"];
                    if (passWordValue != null)
                    {
                        param.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object nameValue = row["Name"];
                    if (nameValue != null)
                    {
                        param.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Parmeters"))
                {
                    object parmetersValue = row["Parmeters"];
                    if (parmetersValue != null)
                    {
                        // Parmeters is copied as text; whatever structure it may carry is not
                        // parsed here.
                        param.Parmeters = row["Parmeters"].ToString();
                    }
                }
                // Returned only when every present column was read without an exception.
                return param;
            }
            catch
            {
                // Any exception, including a null or deleted row, ends in a null result instead of
                // a partial SMSModuleParam.
                return null;
            }
        }
    }
}
