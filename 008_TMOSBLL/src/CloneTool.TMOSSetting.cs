/*
 * Turns DataRow rows into UniteCalTaskRelate, WarmData and TMOSSetting objects, and copies
 * WarmData and TMOSSetting objects into new instances of the same type or a derived type. Each
 * reader starts from a fresh instance and handles each known column in turn: it checks that the
 * column is present, converts the cell through its text form and assigns the result, and a failed
 * conversion leaves that property untouched. The methods share no state and can be called in any
 * order. For WarmData and TMOSSetting, the Clone methods copy the same members the readers fill
 * and list them in the same order, so the two lists stay in step.
 */
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControlor.CMD;
using TsControlor.Model;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a UniteCalTaskRelate from whatever columns the row happens to have. A column that
        /// is absent or cannot be parsed leaves that property at the value the new instance starts
        /// with. The whole method returns null instead of throwing, so callers must check the
        /// result for null.
        /// </summary>
        public static UniteCalTaskRelate ToUniteCalTaskRelate(this DataRow row)
        {
            // Everything, including the first access to row.Table, sits inside this try. Calling
            // the extension on a null row throws NullReferenceException at row.Table, and reading
            // a cell of a deleted row throws DeletedRowInaccessibleException. Both are caught
            // below and become a null result.
            try
            {
                // All assignments go to this one instance, and each column block sets a different
                // property, so the blocks do not depend on each other's order. A property whose
                // column is missing keeps whatever UniteCalTaskRelate's constructor gives it.
                UniteCalTaskRelate model = new UniteCalTaskRelate();

                // DataColumnCollection.Contains matches names without regard to letter case, so a
                // column named "id" is also found. The indexer below then resolves the same
                // column.
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    long id;
                    // A DataRow indexer does not return null for an existing column. A database
                    // NULL arrives as DBNull.Value, whose ToString() is an empty string. That
                    // fails long.TryParse, so a NULL ID is skipped rather than becoming 0 by
                    // assignment. Values outside the long range or with a fraction, such as
                    // "12.0", are skipped the same way.
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        // long.TryParse uses the current culture with integer style, which allows
                        // surrounding white space and a leading sign. So " -7 " gives -7 and "7"
                        // gives 7, while "1,000" fails and leaves ID as it was.
                        model.ID = id;
                    }

                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    long taskId;
                    // TaskId takes the same path as ID. A decimal-typed column shows what going
                    // through text means here: 5m prints as "5" and is taken, but 5.00m prints as
                    // "5.00" and fails, so TaskId keeps its initial value.
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        model.TaskId = taskId;
                    }

                }
                if (row.Table.Columns.Contains("RelayTaskId"))
                {
                    object relayTaskIdValue = row["RelayTaskId"];
                    long relayTaskId;
                    // RelayTaskId is read on its own. Nothing here compares it with TaskId or
                    // needs either one to be present, so a row may supply one, both or neither.
                    if (relayTaskIdValue != null && long.TryParse(relayTaskIdValue.ToString(), out relayTaskId))
                    {
                        model.RelayTaskId = relayTaskId;
                    }

                }
                if (row.Table.Columns.Contains("TaskName"))
                {
                    // The cell is read into taskNameValue only for the check. The assignment below
                    // reads the same cell again through the indexer and gets the same object.
                    object taskNameValue = row["TaskName"];
                    // The null check never filters anything here, because a NULL column is DBNull.
                    // DBNull.ToString() yields an empty string, so a NULL TaskName becomes "" and
                    // never null.
                    if (taskNameValue != null)
                    {

                        // ToString accepts any column type, so a numeric cell holding 12 becomes
                        // the text "12". No trimming or length check is applied.
                        model.TaskName = row["TaskName"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object isChoosedValue = row["IsChoosed"];
                    if (isChoosedValue != null)
                    {
                        bool isChoosed;
                        // Flags are accepted in two forms. bool.TryParse takes "True" or "false"
                        // in any letter case, with surrounding white space trimmed. When that
                        // fails, only the exact text "1" counts as true.
                        if (!bool.TryParse(isChoosedValue.ToString(), out isChoosed))
                        {
                            // Every other text gives false, including "0", "2", " 1", "yes" and
                            // the empty string from a NULL column. Unlike the numeric fields, a
                            // flag column that is present is therefore always assigned, so NULL
                            // overwrites any default with false.
                            isChoosed = isChoosedValue.ToString() == "1";
                        }
                        // Traced cases: a bool column holding true prints "True" and parses
                        // directly. An integer column holding 1 prints "1", fails bool.TryParse
                        // and matches the fallback, giving true. The integer 0 takes the same
                        // route and gives false.
                        model.IsChoosed = isChoosed;
                    }

                }




                // Null is returned only when an exception occurs. A row without any of these
                // columns still gives a new, default-valued instance.
                return model;
            }
            catch
            {
                // For the reference type UniteCalTaskRelate, default is null. The partly filled
                // model is dropped, so a caller never receives an object with only some columns
                // applied.
                return default;
            }


        }
        /// <summary>
        /// Makes a shallow, field-by-field copy of the listed WarmData members into a new I, which
        /// may be WarmData itself or a subclass with a parameterless constructor. Members that
        /// exist only on the subclass, and any WarmData member not listed below, keep their
        /// fresh-instance values. A null source throws NullReferenceException, because nothing here
        /// catches it. When a property is added to WarmData, it must also be added here, or clones
        /// silently lose it.
        /// </summary>
        public static I Clone<I>(this WarmData model) where I : WarmData, new()
        {
            // The target is created first with I's own parameterless constructor. The source is
            // only read below and never written, so cloning leaves model unchanged.
            I _model = new I();
            _model.ID = model.ID;
            _model.CYC = model.CYC;
            _model.CH = model.CH;
            // POINT_NAME and StationName copy the string reference. Because .NET strings cannot be
            // changed in place, giving either object a new name afterwards does not affect the
            // other.
            _model.POINT_NAME = model.POINT_NAME;
            // WarmMsg and Face are enum values copied as their underlying numbers. An undefined
            // value produced by ToWarmData's unchecked cast is carried into the clone unchanged.
            _model.WarmMsg = model.WarmMsg;
            _model.Face = model.Face;
            // DateTime is a value type, so the clone gets the whole value, including its Kind and
            // any fraction of a second, with no text step between.
            _model.Time = model.Time;
            _model.TaskId = model.TaskId;
            _model.PointId = model.PointId;
            _model.StationName = model.StationName;
            _model.StationId = model.StationId;

            // The result is typed as I, so a caller asking for a subclass gets that subclass back
            // without a cast.
            return _model;

        }
        /// <summary>
        /// Builds a WarmData from a row under the same rules as ToUniteCalTaskRelate. Absent, NULL
        /// or unparsable columns are skipped, strings become "" on NULL, and any exception yields
        /// null.
        /// </summary>
        public static WarmData ToWarmData(this DataRow row) 
        {
            // As in the other readers, a null row fails at row.Table and a deleted row fails on
            // its first cell read. Both end in the catch below.
            try
            {
                // WarmData starts with its initial values, and each present, parsable column then
                // overwrites exactly one property.
                WarmData model = new WarmData();

                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        model.ID = id;
                    }

                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object cycValue = row["CYC"];
                    int cyc;
                    // CYC and CH are parsed as int rather than long. A stored value beyond the int
                    // range, such as "3000000000", fails and leaves the property unchanged instead
                    // of wrapping around.
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out cyc))
                    {
                        model.CYC = cyc;
                    }

                }
                if (row.Table.Columns.Contains("CH"))
                {
                    object chValue = row["CH"];
                    int ch;
                    if (chValue != null && int.TryParse(chValue.ToString(), out ch))
                    {
                        model.CH = ch;
                    }

                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {

                        // As with TaskName, a NULL POINT_NAME yields "", and a non-text column is
                        // stored as its printed form.
                        model.POINT_NAME = row["POINT_NAME"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("WarmMsg"))
                {
                    object warmMsgValue = row["WarmMsg"];
                    // WarmMsg is stored as its integer code. Any integer that parses is cast to
                    // ExecuteResult unchecked, so a number with no matching enum member still
                    // produces a value instead of being rejected.
                    int warmMsg;
                    // Only numeric text is accepted. A cell holding an enum member's name as text
                    // fails int.TryParse, so WarmMsg keeps its initial value, while the text "3"
                    // becomes (ExecuteResult)3.
                    if (warmMsgValue != null && int.TryParse(warmMsgValue.ToString(), out warmMsg))
                    {
                        model.WarmMsg = (TsControlor.CMD.ExecuteResult)warmMsg;
                    }

                }
                if (row.Table.Columns.Contains("Face"))
                {
                    object faceValue = row["Face"];
                    int face;
                    // As with WarmMsg, the number is cast to TMC_FACE without checking that it
                    // names a defined member.
                    if (faceValue != null && int.TryParse(faceValue.ToString(), out face))
                    {
                        // An integer column holding 2 prints "2" and becomes (TMC_FACE)2. Text
                        // that is not an integer leaves Face at its initial value.
                        model.Face = (TsControlor.CMD.TMC_FACE)face;
                    }

                }
                if (row.Table.Columns.Contains("Time"))
                {
                    // DateTime.ToString() in the current culture leaves out fractions of a second,
                    // so a DateTime column read this way loses its milliseconds. The parsed value
                    // has Kind Unspecified, whatever Kind was stored.
                    object timeValue = row["Time"];
                    DateTime time;
                    // Parsing goes through text in the current culture. A DateTime column
                    // round-trips because ToString() and TryParse use the same culture. Text
                    // stored in another culture's format may fail, in which case Time is left
                    // unset, or it may swap day and month.
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out time))
                    {
                        model.Time = time;
                    }

                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    // TaskId, PointId and StationId use the same long rule as ID. Each is set or
                    // left at its initial value independently of the others.
                    object taskIdValue = row["TaskId"];
                    long taskId;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        model.TaskId = taskId;
                    }

                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    long pointId;
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out pointId))
                    {
                        model.PointId = pointId;
                    }

                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                    {

                        // StationName is copied as text and is not checked against StationId. The
                        // two come from separate columns and may hold unrelated values.
                        model.StationName = row["StationName"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object stationIdValue = row["StationId"];
                    long stationId;
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out stationId))
                    {
                        model.StationId = stationId;
                    }

                }




                // As in the settings reader, a row with none of these columns still returns an
                // all-default WarmData, not null.
                return model;
            }
            catch
            {
                // Here default is null for WarmData, so every failure, whatever its cause, looks
                // the same to the caller.
                return default;
            }
        }



        /// <summary>
        /// Copies each listed TMOSSetting member into a new I, shallowly and in the same way as the
        /// WarmData Clone. Settings not listed here are not carried over, so a new property on
        /// TMOSSetting must be added both here and in ToTMOSSetting.
        /// </summary>
        public static I Clone<I>(this TMOSSetting model) where I : TMOSSetting, new()
        {
            I _model = new I();
            _model.ID = model.ID;
            // The flag members are plain bool copies. A flag that ToTMOSSetting set to false from
            // a NULL cell is copied as false.
            _model.IsNotifyOneChOverflow = model.IsNotifyOneChOverflow;
            _model.IsNotifyPointReadingDiffOverFlow = model.IsNotifyPointReadingDiffOverFlow;
            _model.IsNotifyOneCycOrgldOverflow = model.IsNotifyOneCycOrgldOverflow;
            _model.IsNotifyNewestCycSendFail = model.IsNotifyNewestCycSendFail;
            _model.IsNotifyCycCalFail = model.IsNotifyCycCalFail;
            _model.IsAutoSetTempAndPress = model.IsAutoSetTempAndPress;
            _model.AutoShutDowATRMode = model.AutoShutDowATRMode;
            _model.Name = model.Name;
            _model.IsGrossErrorCheck = model.IsGrossErrorCheck;
            _model.MaxGrossErrorOverFlowTimes = model.MaxGrossErrorOverFlowTimes;
            // dN, dE, dZ and dSD are copied as the int values they hold. Nothing is recomputed or
            // rounded.
            _model.dN = model.dN;
            _model.dE = model.dE;
            _model.dZ = model.dZ;
            _model.IsOnlyCheckSd = model.IsOnlyCheckSd;
            _model.DoubleC = model.DoubleC;
            _model.GetSdTimes = model.GetSdTimes;
            _model.ReSearchInterval = model.ReSearchInterval;
            // The reading-difference thresholds are copied one by one. Nothing here checks that
            // they are positive or that they relate to each other.
            _model.HarReadingDiff = model.HarReadingDiff;
            _model.VarReadingDiff = model.VarReadingDiff;
            _model.SdReadingDiff = model.SdReadingDiff;
            _model.HdReadingDiff = model.HdReadingDiff;
            _model.IndexError = model.IndexError;
            _model.HalfChRegZeroDiff = model.HalfChRegZeroDiff;
            _model.BetweenChRegZeroDiff = model.BetweenChRegZeroDiff;
            _model.BetweenCh2CDiff = model.BetweenCh2CDiff;
            _model.BetweenChIndexErrorDiff = model.BetweenChIndexErrorDiff;
            _model.BetweenChSdDiff = model.BetweenChSdDiff;
            _model.dSD = model.dSD;
            _model.CloseInstrument = model.CloseInstrument;
            _model.InstruMaxNoResponseTime = model.InstruMaxNoResponseTime;
            _model.IgnoreSomeTsWarning = model.IgnoreSomeTsWarning;
            _model.CheckPOON = model.CheckPOON;
            _model.MaxCycMsTime = model.MaxCycMsTime;
            _model.RestrictCycMsTime = model.RestrictCycMsTime;
            _model.CheckAngle = model.CheckAngle;
            _model.ReSearchTime = model.ReSearchTime;
            _model.CpExtraReSearchTime = model.CpExtraReSearchTime;
            _model.AutoPause = model.AutoPause;
            _model.AlwaysCW = model.AlwaysCW;
            _model.AutoUpdateStudyPoint = model.AutoUpdateStudyPoint;
            // TurningAngleRegis and LRdSd are doubles copied exactly. Unlike a read through
            // ToTMOSSetting, no culture-dependent text step is involved.
            _model.TurningAngleRegis = model.TurningAngleRegis;
            _model.PowerOffAllowInterval = model.PowerOffAllowInterval;
            _model.IsHdGrossErrorCheck = model.IsHdGrossErrorCheck;
            _model.RestartCycAndInstruWhileNoResponse = model.RestartCycAndInstruWhileNoResponse;
            _model.PowerOffIntervalWhileNoResponse = model.PowerOffIntervalWhileNoResponse;
            _model.CpExtraMsTime = model.CpExtraMsTime;
            _model.LRdSd = model.LRdSd;
            // IsSkipAtFirstError is the last member both here and in the reader. The two lists
            // keep the same order, which allows a side-by-side check when a setting is added.
            _model.IsSkipAtFirstError = model.IsSkipAtFirstError;

            return _model;

        }



        /// <summary>
        /// Reads one settings row. Numeric settings that are absent, NULL, out of range or not
        /// plain integers keep the instance's initial values. Flag settings that are present always
        /// get true or false. The method returns null if reading the row throws.
        /// </summary>
        public static TMOSSetting ToTMOSSetting(this DataRow row)
        {
            // The try covers the whole read. A null or deleted row, or any other exception while
            // reading cells, ends in the catch with a null result, never a partial TMOSSetting.
            try
            {
                // Every setting missing from the row keeps TMOSSetting's initial value. So a table
                // holding only a few columns, such as ID and Name, still gives an object whose
                // other settings sit at their starting values.
                TMOSSetting model = new TMOSSetting();

                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    long id;
                    // ID uses the long rule shared with the other readers: white space and a sign
                    // are allowed, but fractions and group separators are not.
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        model.ID = id;
                    }

                }
                // From here on, every flag block follows the IsChoosed pattern and every
                // whole-number block the ID pattern. A new setting column copies whichever block
                // matches its property type.
                if (row.Table.Columns.Contains("IsNotifyOneChOverflow"))
                {
                    object isNotifyOneChOverflowValue = row["IsNotifyOneChOverflow"];
                    if (isNotifyOneChOverflowValue != null)
                    {
                        bool isNotifyOneChOverflow;
                        if (!bool.TryParse(isNotifyOneChOverflowValue.ToString(), out isNotifyOneChOverflow))
                        {
                            // This is the same two-form flag rule as IsChoosed: "True"/"False"
                            // text or an exact "1". Anything else, including NULL, is false.
                            isNotifyOneChOverflow = isNotifyOneChOverflowValue.ToString() == "1";
                        }
                        model.IsNotifyOneChOverflow = isNotifyOneChOverflow;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyPointReadingDiffOverFlow"))
                {
                    object isNotifyPointReadingDiffOverFlowValue = row["IsNotifyPointReadingDiffOverFlow"];
                    if (isNotifyPointReadingDiffOverFlowValue != null)
                    {
                        bool isNotifyPointReadingDiffOverFlow;
                        if (!bool.TryParse(isNotifyPointReadingDiffOverFlowValue.ToString(), out isNotifyPointReadingDiffOverFlow))
                        {
                            isNotifyPointReadingDiffOverFlow = isNotifyPointReadingDiffOverFlowValue.ToString() == "1";
                        }
                        // bool.TryParse ignores letter case, so "TRUE", "true" and "True" all give
                        // true here. Text such as "Y" or "on" falls through to the "1" test and
                        // gives false.
                        model.IsNotifyPointReadingDiffOverFlow = isNotifyPointReadingDiffOverFlow;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyOneCycOrgldOverflow"))
                {
                    object isNotifyOneCycOrgldOverflowValue = row["IsNotifyOneCycOrgldOverflow"];
                    if (isNotifyOneCycOrgldOverflowValue != null)
                    {
                        bool isNotifyOneCycOrgldOverflow;
                        if (!bool.TryParse(isNotifyOneCycOrgldOverflowValue.ToString(), out isNotifyOneCycOrgldOverflow))
                        {
                            isNotifyOneCycOrgldOverflow = isNotifyOneCycOrgldOverflowValue.ToString() == "1";
                        }
                        model.IsNotifyOneCycOrgldOverflow = isNotifyOneCycOrgldOverflow;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyNewestCycSendFail"))
                {
                    object isNotifyNewestCycSendFailValue = row["IsNotifyNewestCycSendFail"];
                    if (isNotifyNewestCycSendFailValue != null)
                    {
                        bool isNotifyNewestCycSendFail;
                        if (!bool.TryParse(isNotifyNewestCycSendFailValue.ToString(), out isNotifyNewestCycSendFail))
                        {
                            isNotifyNewestCycSendFail = isNotifyNewestCycSendFailValue.ToString() == "1";
                        }
                        model.IsNotifyNewestCycSendFail = isNotifyNewestCycSendFail;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyCycCalFail"))
                {
                    object isNotifyCycCalFailValue = row["IsNotifyCycCalFail"];
                    if (isNotifyCycCalFailValue != null)
                    {
                        bool isNotifyCycCalFail;
                        if (!bool.TryParse(isNotifyCycCalFailValue.ToString(), out isNotifyCycCalFail))
                        {
                            isNotifyCycCalFail = isNotifyCycCalFailValue.ToString() == "1";
                        }
                        model.IsNotifyCycCalFail = isNotifyCycCalFail;
                    }

                }
                if (row.Table.Columns.Contains("IsAutoSetTempAndPress"))
                {
                    object isAutoSetTempAndPressValue = row["IsAutoSetTempAndPress"];
                    if (isAutoSetTempAndPressValue != null)
                    {
                        bool isAutoSetTempAndPress;
                        // Like every flag, IsAutoSetTempAndPress cannot be left unset by a column
                        // that is present. Any text at all ends as true or false.
                        if (!bool.TryParse(isAutoSetTempAndPressValue.ToString(), out isAutoSetTempAndPress))
                        {
                            isAutoSetTempAndPress = isAutoSetTempAndPressValue.ToString() == "1";
                        }
                        model.IsAutoSetTempAndPress = isAutoSetTempAndPress;
                    }

                }
                // AutoShutDowATRMode is read as a flag under the same true/false-or-"1" rule. It
                // is not parsed as a number.
                if (row.Table.Columns.Contains("AutoShutDowATRMode"))
                {
                    object autoShutDowATRModeValue = row["AutoShutDowATRMode"];
                    if (autoShutDowATRModeValue != null)
                    {
                        bool autoShutDowATRMode;
                        if (!bool.TryParse(autoShutDowATRModeValue.ToString(), out autoShutDowATRMode))
                        {
                            autoShutDowATRMode = autoShutDowATRModeValue.ToString() == "1";
                        }
                        model.AutoShutDowATRMode = autoShutDowATRMode;
                    }

                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object nameValue = row["Name"];
                    if (nameValue != null)
                    {

                        // A NULL Name becomes an empty string, not null, through
                        // DBNull.ToString().
                        model.Name = row["Name"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("IsGrossErrorCheck"))
                {
                    object isGrossErrorCheckValue = row["IsGrossErrorCheck"];
                    if (isGrossErrorCheckValue != null)
                    {
                        bool isGrossErrorCheck;
                        if (!bool.TryParse(isGrossErrorCheckValue.ToString(), out isGrossErrorCheck))
                        {
                            isGrossErrorCheck = isGrossErrorCheckValue.ToString() == "1";
                        }
                        model.IsGrossErrorCheck = isGrossErrorCheck;
                    }

                }
                // Counts such as this are parsed without a range check. "-1" and "0" are taken as
                // they stand, and only text that is not an int, such as "5.0", leaves the initial
                // value.
                if (row.Table.Columns.Contains("MaxGrossErrorOverFlowTimes"))
                {
                    object maxGrossErrorOverFlowTimesValue = row["MaxGrossErrorOverFlowTimes"];
                    int maxGrossErrorOverFlowTimes;
                    if (maxGrossErrorOverFlowTimesValue != null && int.TryParse(maxGrossErrorOverFlowTimesValue.ToString(), out maxGrossErrorOverFlowTimes))
                    {
                        model.MaxGrossErrorOverFlowTimes = maxGrossErrorOverFlowTimes;
                    }

                }
                // Although these offsets are held as int, a stored value with a fraction, such as
                // "1.5", fails int.TryParse and leaves dN unchanged rather than rounding it.
                if (row.Table.Columns.Contains("dN"))
                {
                    object dNValue = row["dN"];
                    int dN;
                    if (dNValue != null && int.TryParse(dNValue.ToString(), out dN))
                    {
                        // A real or float column holding a whole number such as 2.0 prints as "2"
                        // and is accepted. So whether dN is set depends on the stored value as
                        // well as on the column's type.
                        model.dN = dN;
                    }

                }
                if (row.Table.Columns.Contains("dE"))
                {
                    object dEValue = row["dE"];
                    int dE;
                    if (dEValue != null && int.TryParse(dEValue.ToString(), out dE))
                    {
                        model.dE = dE;
                    }

                }
                if (row.Table.Columns.Contains("dZ"))
                {
                    object dZValue = row["dZ"];
                    int dZ;
                    if (dZValue != null && int.TryParse(dZValue.ToString(), out dZ))
                    {
                        model.dZ = dZ;
                    }

                }
                if (row.Table.Columns.Contains("IsOnlyCheckSd"))
                {
                    object isOnlyCheckSdValue = row["IsOnlyCheckSd"];
                    if (isOnlyCheckSdValue != null)
                    {
                        bool isOnlyCheckSd;
                        // An integer column holding 2 prints "2". It fails bool.TryParse and is
                        // not "1", so IsOnlyCheckSd becomes false, not true.
                        if (!bool.TryParse(isOnlyCheckSdValue.ToString(), out isOnlyCheckSd))
                        {
                            isOnlyCheckSd = isOnlyCheckSdValue.ToString() == "1";
                        }
                        model.IsOnlyCheckSd = isOnlyCheckSd;
                    }

                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    object doubleCValue = row["DoubleC"];
                    int doubleC;
                    if (doubleCValue != null && int.TryParse(doubleCValue.ToString(), out doubleC))
                    {
                        // DoubleC is parsed as int like the other thresholds. A bool column here
                        // would print "True" and fail, leaving DoubleC unchanged.
                        model.DoubleC = doubleC;
                    }

                }
                if (row.Table.Columns.Contains("GetSdTimes"))
                {
                    object getSdTimesValue = row["GetSdTimes"];
                    int getSdTimes;
                    if (getSdTimesValue != null && int.TryParse(getSdTimesValue.ToString(), out getSdTimes))
                    {
                        model.GetSdTimes = getSdTimes;
                    }

                }
                // ReSearchInterval, ReSearchTime and CpExtraReSearchTime are three separate
                // columns, each read on its own. A row may set one and leave the others at their
                // initial values.
                if (row.Table.Columns.Contains("ReSearchInterval"))
                {
                    object reSearchIntervalValue = row["ReSearchInterval"];
                    int reSearchInterval;
                    if (reSearchIntervalValue != null && int.TryParse(reSearchIntervalValue.ToString(), out reSearchInterval))
                    {
                        model.ReSearchInterval = reSearchInterval;
                    }

                }
                if (row.Table.Columns.Contains("HarReadingDiff"))
                {
                    object harReadingDiffValue = row["HarReadingDiff"];
                    int harReadingDiff;
                    if (harReadingDiffValue != null && int.TryParse(harReadingDiffValue.ToString(), out harReadingDiff))
                    {
                        model.HarReadingDiff = harReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("VarReadingDiff"))
                {
                    object varReadingDiffValue = row["VarReadingDiff"];
                    int varReadingDiff;
                    if (varReadingDiffValue != null && int.TryParse(varReadingDiffValue.ToString(), out varReadingDiff))
                    {
                        model.VarReadingDiff = varReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("SdReadingDiff"))
                {
                    object sdReadingDiffValue = row["SdReadingDiff"];
                    int sdReadingDiff;
                    if (sdReadingDiffValue != null && int.TryParse(sdReadingDiffValue.ToString(), out sdReadingDiff))
                    {
                        model.SdReadingDiff = sdReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("HdReadingDiff"))
                {
                    object hdReadingDiffValue = row["HdReadingDiff"];
                    int hdReadingDiff;
                    if (hdReadingDiffValue != null && int.TryParse(hdReadingDiffValue.ToString(), out hdReadingDiff))
                    {
                        model.HdReadingDiff = hdReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    object indexErrorValue = row["IndexError"];
                    int indexError;
                    if (indexErrorValue != null && int.TryParse(indexErrorValue.ToString(), out indexError))
                    {
                        model.IndexError = indexError;
                    }

                }
                if (row.Table.Columns.Contains("HalfChRegZeroDiff"))
                {
                    object halfChRegZeroDiffValue = row["HalfChRegZeroDiff"];
                    int halfChRegZeroDiff;
                    if (halfChRegZeroDiffValue != null && int.TryParse(halfChRegZeroDiffValue.ToString(), out halfChRegZeroDiff))
                    {
                        model.HalfChRegZeroDiff = halfChRegZeroDiff;
                    }

                }
                // The BetweenCh thresholds follow the same int rule. A stored value beyond the int
                // range leaves the threshold unchanged rather than being clipped to the nearest
                // limit.
                if (row.Table.Columns.Contains("BetweenChRegZeroDiff"))
                {
                    object betweenChRegZeroDiffValue = row["BetweenChRegZeroDiff"];
                    int betweenChRegZeroDiff;
                    if (betweenChRegZeroDiffValue != null && int.TryParse(betweenChRegZeroDiffValue.ToString(), out betweenChRegZeroDiff))
                    {
                        model.BetweenChRegZeroDiff = betweenChRegZeroDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenCh2CDiff"))
                {
                    object betweenCh2CDiffValue = row["BetweenCh2CDiff"];
                    int betweenCh2CDiff;
                    if (betweenCh2CDiffValue != null && int.TryParse(betweenCh2CDiffValue.ToString(), out betweenCh2CDiff))
                    {
                        model.BetweenCh2CDiff = betweenCh2CDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenChIndexErrorDiff"))
                {
                    object betweenChIndexErrorDiffValue = row["BetweenChIndexErrorDiff"];
                    int betweenChIndexErrorDiff;
                    if (betweenChIndexErrorDiffValue != null && int.TryParse(betweenChIndexErrorDiffValue.ToString(), out betweenChIndexErrorDiff))
                    {
                        model.BetweenChIndexErrorDiff = betweenChIndexErrorDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenChSdDiff"))
                {
                    object betweenChSdDiffValue = row["BetweenChSdDiff"];
                    int betweenChSdDiff;
                    if (betweenChSdDiffValue != null && int.TryParse(betweenChSdDiffValue.ToString(), out betweenChSdDiff))
                    {
                        model.BetweenChSdDiff = betweenChSdDiff;
                    }

                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    object dSDValue = row["dSD"];
                    int dSD;
                    if (dSDValue != null && int.TryParse(dSDValue.ToString(), out dSD))
                    {
                        // dSD is read as int, so like dN it rejects text with a fraction.
                        model.dSD = dSD;
                    }

                }
                if (row.Table.Columns.Contains("CloseInstrument"))
                {
                    object closeInstrumentValue = row["CloseInstrument"];
                    if (closeInstrumentValue != null)
                    {
                        bool closeInstrument;
                        if (!bool.TryParse(closeInstrumentValue.ToString(), out closeInstrument))
                        {
                            closeInstrument = closeInstrumentValue.ToString() == "1";
                        }
                        // A NULL CloseInstrument prints "", fails both tests and sets false.
                        // Holding NULL therefore cannot keep this flag at a true initial value.
                        model.CloseInstrument = closeInstrument;
                    }

                }
                if (row.Table.Columns.Contains("InstruMaxNoResponseTime"))
                {
                    object instruMaxNoResponseTimeValue = row["InstruMaxNoResponseTime"];
                    int instruMaxNoResponseTime;
                    if (instruMaxNoResponseTimeValue != null && int.TryParse(instruMaxNoResponseTimeValue.ToString(), out instruMaxNoResponseTime))
                    {
                        // InstruMaxNoResponseTime accepts any int, including 0 and negative
                        // values. This reader does not interpret what unit it is in.
                        model.InstruMaxNoResponseTime = instruMaxNoResponseTime;
                    }

                }
                if (row.Table.Columns.Contains("IgnoreSomeTsWarning"))
                {
                    object ignoreSomeTsWarningValue = row["IgnoreSomeTsWarning"];
                    if (ignoreSomeTsWarningValue != null)
                    {
                        bool ignoreSomeTsWarning;
                        if (!bool.TryParse(ignoreSomeTsWarningValue.ToString(), out ignoreSomeTsWarning))
                        {
                            ignoreSomeTsWarning = ignoreSomeTsWarningValue.ToString() == "1";
                        }
                        model.IgnoreSomeTsWarning = ignoreSomeTsWarning;
                    }

                }
                if (row.Table.Columns.Contains("CheckPOON"))
                {
                    object checkPOONValue = row["CheckPOON"];
                    if (checkPOONValue != null)
                    {
                        bool checkPOON;
                        if (!bool.TryParse(checkPOONValue.ToString(), out checkPOON))
                        {
                            checkPOON = checkPOONValue.ToString() == "1";
                        }
                        model.CheckPOON = checkPOON;
                    }

                }
                if (row.Table.Columns.Contains("MaxCycMsTime"))
                {
                    object maxCycMsTimeValue = row["MaxCycMsTime"];
                    int maxCycMsTime;
                    if (maxCycMsTimeValue != null && int.TryParse(maxCycMsTimeValue.ToString(), out maxCycMsTime))
                    {
                        // MaxCycMsTime and the RestrictCycMsTime flag below are read
                        // independently. A row may set the limit while leaving the flag at its
                        // initial value, or the reverse.
                        model.MaxCycMsTime = maxCycMsTime;
                    }

                }
                if (row.Table.Columns.Contains("RestrictCycMsTime"))
                {
                    object restrictCycMsTimeValue = row["RestrictCycMsTime"];
                    if (restrictCycMsTimeValue != null)
                    {
                        bool restrictCycMsTime;
                        if (!bool.TryParse(restrictCycMsTimeValue.ToString(), out restrictCycMsTime))
                        {
                            restrictCycMsTime = restrictCycMsTimeValue.ToString() == "1";
                        }
                        model.RestrictCycMsTime = restrictCycMsTime;
                    }

                }
                if (row.Table.Columns.Contains("CheckAngle"))
                {
                    object checkAngleValue = row["CheckAngle"];
                    if (checkAngleValue != null)
                    {
                        bool checkAngle;
                        if (!bool.TryParse(checkAngleValue.ToString(), out checkAngle))
                        {
                            checkAngle = checkAngleValue.ToString() == "1";
                        }
                        model.CheckAngle = checkAngle;
                    }

                }
                if (row.Table.Columns.Contains("ReSearchTime"))
                {
                    object reSearchTimeValue = row["ReSearchTime"];
                    int reSearchTime;
                    if (reSearchTimeValue != null && int.TryParse(reSearchTimeValue.ToString(), out reSearchTime))
                    {
                        model.ReSearchTime = reSearchTime;
                    }

                }
                if (row.Table.Columns.Contains("CpExtraReSearchTime"))
                {
                    object cpExtraReSearchTimeValue = row["CpExtraReSearchTime"];
                    int cpExtraReSearchTime;
                    if (cpExtraReSearchTimeValue != null && int.TryParse(cpExtraReSearchTimeValue.ToString(), out cpExtraReSearchTime))
                    {
                        model.CpExtraReSearchTime = cpExtraReSearchTime;
                    }

                }
                if (row.Table.Columns.Contains("AutoPause"))
                {
                    object autoPauseValue = row["AutoPause"];
                    if (autoPauseValue != null)
                    {
                        bool autoPause;
                        if (!bool.TryParse(autoPauseValue.ToString(), out autoPause))
                        {
                            autoPause = autoPauseValue.ToString() == "1";
                        }
                        model.AutoPause = autoPause;
                    }

                }
                if (row.Table.Columns.Contains("AlwaysCW"))
                {
                    object alwaysCWValue = row["AlwaysCW"];
                    if (alwaysCWValue != null)
                    {
                        bool alwaysCW;
                        if (!bool.TryParse(alwaysCWValue.ToString(), out alwaysCW))
                        {
                            alwaysCW = alwaysCWValue.ToString() == "1";
                        }
                        model.AlwaysCW = alwaysCW;
                    }

                }
                if (row.Table.Columns.Contains("AutoUpdateStudyPoint"))
                {
                    object autoUpdateStudyPointValue = row["AutoUpdateStudyPoint"];
                    if (autoUpdateStudyPointValue != null)
                    {
                        bool autoUpdateStudyPoint;
                        if (!bool.TryParse(autoUpdateStudyPointValue.ToString(), out autoUpdateStudyPoint))
                        {
                            autoUpdateStudyPoint = autoUpdateStudyPointValue.ToString() == "1";
                        }
                        model.AutoUpdateStudyPoint = autoUpdateStudyPoint;
                    }

                }
                if (row.Table.Columns.Contains("TurningAngleRegis"))
                {
                    object turningAngleRegisValue = row["TurningAngleRegis"];
                    double turningAngleRegis;
                    // double.TryParse uses the current culture and allows thousands separators.
                    // Under a culture whose group separator is ".", text such as "1.5" parses as
                    // 15 rather than failing. A double-typed column still round-trips, because
                    // ToString() uses the same culture.
                    if (turningAngleRegisValue != null && double.TryParse(turningAngleRegisValue.ToString(), out turningAngleRegis))
                    {
                        // double.TryParse also accepts the culture's NaN and infinity symbols. A
                        // double column holding NaN prints "NaN" and is read back as NaN rather
                        // than skipped.
                        model.TurningAngleRegis = turningAngleRegis;
                    }

                }
                if (row.Table.Columns.Contains("PowerOffAllowInterval"))
                {
                    object powerOffAllowIntervalValue = row["PowerOffAllowInterval"];
                    int powerOffAllowInterval;
                    if (powerOffAllowIntervalValue != null && int.TryParse(powerOffAllowIntervalValue.ToString(), out powerOffAllowInterval))
                    {
                        // PowerOffAllowInterval and PowerOffIntervalWhileNoResponse are separate
                        // int columns. A failed parse of one has no effect on the other.
                        model.PowerOffAllowInterval = powerOffAllowInterval;
                    }

                }
                if (row.Table.Columns.Contains("IsHdGrossErrorCheck"))
                {
                    object isHdGrossErrorCheckValue = row["IsHdGrossErrorCheck"];
                    if (isHdGrossErrorCheckValue != null)
                    {
                        bool isHdGrossErrorCheck;
                        if (!bool.TryParse(isHdGrossErrorCheckValue.ToString(), out isHdGrossErrorCheck))
                        {
                            isHdGrossErrorCheck = isHdGrossErrorCheckValue.ToString() == "1";
                        }
                        model.IsHdGrossErrorCheck = isHdGrossErrorCheck;
                    }

                }
                if (row.Table.Columns.Contains("RestartCycAndInstruWhileNoResponse"))
                {
                    object restartCycAndInstruWhileNoResponseValue = row["RestartCycAndInstruWhileNoResponse"];
                    if (restartCycAndInstruWhileNoResponseValue != null)
                    {
                        bool restartCycAndInstruWhileNoResponse;
                        if (!bool.TryParse(restartCycAndInstruWhileNoResponseValue.ToString(), out restartCycAndInstruWhileNoResponse))
                        {
                            restartCycAndInstruWhileNoResponse = restartCycAndInstruWhileNoResponseValue.ToString() == "1";
                        }
                        // For an integer column, only 1 turns this flag on. 0, 2 and -1 all give
                        // false through the fallback comparison.
                        model.RestartCycAndInstruWhileNoResponse = restartCycAndInstruWhileNoResponse;
                    }

                }
                if (row.Table.Columns.Contains("PowerOffIntervalWhileNoResponse"))
                {
                    object powerOffIntervalWhileNoResponseValue = row["PowerOffIntervalWhileNoResponse"];
                    int powerOffIntervalWhileNoResponse;
                    if (powerOffIntervalWhileNoResponseValue != null && int.TryParse(powerOffIntervalWhileNoResponseValue.ToString(), out powerOffIntervalWhileNoResponse))
                    {
                        model.PowerOffIntervalWhileNoResponse = powerOffIntervalWhileNoResponse;
                    }

                }
                if (row.Table.Columns.Contains("CpExtraMsTime"))
                {
                    object cpExtraMsTimeValue = row["CpExtraMsTime"];
                    int cpExtraMsTime;
                    if (cpExtraMsTimeValue != null && int.TryParse(cpExtraMsTimeValue.ToString(), out cpExtraMsTime))
                    {
                        model.CpExtraMsTime = cpExtraMsTime;
                    }

                }
                if (row.Table.Columns.Contains("LRdSd"))
                {
                    object lRdSdValue = row["LRdSd"];
                    double lRdSd;
                    // This is parsed like TurningAngleRegis, so the same culture rule applies to
                    // the separator.
                    if (lRdSdValue != null && double.TryParse(lRdSdValue.ToString(), out lRdSd))
                    {
                        // The float style used by double.TryParse also accepts exponent form, so
                        // text such as "1E-3" is read as 0.001.
                        model.LRdSd = lRdSd;
                    }

                }
                if (row.Table.Columns.Contains("IsSkipAtFirstError"))
                {
                    object isSkipAtFirstErrorValue = row["IsSkipAtFirstError"];
                    if (isSkipAtFirstErrorValue != null)
                    {
                        bool isSkipAtFirstError;
                        if (!bool.TryParse(isSkipAtFirstErrorValue.ToString(), out isSkipAtFirstError))
                        {
                            isSkipAtFirstError = isSkipAtFirstErrorValue.ToString() == "1";
                        }
                        // IsSkipAtFirstError is the last column read. Reaching the return below
                        // means every block ran without throwing.
                        model.IsSkipAtFirstError = isSkipAtFirstError;
                    }

                }




                // This point is reached even when no column matched, so an empty or unrelated row
                // yields a default-valued TMOSSetting, not null.
                return model;
            }
            catch
            {
                // Here default is null for TMOSSetting. Callers must treat null as a failed read,
                // which is different from a row that simply lacked some columns.
                return default;
            }


        }



    }
}
