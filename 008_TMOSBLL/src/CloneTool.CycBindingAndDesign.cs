/*
 * Converts ADO.NET DataRow values into several model types and makes field-by-field copies of
 * those models. Each model type has a generic Clone<I> that builds a new I (the model type or a
 * subclass) and copies a fixed set of properties, and the first four types also have a reader that
 * builds the model from a row. Every reader follows one pattern: a column is read only if the
 * row's table has it, its value is turned into a string and parsed into the property's type, and a
 * value that fails to parse leaves the property at whatever the model's constructor set. Boolean
 * columns accept either "True"/"False" or "1", and any exception inside a reader makes it return
 * null instead of a partly filled model. The methods shown keep no state of their own, so they can
 * be called in any order.
 */
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        public static I Clone<I>(this CycBindingBaseKey model) where I : CycBindingBaseKey, new()
        {
            I copy = new I();
            copy.CYC = model.CYC;
            copy.DisplayCyc = model.DisplayCyc;
            copy.ID = model.ID;
            copy.POINT_NAME = model.POINT_NAME;
            copy.BaseCyc = model.BaseCyc;
            copy.BaseKey = model.BaseKey;
            copy.InheritAc = model.InheritAc;
            copy.InheritCyc = model.InheritCyc;
            copy.InheritCYC = model.InheritCYC;
            copy.InheritPoint = model.InheritPoint;
            copy.IsChoosed = model.IsChoosed;
            copy.TaskId = model.TaskId;
            copy.PointId = model.PointId;
            copy.InheritPointId = model.InheritPointId;
            return copy;
        }
        /// <summary>
        /// Reads a CycBindingBaseKey from a row whose table may hold any subset of the fourteen
        /// property names. A missing column leaves that property at its constructor value, so the
        /// same reader serves queries that select only some fields. CYC, BaseCyc and InheritCYC go
        /// through int.TryParse, and ID, TaskId, PointId and InheritPointId go through
        /// long.TryParse. For example, a stored 3000000000 in CYC fails int parsing, so CYC stays
        /// at its default while the rest of the row is still read.
        /// </summary>
        public static CycBindingBaseKey ToCycBindingBaseKey(this DataRow row)
        {
            // The try wraps the whole read. A null row throws at row.Table, and a deleted row
            // throws when its values are accessed; both end in the catch and yield null, so
            // callers check for null rather than catching an exception.
            try
            {
                CycBindingBaseKey model = new CycBindingBaseKey();
                // Presence is checked before each read because indexing a DataRow by a name its
                // table lacks throws ArgumentException. Here that would send the whole row to the
                // catch and return null.
                if (row.Table.Columns.Contains("CYC"))
                {
                    // For a database NULL, the indexer returns DBNull.Value, not null, so the test
                    // below lets it through. DBNull converts to an empty string, int.TryParse
                    // rejects that, and CYC keeps its default.
                    object o_CYC = row["CYC"];
                    if (o_CYC != null)
                    {
                        int _CYC;
                        // Parsing the string form instead of casting lets the column be of any
                        // type whose text is an integer. An int 7, a long 7 or a string "7" all
                        // give 7. A decimal 7.0 produces text with a fractional part, which
                        // int.TryParse rejects, leaving CYC unchanged.
                        if (int.TryParse(o_CYC.ToString(), out _CYC))
                            model.CYC = _CYC;
                    }
                }
                if (row.Table.Columns.Contains("DisplayCyc"))
                {
                    object o_DisplayCyc = row["DisplayCyc"];
                    // Text properties take ToString() of the value directly, with no parsing. A
                    // database NULL therefore arrives as an empty string rather than null, and a
                    // numeric column arrives as its current-culture text.
                    if (o_DisplayCyc != null)
                        model.DisplayCyc = row["DisplayCyc"].ToString();
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    object o_ID = row["ID"];
                    if (o_ID != null)
                    {
                        long _ID;
                        // ID is a long, so values up to long's range parse. Text with a fraction,
                        // or a number beyond that range, leaves ID at its default.
                        if (long.TryParse(o_ID.ToString(), out _ID))
                            model.ID = _ID;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object o_POINT_NAME = row["POINT_NAME"];
                    if (o_POINT_NAME != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }
                if (row.Table.Columns.Contains("BaseCyc"))
                {
                    object o_BaseCyc = row["BaseCyc"];
                    if (o_BaseCyc != null)
                    {
                        int _BaseCyc;
                        if (int.TryParse(o_BaseCyc.ToString(), out _BaseCyc))
                            model.BaseCyc = _BaseCyc;
                    }
                }
                if (row.Table.Columns.Contains("BaseKey"))
                {
                    object o_BaseKey = row["BaseKey"];
                    if (o_BaseKey != null)
                        model.BaseKey = row["BaseKey"].ToString();
                }
                if (row.Table.Columns.Contains("InheritAc"))
                {
                    object o_InheritAc = row["InheritAc"];
                    if (o_InheritAc != null)
                    {
                        bool _InheritAc;
                        // bool.TryParse accepts only "True" or "False", case-insensitive and with
                        // surrounding whitespace allowed. Anything else falls back to comparing
                        // the text with "1". Traces: a bit column holding true gives "True", which
                        // is true; an int column holding 1 gives "1", which is true; 0, 2 or a
                        // NULL (empty text) all give false.
                        if (!bool.TryParse(o_InheritAc.ToString(), out _InheritAc))
                            _InheritAc = o_InheritAc.ToString() == "1";
                        // Unlike the numeric fields, a flag is assigned on every path once its
                        // column exists. An unparsable value therefore writes false over any
                        // default the constructor set instead of leaving it in place.
                        model.InheritAc = _InheritAc;

                    }
                }
                if (row.Table.Columns.Contains("InheritCyc"))
                {
                    object o_InheritCyc = row["InheritCyc"];
                    if (o_InheritCyc != null)
                        model.InheritCyc = row["InheritCyc"].ToString();
                }
                // InheritCyc above and InheritCYC here differ only in letter case.
                // DataColumnCollection name lookups fall back to a case-insensitive match when
                // there is no exact one, so a table with just one of the two columns feeds both
                // properties: the text property gets the raw text and this int property gets the
                // parsed number.
                if (row.Table.Columns.Contains("InheritCYC"))
                {
                    object o_InheritCYC = row["InheritCYC"];
                    if (o_InheritCYC != null)
                    {
                        int _InheritCYC;
                        if (int.TryParse(o_InheritCYC.ToString(), out _InheritCYC))
                            model.InheritCYC = _InheritCYC;
                    }
                }
                if (row.Table.Columns.Contains("InheritPoint"))
                {
                    object o_InheritPoint = row["InheritPoint"];
                    if (o_InheritPoint != null)
                        model.InheritPoint = row["InheritPoint"].ToString();
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object o_IsChoosed = row["IsChoosed"];
                    if (o_IsChoosed != null)
                    {
                        bool _IsChoosed;
                        if (!bool.TryParse(o_IsChoosed.ToString(), out _IsChoosed))
                            _IsChoosed = o_IsChoosed.ToString() == "1";
                        model.IsChoosed = _IsChoosed;

                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object o_TaskId = row["TaskId"];
                    if (o_TaskId != null)
                    {
                        long _TaskId;
                        if (long.TryParse(o_TaskId.ToString(), out _TaskId))
                            model.TaskId = _TaskId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object o_PointId = row["PointId"];
                    if (o_PointId != null)
                    {
                        long _PointId;
                        if (long.TryParse(o_PointId.ToString(), out _PointId))
                            model.PointId = _PointId;
                    }
                }
                if (row.Table.Columns.Contains("InheritPointId"))
                {
                    object o_InheritPointId = row["InheritPointId"];
                    if (o_InheritPointId != null)
                    {
                        long _InheritPointId;
                        if (long.TryParse(o_InheritPointId.ToString(), out _InheritPointId))
                            model.InheritPointId = _InheritPointId;
                    }
                }
                // Reaching here means every present column was visited. Parse failures are silent,
                // so the returned model does not show which fields came from the row and which are
                // defaults.
                return model;
            }
            catch
            {
                // Any exception discards the partly filled model. The exception itself is neither
                // logged nor rethrown.
                return null;
            }
        }
       

        public static I Clone<I>(this CycDeleteRecord model) where I : CycDeleteRecord, new()
        {
            I copy = new I();
            copy.ID = model.ID;
            copy.CYC = model.CYC;
            copy.Time = model.Time;
            copy.Remark = model.Remark;
            copy.TaskId = model.TaskId;
            return copy;
        }
        /// <summary>
        /// Builds a CycDeleteRecord from whichever of ID, CYC, Time, Remark and TaskId the row's
        /// table has. It uses the same presence check, string conversion and TryParse steps as the
        /// reader above and returns null if anything throws.
        /// </summary>
        public static CycDeleteRecord ToCycDeleteRecord(this DataRow row)
        {
            try
            {
                CycDeleteRecord model = new CycDeleteRecord();
                if (row.Table.Columns.Contains("ID"))
                {
                    object o_ID = row["ID"];
                    if (o_ID != null)
                    {
                        long _ID;
                        if (long.TryParse(o_ID.ToString(), out _ID))
                            model.ID = _ID;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object o_CYC = row["CYC"];
                    if (o_CYC != null)
                    {
                        int _CYC;
                        if (int.TryParse(o_CYC.ToString(), out _CYC))
                            model.CYC = _CYC;
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    object o_Time = row["Time"];
                    if (o_Time != null)
                    {
                        DateTime _Time;
                        // The time goes through its default string form, which is written and
                        // parsed with the current culture. That round trip drops what the default
                        // format does not show: 08:15:30.750 comes back as 08:15:30, with Kind
                        // Unspecified. A NULL gives empty text, which fails to parse and leaves
                        // Time at its default.
                        if (DateTime.TryParse(o_Time.ToString(), out _Time))
                            model.Time = _Time;
                    }
                }
                if (row.Table.Columns.Contains("Remark"))
                {
                    object o_Remark = row["Remark"];
                    // Remark is copied as text, so a NULL in the column gives an empty Remark
                    // rather than null.
                    if (o_Remark != null)
                        model.Remark = row["Remark"].ToString();
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object o_TaskId = row["TaskId"];
                    if (o_TaskId != null)
                    {
                        long _TaskId;
                        if (long.TryParse(o_TaskId.ToString(), out _TaskId))
                            model.TaskId = _TaskId;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
       
        /// <summary>
        /// Copies the eighteen CycFixCoordinateBase properties into a new I. These include the N, E
        /// and Z coordinates, the three dAvg values, the CalculationMethod enum and the IsChoosed
        /// flag. Nothing else on the source or on a subclass is transferred.
        /// </summary>
        public static I Clone<I>(this CycFixCoordinateBase model) where I : CycFixCoordinateBase, new()
        {
            I copy = new I();
            copy.ID = model.ID;
            copy.PointId = model.PointId;
            copy.TaskId = model.TaskId;
            copy.StationId = model.StationId;
            copy.POINT_NAME = model.POINT_NAME;
            copy.StationName = model.StationName;
            copy.Time = model.Time;
            copy.dAvgHar = model.dAvgHar;
            copy.dAvgVar = model.dAvgVar;
            copy.dAvgSD = model.dAvgSD;
            copy.N = model.N;
            copy.E = model.E;
            copy.Z = model.Z;
            copy.SourceCyc = model.SourceCyc;
            copy.CalculationMethod = model.CalculationMethod;
            copy.Name = model.Name;
            copy.StartUseCyc = model.StartUseCyc;
            copy.IsChoosed = model.IsChoosed;
            return copy;
        }
        /// <summary>
        /// Reads a CycFixCoordinateBase with the same per-column pattern. Id columns are parsed as
        /// long, coordinates and averages as double, SourceCyc and StartUseCyc as int, Time as
        /// DateTime, and CalculationMethod through an int cast. Any exception returns null.
        /// </summary>
        public static CycFixCoordinateBase ToCycFixCoordinateBase(this DataRow row)
        {
            try
            {
                CycFixCoordinateBase model = new CycFixCoordinateBase();
                if (row.Table.Columns.Contains("ID"))
                {
                    object o_ID = row["ID"];
                    if (o_ID != null)
                    {
                        long _ID;
                        if (long.TryParse(o_ID.ToString(), out _ID))
                            model.ID = _ID;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object o_PointId = row["PointId"];
                    if (o_PointId != null)
                    {
                        long _PointId;
                        if (long.TryParse(o_PointId.ToString(), out _PointId))
                            model.PointId = _PointId;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object o_TaskId = row["TaskId"];
                    if (o_TaskId != null)
                    {
                        long _TaskId;
                        if (long.TryParse(o_TaskId.ToString(), out _TaskId))
                            model.TaskId = _TaskId;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object o_StationId = row["StationId"];
                    if (o_StationId != null)
                    {
                        long _StationId;
                        if (long.TryParse(o_StationId.ToString(), out _StationId))
                            model.StationId = _StationId;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object o_POINT_NAME = row["POINT_NAME"];
                    if (o_POINT_NAME != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object o_StationName = row["StationName"];
                    if (o_StationName != null)
                        model.StationName = row["StationName"].ToString();
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    object o_Time = row["Time"];
                    if (o_Time != null)
                    {
                        DateTime _Time;
                        if (DateTime.TryParse(o_Time.ToString(), out _Time))
                            model.Time = _Time;
                    }
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    object o_dAvgHar = row["dAvgHar"];
                    if (o_dAvgHar != null)
                    {
                        double _dAvgHar;
                        // double.TryParse uses the current culture, as does the ToString() before
                        // it, so a double column holding 12.5 round-trips to 12.5. A text column
                        // holding "12.5" fails under a culture whose decimal separator is a comma,
                        // leaving dAvgHar at its default. Group separators are accepted, so
                        // "1,250" reads as 1250 in a culture that uses commas for thousands.
                        if (double.TryParse(o_dAvgHar.ToString(), out _dAvgHar))
                            model.dAvgHar = _dAvgHar;
                    }
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    object o_dAvgVar = row["dAvgVar"];
                    if (o_dAvgVar != null)
                    {
                        double _dAvgVar;
                        if (double.TryParse(o_dAvgVar.ToString(), out _dAvgVar))
                            model.dAvgVar = _dAvgVar;
                    }
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    object o_dAvgSD = row["dAvgSD"];
                    if (o_dAvgSD != null)
                    {
                        double _dAvgSD;
                        if (double.TryParse(o_dAvgSD.ToString(), out _dAvgSD))
                            model.dAvgSD = _dAvgSD;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object o_N = row["N"];
                    if (o_N != null)
                    {
                        double _N;
                        // N, E and Z are parsed independently. One unparsable coordinate leaves
                        // only that axis at its default while the others are filled.
                        if (double.TryParse(o_N.ToString(), out _N))
                            model.N = _N;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object o_E = row["E"];
                    if (o_E != null)
                    {
                        double _E;
                        if (double.TryParse(o_E.ToString(), out _E))
                            model.E = _E;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object o_Z = row["Z"];
                    if (o_Z != null)
                    {
                        double _Z;
                        if (double.TryParse(o_Z.ToString(), out _Z))
                            model.Z = _Z;
                    }
                }
                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    object o_SourceCyc = row["SourceCyc"];
                    if (o_SourceCyc != null)
                    {
                        int _SourceCyc;
                        if (int.TryParse(o_SourceCyc.ToString(), out _SourceCyc))
                            model.SourceCyc = _SourceCyc;
                    }
                }
                if (row.Table.Columns.Contains("CalculationMethod"))
                {
                    object o_CalculationMethod = row["CalculationMethod"];
                    if (o_CalculationMethod != null)
                    {
                        int _CalculationMethod;
                        // The integer is cast straight to CalculationMethod. C# enum casts do not
                        // check range, so a stored 99 becomes an enum value with no named member
                        // rather than a parse failure, and reaches callers as such.
                        if (int.TryParse(o_CalculationMethod.ToString(), out _CalculationMethod))
                            model.CalculationMethod = (CalculationMethod)_CalculationMethod;
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object o_Name = row["Name"];
                    if (o_Name != null)
                        model.Name = row["Name"].ToString();
                }
                if (row.Table.Columns.Contains("StartUseCyc"))
                {
                    object o_StartUseCyc = row["StartUseCyc"];
                    if (o_StartUseCyc != null)
                    {
                        int _StartUseCyc;
                        if (int.TryParse(o_StartUseCyc.ToString(), out _StartUseCyc))
                            model.StartUseCyc = _StartUseCyc;
                    }
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object o_IsChoosed = row["IsChoosed"];
                    if (o_IsChoosed != null)
                    {
                        bool _IsChoosed;
                        if (!bool.TryParse(o_IsChoosed.ToString(), out _IsChoosed))
                            _IsChoosed = o_IsChoosed.ToString() == "1";
                        // A NULL or unrecognised flag value becomes false here, as in the other
                        // readers.
                        model.IsChoosed = _IsChoosed;

                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Copies ID, SpId1, SpId2, DesignSpId1, DesignSpId2, Point1 and Point2 into a new I.
        /// Point1 and Point2 are assigned directly, and whatever they hold is not cloned further by
        /// this method.
        /// </summary>
        public static I Clone<I>(this DesignMeasurePath model) where I : DesignMeasurePath, new()
        {
            I copy = new I();
            copy.ID = model.ID;
            copy.SpId1 = model.SpId1;
            copy.SpId2 = model.SpId2;
            copy.DesignSpId1 = model.DesignSpId1;
            copy.DesignSpId2 = model.DesignSpId2;
            copy.Point1 = model.Point1;
            copy.Point2 = model.Point2;
            return copy;
        }
        /// <summary>
        /// Reads a DesignMeasurePath from a row. Only the five id columns are looked up, all parsed
        /// as long, so Point1 and Point2 on the result are whatever the DesignMeasurePath
        /// constructor sets. Any exception yields null.
        /// </summary>
        public static DesignMeasurePath ToDesignMeasurePath(this DataRow row)
        {
            try
            {
                DesignMeasurePath model = new DesignMeasurePath();
                if (row.Table.Columns.Contains("ID"))
                {
                    object o_ID = row["ID"];
                    if (o_ID != null)
                    {
                        long _ID;
                        if (long.TryParse(o_ID.ToString(), out _ID))
                            model.ID = _ID;
                    }
                }
                // SpId1 and SpId2 are parsed separately. A row where only one parses yields a
                // model with the other still at its default, not a failure.
                if (row.Table.Columns.Contains("SpId1"))
                {
                    object o_SpId1 = row["SpId1"];
                    if (o_SpId1 != null)
                    {
                        long _SpId1;
                        if (long.TryParse(o_SpId1.ToString(), out _SpId1))
                            model.SpId1 = _SpId1;
                    }
                }
                if (row.Table.Columns.Contains("SpId2"))
                {
                    object o_SpId2 = row["SpId2"];
                    if (o_SpId2 != null)
                    {
                        long _SpId2;
                        if (long.TryParse(o_SpId2.ToString(), out _SpId2))
                            model.SpId2 = _SpId2;
                    }
                }
                if (row.Table.Columns.Contains("DesignSpId1"))
                {
                    object o_DesignSpId1 = row["DesignSpId1"];
                    if (o_DesignSpId1 != null)
                    {
                        long _DesignSpId1;
                        if (long.TryParse(o_DesignSpId1.ToString(), out _DesignSpId1))
                            model.DesignSpId1 = _DesignSpId1;
                    }
                }
                if (row.Table.Columns.Contains("DesignSpId2"))
                {
                    object o_DesignSpId2 = row["DesignSpId2"];
                    if (o_DesignSpId2 != null)
                    {
                        long _DesignSpId2;
                        if (long.TryParse(o_DesignSpId2.ToString(), out _DesignSpId2))
                            model.DesignSpId2 = _DesignSpId2;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
       
        /// <summary>
        /// Copies the name, N, E, Z, the four Is flags, TargetHeight, STATION_HIGHT and the six D
        /// values into a new I. The type is written with its full TMOS_DAL.MODEL namespace here and
        /// in the reader below, so both methods bind to that type specifically.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.DesignStudyPoint model) where I : TMOS_DAL.MODEL.DesignStudyPoint, new()
        {
            I copy = new I();
            copy.ID = model.ID;
            copy.POINT_NAME = model.POINT_NAME;
            copy.N = model.N;
            copy.E = model.E;
            copy.Z = model.Z;
            copy.IsControlPoint = model.IsControlPoint;
            copy.IsVerControlPoint = model.IsVerControlPoint;
            copy.IsStation = model.IsStation;
            copy.IsInitialPoint = model.IsInitialPoint;
            copy.TargetHeight = model.TargetHeight;
            copy.STATION_HIGHT = model.STATION_HIGHT;
            copy.Dnn = model.Dnn;
            copy.Dee = model.Dee;
            copy.Dzz = model.Dzz;
            copy.Dne = model.Dne;
            copy.Dnz = model.Dnz;
            copy.Dez = model.Dez;
            return copy;
        }
        /// <summary>
        /// Builds a DesignStudyPoint from a row. ID is parsed as long; N, E, Z, the two heights and
        /// the six D columns as double; and the four Is columns as flags. Each flag is always
        /// assigned once its column is present, so a NULL IsControlPoint yields false rather than
        /// the constructor default.
        /// </summary>
        public static TMOS_DAL.MODEL.DesignStudyPoint ToDesignStudyPoint(this DataRow row)
        {
            try
            {
                TMOS_DAL.MODEL.DesignStudyPoint model = new TMOS_DAL.MODEL.DesignStudyPoint();
                if (row.Table.Columns.Contains("ID"))
                {
                    object o_ID = row["ID"];
                    if (o_ID != null)
                    {
                        long _ID;
                        if (long.TryParse(o_ID.ToString(), out _ID))
                            model.ID = _ID;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object o_POINT_NAME = row["POINT_NAME"];
                    if (o_POINT_NAME != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object o_N = row["N"];
                    if (o_N != null)
                    {
                        double _N;
                        if (double.TryParse(o_N.ToString(), out _N))
                            model.N = _N;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object o_E = row["E"];
                    if (o_E != null)
                    {
                        double _E;
                        if (double.TryParse(o_E.ToString(), out _E))
                            model.E = _E;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object o_Z = row["Z"];
                    if (o_Z != null)
                    {
                        double _Z;
                        if (double.TryParse(o_Z.ToString(), out _Z))
                            model.Z = _Z;
                    }
                }
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    object o_IsControlPoint = row["IsControlPoint"];
                    if (o_IsControlPoint != null)
                    {
                        bool _IsControlPoint;
                        // This follows the same flag rule as the others. "True" or "False" text
                        // parses directly; otherwise only the text "1" means true, so a stored "Y"
                        // or -1 reads as false.
                        if (!bool.TryParse(o_IsControlPoint.ToString(), out _IsControlPoint))
                            _IsControlPoint = o_IsControlPoint.ToString() == "1";
                        model.IsControlPoint = _IsControlPoint;

                    }
                }
                if (row.Table.Columns.Contains("IsVerControlPoint"))
                {
                    object o_IsVerControlPoint = row["IsVerControlPoint"];
                    if (o_IsVerControlPoint != null)
                    {
                        bool _IsVerControlPoint;
                        if (!bool.TryParse(o_IsVerControlPoint.ToString(), out _IsVerControlPoint))
                            _IsVerControlPoint = o_IsVerControlPoint.ToString() == "1";
                        model.IsVerControlPoint = _IsVerControlPoint;

                    }
                }
                if (row.Table.Columns.Contains("IsStation"))
                {
                    object o_IsStation = row["IsStation"];
                    if (o_IsStation != null)
                    {
                        bool _IsStation;
                        if (!bool.TryParse(o_IsStation.ToString(), out _IsStation))
                            _IsStation = o_IsStation.ToString() == "1";
                        model.IsStation = _IsStation;

                    }
                }
                if (row.Table.Columns.Contains("IsInitialPoint"))
                {
                    object o_IsInitialPoint = row["IsInitialPoint"];
                    if (o_IsInitialPoint != null)
                    {
                        bool _IsInitialPoint;
                        if (!bool.TryParse(o_IsInitialPoint.ToString(), out _IsInitialPoint))
                            _IsInitialPoint = o_IsInitialPoint.ToString() == "1";
                        model.IsInitialPoint = _IsInitialPoint;

                    }
                }
                // TargetHeight and STATION_HIGHT are parsed independently of the coordinates, so a
                // missing height column leaves only that height at its default.
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    object o_TargetHeight = row["TargetHeight"];
                    if (o_TargetHeight != null)
                    {
                        double _TargetHeight;
                        if (double.TryParse(o_TargetHeight.ToString(), out _TargetHeight))
                            model.TargetHeight = _TargetHeight;
                    }
                }
                if (row.Table.Columns.Contains("STATION_HIGHT"))
                {
                    object o_STATION_HIGHT = row["STATION_HIGHT"];
                    if (o_STATION_HIGHT != null)
                    {
                        double _STATION_HIGHT;
                        if (double.TryParse(o_STATION_HIGHT.ToString(), out _STATION_HIGHT))
                            model.STATION_HIGHT = _STATION_HIGHT;
                    }
                }
                // The six D columns are read one by one. A missing or unparsable entry leaves just
                // that value at its default, so the result can mix values from the row with
                // defaults.
                if (row.Table.Columns.Contains("Dnn"))
                {
                    object o_Dnn = row["Dnn"];
                    if (o_Dnn != null)
                    {
                        double _Dnn;
                        if (double.TryParse(o_Dnn.ToString(), out _Dnn))
                            model.Dnn = _Dnn;
                    }
                }
                if (row.Table.Columns.Contains("Dee"))
                {
                    object o_Dee = row["Dee"];
                    if (o_Dee != null)
                    {
                        double _Dee;
                        if (double.TryParse(o_Dee.ToString(), out _Dee))
                            model.Dee = _Dee;
                    }
                }
                if (row.Table.Columns.Contains("Dzz"))
                {
                    object o_Dzz = row["Dzz"];
                    if (o_Dzz != null)
                    {
                        double _Dzz;
                        if (double.TryParse(o_Dzz.ToString(), out _Dzz))
                            model.Dzz = _Dzz;
                    }
                }
                if (row.Table.Columns.Contains("Dne"))
                {
                    object o_Dne = row["Dne"];
                    if (o_Dne != null)
                    {
                        double _Dne;
                        if (double.TryParse(o_Dne.ToString(), out _Dne))
                            model.Dne = _Dne;
                    }
                }
                if (row.Table.Columns.Contains("Dnz"))
                {
                    object o_Dnz = row["Dnz"];
                    if (o_Dnz != null)
                    {
                        double _Dnz;
                        if (double.TryParse(o_Dnz.ToString(), out _Dnz))
                            model.Dnz = _Dnz;
                    }
                }
                if (row.Table.Columns.Contains("Dez"))
                {
                    object o_Dez = row["Dez"];
                    if (o_Dez != null)
                    {
                        double _Dez;
                        if (double.TryParse(o_Dez.ToString(), out _Dez))
                            model.Dez = _Dez;
                    }
                }
                // Reaching here means each present column was visited. A model with every numeric
                // field at its default is still returned, not null, when none of the columns
                // parse.
                return model;
            }
            catch
            {
                return null;
            }
        }

        public static I Clone<I>(this DownLoadPlatformInfo model) where I : DownLoadPlatformInfo, new()
        {
            I copy = new I();
            copy.ID = model.ID;
            copy.LocalIp = model.LocalIp;
            copy.LocalPort = model.LocalPort;
            copy.PlatformName = model.PlatformName;
            copy.Ip = model.Ip;
            copy.Port = model.Port;
            copy.UserName = model.UserName;
            // The copy holds the same PassWord value as the source, so both objects carry it after
            // this call.
            copy.PassWord = model.PassWord;
            copy.UserData = model.UserData;
            copy.TaskId = model.TaskId;
            copy.Url = model.Url;
            copy.CycDataUrl = model.CycDataUrl;
            copy.OrglDFormat = model.OrglDFormat;
            copy.ResultDFormat = model.ResultDFormat;
            copy.Description = model.Description;
            return copy;
        }
    }
}
