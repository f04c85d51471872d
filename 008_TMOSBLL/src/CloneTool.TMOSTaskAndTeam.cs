/*
 * Turns database rows into TMOSTask and Team objects, and copies Team and TaskInstrument objects
 * into new instances of a type the caller chooses. Both row readers follow one pattern. For each
 * known column that the row's table has, the stored object is turned into text, parsed to the
 * property's type, and written to the new object. Number and text columns are written only when
 * parsing succeeds, while yes/no columns are always written. Any exception inside a reader makes
 * it return null instead of a partly built object. No method keeps state between calls, so they
 * can be called in any order.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{

    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a TMOSTask from one row, reading each setting only when the row's table has that
        /// column. A missing column or unparsable value leaves the property at whatever the
        /// TMOSTask constructor sets, so the same method works on partial selects. Column names
        /// must match exactly as written here.
        /// </summary>
        public static TMOSTask ToTMOSTask(this System.Data.DataRow row)
        {
            // Any exception while reading returns null instead of a partly filled task, so callers
            // must check for null. This includes a null row or a row with no table.
            try
            {
                // The object starts with constructor values, and every block below only overwrites
                // them. None of the blocks ever resets a value. A row whose table has only an ID
                // column therefore yields a task with that ID and every other setting as the
                // constructor left it.
                var task = new TMOSTask();
                // Numeric columns are turned into text and parsed back rather than cast. The
                // database type can then be any integer, decimal or string type. For example, a
                // stored 42 or "42" gives ID 42, but "42.0" fails long parsing and leaves ID
                // unchanged.
                if (row.Table.Columns.Contains("ID"))
                {
                    // The indexer returns the stored object for the row, for example a boxed 42
                    // for a long column. For a row in the Deleted state this indexer throws, and
                    // the catch at the end turns that into a null result.
                    var idValue = row["ID"];
                    // long.TryParse allows surrounding spaces, a sign and leading zeros, so " 42 "
                    // gives 42, "-1" gives -1 and "0042" gives 42. A value above
                    // 9223372036854775807 fails and ID is not touched.
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        // ID is written only after a successful parse. A bad value is therefore
                        // not turned into zero here, and the constructor's value stays.
                        task.ID = id;
                    }
                }
                // The text blocks need no parsing. Unlike the numeric blocks, they write every
                // value that passes the null check, including an empty string.
                if (row.Table.Columns.Contains("TaskName"))
                {
                    // A database null comes back as DBNull, which is not null, so it passes this
                    // check. It then becomes an empty string in the text fields. In the parsed
                    // fields TryParse fails on it and the property keeps its default.
                    var taskNameValue = row["TaskName"];
                    if (taskNameValue != null)
                    {
                        // The value is fetched from the row a second time and turned into text. A
                        // numeric column holding 7 would give "7", and a string column gives its
                        // text unchanged.
                        task.TaskName = row["TaskName"].ToString();
                    }
                }
                // This and the other double columns keep their previous value whenever the text
                // does not parse as a number.
                if (row.Table.Columns.Contains("CoordAppIterateStepLen"))
                {
                    // For a double column, the stored number is formatted with the current culture
                    // and then parsed with the same culture, so the separators agree. Only text
                    // columns written under another culture risk a mismatch.
                    var coordAppIterateStepLenValue = row["CoordAppIterateStepLen"];
                    // double.TryParse uses the current culture's number format. The decimal
                    // separator stored in the text must therefore match the culture the process
                    // runs under.
                    if (coordAppIterateStepLenValue != null && double.TryParse(coordAppIterateStepLenValue.ToString(), out double coordAppIterateStepLen))
                    {
                        // For example, a stored 0.25 gives 0.25. The default parse style also
                        // accepts group separators, so "1,000" under a culture that uses a comma
                        // for groups gives 1000.
                        task.CoordAppIterateStepLen = coordAppIterateStepLen;
                    }
                }
                // MeasureMethod is read as an int before the enum cast. A stored "2.0" or a
                // member's name fails the parse, and the property keeps its default.
                if (row.Table.Columns.Contains("MeasureMethod"))
                {
                    var measureMethodValue = row["MeasureMethod"];
                    // The parse runs first, so only text that int.TryParse accepts ever reaches
                    // the cast below.
                    if (measureMethodValue != null && int.TryParse(measureMethodValue.ToString(), out int measureMethod))
                    {
                        // The parsed integer is cast directly to the enum. The stored number must
                        // equal the enum member's numeric value, and any integer is accepted by
                        // the cast.
                        task.MeasureMethod = (TsControlor.Model.MsMethod)measureMethod;
                    }
                }
                // Only a number is accepted. Text holding a TaskType member's name fails
                // int.TryParse, so TaskType keeps its default and is never matched by name.
                if (row.Table.Columns.Contains("TaskType"))  
                {
                    var taskTypeValue = row["TaskType"];
                    if (taskTypeValue != null && int.TryParse(taskTypeValue.ToString(), out int taskType))
                    {
                        // For example, a stored 3 sets TaskType to the member whose value is 3. If
                        // no member has that value, TaskType is set to an unnamed value 3.
                        task.TaskType = (TaskType)taskType;
                    }
                }
                // Yes/no columns are read in two steps. First bool.TryParse accepts "True"/"False"
                // in any letter case. If that fails, only the exact text "1" counts as true. So
                // "0", an empty string from a database null, "yes" or " 1" all give false.
                if (row.Table.Columns.Contains("VariationSetSection") ) 
                {
                    // In every yes/no block, the column's presence alone decides whether the
                    // property is written. An absent column leaves the constructor value in place.
                    var variationSetSectionValue = row["VariationSetSection"];
                    if (variationSetSectionValue != null )
                    {
                        // Unlike the numeric columns, an unparsable yes/no value does not leave
                        // the property alone. It always assigns false once the column exists. The
                        // order matters: the "1" test runs only after TryParse fails, because
                        // TryParse sets its out value to false on failure.
                        if (!bool.TryParse(variationSetSectionValue.ToString(), out bool variationSetSection))
                        {
                            // For example, TryParse fails on "1" and this comparison then gives
                            // true. On "2" or "-1" it gives false, so among numeric texts only 1
                            // counts as true.
                            variationSetSection = variationSetSectionValue.ToString() == "1";
                        }
                        // This line is reached on both the true path and the false path, including
                        // for a database null.
                        task.VariationSetSection = variationSetSection;
                    }
                }
                // A boolean database column gives "True" or "False" through ToString, which
                // bool.TryParse reads directly. An integer column holding 1 goes through the "1"
                // comparison instead.
                if (row.Table.Columns.Contains("CoordinateSetSection")) 
                {
                    var coordinateSetSectionValue = row["CoordinateSetSection"];
                    if (coordinateSetSectionValue != null )
                    {
                        // bool.TryParse ignores surrounding white space, so " true " is read as
                        // true. " 1" is not read as true, because the fallback compares the text
                        // exactly.
                        if(!bool.TryParse( coordinateSetSectionValue.ToString(),out bool coordinateSetSection))
                        {
                            // A decimal column holding 1.0 gives text such as "1.0". That is
                            // neither a bool text nor "1", so CoordinateSetSection becomes false.
                            coordinateSetSection = coordinateSetSectionValue.ToString() == "1";
                        }
                        task.CoordinateSetSection = coordinateSetSection;
                    }
                }
                // For example, a stored "False" gives false directly through TryParse, and the
                // fallback comparison is skipped.
                if (row.Table.Columns.Contains("AutoUpLoadToPlatform")) 
                {
                    var autoUpLoadToPlatformValue = row["AutoUpLoadToPlatform"];
                    if (autoUpLoadToPlatformValue != null)
                    {
                        if (!bool.TryParse(autoUpLoadToPlatformValue.ToString(), out bool autoUpLoadToPlatform))
                        {
                            autoUpLoadToPlatform = autoUpLoadToPlatformValue.ToString() == "1";
                        }
                        task.AutoUpLoadToPlatform = autoUpLoadToPlatform;
                    }
                }
                // The path is stored exactly as its text. Nothing here checks that the directory
                // exists or changes its separators.
                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var baseDirValue = row["BaseDir"];
                    if (baseDirValue != null)
                    {
                        // A database null gives an empty BaseDir here rather than keeping the
                        // constructor value, which is what a failed numeric parse would do.
                        task.BaseDir = row["BaseDir"].ToString();
                    }
                }
                // Whatever the column's type, the value is kept only as its text form.
                if (row.Table.Columns.Contains("DateTaskName"))
                {
                    var dateTaskNameValue = row["DateTaskName"];
                    if (dateTaskNameValue != null)
                    {
                        // For example, a DateTaskName that is null in the database becomes ""
                        // here, not null.
                        task.DateTaskName = row["DateTaskName"].ToString();
                    }
                }
                // DefaultTeam is copied as text. Nothing here links it to TeamId or ReportTeam,
                // which are read on their own below.
                if (row.Table.Columns.Contains("DefaultTeam"))
                {
                    var defaultTeamValue = row["DefaultTeam"];
                    if (defaultTeamValue != null)
                    {
                        task.DefaultTeam = row["DefaultTeam"].ToString();
                    }
                }
                // TeamId is parsed as long like ID. A non-numeric value leaves it at its default
                // rather than failing the whole row.
                if (row.Table.Columns.Contains("TeamId"))
                {
                    // TeamId goes through the same long parsing as ID, so " 5 " gives 5 and "5.0"
                    // leaves the default.
                    var teamIdValue = row["TeamId"];
                    if (teamIdValue != null && long.TryParse(teamIdValue.ToString(), out long teamId))
                    {
                        task.TeamId = teamId;
                    }
                }
                // ReportTeam is copied as text, separately from DefaultTeam, so the two can
                // differ.
                if (row.Table.Columns.Contains("ReportTeam"))
                {
                    var reportTeamValue = row["ReportTeam"];
                    if (reportTeamValue != null)
                    {
                        task.ReportTeam  = row["ReportTeam"].ToString();
                    }
                }
               // The blocks are independent. None of them reads a property set by another block,
               // so they can be reordered without changing the result.
               if (row.Table.Columns.Contains("AllowQuasiSteadySdDiff"))
                {
                    var allowQuasiSteadySdDiffValue = row["AllowQuasiSteadySdDiff"];
                    // For example, a stored 0.003 gives 0.003. A negative value such as -0.5
                    // parses and is stored as well, because no range is checked.
                    if (allowQuasiSteadySdDiffValue != null && double.TryParse(allowQuasiSteadySdDiffValue.ToString(), out double allowQuasiSteadySdDiff))
                    {
                        task.AllowQuasiSteadySdDiff = allowQuasiSteadySdDiff;
                    }
                }
                // For example, a bit column holding true gives "True", which sets
                // IsUseCoordinateBase to true through the first parse.
                if (row.Table.Columns.Contains("IsUseCoordinateBase")) 
                {
                    var isUseCoordinateBaseValue = row["IsUseCoordinateBase"];
                    if (isUseCoordinateBaseValue != null )
                    {
                        if (!bool.TryParse(isUseCoordinateBaseValue.ToString(), out bool isUseCoordinateBase))
                        {
                            isUseCoordinateBase = isUseCoordinateBaseValue.ToString() == "1";
                        } 
                        task.IsUseCoordinateBase = isUseCoordinateBase;
                    }
                }
                // For example, "false" gives false through TryParse. "0" fails TryParse and the
                // fallback also gives false, so both texts end in the same value.
                if (row.Table.Columns.Contains("IsOnlyAdjustHor")) 
                {
                    var isOnlyAdjustHorValue = row["IsOnlyAdjustHor"];
                    if (isOnlyAdjustHorValue != null )
                    {
                        if(!bool.TryParse(isOnlyAdjustHorValue.ToString(), out bool isOnlyAdjustHor))
                        {
                            isOnlyAdjustHor = isOnlyAdjustHorValue.ToString() == "1";
                        }
                        task.IsOnlyAdjustHor = isOnlyAdjustHor;
                    }
                }
                // A short form such as "T" is neither a bool text nor "1", so it gives false.
                if (row.Table.Columns.Contains("IsUseInterationSolveMatrix")) 
                {
                    var isUseInterationSolveMatrixValue = row["IsUseInterationSolveMatrix"];
                    if (isUseInterationSolveMatrixValue != null )
                    {
                        if(!bool.TryParse(isUseInterationSolveMatrixValue.ToString(), out bool isUseInterationSolveMatrix))
                        {
                            isUseInterationSolveMatrix = isUseInterationSolveMatrixValue.ToString() == "1";
                        }
                        task.IsUseInterationSolveMatrix = isUseInterationSolveMatrix;
                    }
                }
                // IsUseUniqueHdObs is read on its own. How it combines with the other flags is not
                // decided in this method.
                if (row.Table.Columns.Contains("IsUseUniqueHdObs")) 
                {
                    var isUseUniqueHdObsValue = row["IsUseUniqueHdObs"];
                    if (isUseUniqueHdObsValue != null )
                    {
                        if(!bool.TryParse(isUseUniqueHdObsValue.ToString(), out bool isUseUniqueHdObs))
                        {
                            isUseUniqueHdObs = isUseUniqueHdObsValue.ToString() == "1";
                        }
                        task.IsUseUniqueHdObs = isUseUniqueHdObs;
                    }
                }
                // StationId and StationName are read separately. Nothing here checks that they
                // refer to the same station.
                if (row.Table.Columns.Contains("StationId"))
                {
                    // For example, a StationId of "0012" parses to 12, because long.TryParse
                    // accepts leading zeros.
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                    {
                        task.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    // StationName is taken as text. If the column is null in the database, the
                    // result is an empty string.
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                    {
                        task.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("REMARK"))
                {
                    // REMARK text is copied whole. It is not trimmed, so any spaces or line breaks
                    // it holds stay in place.
                    var remarkValue = row["REMARK"];
                    if (remarkValue != null)
                    {
                        task.REMARK = row["REMARK"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AutoRun")) 
                {
                    // For example, a stored 1 in an integer column gives the text "1", which fails
                    // TryParse and then sets AutoRun to true.
                    var autoRunValue = row["AutoRun"];
                    if (autoRunValue != null)
                    {
                        if (!bool.TryParse(autoRunValue.ToString(), out bool autoRun))
                        {
                            autoRun = autoRunValue.ToString() == "1";
                        }
                        task.AutoRun = autoRun;
                    }
                }
                if(row.Table.Columns.Contains("AutoDeleteUseLessCyc")) 
                {
                    // For example, a stored 0 gives "0", which fails TryParse and then gives false
                    // through the fallback.
                    var autoDeleteUseLessCycValue = row["AutoDeleteUseLessCyc"];
                    if (autoDeleteUseLessCycValue != null)
                    {
                        if (!bool.TryParse(autoDeleteUseLessCycValue.ToString(), out bool autoDeleteUseLessCyc))
                        {
                            autoDeleteUseLessCyc = autoDeleteUseLessCycValue.ToString() == "1";
                        }
                        task.AutoDeleteUseLessCyc = autoDeleteUseLessCyc;
                    }
                }
                if (row.Table.Columns.Contains("SettingName"))
                {
                    // SettingName is copied as text. Nothing here looks up a setting by this name.
                    var settingNameValue = row["SettingName"];
                    if (settingNameValue != null)
                    {
                        task.SettingName = row["SettingName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("DelCpCountNoEnoughtCyc"))
                {
                    // DelCpCountNoEnoughtCyc is read with the same two-step yes/no rule as the
                    // flags above.
                    var delCpCountNoEnoughtCycValue = row["DelCpCountNoEnoughtCyc"];
                    if (delCpCountNoEnoughtCycValue != null)
                    {
                        if (!bool.TryParse(delCpCountNoEnoughtCycValue.ToString(), out bool delCpCountNoEnoughtCyc))
                        {
                            delCpCountNoEnoughtCyc = delCpCountNoEnoughtCycValue.ToString() == "1";
                        }
                        task.DelCpCountNoEnoughtCyc = delCpCountNoEnoughtCyc;
                    }
                }
                // CpCountLimit is read as an int without any range check, so zero or negative
                // values pass through unchanged.
                if (row.Table.Columns.Contains("CpCountLimit"))
                {
                    // For example, 3000000000 is beyond int's range of up to 2147483647. It fails
                    // the parse, and CpCountLimit keeps its default.
                    var cpCountLimitValue = row["CpCountLimit"];
                    if (cpCountLimitValue != null && int.TryParse(cpCountLimitValue.ToString(), out int cpCountLimit))
                    {
                        task.CpCountLimit = cpCountLimit;
                    }
                }
                if (row.Table.Columns.Contains("SuppleDataCycSearchRange"))
                {
                    // For example, "10" gives 10. The number is stored as it is, without any unit
                    // conversion or bounds.
                    var suppleDataCycSearchRangeValue = row["SuppleDataCycSearchRange"];
                    if (suppleDataCycSearchRangeValue != null && int.TryParse(suppleDataCycSearchRangeValue.ToString(), out int suppleDataCycSearchRange))
                    {
                        task.SuppleDataCycSearchRange = suppleDataCycSearchRange;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSuppleData"))
                {
                    // IsAutoSuppleData is read independently of SuppleDataCycSearchRange. Either
                    // one can be present without the other.
                    var isAutoSuppleDataValue = row["IsAutoSuppleData"];
                    if (isAutoSuppleDataValue != null)
                    {
                        if (!bool.TryParse(isAutoSuppleDataValue.ToString(), out bool isAutoSuppleData))
                        {
                            isAutoSuppleData = isAutoSuppleDataValue.ToString() == "1";
                        }
                        task.IsAutoSuppleData = isAutoSuppleData;
                    }
                }
                if (row.Table.Columns.Contains("IsOnlyCalEnoughStCyc"))
                {
                    // For example, the text "TRUE" in capitals is accepted by bool.TryParse and
                    // sets the flag to true.
                    var isOnlyCalEnoughStCycValue = row["IsOnlyCalEnoughStCyc"];
                    if (isOnlyCalEnoughStCycValue != null)
                    {
                        if (!bool.TryParse(isOnlyCalEnoughStCycValue.ToString(), out bool isOnlyCalEnoughStCyc))
                        {
                            isOnlyCalEnoughStCyc = isOnlyCalEnoughStCycValue.ToString() == "1";
                        }
                        task.IsOnlyCalEnoughStCyc = isOnlyCalEnoughStCyc;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoUpdateSp"))
                {
                    // IsAutoUpdateSp and IsAutoUpdateCp come from two separate columns. Each is
                    // written only if its own column exists.
                    var isAutoUpdateSpValue = row["IsAutoUpdateSp"];
                    if (isAutoUpdateSpValue != null)
                    {
                        if (!bool.TryParse(isAutoUpdateSpValue.ToString(), out bool isAutoUpdateSp))
                        {
                            isAutoUpdateSp = isAutoUpdateSpValue.ToString() == "1";
                        }
                        task.IsAutoUpdateSp = isAutoUpdateSp;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoUpdateCp"))
                {
                    var isAutoUpdateCpValue = row["IsAutoUpdateCp"];
                    if (isAutoUpdateCpValue != null)
                    {
                        if (!bool.TryParse(isAutoUpdateCpValue.ToString(), out bool isAutoUpdateCp))
                        {
                            isAutoUpdateCp = isAutoUpdateCpValue.ToString() == "1";
                        }
                        task.IsAutoUpdateCp = isAutoUpdateCp;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSetBaseCyc"))
                {
                    // For example, an empty text column gives "", which fails both tests and sets
                    // IsAutoSetBaseCyc to false.
                    var isAutoSetBaseCycValue = row["IsAutoSetBaseCyc"];
                    if (isAutoSetBaseCycValue != null)
                    {
                        if (!bool.TryParse(isAutoSetBaseCycValue.ToString(), out bool isAutoSetBaseCyc))
                        {
                            isAutoSetBaseCyc = isAutoSetBaseCycValue.ToString() == "1";
                        }
                        task.IsAutoSetBaseCyc = isAutoSetBaseCyc;
                    }
                }
                if (row.Table.Columns.Contains("IsPauseIfReflectlessOrTape"))
                {
                    // For example, "1" sets IsPauseIfReflectlessOrTape to true through the
                    // fallback, after bool.TryParse has rejected it.
                    var isPauseIfReflectlessOrTapeValue = row["IsPauseIfReflectlessOrTape"];
                    if (isPauseIfReflectlessOrTapeValue != null)
                    {
                        if (!bool.TryParse(isPauseIfReflectlessOrTapeValue.ToString(), out bool isPauseIfReflectlessOrTape))
                        {
                            isPauseIfReflectlessOrTape = isPauseIfReflectlessOrTapeValue.ToString() == "1";
                        }
                        task.IsPauseIfReflectlessOrTape = isPauseIfReflectlessOrTape;
                    }
                }
                if (row.Table.Columns.Contains("UseRemoteControl")) 
                {
                    // A table that lacks this column leaves UseRemoteControl at the constructor
                    // value. A table that has it always sets it to true or false.
                    var useRemoteControlValue = row["UseRemoteControl"];
                    if (useRemoteControlValue != null)
                    {
                        if (!bool.TryParse(useRemoteControlValue.ToString(), out bool useRemoteControl))
                        {
                            useRemoteControl = useRemoteControlValue.ToString() == "1";
                        }
                        task.UseRemoteControl = useRemoteControl;
                    }
                }
                if (row.Table.Columns.Contains("IsDVdToAvgdVdLimitUseFixValue")) 
                {
                    // This flag and DVdToAvgdVdLimit further down are read separately. This method
                    // never reconciles the two.
                    var isDVdToAvgdVdLimitUseFixValueValue = row["IsDVdToAvgdVdLimitUseFixValue"];
                    if (isDVdToAvgdVdLimitUseFixValueValue != null )
                    {
                        if (!bool.TryParse(isDVdToAvgdVdLimitUseFixValueValue.ToString(), out bool isDVdToAvgdVdLimitUseFixValue))
                        {
                            isDVdToAvgdVdLimitUseFixValue = isDVdToAvgdVdLimitUseFixValueValue.ToString() == "1";
                        }
                        task.IsDVdToAvgdVdLimitUseFixValue = isDVdToAvgdVdLimitUseFixValue;
                    }
                }
                if (row.Table.Columns.Contains("IsUseUpLoadFilter")) 
                {
                    // For example, a bit column holding false gives "False", which sets
                    // IsUseUpLoadFilter to false.
                    var isUseUpLoadFilterValue = row["IsUseUpLoadFilter"];
                    if (isUseUpLoadFilterValue != null)
                    {
                        if (!bool.TryParse(isUseUpLoadFilterValue.ToString(), out bool isUseUpLoadFilter))
                        {
                            isUseUpLoadFilter = isUseUpLoadFilterValue.ToString() == "1";
                        }
                        task.IsUseUpLoadFilter = isUseUpLoadFilter;
                    }
                }
                // The integer is cast to AlarmLeval, so the stored number must use that enum's
                // numeric values.
                if (row.Table.Columns.Contains("FilterLeval"))
                {
                    var filterLevalValue = row["FilterLeval"];
                    if (filterLevalValue != null && int.TryParse(filterLevalValue.ToString(), out int filterLeval))
                    {
                        // For example, a stored 2 sets FilterLeval to the AlarmLeval value 2. The
                        // parse runs before the cast, so "2.0" leaves the default.
                        task.FilterLeval = (AlarmLeval)filterLeval;
                    }
                }
                if (row.Table.Columns.Contains("UniteMsStCount"))
                {
                    // For example, "4" gives 4. The value is stored as read and is not checked
                    // against StCount or any other count.
                    var uniteMsStCountValue = row["UniteMsStCount"];
                    if (uniteMsStCountValue != null && int.TryParse(uniteMsStCountValue.ToString(), out int uniteMsStCount))
                    {
                        task.UniteMsStCount = uniteMsStCount;
                    }
                }
                // The stored integer is cast to CancelUpdLoadCondition without checking that a
                // member with that value exists.
                if (row.Table.Columns.Contains("CancelUpdLoadCondition"))
                {
                    var cancelUpdLoadConditionValue = row["CancelUpdLoadCondition"];
                    if (cancelUpdLoadConditionValue != null && int.TryParse(cancelUpdLoadConditionValue.ToString(), out int cancelUpdLoadCondition))
                    {
                        // For example, a stored -1 parses, because the sign is allowed, and is
                        // cast just like a positive number.
                        task.CancelUpdLoadCondition = (CancelUpdLoadCondition)cancelUpdLoadCondition;
                    }
                }
                // Read as a double and stored as given. Nothing here scales or limits it to a
                // percentage range.
                if (row.Table.Columns.Contains("MaxOverRatePercent"))
                {
                    // For example, a stored 12.5 stays 12.5 and is not turned into 0.125.
                    var maxOverRatePercentValue = row["MaxOverRatePercent"];
                    if (maxOverRatePercentValue != null && double.TryParse(maxOverRatePercentValue.ToString(), out double maxOverRatePercent))
                    {
                        task.MaxOverRatePercent = maxOverRatePercent;
                    }
                }
                if (row.Table.Columns.Contains("CalculationMethod"))
                {
                    var calculationMethodValue = row["CalculationMethod"];
                    if (calculationMethodValue != null && int.TryParse(calculationMethodValue.ToString(), out int calculationMethod))
                    {
                        // CalculationMethod is numeric only. Text holding a member's name fails
                        // int.TryParse, and the constructor value stays.
                        task.CalculationMethod = (CalculationMethod)calculationMethod;
                    }
                }
                if (row.Table.Columns.Contains("AdjustorName"))
                {
                    var adjustorNameValue = row["AdjustorName"];
                    if (adjustorNameValue != null)
                    {
                        // AdjustorName is copied as text. A database null gives "".
                        task.AdjustorName = row["AdjustorName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UniteCalTaskOneCycInterval"))
                {
                    var uniteCalTaskOneCycIntervalValue = row["UniteCalTaskOneCycInterval"];
                    // For example, "60" gives 60. No unit is applied, and zero or negative values
                    // are kept.
                    if (uniteCalTaskOneCycIntervalValue != null && int.TryParse(uniteCalTaskOneCycIntervalValue.ToString(), out int uniteCalTaskOneCycInterval))
                    {
                        task.UniteCalTaskOneCycInterval = uniteCalTaskOneCycInterval;
                    }
                }
                if (row.Table.Columns.Contains("TaskPriority"))
                {
                    var taskPriorityValue = row["TaskPriority"];
                    // For example, "-3" parses to -3, because the sign is allowed, and is stored
                    // without any limit.
                    if (taskPriorityValue != null && int.TryParse(taskPriorityValue.ToString(), out int taskPriority))
                    {
                        task.TaskPriority = taskPriority;
                    }
                }
                if (row.Table.Columns.Contains("MaxCyc"))
                {
                    var maxCycValue = row["MaxCyc"];
                    // MaxCyc and MaxDate below are read independently. Both can be set from the
                    // same row.
                    if (maxCycValue != null && int.TryParse(maxCycValue.ToString(), out int maxCyc))
                    {
                        task.MaxCyc = maxCyc;
                    }
                }
                // DateTime.TryParse uses the current culture's date format. Text written under a
                // different culture may fail and leave MaxDate at its default.
                if (row.Table.Columns.Contains("MaxDate"))
                {
                    var maxDateValue = row["MaxDate"];
                    // For a DateTime column, ToString uses the culture's general format, which has
                    // no fractional seconds. A stored 12:00:00.750 therefore comes back as
                    // 12:00:00.
                    if (maxDateValue != null && System.DateTime.TryParse(maxDateValue.ToString(), out System.DateTime maxDate))
                    {
                        // The parsed text carries no time-zone marker, so the resulting DateTime's
                        // Kind is Unspecified, whatever Kind the stored value had.
                        task.MaxDate = maxDate;
                    }
                }
                if (row.Table.Columns.Contains("StCount"))
                {
                    var stCountValue = row["StCount"];
                    if (stCountValue != null && int.TryParse(stCountValue.ToString(), out int stCount))
                    {
                        // StCount is taken from the column as stored. It is not computed from any
                        // other data here.
                        task.StCount = stCount;
                    }
                }
                if (row.Table.Columns.Contains("PointCount"))
                {
                    var pointCountValue = row["PointCount"];
                    if (pointCountValue != null && int.TryParse(pointCountValue.ToString(), out int pointCount))
                    {
                        // PointCount, like StCount, is copied from the row and not checked against
                        // any list.
                        task.PointCount = pointCount;
                    }
                }
                if (row.Table.Columns.Contains("ReportDir"))
                {
                    var reportDirValue = row["ReportDir"];
                    if (reportDirValue != null)
                    {
                        // ReportDir is stored as text, separately from BaseDir. Nothing here
                        // resolves one relative to the other.
                        task.ReportDir = row["ReportDir"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSendExcelEmail")) 
                {
                    var isAutoSendExcelEmailValue = row["IsAutoSendExcelEmail"];
                    if (isAutoSendExcelEmailValue != null )
                    {
                        // For example, "true" is accepted regardless of letter case, and "1" is
                        // accepted through the fallback. Any other text sets IsAutoSendExcelEmail
                        // to false.
                        if(!bool.TryParse(isAutoSendExcelEmailValue.ToString(),out bool isAutoSendExcelEmail))
                        {
                            isAutoSendExcelEmail = isAutoSendExcelEmailValue.ToString() == "1";
                        }
                        task.IsAutoSendExcelEmail = isAutoSendExcelEmail;
                    }
                }
                if (row.Table.Columns.Contains("IsUseAlarm"))
                {
                    var isUseAlarmValue = row["IsUseAlarm"];
                    if (isUseAlarmValue != null)
                    {
                        // For example, a bit column holding true gives "True", which makes
                        // IsUseAlarm true.
                        if (!bool.TryParse(isUseAlarmValue.ToString(), out bool isUseAlarm))
                        {
                            isUseAlarm = isUseAlarmValue.ToString() == "1";
                        }
                        task.IsUseAlarm = isUseAlarm;
                    }
                }
                if (row.Table.Columns.Contains("IsUseTaskObserve")) 
                {
                    var isUseTaskObserveValue = row["IsUseTaskObserve"];
                    if (isUseTaskObserveValue != null)
                    {
                        // For example, the text "0" fails TryParse and then fails the "1"
                        // comparison, so IsUseTaskObserve becomes false.
                        if(!bool.TryParse(isUseTaskObserveValue.ToString(), out bool isUseTaskObserve))
                        {
                            isUseTaskObserve = isUseTaskObserveValue.ToString() == "1";
                        }
                        task.IsUseTaskObserve = isUseTaskObserve;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoReport"))
                {
                    var isAutoReportValue = row["IsAutoReport"];
                    if (isAutoReportValue != null)
                    {
                        // The IsAutoReport flag follows the same two-step rule. An integer column
                        // holding 1 gives true.
                        if (!bool.TryParse(isAutoReportValue.ToString(), out bool isAutoReport))
                        {
                            isAutoReport = isAutoReportValue.ToString() == "1";
                        }
                        task.IsAutoReport = isAutoReport;
                    }
                }
                // Three enums below come from QuariLor.TraverseNet.Adjust. Their stored
                // integers must match that library's numeric values.
                if (row.Table.Columns.Contains("AssessStblePointMethod"))
                {
                    var assessStblePointMethodValue = row["AssessStblePointMethod"];
                    if (assessStblePointMethodValue != null && int.TryParse(assessStblePointMethodValue.ToString(), out int assessStblePointMethod))
                    {
                        // For example, a stored 1 is cast to the AssessStblePointMethod value 1
                        // without checking that a member has that value.
                        task.AssessStblePointMethod = (QuariLor.TraverseNet.Adjust.AssessStblePointMethod)assessStblePointMethod;
                    }
                }
                if (row.Table.Columns.Contains("IsContinue"))
                {
                    var isContinueValue = row["IsContinue"];
                    if (isContinueValue != null)
                    {
                        // For example, the text "False" gives false through TryParse, and the
                        // fallback is skipped.
                        if (!bool.TryParse(isContinueValue.ToString(), out bool isContinue))
                        {
                            isContinue = isContinueValue.ToString() == "1";
                        }
                        task.IsContinue = isContinue;
                    }
                }
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var chCountValue = row["ChCount"];
                    // For example, "8" gives 8. The number is stored without a range check.
                    if (chCountValue != null && int.TryParse(chCountValue.ToString(), out int chCount))
                    {
                        task.ChCount = chCount;
                    }
                }
                if (row.Table.Columns.Contains("IsMeasureOneCyc")) 
                {
                    var isMeasureOneCycValue = row["IsMeasureOneCyc"];
                    if (isMeasureOneCycValue != null )
                    {
                        if(!bool.TryParse(isMeasureOneCycValue.ToString(), out bool isMeasureOneCyc))
                        {
                            // An integer column holding 1 yields "1", which makes IsMeasureOneCyc
                            // true.
                            isMeasureOneCyc = isMeasureOneCycValue.ToString() == "1";
                        }
                        task.IsMeasureOneCyc = isMeasureOneCyc;
                    }
                }
                if (row.Table.Columns.Contains("IsUseIndenpendProgressRunTask")) 
                {
                    var isUseIndenpendProgressRunTaskValue = row["IsUseIndenpendProgressRunTask"];
                    if (isUseIndenpendProgressRunTaskValue != null )
                    {
                        if(!bool.TryParse(isUseIndenpendProgressRunTaskValue.ToString(), out bool isUseIndenpendProgressRunTask))
                        {
                            // For example, "True" gives true. An empty string from a database null
                            // gives false.
                            isUseIndenpendProgressRunTask = isUseIndenpendProgressRunTaskValue.ToString() == "1";
                        }
                        task.IsUseIndenpendProgressRunTask = isUseIndenpendProgressRunTask;
                    }
                }
                // Cast directly to PrioriAccuracyCulMethod, so the stored number must match that
                // enum's numeric values.
                if (row.Table.Columns.Contains("PrioriAccuracyCulMethod")) 
                {
                    var prioriAccuracyCulMethodValue = row["PrioriAccuracyCulMethod"];
                    if (prioriAccuracyCulMethodValue != null && int.TryParse(prioriAccuracyCulMethodValue.ToString(), out int prioriAccuracyCulMethod))
                    {
                        task.PrioriAccuracyCulMethod = (QuariLor.TraverseNet.Adjust.PrioriAccuracyCulMethod)prioriAccuracyCulMethod;
                    }
                }
                if (row.Table.Columns.Contains("AcceptDisToSp"))
                {
                    // For example, a stored 0.01 gives 0.01. Whether it is used as a fixed value
                    // depends on IsAcceptDisToSpFix, which is read in the next block.
                    var acceptDisToSpValue = row["AcceptDisToSp"];
                    if (acceptDisToSpValue != null && double.TryParse(acceptDisToSpValue.ToString(), out double acceptDisToSp))
                    {
                        task.AcceptDisToSp = acceptDisToSp;
                    }
                }
                if (row.Table.Columns.Contains("IsAcceptDisToSpFix")) 
                {
                    var isAcceptDisToSpFixValue = row["IsAcceptDisToSpFix"];
                    if (isAcceptDisToSpFixValue != null)
                    {
                        if(!bool.TryParse(isAcceptDisToSpFixValue.ToString(), out bool isAcceptDisToSpFix))
                        {
                            isAcceptDisToSpFix = isAcceptDisToSpFixValue.ToString() == "1";
                        }
                        // IsAcceptDisToSpFix is written on either path once its column exists,
                        // even when AcceptDisToSp failed to parse.
                        task.IsAcceptDisToSpFix = isAcceptDisToSpFix;
                    }
                }
                if (row.Table.Columns.Contains("IsUseSpareCpWhileCpNoEnough")) 
                {
                    var isUseSpareCpWhileCpNoEnoughValue = row["IsUseSpareCpWhileCpNoEnough"];
                    if (isUseSpareCpWhileCpNoEnoughValue != null)
                    {
                        if(!bool.TryParse(isUseSpareCpWhileCpNoEnoughValue.ToString(), out bool isUseSpareCpWhileCpNoEnough))
                        {
                            // For example, "yes" in any case is not a bool text, so
                            // IsUseSpareCpWhileCpNoEnough becomes false.
                            isUseSpareCpWhileCpNoEnough = isUseSpareCpWhileCpNoEnoughValue.ToString() == "1";
                        }
                        task.IsUseSpareCpWhileCpNoEnough = isUseSpareCpWhileCpNoEnough;
                    }
                }
                if (row.Table.Columns.Contains("IsUseAppendConstrain")) 
                {
                    var isUseAppendConstrainValue = row["IsUseAppendConstrain"];
                    if (isUseAppendConstrainValue != null)
                    {
                        if(!bool.TryParse(isUseAppendConstrainValue.ToString(), out bool isUseAppendConstrain))
                        {
                            isUseAppendConstrain = isUseAppendConstrainValue.ToString() == "1";
                        }
                        // For example, a bit column holding false gives "False", which sets
                        // IsUseAppendConstrain to false.
                        task.IsUseAppendConstrain = isUseAppendConstrain;
                    }
                }
                if ( row.Table.Columns.Contains("IsAdjObsdataAppCorrValue")) 
                {
                    var isAdjObsdataAppCorrValueValue = row["IsAdjObsdataAppCorrValue"];
                    if (isAdjObsdataAppCorrValueValue != null )
                    {
                        if(!bool.TryParse(isAdjObsdataAppCorrValueValue.ToString(), out bool isAdjObsdataAppCorrValue))
                        {
                            isAdjObsdataAppCorrValue = isAdjObsdataAppCorrValueValue.ToString() == "1";
                        }
                        // The IsAdjObsdataAppCorrValue flag is read with the same two-step rule as
                        // the flags above.
                        task.IsAdjObsdataAppCorrValue = isAdjObsdataAppCorrValue;
                    }
                }
                if (row.Table.Columns.Contains("IsUseCentralCorrection")) 
                {
                    var isUseCentralCorrectionValue = row["IsUseCentralCorrection"];
                    if (isUseCentralCorrectionValue != null )
                    {
                        if(!bool.TryParse(isUseCentralCorrectionValue.ToString(),out bool isUseCentralCorrection))
                        {
                            isUseCentralCorrection = isUseCentralCorrectionValue.ToString() == "1";
                        }
                        // For example, "1" makes IsUseCentralCorrection true through the fallback
                        // comparison.
                        task.IsUseCentralCorrection = isUseCentralCorrection;
                    }
                }
                if(row.Table.Columns.Contains("IsUseOrglDReplacement"))
                {
                    var isUseOrglDReplacementValue = row["IsUseOrglDReplacement"];
                    if(isUseOrglDReplacementValue!=null)
                    {
                        if(!bool.TryParse(isUseOrglDReplacementValue.ToString(), out bool isUseOrglDReplacement))
                        {
                            isUseOrglDReplacement = isUseOrglDReplacementValue.ToString() == "1";
                        }
                        // IsUseOrglDReplacement and IsAlwaysUseOrglDReplacement are read from
                        // separate columns. No combination of the two is rejected here.
                        task.IsUseOrglDReplacement = isUseOrglDReplacement;
                    }
                }
                if(row.Table.Columns.Contains("IsAlwaysUseOrglDReplacement"))
                {
                    var isAlwaysUseOrglDReplacementValue = row["IsAlwaysUseOrglDReplacement"];
                    if(isAlwaysUseOrglDReplacementValue!=null)
                    {
                        if(!bool.TryParse(isAlwaysUseOrglDReplacementValue.ToString(),out bool isAlwaysUseOrglDReplacement))
                        {
                            isAlwaysUseOrglDReplacement = isAlwaysUseOrglDReplacementValue.ToString() == "1";
                        }
                        task.IsAlwaysUseOrglDReplacement = isAlwaysUseOrglDReplacement;
                    }
                }
                // The integer is cast to SelectQsPointMode, so the stored number must match that
                // enum's numeric values.
                if(row.Table.Columns.Contains("SelectQsPointMode"))
                {
                    var selectQsPointModeValue = row["SelectQsPointMode"];
                    if(selectQsPointModeValue!=null&&int.TryParse(selectQsPointModeValue.ToString(),out int selectQsPointMode))
                    {
                        // For example, a stored 0 is cast to the SelectQsPointMode value 0.
                        task.SelectQsPointMode =(SelectQsPointMode)selectQsPointMode;
                    }
                }
                if (row.Table.Columns.Contains("DVdToAvgdVdLimit"))
                {
                    var dVdToAvgdVdLimitValue = row["DVdToAvgdVdLimit"];
                    if (dVdToAvgdVdLimitValue != null && double.TryParse(dVdToAvgdVdLimitValue.ToString(), out double dVdToAvgdVdLimit))
                    {
                        // For example, a stored 2.5 gives 2.5. It is stored whether
                        // IsDVdToAvgdVdLimitUseFixValue was true or false.
                        task.DVdToAvgdVdLimit = dVdToAvgdVdLimit;
                    }
                }
                if (row.Table.Columns.Contains("UseCurvatureReftCorrection")) 
                {
                    var useCurvatureReftCorrectionValue = row["UseCurvatureReftCorrection"];
                    if (useCurvatureReftCorrectionValue != null )
                    {
                        if(!bool.TryParse(useCurvatureReftCorrectionValue.ToString(), out bool useCurvatureReftCorrection))
                        {
                            useCurvatureReftCorrection = useCurvatureReftCorrectionValue.ToString() == "1";
                        }
                        // For example, "True" gives true. The decimal text "1.00" gives false,
                        // because it is not exactly "1".
                        task.UseCurvatureReftCorrection = useCurvatureReftCorrection;
                    }
                }
                if (row.Table.Columns.Contains("IsUseExtraBsToCulAppSt")) 
                {
                    var isUseExtraBsToCulAppStValue = row["IsUseExtraBsToCulAppSt"];
                    if (isUseExtraBsToCulAppStValue != null )
                    {
                        if(!bool.TryParse(isUseExtraBsToCulAppStValue.ToString(), out bool isUseExtraBsToCulAppSt))
                        {
                            isUseExtraBsToCulAppSt = isUseExtraBsToCulAppStValue.ToString() == "1";
                        }
                        // For example, a bit column holding true gives "True", which makes
                        // IsUseExtraBsToCulAppSt true.
                        task.IsUseExtraBsToCulAppSt = isUseExtraBsToCulAppSt;
                    }
                }
                if (row.Table.Columns.Contains("IsUseFullCmbToCulAppSt")) 
                {
                    var isUseFullCmbToCulAppStValue = row["IsUseFullCmbToCulAppSt"];
                    if (isUseFullCmbToCulAppStValue != null)
                    {
                        if(!bool.TryParse(isUseFullCmbToCulAppStValue.ToString(), out bool isUseFullCmbToCulAppSt))
                        {
                            isUseFullCmbToCulAppSt = isUseFullCmbToCulAppStValue.ToString() == "1";
                        }
                        // For example, an empty text value fails both tests and sets
                        // IsUseFullCmbToCulAppSt to false.
                        task.IsUseFullCmbToCulAppSt = isUseFullCmbToCulAppSt;
                    }
                }
                if (row.Table.Columns.Contains("QsAdjdNEThreshold"))
                {
                    var qsAdjdNEThresholdValue = row["QsAdjdNEThreshold"];
                    if (qsAdjdNEThresholdValue != null && double.TryParse(qsAdjdNEThresholdValue.ToString(), out double qsAdjdNEThreshold))
                    {
                        // For example, 0.002 is stored as 0.002. Text in another culture's number
                        // format may fail the parse and leave the default.
                        task.QsAdjdNEThreshold = qsAdjdNEThreshold;
                    }
                }
                if (row.Table.Columns.Contains("UseZeroAngle") )
                {
                    var useZeroAngleValue = row["UseZeroAngle"];
                    if (useZeroAngleValue != null )
                    {
                        if(!bool.TryParse(useZeroAngleValue.ToString(), out bool useZeroAngle))
                        {
                            useZeroAngle = useZeroAngleValue.ToString() == "1";
                        }
                        // For example, "0" gives false. "1" gives true through the fallback.
                        task.UseZeroAngle = useZeroAngle;
                    }
                }
                if (row.Table.Columns.Contains("ReCalStudyPoint"))
                {
                    var reCalStudyPointValue = row["ReCalStudyPoint"];
                    if (reCalStudyPointValue != null )
                    {
                        if(!bool.TryParse(reCalStudyPointValue.ToString(), out bool reCalStudyPoint))
                        {
                            reCalStudyPoint = reCalStudyPointValue.ToString() == "1";
                        }
                        // For example, the text "true" gives true directly through bool.TryParse.
                        task.ReCalStudyPoint = reCalStudyPoint;
                    }
                }
                if (row.Table.Columns.Contains("UseIteration")) 
                {
                    var useIterationValue = row["UseIteration"];
                    if (useIterationValue != null )
                    {
                        if(!bool.TryParse(useIterationValue.ToString(), out bool useIteration))
                        {
                            useIteration = useIterationValue.ToString() == "1";
                        }
                        // UseIteration and MaxIterationTimes are read independently.
                        // MaxIterationTimes is stored even when UseIteration is false.
                        task.UseIteration = useIteration;
                    }
                }
                // MaxIterationTimes is stored as parsed, so zero or negative values are kept as
                // they are.
                if (row.Table.Columns.Contains("MaxIterationTimes"))
                {
                    var maxIterationTimesValue = row["MaxIterationTimes"];
                    if (maxIterationTimesValue != null && int.TryParse(maxIterationTimesValue.ToString(), out int maxIterationTimes))
                    {
                        task.MaxIterationTimes = maxIterationTimes;
                    }
                }
                if (row.Table.Columns.Contains("DVPV"))
                {
                    var dvpvValue = row["DVPV"];
                    if (dvpvValue != null && double.TryParse(dvpvValue.ToString(), out double dvpv))
                    {
                        // For example, a stored 1e-5 parses to 0.00001, because the default style
                        // accepts an exponent.
                        task.DVPV = dvpv;
                    }
                }
                if (row.Table.Columns.Contains("CalAdjustAcc")) 
                {
                    var calAdjustAccValue = row["CalAdjustAcc"];
                    if (calAdjustAccValue != null )
                    {
                        if(!bool.TryParse(calAdjustAccValue.ToString(), out bool calAdjustAcc))
                        {
                            calAdjustAcc = calAdjustAccValue.ToString() == "1";
                        }
                        // For example, a bit column holding false gives "False", which sets
                        // CalAdjustAcc to false.
                        task.CalAdjustAcc = calAdjustAcc;
                    }
                }
                if (row.Table.Columns.Contains("NezCombAdj")) 
                {
                    var nezCombAdjValue = row["NezCombAdj"];
                    if (nezCombAdjValue != null )
                    {
                        if(!bool.TryParse(nezCombAdjValue.ToString(), out bool nezCombAdj))
                        {
                            nezCombAdj = nezCombAdjValue.ToString() == "1";
                        }
                        // For example, "1" sets NezCombAdj to true through the fallback
                        // comparison.
                        task.NezCombAdj = nezCombAdj;
                    }
                }
                // Cast directly to SetWeightMethod, so the stored number must match that enum's
                // numeric values.
                if (row.Table.Columns.Contains("SetWeightMethod")) 
                {
                    var setWeightMethodValue = row["SetWeightMethod"];
                    if (setWeightMethodValue != null && int.TryParse(setWeightMethodValue.ToString(), out int setWeightMethod))
                    {
                        // For example, a stored 1 is cast to the SetWeightMethod value 1. The
                        // parse runs before the cast, so text that is not an integer leaves the
                        // default.
                        task.SetWeightMethod = (QuariLor.TraverseNet.Adjust.SetWeightMethod)setWeightMethod;
                    }
                }
                if (row.Table.Columns.Contains("InferTraverFirst"))
                {
                    var inferTraverFirstValue = row["InferTraverFirst"];
                    if (inferTraverFirstValue != null)
                    {
                        if (!bool.TryParse(inferTraverFirstValue.ToString(), out bool inferTraverFirst))
                        {
                            inferTraverFirst = inferTraverFirstValue.ToString() == "1";
                        }
                        // This is the last column read. Reaching this point means every column
                        // above was read without throwing.
                        task.InferTraverFirst = inferTraverFirst;
                    }
                }
                // Returned only when every column read above finished without an exception.
                return task;

            }
            catch { return null; }
        }

        public static I Clone<I>(this Team model) where I : Team, new()
        {
            // The initializer runs after I's constructor, so these three values replace whatever
            // the constructor set.
            var team = new I()
            {
                ID = model.ID,
                TEAM_NAME = model.TEAM_NAME,
                REMARK = model.REMARK,
            };
            // The copy shares its string objects with the model. Strings cannot change, so
            // assigning a new name to either object later leaves the other untouched.
            return team;
        }

        /// <summary>
        /// Same column-optional reading as ToTMOSTask, for the three team columns. A database null
        /// gives an empty string for the name and remark. Any exception returns null.
        /// </summary>
        public static Team ToTeam(this System.Data.DataRow row)
        {
            // As in ToTMOSTask, a null row, a row in the Deleted state or any other exception
            // gives null.
            try
            {
                // Starts from the constructor values. A column missing from the table leaves its
                // property at that value.
                var team = new Team();
                // For example, a table with only a TEAM_NAME column yields a Team whose ID is the
                // constructor value.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    // An ID that cannot be read as a long leaves team.ID at its default rather than
                    // rejecting the row.
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        // For example, a stored " 12 " gives 12, because surrounding spaces are
                        // allowed by long.TryParse.
                        team.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TEAM_NAME"))
                {
                    var teamNameValue = row["TEAM_NAME"];
                    if (teamNameValue != null)
                    {
                        // For example, a TEAM_NAME of "North" stays "North". A database null gives
                        // an empty string.
                        team.TEAM_NAME = row["TEAM_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("REMARK"))
                {
                    var remarkValue = row["REMARK"];
                    if (remarkValue != null)
                    {
                        // REMARK is copied as text, untrimmed. A database null gives "".
                        team.REMARK = row["REMARK"].ToString();
                    }
                }
                // Returned only when all three reads finished without an exception.
                return team;
            }
            catch { return null; }
        }


        /// <summary>
        /// Copies the instrument-to-task assignment fields into a new instance of I. Only the nine
        /// listed properties are copied, so members added to TaskInstrument later must be added
        /// here or they will keep their defaults. The source must not be null.
        /// </summary>
        public static I Clone<I>(this TaskInstrument model) where I : TaskInstrument, new()
        {
            var copy = new I()
            {
                ID = model.ID,
                StationName = model.StationName,
                StationId = model.StationId,
                TeamName = model.TeamName,
                TeamId = model.TeamId,
                BaseDir = model.BaseDir,
                MaxCYC = model.MaxCYC,
                NextCYC = model.NextCYC,
                TaskId = model.TaskId,
            };
            // The copy is a separate object. Later assignments to its properties do not change the
            // model, and the model is not changed by this method.
            return copy;
        }
    }
}
