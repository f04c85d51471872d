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
            try
            {
                UniteCalTaskRelate model = new UniteCalTaskRelate();

                // DataColumnCollection.Contains matches names without regard to letter case, so a
                // column named "id" is also found. The indexer below then resolves the same
                // column.
                if (row.Table.Columns.Contains("ID"))
                {
                    object o = row["ID"];
                    long _ID;
                    // A DataRow indexer does not return null for an existing column. A database
                    // NULL arrives as DBNull.Value, whose ToString() is an empty string. That
                    // fails long.TryParse, so a NULL ID is skipped rather than becoming 0 by
                    // assignment. Values outside the long range or with a fraction, such as
                    // "12.0", are skipped the same way.
                    if (o != null && long.TryParse(o.ToString(), out _ID))
                    {
                        model.ID = _ID;
                    }

                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object o = row["TaskId"];
                    long _TaskId;
                    if (o != null && long.TryParse(o.ToString(), out _TaskId))
                    {
                        model.TaskId = _TaskId;
                    }

                }
                if (row.Table.Columns.Contains("RelayTaskId"))
                {
                    object o = row["RelayTaskId"];
                    long _RelayTaskId;
                    if (o != null && long.TryParse(o.ToString(), out _RelayTaskId))
                    {
                        model.RelayTaskId = _RelayTaskId;
                    }

                }
                if (row.Table.Columns.Contains("TaskName"))
                {
                    object o = row["TaskName"];
                    // The null check never filters anything here, because a NULL column is DBNull.
                    // DBNull.ToString() yields an empty string, so a NULL TaskName becomes "" and
                    // never null.
                    if (o != null)
                    {

                        model.TaskName = row["TaskName"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object o = row["IsChoosed"];
                    if (o != null)
                    {
                        bool value;
                        // Flags are accepted in two forms. bool.TryParse takes "True" or "false"
                        // in any letter case, with surrounding white space trimmed. When that
                        // fails, only the exact text "1" counts as true.
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            // Every other text gives false, including "0", "2", " 1", "yes" and
                            // the empty string from a NULL column. Unlike the numeric fields, a
                            // flag column that is present is therefore always assigned, so NULL
                            // overwrites any default with false.
                            value = o.ToString() == "1";
                        }
                        model.IsChoosed = value;
                    }

                }




                // Null is returned only when an exception occurs. A row without any of these
                // columns still gives a new, default-valued instance.
                return model;
            }
            catch
            {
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
            I _model = new I();
            _model.ID = model.ID;
            _model.CYC = model.CYC;
            _model.CH = model.CH;
            _model.POINT_NAME = model.POINT_NAME;
            _model.WarmMsg = model.WarmMsg;
            _model.Face = model.Face;
            _model.Time = model.Time;
            _model.TaskId = model.TaskId;
            _model.PointId = model.PointId;
            _model.StationName = model.StationName;
            _model.StationId = model.StationId;

            return _model;

        }
        /// <summary>
        /// Builds a WarmData from a row under the same rules as ToUniteCalTaskRelate. Absent, NULL
        /// or unparsable columns are skipped, strings become "" on NULL, and any exception yields
        /// null.
        /// </summary>
        public static WarmData ToWarmData(this DataRow row) 
        {
            try
            {
                WarmData model = new WarmData();

                if (row.Table.Columns.Contains("ID"))
                {
                    object o = row["ID"];
                    long _ID;
                    if (o != null && long.TryParse(o.ToString(), out _ID))
                    {
                        model.ID = _ID;
                    }

                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object o = row["CYC"];
                    int _CYC;
                    if (o != null && int.TryParse(o.ToString(), out _CYC))
                    {
                        model.CYC = _CYC;
                    }

                }
                if (row.Table.Columns.Contains("CH"))
                {
                    object o = row["CH"];
                    int _CH;
                    if (o != null && int.TryParse(o.ToString(), out _CH))
                    {
                        model.CH = _CH;
                    }

                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object o = row["POINT_NAME"];
                    if (o != null)
                    {

                        model.POINT_NAME = row["POINT_NAME"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("WarmMsg"))
                {
                    object o = row["WarmMsg"];
                    // WarmMsg is stored as its integer code. Any integer that parses is cast to
                    // ExecuteResult unchecked, so a number with no matching enum member still
                    // produces a value instead of being rejected.
                    int _WarmMsg;
                    if (o != null && int.TryParse(o.ToString(), out _WarmMsg))
                    {
                        model.WarmMsg = (TsControlor.CMD.ExecuteResult)_WarmMsg;
                    }

                }
                if (row.Table.Columns.Contains("Face"))
                {
                    object o = row["Face"];
                    int _Face;
                    // As with WarmMsg, the number is cast to TMC_FACE without checking that it
                    // names a defined member.
                    if (o != null && int.TryParse(o.ToString(), out _Face))
                    {
                        model.Face = (TsControlor.CMD.TMC_FACE)_Face;
                    }

                }
                if (row.Table.Columns.Contains("Time"))
                {
                    object o = row["Time"];
                    DateTime _Time;
                    // Parsing goes through text in the current culture. A DateTime column
                    // round-trips because ToString() and TryParse use the same culture. Text
                    // stored in another culture's format may fail, in which case Time is left
                    // unset, or it may swap day and month.
                    if (o != null && DateTime.TryParse(o.ToString(), out _Time))
                    {
                        model.Time = _Time;
                    }

                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object o = row["TaskId"];
                    long _TaskId;
                    if (o != null && long.TryParse(o.ToString(), out _TaskId))
                    {
                        model.TaskId = _TaskId;
                    }

                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object o = row["PointId"];
                    long _PointId;
                    if (o != null && long.TryParse(o.ToString(), out _PointId))
                    {
                        model.PointId = _PointId;
                    }

                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object o = row["StationName"];
                    if (o != null)
                    {

                        model.StationName = row["StationName"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object o = row["StationId"];
                    long _StationId;
                    if (o != null && long.TryParse(o.ToString(), out _StationId))
                    {
                        model.StationId = _StationId;
                    }

                }




                // As in the settings reader, a row with none of these columns still returns an
                // all-default WarmData, not null.
                return model;
            }
            catch
            {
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
            _model.dN = model.dN;
            _model.dE = model.dE;
            _model.dZ = model.dZ;
            _model.IsOnlyCheckSd = model.IsOnlyCheckSd;
            _model.DoubleC = model.DoubleC;
            _model.GetSdTimes = model.GetSdTimes;
            _model.ReSearchInterval = model.ReSearchInterval;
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
            _model.TurningAngleRegis = model.TurningAngleRegis;
            _model.PowerOffAllowInterval = model.PowerOffAllowInterval;
            _model.IsHdGrossErrorCheck = model.IsHdGrossErrorCheck;
            _model.RestartCycAndInstruWhileNoResponse = model.RestartCycAndInstruWhileNoResponse;
            _model.PowerOffIntervalWhileNoResponse = model.PowerOffIntervalWhileNoResponse;
            _model.CpExtraMsTime = model.CpExtraMsTime;
            _model.LRdSd = model.LRdSd;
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
            try
            {
                TMOSSetting model = new TMOSSetting();

                if (row.Table.Columns.Contains("ID"))
                {
                    object o = row["ID"];
                    long _ID;
                    if (o != null && long.TryParse(o.ToString(), out _ID))
                    {
                        model.ID = _ID;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyOneChOverflow"))
                {
                    object o = row["IsNotifyOneChOverflow"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            // This is the same two-form flag rule as IsChoosed: "True"/"False"
                            // text or an exact "1". Anything else, including NULL, is false.
                            value = o.ToString() == "1";
                        }
                        model.IsNotifyOneChOverflow = value;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyPointReadingDiffOverFlow"))
                {
                    object o = row["IsNotifyPointReadingDiffOverFlow"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsNotifyPointReadingDiffOverFlow = value;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyOneCycOrgldOverflow"))
                {
                    object o = row["IsNotifyOneCycOrgldOverflow"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsNotifyOneCycOrgldOverflow = value;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyNewestCycSendFail"))
                {
                    object o = row["IsNotifyNewestCycSendFail"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsNotifyNewestCycSendFail = value;
                    }

                }
                if (row.Table.Columns.Contains("IsNotifyCycCalFail"))
                {
                    object o = row["IsNotifyCycCalFail"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsNotifyCycCalFail = value;
                    }

                }
                if (row.Table.Columns.Contains("IsAutoSetTempAndPress"))
                {
                    object o = row["IsAutoSetTempAndPress"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsAutoSetTempAndPress = value;
                    }

                }
                if (row.Table.Columns.Contains("AutoShutDowATRMode"))
                {
                    object o = row["AutoShutDowATRMode"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.AutoShutDowATRMode = value;
                    }

                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object o = row["Name"];
                    if (o != null)
                    {

                        // A NULL Name becomes an empty string, not null, through
                        // DBNull.ToString().
                        model.Name = row["Name"].ToString();

                    }

                }
                if (row.Table.Columns.Contains("IsGrossErrorCheck"))
                {
                    object o = row["IsGrossErrorCheck"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsGrossErrorCheck = value;
                    }

                }
                if (row.Table.Columns.Contains("MaxGrossErrorOverFlowTimes"))
                {
                    object o = row["MaxGrossErrorOverFlowTimes"];
                    int _MaxGrossErrorOverFlowTimes;
                    if (o != null && int.TryParse(o.ToString(), out _MaxGrossErrorOverFlowTimes))
                    {
                        model.MaxGrossErrorOverFlowTimes = _MaxGrossErrorOverFlowTimes;
                    }

                }
                // Although these offsets are held as int, a stored value with a fraction, such as
                // "1.5", fails int.TryParse and leaves dN unchanged rather than rounding it.
                if (row.Table.Columns.Contains("dN"))
                {
                    object o = row["dN"];
                    int _dN;
                    if (o != null && int.TryParse(o.ToString(), out _dN))
                    {
                        model.dN = _dN;
                    }

                }
                if (row.Table.Columns.Contains("dE"))
                {
                    object o = row["dE"];
                    int _dE;
                    if (o != null && int.TryParse(o.ToString(), out _dE))
                    {
                        model.dE = _dE;
                    }

                }
                if (row.Table.Columns.Contains("dZ"))
                {
                    object o = row["dZ"];
                    int _dZ;
                    if (o != null && int.TryParse(o.ToString(), out _dZ))
                    {
                        model.dZ = _dZ;
                    }

                }
                if (row.Table.Columns.Contains("IsOnlyCheckSd"))
                {
                    object o = row["IsOnlyCheckSd"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsOnlyCheckSd = value;
                    }

                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    object o = row["DoubleC"];
                    int _DoubleC;
                    if (o != null && int.TryParse(o.ToString(), out _DoubleC))
                    {
                        model.DoubleC = _DoubleC;
                    }

                }
                if (row.Table.Columns.Contains("GetSdTimes"))
                {
                    object o = row["GetSdTimes"];
                    int _GetSdTimes;
                    if (o != null && int.TryParse(o.ToString(), out _GetSdTimes))
                    {
                        model.GetSdTimes = _GetSdTimes;
                    }

                }
                if (row.Table.Columns.Contains("ReSearchInterval"))
                {
                    object o = row["ReSearchInterval"];
                    int _ReSearchInterval;
                    if (o != null && int.TryParse(o.ToString(), out _ReSearchInterval))
                    {
                        model.ReSearchInterval = _ReSearchInterval;
                    }

                }
                if (row.Table.Columns.Contains("HarReadingDiff"))
                {
                    object o = row["HarReadingDiff"];
                    int _HarReadingDiff;
                    if (o != null && int.TryParse(o.ToString(), out _HarReadingDiff))
                    {
                        model.HarReadingDiff = _HarReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("VarReadingDiff"))
                {
                    object o = row["VarReadingDiff"];
                    int _VarReadingDiff;
                    if (o != null && int.TryParse(o.ToString(), out _VarReadingDiff))
                    {
                        model.VarReadingDiff = _VarReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("SdReadingDiff"))
                {
                    object o = row["SdReadingDiff"];
                    int _SdReadingDiff;
                    if (o != null && int.TryParse(o.ToString(), out _SdReadingDiff))
                    {
                        model.SdReadingDiff = _SdReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("HdReadingDiff"))
                {
                    object o = row["HdReadingDiff"];
                    int _HdReadingDiff;
                    if (o != null && int.TryParse(o.ToString(), out _HdReadingDiff))
                    {
                        model.HdReadingDiff = _HdReadingDiff;
                    }

                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    object o = row["IndexError"];
                    int _IndexError;
                    if (o != null && int.TryParse(o.ToString(), out _IndexError))
                    {
                        model.IndexError = _IndexError;
                    }

                }
                if (row.Table.Columns.Contains("HalfChRegZeroDiff"))
                {
                    object o = row["HalfChRegZeroDiff"];
                    int _HalfChRegZeroDiff;
                    if (o != null && int.TryParse(o.ToString(), out _HalfChRegZeroDiff))
                    {
                        model.HalfChRegZeroDiff = _HalfChRegZeroDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenChRegZeroDiff"))
                {
                    object o = row["BetweenChRegZeroDiff"];
                    int _BetweenChRegZeroDiff;
                    if (o != null && int.TryParse(o.ToString(), out _BetweenChRegZeroDiff))
                    {
                        model.BetweenChRegZeroDiff = _BetweenChRegZeroDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenCh2CDiff"))
                {
                    object o = row["BetweenCh2CDiff"];
                    int _BetweenCh2CDiff;
                    if (o != null && int.TryParse(o.ToString(), out _BetweenCh2CDiff))
                    {
                        model.BetweenCh2CDiff = _BetweenCh2CDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenChIndexErrorDiff"))
                {
                    object o = row["BetweenChIndexErrorDiff"];
                    int _BetweenChIndexErrorDiff;
                    if (o != null && int.TryParse(o.ToString(), out _BetweenChIndexErrorDiff))
                    {
                        model.BetweenChIndexErrorDiff = _BetweenChIndexErrorDiff;
                    }

                }
                if (row.Table.Columns.Contains("BetweenChSdDiff"))
                {
                    object o = row["BetweenChSdDiff"];
                    int _BetweenChSdDiff;
                    if (o != null && int.TryParse(o.ToString(), out _BetweenChSdDiff))
                    {
                        model.BetweenChSdDiff = _BetweenChSdDiff;
                    }

                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    object o = row["dSD"];
                    int _dSD;
                    if (o != null && int.TryParse(o.ToString(), out _dSD))
                    {
                        model.dSD = _dSD;
                    }

                }
                if (row.Table.Columns.Contains("CloseInstrument"))
                {
                    object o = row["CloseInstrument"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.CloseInstrument = value;
                    }

                }
                if (row.Table.Columns.Contains("InstruMaxNoResponseTime"))
                {
                    object o = row["InstruMaxNoResponseTime"];
                    int _InstruMaxNoResponseTime;
                    if (o != null && int.TryParse(o.ToString(), out _InstruMaxNoResponseTime))
                    {
                        model.InstruMaxNoResponseTime = _InstruMaxNoResponseTime;
                    }

                }
                if (row.Table.Columns.Contains("IgnoreSomeTsWarning"))
                {
                    object o = row["IgnoreSomeTsWarning"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IgnoreSomeTsWarning = value;
                    }

                }
                if (row.Table.Columns.Contains("CheckPOON"))
                {
                    object o = row["CheckPOON"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.CheckPOON = value;
                    }

                }
                if (row.Table.Columns.Contains("MaxCycMsTime"))
                {
                    object o = row["MaxCycMsTime"];
                    int _MaxCycMsTime;
                    if (o != null && int.TryParse(o.ToString(), out _MaxCycMsTime))
                    {
                        model.MaxCycMsTime = _MaxCycMsTime;
                    }

                }
                if (row.Table.Columns.Contains("RestrictCycMsTime"))
                {
                    object o = row["RestrictCycMsTime"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.RestrictCycMsTime = value;
                    }

                }
                if (row.Table.Columns.Contains("CheckAngle"))
                {
                    object o = row["CheckAngle"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.CheckAngle = value;
                    }

                }
                if (row.Table.Columns.Contains("ReSearchTime"))
                {
                    object o = row["ReSearchTime"];
                    int _ReSearchTime;
                    if (o != null && int.TryParse(o.ToString(), out _ReSearchTime))
                    {
                        model.ReSearchTime = _ReSearchTime;
                    }

                }
                if (row.Table.Columns.Contains("CpExtraReSearchTime"))
                {
                    object o = row["CpExtraReSearchTime"];
                    int _CpExtraReSearchTime;
                    if (o != null && int.TryParse(o.ToString(), out _CpExtraReSearchTime))
                    {
                        model.CpExtraReSearchTime = _CpExtraReSearchTime;
                    }

                }
                if (row.Table.Columns.Contains("AutoPause"))
                {
                    object o = row["AutoPause"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.AutoPause = value;
                    }

                }
                if (row.Table.Columns.Contains("AlwaysCW"))
                {
                    object o = row["AlwaysCW"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.AlwaysCW = value;
                    }

                }
                if (row.Table.Columns.Contains("AutoUpdateStudyPoint"))
                {
                    object o = row["AutoUpdateStudyPoint"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.AutoUpdateStudyPoint = value;
                    }

                }
                if (row.Table.Columns.Contains("TurningAngleRegis"))
                {
                    object o = row["TurningAngleRegis"];
                    double _TurningAngleRegis;
                    // double.TryParse uses the current culture and allows thousands separators.
                    // Under a culture whose group separator is ".", text such as "1.5" parses as
                    // 15 rather than failing. A double-typed column still round-trips, because
                    // ToString() uses the same culture.
                    if (o != null && double.TryParse(o.ToString(), out _TurningAngleRegis))
                    {
                        model.TurningAngleRegis = _TurningAngleRegis;
                    }

                }
                if (row.Table.Columns.Contains("PowerOffAllowInterval"))
                {
                    object o = row["PowerOffAllowInterval"];
                    int _PowerOffAllowInterval;
                    if (o != null && int.TryParse(o.ToString(), out _PowerOffAllowInterval))
                    {
                        model.PowerOffAllowInterval = _PowerOffAllowInterval;
                    }

                }
                if (row.Table.Columns.Contains("IsHdGrossErrorCheck"))
                {
                    object o = row["IsHdGrossErrorCheck"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsHdGrossErrorCheck = value;
                    }

                }
                if (row.Table.Columns.Contains("RestartCycAndInstruWhileNoResponse"))
                {
                    object o = row["RestartCycAndInstruWhileNoResponse"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.RestartCycAndInstruWhileNoResponse = value;
                    }

                }
                if (row.Table.Columns.Contains("PowerOffIntervalWhileNoResponse"))
                {
                    object o = row["PowerOffIntervalWhileNoResponse"];
                    int _PowerOffIntervalWhileNoResponse;
                    if (o != null && int.TryParse(o.ToString(), out _PowerOffIntervalWhileNoResponse))
                    {
                        model.PowerOffIntervalWhileNoResponse = _PowerOffIntervalWhileNoResponse;
                    }

                }
                if (row.Table.Columns.Contains("CpExtraMsTime"))
                {
                    object o = row["CpExtraMsTime"];
                    int _CpExtraMsTime;
                    if (o != null && int.TryParse(o.ToString(), out _CpExtraMsTime))
                    {
                        model.CpExtraMsTime = _CpExtraMsTime;
                    }

                }
                if (row.Table.Columns.Contains("LRdSd"))
                {
                    object o = row["LRdSd"];
                    double _LRdSd;
                    // This is parsed like TurningAngleRegis, so the same culture rule applies to
                    // the separator.
                    if (o != null && double.TryParse(o.ToString(), out _LRdSd))
                    {
                        model.LRdSd = _LRdSd;
                    }

                }
                if (row.Table.Columns.Contains("IsSkipAtFirstError"))
                {
                    object o = row["IsSkipAtFirstError"];
                    if (o != null)
                    {
                        bool value;
                        if (!bool.TryParse(o.ToString(), out value))
                        {
                            value = o.ToString() == "1";
                        }
                        model.IsSkipAtFirstError = value;
                    }

                }




                // This point is reached even when no column matched, so an empty or unrelated row
                // yields a default-valued TMOSSetting, not null.
                return model;
            }
            catch
            {
                return default;
            }


        }



    }
}
