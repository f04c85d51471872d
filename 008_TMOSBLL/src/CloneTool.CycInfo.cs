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
            // Adding a member to CycInfo does not add it here. Each new member must be listed, or
            // the copy silently drops it.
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
        /// Reads one row into a new CycInfo. Each column is read only if the row's table has it, so
        /// a partial SELECT still works and the skipped members keep their defaults. Any exception,
        /// such as a null row, is swallowed and null is returned, so callers must check for null.
        /// </summary>
        public static CycInfo ToCycInfo(this DataRow row)
        {
            // The catch turns every failure into null. Partial results are never returned.
            try
            {
                CycInfo info1 = new CycInfo();
                // DataColumnCollection.Contains matches column names case-insensitively, so "id"
                // also satisfies this check.
                if (row.Table.Columns.Contains("ID"))
                {
                    // A database NULL arrives as DBNull.Value, not null, so the null test does not
                    // filter it. DBNull.ToString() is empty, the TryParse fails, and ID stays at
                    // its default.
                    object obj2 = row["ID"];
                    // Parsing goes through ToString with the current culture. A decimal column
                    // holding 12.0 becomes "12.0", which long.TryParse rejects, so ID would stay
                    // at its default.
                    if ((obj2 != null) && long.TryParse(obj2.ToString(), out long num))
                    {
                        info1.ID = num;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object obj3 = row["CYC"];
                    if ((obj3 != null) && int.TryParse(obj3.ToString(), out int num2))
                    {
                        info1.CYC = num2;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object obj4 = row["N"];
                    // double.TryParse uses the current culture. "1,5" is 1.5 under a comma-decimal
                    // culture but 15 under en-US, where the comma is read as a group separator.
                    // Values written as text on one machine may parse differently on another.
                    if ((obj4 != null) && double.TryParse(obj4.ToString(), out double num3))
                    {
                        info1.N = num3;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object obj5 = row["E"];
                    if ((obj5 != null) && double.TryParse(obj5.ToString(), out double num4))
                    {
                        info1.E = num4;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object obj6 = row["Z"];
                    if ((obj6 != null) && double.TryParse(obj6.ToString(), out double num5))
                    {
                        info1.Z = num5;
                    }
                }
                if (row.Table.Columns.Contains("STATION_HIGHT"))
                {
                    object obj7 = row["STATION_HIGHT"];
                    if ((obj7 != null) && double.TryParse(obj7.ToString(), out double num6))
                    {
                        info1.STATION_HIGHT = num6;
                    }
                }
                if (row.Table.Columns.Contains("BACKSIGNT_NAME"))
                {
                    object obj8 = row["BACKSIGNT_NAME"];
                    // For text columns, DBNull is not null, so a database NULL becomes an empty
                    // string here rather than a null BACKSIGNT_NAME.
                    if (obj8 != null)
                    {
                        info1.BACKSIGNT_NAME = row["BACKSIGNT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BACKSIGNT_ANGLE"))
                {
                    object obj9 = row["BACKSIGNT_ANGLE"];
                    if ((obj9 != null) && double.TryParse(obj9.ToString(), out double num7))
                    {
                        info1.BACKSIGNT_ANGLE = num7;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentType"))
                {
                    object obj10 = row["InstrumentType"];
                    // The int is cast to the enum without a range check. Any integer, including
                    // one with no defined InstrumentType member, is stored as-is.
                    if ((obj10 != null) && int.TryParse(obj10.ToString(), out int num8))
                    {
                        info1.InstrumentType = (InstrumentType) num8;
                    }
                }
                if (row.Table.Columns.Contains("STATION_NAME"))
                {
                    object obj11 = row["STATION_NAME"];
                    if (obj11 != null)
                    {
                        info1.STATION_NAME = row["STATION_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Remark"))
                {
                    object obj12 = row["Remark"];
                    if (obj12 != null)
                    {
                        info1.Remark = row["Remark"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TsName"))
                {
                    object obj13 = row["TsName"];
                    if (obj13 != null)
                    {
                        info1.TsName = row["TsName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    object obj14 = row["Time"];
                    // DateTime.TryParse uses the current culture. "03/04/2020" is March 4 under
                    // en-US but 3 April under en-GB. A NULL or unparseable value leaves Time at
                    // its default.
                    if ((obj14 != null) && DateTime.TryParse(obj14.ToString(), out DateTime time))
                    {
                        info1.Time = time;
                    }
                }
                if (row.Table.Columns.Contains("StartTime"))
                {
                    object obj15 = row["StartTime"];
                    if ((obj15 != null) && DateTime.TryParse(obj15.ToString(), out DateTime time2))
                    {
                        info1.StartTime = time2;
                    }
                }
                if (row.Table.Columns.Contains("EndTime"))
                {
                    object obj16 = row["EndTime"];
                    if ((obj16 != null) && DateTime.TryParse(obj16.ToString(), out DateTime time3))
                    {
                        info1.EndTime = time3;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj17 = row["TaskId"];
                    if ((obj17 != null) && long.TryParse(obj17.ToString(), out long num10))
                    {
                        info1.TaskId = num10;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object obj18 = row["PointId"];
                    if ((obj18 != null) && long.TryParse(obj18.ToString(), out long num11))
                    {
                        info1.PointId = num11;
                    }
                }
                if (row.Table.Columns.Contains("BackSightId"))
                {
                    object obj19 = row["BackSightId"];
                    if ((obj19 != null) && long.TryParse(obj19.ToString(), out long num12))
                    {
                        info1.BackSightId = num12;
                    }
                }
                if (row.Table.Columns.Contains("DirMethod"))
                {
                    object obj20 = row["DirMethod"];
                    // The cast is unchecked, as with InstrumentType. Undefined DirMethod values
                    // pass through.
                    if ((obj20 != null) && int.TryParse(obj20.ToString(), out int num13))
                    {
                        info1.DirMethod = (DirMethod) num13;
                    }
                }
                if (row.Table.Columns.Contains("IsCpUnStable"))
                {
                    object obj21 = row["IsCpUnStable"];
                    // Unlike the numeric columns, a boolean column always assigns a value once the
                    // column exists. Text that cannot be read sets the flag to false rather than
                    // keeping the default.
                    if (obj21 != null)
                    {
                        // bool.TryParse accepts "True" or "False" in any letter case, with
                        // surrounding white space. A bit column's value prints as one of these.
                        if (!bool.TryParse(obj21.ToString(), out bool flag))
                        {
                            // Integer-stored flags are handled here: exactly "1" means true. "0",
                            // "2", "-1", " 1" and an empty string from DBNull all give false.
                            flag = obj21.ToString() == "1";
                        }
                        info1.IsCpUnStable = flag;
                    }
                }
                if (row.Table.Columns.Contains("IsCheckedCp"))
                {
                    object obj22 = row["IsCheckedCp"];
                    if (obj22 != null)
                    {
                        if (!bool.TryParse(obj22.ToString(), out bool flag2))
                        {
                            flag2 = obj22.ToString() == "1";
                        }
                        info1.IsCheckedCp = flag2;
                    }
                }
                if (row.Table.Columns.Contains("ResectionRecordId"))
                {
                    object obj23 = row["ResectionRecordId"];
                    if (obj23 != null)
                    {
                        // ResectionRecordId is kept as text, so any column type is accepted. A
                        // database NULL becomes an empty string.
                        info1.ResectionRecordId = row["ResectionRecordId"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BackSightTargetHeight"))
                {
                    object obj24 = row["BackSightTargetHeight"];
                    if ((obj24 != null) && double.TryParse(obj24.ToString(), out double num14))
                    {
                        info1.BackSightTargetHeight = num14;
                    }
                }
                if (row.Table.Columns.Contains("BackSightN"))
                {
                    object obj25 = row["BackSightN"];
                    if ((obj25 != null) && double.TryParse(obj25.ToString(), out double num15))
                    {
                        info1.BackSightN = num15;
                    }
                }
                if (row.Table.Columns.Contains("BackSightE"))
                {
                    object obj26 = row["BackSightE"];
                    if ((obj26 != null) && double.TryParse(obj26.ToString(), out double num16))
                    {
                        info1.BackSightE = num16;
                    }
                }
                if (row.Table.Columns.Contains("BackSightZ"))
                {
                    object obj27 = row["BackSightZ"];
                    if ((obj27 != null) && double.TryParse(obj27.ToString(), out double num17))
                    {
                        info1.BackSightZ = num17;
                    }
                }
                if (row.Table.Columns.Contains("Temperature"))
                {
                    object obj28 = row["Temperature"];
                    if ((obj28 != null) && double.TryParse(obj28.ToString(), out double num18))
                    {
                        info1.Temperature = num18;
                    }
                }
                if (row.Table.Columns.Contains("Pressure"))
                {
                    object obj29 = row["Pressure"];
                    if ((obj29 != null) && double.TryParse(obj29.ToString(), out double num19))
                    {
                        info1.Pressure = num19;
                    }
                }
                if (row.Table.Columns.Contains("Humidity"))
                {
                    object obj30 = row["Humidity"];
                    if ((obj30 != null) && double.TryParse(obj30.ToString(), out double num20))
                    {
                        info1.Humidity = num20;
                    }
                }
                if (row.Table.Columns.Contains("IsSetTempPressInToTs"))
                {
                    object obj31 = row["IsSetTempPressInToTs"];
                    if (obj31 != null)
                    {
                        if (!bool.TryParse(obj31.ToString(), out bool flag3))
                        {
                            flag3 = obj31.ToString() == "1";
                        }
                        info1.IsSetTempPressInToTs = flag3;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    object obj32 = row["InstrumentId"];
                    if (obj32 != null)
                    {
                        // InstrumentId is text like ResectionRecordId. An empty string here means
                        // the column held NULL or was empty.
                        info1.InstrumentId = row["InstrumentId"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CrossIncline"))
                {
                    object obj33 = row["CrossIncline"];
                    if ((obj33 != null) && double.TryParse(obj33.ToString(), out double num21))
                    {
                        info1.CrossIncline = num21;
                    }
                }
                if (row.Table.Columns.Contains("LengthIncline"))
                {
                    object obj34 = row["LengthIncline"];
                    if ((obj34 != null) && double.TryParse(obj34.ToString(), out double num22))
                    {
                        info1.LengthIncline = num22;
                    }
                }
                if (row.Table.Columns.Contains("EarthR"))
                {
                    object obj35 = row["EarthR"];
                    if ((obj35 != null) && double.TryParse(obj35.ToString(), out double num23))
                    {
                        info1.EarthR = num23;
                    }
                }
                if (row.Table.Columns.Contains("AtmosphRfrtIndexK"))
                {
                    object obj36 = row["AtmosphRfrtIndexK"];
                    if ((obj36 != null) && double.TryParse(obj36.ToString(), out double num24))
                    {
                        info1.AtmosphRfrtIndexK = num24;
                    }
                }
                // At this point every present and readable column has been applied. Members whose
                // columns were missing, NULL or unparseable keep the CycInfo constructor's values.
                return info1;
            }
            catch
            {
                // Null is returned for any exception, with no detail kept. Logging the exception
                // would need to happen here.
                return null;
            }
        }

        public static I Clone<I>(this PlatformInfo model) where I: PlatformInfo, new()
        {
            // The credentials and addresses are copied by assignment. The new object carries the
            // same PassWord and UserName as the source.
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
        /// Reads one row into a new PlatformInfo with the same rules as ToCycInfo. Missing columns
        /// are skipped, a NULL text column becomes an empty string, and NULL or bad numbers keep
        /// their defaults. Any exception returns null.
        /// </summary>
        public static PlatformInfo ToPlatformInfo(this DataRow row)
        {
            try
            {
                PlatformInfo info1 = new PlatformInfo();
                if (row.Table.Columns.Contains("ID"))
                {
                    // A database NULL is DBNull.Value, which passes the null test. The parse then
                    // fails and ID keeps its default.
                    object obj2 = row["ID"];
                    if ((obj2 != null) && long.TryParse(obj2.ToString(), out long num))
                    {
                        info1.ID = num;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadOriginalData"))
                {
                    object obj3 = row["IsUpLoadOriginalData"];
                    // The flag is always assigned once the column exists. Anything other than
                    // "True" or "False" in any case, or exactly "1", gives false.
                    if (obj3 != null)
                    {
                        if (!bool.TryParse(obj3.ToString(), out bool flag))
                        {
                            flag = obj3.ToString() == "1";
                        }
                        info1.IsUpLoadOriginalData = flag;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadResltData"))
                {
                    object obj4 = row["IsUpLoadResltData"];
                    if (obj4 != null)
                    {
                        if (!bool.TryParse(obj4.ToString(), out bool flag2))
                        {
                            flag2 = obj4.ToString() == "1";
                        }
                        info1.IsUpLoadResltData = flag2;
                    }
                }
                if (row.Table.Columns.Contains("IsUpLoadAccordingToTeam"))
                {
                    object obj5 = row["IsUpLoadAccordingToTeam"];
                    if (obj5 != null)
                    {
                        if (!bool.TryParse(obj5.ToString(), out bool flag3))
                        {
                            flag3 = obj5.ToString() == "1";
                        }
                        info1.IsUpLoadAccordingToTeam = flag3;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    object obj6 = row["TeamId"];
                    // TeamId parses as long. A decimal or floating column value such as "5.0"
                    // fails and leaves the default.
                    if ((obj6 != null) && long.TryParse(obj6.ToString(), out long num2))
                    {
                        info1.TeamId = num2;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    object obj7 = row["TeamName"];
                    if (obj7 != null)
                    {
                        info1.TeamName = row["TeamName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PlatFormDisplayName"))
                {
                    object obj8 = row["PlatFormDisplayName"];
                    if (obj8 != null)
                    {
                        info1.PlatFormDisplayName = row["PlatFormDisplayName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PlatformName"))
                {
                    object obj9 = row["PlatformName"];
                    if (obj9 != null)
                    {
                        info1.PlatformName = row["PlatformName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Ip"))
                {
                    object obj10 = row["Ip"];
                    if (obj10 != null)
                    {
                        info1.Ip = row["Ip"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Port"))
                {
                    object obj11 = row["Port"];
                    // Port is parsed as int with no range check. 0, negative numbers or values
                    // above 65535 are stored as read.
                    if ((obj11 != null) && int.TryParse(obj11.ToString(), out int num3))
                    {
                        info1.Port = num3;
                    }
                }
                if (row.Table.Columns.Contains("UserName"))
                {
                    object obj12 = row["UserName"];
                    if (obj12 != null)
                    {
                        info1.UserName = row["UserName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object obj13 = row["PassWord"];
                    if (obj13 != null)
                    {
                        // A NULL password column yields an empty string, not null. Code that
                        // checks for a missing password by testing for null will not see it.
                        info1.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object obj14 = row["UserData"];
                    if (obj14 != null)
                    {
                        info1.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj15 = row["TaskId"];
                    if ((obj15 != null) && long.TryParse(obj15.ToString(), out long num4))
                    {
                        info1.TaskId = num4;
                    }
                }
                if (row.Table.Columns.Contains("Url"))
                {
                    object obj16 = row["Url"];
                    if (obj16 != null)
                    {
                        info1.Url = row["Url"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CycDataUrl"))
                {
                    object obj17 = row["CycDataUrl"];
                    if (obj17 != null)
                    {
                        info1.CycDataUrl = row["CycDataUrl"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("OrglDFormat"))
                {
                    object obj18 = row["OrglDFormat"];
                    if (obj18 != null)
                    {
                        info1.OrglDFormat = row["OrglDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("ResultDFormat"))
                {
                    object obj19 = row["ResultDFormat"];
                    if (obj19 != null)
                    {
                        info1.ResultDFormat = row["ResultDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Description"))
                {
                    object obj20 = row["Description"];
                    if (obj20 != null)
                    {
                        info1.Description = row["Description"].ToString();
                    }
                }
                // Members whose columns were absent keep the PlatformInfo constructor's values.
                return info1;
            }
            catch
            {
                // Every failure, including a null row, collapses to null here.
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
        /// Reads one row into a new AutoReportRegist under the same per-column rules as the other
        /// readers. Returns null on any exception.
        /// </summary>
        public static AutoReportRegist ToAutoReportRegist(this DataRow row)
        {
            try
            {
                AutoReportRegist regist1 = new AutoReportRegist();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj2 = row["ID"];
                    if ((obj2 != null) && long.TryParse(obj2.ToString(), out long num))
                    {
                        regist1.ID = num;
                    }
                }
                if (row.Table.Columns.Contains("SettingName"))
                {
                    object obj3 = row["SettingName"];
                    if (obj3 != null)
                    {
                        regist1.SettingName = row["SettingName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SettingId"))
                {
                    object obj4 = row["SettingId"];
                    // SettingId parses as long. A NULL or non-integer text such as "3.0" leaves
                    // the default.
                    if ((obj4 != null) && long.TryParse(obj4.ToString(), out long num2))
                    {
                        regist1.SettingId = num2;
                    }
                }
                if (row.Table.Columns.Contains("ReportName"))
                {
                    object obj5 = row["ReportName"];
                    if (obj5 != null)
                    {
                        regist1.ReportName = row["ReportName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj6 = row["TaskId"];
                    if ((obj6 != null) && long.TryParse(obj6.ToString(), out long num3))
                    {
                        regist1.TaskId = num3;
                    }
                }
                if (row.Table.Columns.Contains("RemoveDBNullRow"))
                {
                    object obj7 = row["RemoveDBNullRow"];
                    // Like every flag reader here, the flag is set to false when the value is
                    // neither a bool literal nor exactly "1". It does not keep its previous value.
                    if (obj7 != null)
                    {
                        if (!bool.TryParse(obj7.ToString(), out bool flag))
                        {
                            flag = obj7.ToString() == "1";
                        }
                        regist1.RemoveDBNullRow = flag;
                    }
                }
                if (row.Table.Columns.Contains("CycRange"))
                {
                    object obj8 = row["CycRange"];
                    // CycRange is stored as parsed, with no bounds. Zero or negative values pass
                    // through.
                    if ((obj8 != null) && int.TryParse(obj8.ToString(), out int num4))
                    {
                        regist1.CycRange = num4;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    object obj9 = row["TeamId"];
                    if ((obj9 != null) && long.TryParse(obj9.ToString(), out long num5))
                    {
                        regist1.TeamId = num5;
                    }
                }
                if (row.Table.Columns.Contains("IsOutPutChart"))
                {
                    object obj10 = row["IsOutPutChart"];
                    if (obj10 != null)
                    {
                        if (!bool.TryParse(obj10.ToString(), out bool flag2))
                        {
                            flag2 = obj10.ToString() == "1";
                        }
                        regist1.IsOutPutChart = flag2;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object obj11 = row["UserData"];
                    if (obj11 != null)
                    {
                        regist1.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsUsePointNameReplace"))
                {
                    object obj12 = row["IsUsePointNameReplace"];
                    if (obj12 != null)
                    {
                        if (!bool.TryParse(obj12.ToString(), out bool flag3))
                        {
                            flag3 = obj12.ToString() == "1";
                        }
                        regist1.IsUsePointNameReplace = flag3;
                    }
                }
                if (row.Table.Columns.Contains("IsUseOutputFilter"))
                {
                    object obj13 = row["IsUseOutputFilter"];
                    if (obj13 != null)
                    {
                        if (!bool.TryParse(obj13.ToString(), out bool flag4))
                        {
                            flag4 = obj13.ToString() == "1";
                        }
                        regist1.IsUseOutputFilter = flag4;
                    }
                }
                if (row.Table.Columns.Contains("FilterLevel"))
                {
                    object obj14 = row["FilterLevel"];
                    if ((obj14 != null) && int.TryParse(obj14.ToString(), out int num6))
                    {
                        // The unchecked cast lets any integer become an AlarmLeval, including
                        // values with no named member.
                        regist1.FilterLevel = (AlarmLeval) num6;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    object obj15 = row["TeamName"];
                    if (obj15 != null)
                    {
                        regist1.TeamName = row["TeamName"].ToString();
                    }
                }
                // Columns that were missing leave their members at the AutoReportRegist
                // constructor's values.
                return regist1;
            }
            catch
            {
                // Null is the only failure signal. Callers must test for it before use.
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
        /// Reads one row into a new SMSModuleParam with the same rules as the other readers. Absent
        /// columns are skipped, NULL text becomes an empty string, and NULL or bad numbers keep
        /// defaults. Returns null on any exception.
        /// </summary>
        public static SMSModuleParam ToSMSModuleParam(this DataRow row)
        {
            try
            {
                SMSModuleParam param1 = new SMSModuleParam();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj2 = row["ID"];
                    if ((obj2 != null) && long.TryParse(obj2.ToString(), out long num))
                    {
                        param1.ID = num;
                    }
                }
                if (row.Table.Columns.Contains("ComSmsHardwareType"))
                {
                    object obj3 = row["ComSmsHardwareType"];
                    if (obj3 != null)
                    {
                        // ComSmsHardwareType is read as text, not as an enum. Whatever string the
                        // column holds is stored unchanged.
                        param1.ComSmsHardwareType = row["ComSmsHardwareType"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SendSMSMethod"))
                {
                    object obj4 = row["SendSMSMethod"];
                    if ((obj4 != null) && int.TryParse(obj4.ToString(), out int num2))
                    {
                        param1.SendSMSMethod = (SendSMSMethod) num2;
                    }
                }
                if (row.Table.Columns.Contains("COM"))
                {
                    object obj5 = row["COM"];
                    if (obj5 != null)
                    {
                        // COM is kept as text. A NULL column gives an empty port name, which
                        // differs from a null one.
                        param1.COM = row["COM"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Connect_METHOD"))
                {
                    object obj6 = row["Connect_METHOD"];
                    if ((obj6 != null) && int.TryParse(obj6.ToString(), out int num3))
                    {
                        param1.Connect_METHOD = (ConnectMethod) num3;
                    }
                }
                if (row.Table.Columns.Contains("BaudRate"))
                {
                    object obj7 = row["BaudRate"];
                    if ((obj7 != null) && int.TryParse(obj7.ToString(), out int num4))
                    {
                        // BaudRate and DataBits are not range-checked. Any int, including 0, is
                        // stored.
                        param1.BaudRate = num4;
                    }
                }
                if (row.Table.Columns.Contains("DataBits"))
                {
                    object obj8 = row["DataBits"];
                    if ((obj8 != null) && int.TryParse(obj8.ToString(), out int num5))
                    {
                        param1.DataBits = num5;
                    }
                }
                if (row.Table.Columns.Contains("StopBits"))
                {
                    object obj9 = row["StopBits"];
                    if ((obj9 != null) && int.TryParse(obj9.ToString(), out int num6))
                    {
                        // System.IO.Ports.StopBits defines None as 0, One as 1, Two as 2 and
                        // OnePointFive as 3. Because the cast is unchecked, a stored 4 still
                        // becomes a StopBits value.
                        param1.StopBits = (StopBits) num6;
                    }
                }
                if (row.Table.Columns.Contains("Parity"))
                {
                    object obj10 = row["Parity"];
                    if ((obj10 != null) && int.TryParse(obj10.ToString(), out int num7))
                    {
                        // System.IO.Ports.Parity defines None as 0, Odd as 1, Even as 2, Mark as 3
                        // and Space as 4. Other integers pass through the cast unchanged.
                        param1.Parity = (Parity) num7;
                    }
                }
                if (row.Table.Columns.Contains("Platform"))
                {
                    object obj11 = row["Platform"];
                    if (obj11 != null)
                    {
                        param1.Platform = row["Platform"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Uid"))
                {
                    object obj12 = row["Uid"];
                    if (obj12 != null)
                    {
                        param1.Uid = row["Uid"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object obj13 = row["PassWord"];
                    if (obj13 != null)
                    {
                        param1.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object obj14 = row["Name"];
                    if (obj14 != null)
                    {
                        param1.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Parmeters"))
                {
                    object obj15 = row["Parmeters"];
                    if (obj15 != null)
                    {
                        // Parmeters is copied as raw text. Its format is not checked here.
                        param1.Parmeters = row["Parmeters"].ToString();
                    }
                }
                // Members whose columns were absent keep the SMSModuleParam constructor's values.
                return param1;
            }
            catch
            {
                // Any exception, including from a null row, returns null instead of a partly
                // filled object.
                return null;
            }
        }
    }
}
