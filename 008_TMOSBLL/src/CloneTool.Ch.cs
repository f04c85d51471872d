/*
 * Extension methods on three data models, each with two jobs: a generic Clone<I> that copies a
 * fixed set of properties from a model into a new instance of I, and a To… method that builds the
 * model from a DataRow. The converters look up each column by name, convert its value through its
 * text form, and assign a property only when that column exists and the conversion succeeds. A row
 * that lacks a column, or holds a value that cannot be parsed, leaves that property at its
 * default. Any exception thrown inside a converter makes it return null. The methods share no
 * state, and they can be called in any order.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Data;
using TMOS_DAL.MODEL;
namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        public static I Clone<I>(this Ch model) where I : Ch, new()
        {
            I instance = new I();

			instance.ID = model.ID;
            instance.Choose = model.Choose; 
            instance.DisplayID = model.DisplayID;
            instance.CYC = model.CYC;
            instance.dSdToSp = model.dSdToSp;
            instance.TaskId = model.TaskId;
            instance.PointId = model.PointId;
            instance.StationId = model.StationId;

            instance.StationName = model.StationName;
            instance.Time = model.Time;
            instance.DoubleC = model.DoubleC;
            instance.IndexError = model.IndexError;
            instance.LHar = model.LHar;
            instance.RHar = model.RHar;

            instance.IsControlPoint = model.IsControlPoint;
            instance.IsPublicPoint = model.IsPublicPoint;
            instance.IsDeleted = model.IsDeleted;

            instance.MsOrder = model.MsOrder;
            instance.CH = model.CH;
            instance.POINT_NAME = model.POINT_NAME;
            // L_Har and R_Har are separate members from LHar and RHar, and both pairs are copied.
            // A property added to this model must be added here, and also in ToCh, or it will be
            // lost in a clone or a load.
            instance.L_Har = model.L_Har;
            instance.R_Har = model.R_Har;
            instance.AvgHar = model.AvgHar;
            instance.L_Var = model.L_Var;
            instance.R_Var = model.R_Var;
            instance.AvgVar = model.AvgVar;
            instance.L_SD = model.L_SD;
            instance.R_SD = model.R_SD;
            instance.CrossInclinationZero = model.CrossInclinationZero;
            instance.LengthInclinationZero = model.LengthInclinationZero;
            instance.dSD = model.dSD;
            instance.TargetHeight = model.TargetHeight;
            instance.dAvgHar = model.dAvgHar;
            instance.dAvgVar = model.dAvgVar;
            instance.Azimuth = model.Azimuth;
            instance.dAvgSD = model.dAvgSD;
            return instance;
        }
        /// <summary>
        /// Builds a Ch from a row whose table may contain any subset of the columns named below.
        /// For example, a query that selects only ID and POINT_NAME yields a Ch with those two
        /// properties set and every other property at its default. Any exception inside the method,
        /// such as a null row, is swallowed and null is returned, so callers must check the result.
        /// </summary>
        public static Ch ToCh(this DataRow row)
        {

            try
            {
                Ch model = new Ch();

                // The indexer throws ArgumentException for an unknown column name, so the column's
                // presence is checked first. Without that check, the catch below would turn a
                // query with fewer columns into a null result.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    // A database NULL arrives as DBNull.Value, not as null, so it passes this
                    // test. Its ToString() is empty, so TryParse fails and ID keeps its default.
                    if(idValue !=null)
                    {
                        long id;
                        // Parsing the text accepts an ID stored in any numeric or string column. A
                        // value such as "12.5", or one outside the long range, fails and is
                        // skipped rather than throwing.
                        if(long.TryParse(idValue.ToString(),out id))
                        {
                            model.ID = id;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Choose"))
                {
                    var chooseValue = row["Choose"];
                    if (chooseValue != null)
                    {
                        bool choose;
                        // bool.TryParse accepts only "True" or "False", in any letter case and
                        // with surrounding white space. A flag stored as an integer falls through
                        // to the comparison below. There, only the exact text "1" gives true, and
                        // anything else gives false, including "0", "2" or the empty text of
                        // DBNull.
                        if (!bool.TryParse(chooseValue.ToString(), out choose))
                        {
                            choose =chooseValue.ToString()=="1";
                        }
                        // Unlike the numeric properties, Choose is assigned whenever its column
                        // exists. A DBNull or unrecognised value therefore sets it to false
                        // explicitly instead of leaving it untouched.
                        model.Choose = choose;
                    }
                }
                if (row.Table.Columns.Contains("DisplayID"))
                {
                    var displayIDValue = row["DisplayID"];
                    if (displayIDValue != null)
                    {
                        int displayID;
                        // A value outside the int range, such as 3000000000, fails to parse and
                        // leaves DisplayID unchanged, even though the same text would parse as a
                        // long.
                        if (int.TryParse(displayIDValue.ToString(), out displayID))
                        {
                            model.DisplayID = displayID;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    if (cycValue != null)
                    {
                        int cyc;
                        if (int.TryParse(cycValue.ToString(), out cyc))
                        {
                            model.CYC = cyc;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dSdToSp"))
                {
                    var dSdToSpValue = row["dSdToSp"];
                    if (dSdToSpValue != null)
                    {
                        double dSdToSp;
                        // double.TryParse reads the text in the current culture, and the
                        // ToString() that produced it used the same culture, so a value from a
                        // double column parses back consistently. Text stored in another format
                        // may not. For example, "1.5" read under a culture whose decimal separator
                        // is a comma and whose group separator is a dot gives 15.
                        if (double.TryParse(dSdToSpValue.ToString(), out dSdToSp))
                        {
                            model.dSdToSp = dSdToSp;
                        }
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null)
                    {
                        long taskId;
                        if (long.TryParse(taskIdValue.ToString(), out taskId))
                        {
                            model.TaskId = taskId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null)
                    {
                        long pointId;
                        if (long.TryParse(pointIdValue.ToString(), out pointId))
                        {
                            model.PointId = pointId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null)
                    {
                        long stationId;
                        if (long.TryParse(stationIdValue.ToString(), out stationId))
                        {
                            model.StationId = stationId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                    {

                        // StationName is taken as text without any parsing, so a DBNull value
                        // gives an empty string rather than null.
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    var timeValue = row["Time"];
                    DateTime time;
                    // The null test and the parse are combined in one condition. DateTime.TryParse
                    // uses the current culture, so a DateTime column converts back consistently. A
                    // string column in some other date layout may fail to parse, which leaves Time
                    // at its default.
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out time))
                    {
                        {

                            model.Time = time;
                        }
                    }
                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    var doubleCValue = row["DoubleC"];
                    if (doubleCValue != null)
                    {
                        double doubleC;
                        if (double.TryParse(doubleCValue.ToString(), out doubleC))
                        {
                            model.DoubleC = doubleC;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    var indexErrorValue = row["IndexError"];
                    if (indexErrorValue != null)
                    {
                        double indexError;
                        if (double.TryParse(indexErrorValue.ToString(), out indexError))
                        {
                            model.IndexError = indexError;
                        }
                    }
                }
                // LHar and RHar are parsed here as doubles from the columns "LHar" and "RHar". The
                // L_Har and R_Har properties further down come from differently named columns and
                // are kept as text.
                if (row.Table.Columns.Contains("LHar"))
                {
                    var lHarValue = row["LHar"];
                    if (lHarValue != null)
                    {
                        double lHar;
                        if (double.TryParse(lHarValue.ToString(), out lHar))
                        {
                            model.LHar = lHar;
                        }
                    }
                }
                if (row.Table.Columns.Contains("RHar"))
                {
                    var rHarValue = row["RHar"];
                    if (rHarValue != null)
                    {
                        double rHar;
                        if (double.TryParse(rHarValue.ToString(), out rHar))
                        {
                            model.RHar = rHar;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var isControlPointValue = row["IsControlPoint"];
                    if (isControlPointValue != null)
                    {
                        bool isControlPoint;
                        if (!bool.TryParse(isControlPointValue.ToString(), out isControlPoint))
                        {
                            // This follows the same rule as Choose: "True" or "False" parse
                            // directly, "1" gives true, and anything else gives false.
                            isControlPoint = isControlPointValue.ToString() == "1";
                        }
                        model.IsControlPoint = isControlPoint;
                    }
                }
                if (row.Table.Columns.Contains("IsPublicPoint"))
                {
                    var isPublicPointValue = row["IsPublicPoint"];
                    if (isPublicPointValue != null)
                    {
                        bool isPublicPoint;
                        if (!bool.TryParse(isPublicPointValue.ToString(), out isPublicPoint))
                        {
                            isPublicPoint = isPublicPointValue.ToString() == "1";
                        }
                        model.IsPublicPoint = isPublicPoint;
                    }
                }
                if (row.Table.Columns.Contains("IsDeleted"))
                {
                    var isDeletedValue = row["IsDeleted"];
                    if (isDeletedValue != null)
                    {
                        bool isDeleted;
                        if (!bool.TryParse(isDeletedValue.ToString(), out isDeleted))
                        {
                            isDeleted = isDeletedValue.ToString() == "1";
                        }
                        model.IsDeleted = isDeleted;
                    }
                }
                if (row.Table.Columns.Contains("MsOrder"))
                {
                    var msOrderValue = row["MsOrder"];
                    if (msOrderValue != null)
                    {
                        int msOrder;
                        if (int.TryParse(msOrderValue.ToString(), out msOrder))
                        {
                            model.MsOrder = msOrder;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var chValue = row["CH"];
                    if (chValue != null)
                    {
                        int ch;
                        // A fractional value such as "2.0" fails int.TryParse, so CH keeps its
                        // default instead of being rounded.
                        if (int.TryParse(chValue.ToString(), out ch))
                        {
                            model.CH = ch;
                        }
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {

                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("L_Har"))
                {
                    var lHarValue = row["L_Har"];
                    if (lHarValue != null)
                    {

                        // L_Har keeps the column's text without parsing it. A numeric column
                        // becomes its current-culture string form, so 12.5 can become "12,5" under
                        // a culture that uses a comma as the decimal separator.
                        model.L_Har = row["L_Har"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("R_Har"))
                {
                    var rHarValue = row["R_Har"];
                    if (rHarValue != null)
                    {

                        model.R_Har = row["R_Har"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AvgHar"))
                {
                    var avgHarValue = row["AvgHar"];
                    if (avgHarValue != null)
                    {

                        model.AvgHar = row["AvgHar"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("L_Var"))
                {
                    var lVarValue = row["L_Var"];
                    if (lVarValue != null)
                    {

                        model.L_Var = row["L_Var"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("R_Var"))
                {
                    var rVarValue = row["R_Var"];
                    if (rVarValue != null)
                    {

                        model.R_Var = row["R_Var"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var avgVarValue = row["AvgVar"];
                    if (avgVarValue != null)
                    {

                        // Like the other text properties, AvgVar receives an empty string, not
                        // null, when the cell holds DBNull.
                        model.AvgVar = row["AvgVar"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("L_SD"))
                {
                    var lSdValue = row["L_SD"];
                    if (lSdValue != null)
                    {
                        double lSd;
                        // L_SD and R_SD are doubles, unlike the text-valued L_Har, R_Har, L_Var
                        // and R_Var columns above them.
                        if (double.TryParse(lSdValue.ToString(), out lSd))
                        {
                            model.L_SD = lSd;
                        }
                    }
                }
                if (row.Table.Columns.Contains("R_SD"))
                {
                    var rSdValue = row["R_SD"];
                    if (rSdValue != null)
                    {
                        double rSd;
                        if (double.TryParse(rSdValue.ToString(), out rSd))
                        {
                            model.R_SD = rSd;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CrossInclinationZero"))
                {
                    var crossInclinationZeroValue = row["CrossInclinationZero"];
                    if (crossInclinationZeroValue != null)
                    {
                        double crossInclinationZero;
                        if (double.TryParse(crossInclinationZeroValue.ToString(), out crossInclinationZero))
                        {
                            model.CrossInclinationZero = crossInclinationZero;
                        }
                    }
                }
                if (row.Table.Columns.Contains("LengthInclinationZero"))
                {
                    var lengthInclinationZeroValue = row["LengthInclinationZero"];
                    if (lengthInclinationZeroValue != null)
                    {
                        double lengthInclinationZero;
                        if (double.TryParse(lengthInclinationZeroValue.ToString(), out lengthInclinationZero))
                        {
                            model.LengthInclinationZero = lengthInclinationZero;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    var dSDValue = row["dSD"];
                    if (dSDValue != null)
                    {
                        double dSD;
                        if (double.TryParse(dSDValue.ToString(), out dSD))
                        {
                            model.dSD = dSD;
                        }
                    }
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var targetHeightValue = row["TargetHeight"];
                    if (targetHeightValue != null)
                    {
                        double targetHeight;
                        if (double.TryParse(targetHeightValue.ToString(), out targetHeight))
                        {
                            model.TargetHeight = targetHeight;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var dAvgHarValue = row["dAvgHar"];
                    if (dAvgHarValue != null)
                    {
                        double dAvgHar;
                        if (double.TryParse(dAvgHarValue.ToString(), out dAvgHar))
                        {
                            model.dAvgHar = dAvgHar;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var dAvgVarValue = row["dAvgVar"];
                    if (dAvgVarValue != null)
                    {
                        double dAvgVar;
                        if (double.TryParse(dAvgVarValue.ToString(), out dAvgVar))
                        {
                            model.dAvgVar = dAvgVar;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Azimuth"))
                {
                    var azimuthValue = row["Azimuth"];
                    if (azimuthValue != null)
                    {
                        double azimuth;
                        if (double.TryParse(azimuthValue.ToString(), out azimuth))
                        {
                            model.Azimuth = azimuth;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var dAvgSDValue = row["dAvgSD"];
                    if (dAvgSDValue != null)
                    {
                        double dAvgSD;
                        if (double.TryParse(dAvgSDValue.ToString(), out dAvgSD))
                        {
                            model.dAvgSD = dAvgSD;
                        }
                    }
                }
                // This point is reached only when no step threw. Every property whose column was
                // missing or unparseable still holds the default from Ch's constructor.
                return model;


            }
            catch
            {
                // Any exception discards the partly filled model. The caller receives null, with
                // no indication of which column caused the failure.
                return null;
            }
        }
        public static I Clone<I>(this ChDtQlyStc model) where I : ChDtQlyStc, new()
        {
            I instance = new I();
            instance.ID = model.ID;
            instance.CYC = model.CYC;
            instance.POINT_NAME = model.POINT_NAME;
            instance.Max2cDiff = model.Max2cDiff;
            instance.MaxIndexErrorDiff = model.MaxIndexErrorDiff;
            instance.MaxSdDiff = model.MaxSdDiff;
            instance.MaxRegZeroDiff = model.MaxRegZeroDiff;
            instance.StationName = model.StationName;
            instance.Time = model.Time;
            instance.TaskId = model.TaskId;
            instance.PointId = model.PointId;
            instance.StationId = model.StationId;
            return instance;
        }
        /// <summary>
        /// Applies the same column probe and parse rules as ToCh to the ChDtQlyStc columns. Columns
        /// in the row that are not named here are not read. It returns null on any exception,
        /// including a null row.
        /// </summary>
        public static ChDtQlyStc ToChDtQlyStc(this DataRow row)
        {
            try
            {
                ChDtQlyStc model = new ChDtQlyStc();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null)
                    {
                        long id;
                        if (long.TryParse(idValue.ToString(), out id))
                        {
                            model.ID = id;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    if (cycValue != null)
                    {
                        int cyc;
                        if (int.TryParse(cycValue.ToString(), out cyc))
                        {
                            model.CYC = cyc;
                        }
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {
                        // POINT_NAME is copied as text, so DBNull gives an empty string rather
                        // than null.
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Max2cDiff"))
                {
                    var max2cDiffValue = row["Max2cDiff"];
                    if (max2cDiffValue != null)
                    {
                        double max2cDiff;
                        // The Max…Diff values are parsed as doubles in the current culture. An
                        // empty or non-numeric cell leaves the property at its default.
                        if (double.TryParse(max2cDiffValue.ToString(), out max2cDiff))
                        {
                            model.Max2cDiff = max2cDiff;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxIndexErrorDiff"))
                {
                    var maxIndexErrorDiffValue = row["MaxIndexErrorDiff"];
                    if (maxIndexErrorDiffValue != null)
                    {
                        double maxIndexErrorDiff;
                        if (double.TryParse(maxIndexErrorDiffValue.ToString(), out maxIndexErrorDiff))
                        {
                            model.MaxIndexErrorDiff = maxIndexErrorDiff;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    var maxSdDiffValue = row["MaxSdDiff"];
                    if (maxSdDiffValue != null)
                    {
                        double maxSdDiff;
                        if (double.TryParse(maxSdDiffValue.ToString(), out maxSdDiff))
                        {
                            model.MaxSdDiff = maxSdDiff;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxRegZeroDiff"))
                {
                    var maxRegZeroDiffValue = row["MaxRegZeroDiff"];
                    if (maxRegZeroDiffValue != null)
                    {
                        double maxRegZeroDiff;
                        if (double.TryParse(maxRegZeroDiffValue.ToString(), out maxRegZeroDiff))
                        {
                            model.MaxRegZeroDiff = maxRegZeroDiff;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                    {
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    var timeValue = row["Time"];
                    DateTime time;
                    // As in ToCh, Time is assigned only when the text parses as a DateTime in the
                    // current culture.
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out time))
                    {
                        model.Time = time;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null)
                    {
                        long taskId;
                        if (long.TryParse(taskIdValue.ToString(), out taskId))
                        {
                            model.TaskId = taskId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null)
                    {
                        long pointId;
                        if (long.TryParse(pointIdValue.ToString(), out pointId))
                        {
                            model.PointId = pointId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null)
                    {
                        long stationId;
                        if (long.TryParse(stationIdValue.ToString(), out stationId))
                        {
                            model.StationId = stationId;
                        }
                    }
                }
                // Properties whose columns were absent keep their constructed values.
                return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies the ids and names together with the Point1 and Point2 properties. Those two are
        /// assigned directly, so if they are reference types, the clone and the source refer to the
        /// same objects.
        /// </summary>
        public static I Clone<I>(this ConvergenceMate model) where I : ConvergenceMate, new()
        {
            I instance = new I();
            instance.ID = model.ID;
            instance.Name = model.Name;
            instance.TaskId = model.TaskId;
            instance.Point1Name = model.Point1Name;
            instance.Point1Id = model.Point1Id;
            instance.Point2Name = model.Point2Name;
            instance.Point2Id = model.Point2Id;
            instance.Point1 = model.Point1;
            instance.Point2 = model.Point2;
            return instance;
        }
        /// <summary>
        /// Fills only ID, Name, TaskId and the two point ids and names from the row. Point1 and
        /// Point2 are never read here, so they stay as the constructor sets them. A model built
        /// this way and then cloned carries those same values.
        /// </summary>
        public static ConvergenceMate ToConvergenceMate(this DataRow row)
        {
            try
            {
                ConvergenceMate model = new ConvergenceMate();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null)
                    {
                        long id;
                        if (long.TryParse(idValue.ToString(), out id))
                        {
                            model.ID = id;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    var nameValue = row["Name"];
                    if (nameValue != null)
                    {
                        // Name gets an empty string, not null, when the cell holds DBNull.
                        model.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null)
                    {
                        long taskId;
                        if (long.TryParse(taskIdValue.ToString(), out taskId))
                        {
                            model.TaskId = taskId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Point1Name"))
                {
                    var point1NameValue = row["Point1Name"];
                    if (point1NameValue != null)
                    {
                        model.Point1Name = row["Point1Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Point1Id"))
                {
                    var point1IdValue = row["Point1Id"];
                    if (point1IdValue != null)
                    {
                        // Point1Id and Point2Id are parsed separately. A bad value in one leaves
                        // only that id at its default, and the other can still be set.
                        long point1Id;
                        if (long.TryParse(point1IdValue.ToString(), out point1Id))
                        {
                            model.Point1Id = point1Id;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Point2Name"))
                {
                    var point2NameValue = row["Point2Name"];
                    if (point2NameValue != null)
                    {
                        model.Point2Name = row["Point2Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Point2Id"))
                {
                    var point2IdValue = row["Point2Id"];
                    if (point2IdValue != null)
                    {
                        long point2Id;
                        if (long.TryParse(point2IdValue.ToString(), out point2Id))
                        {
                            model.Point2Id = point2Id;
                        }
                    }
                }
                // The returned model may be partly filled if some columns were absent or could not
                // be parsed.
                return model;
            }
            catch
            {
                // A null row or any thrown exception ends here, and the caller receives null
                // instead of a model.
                return null;
            }
        }
    }
}
