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
        /// Builds a Ch from one table row by column name, so a query may return any subset of
        /// columns in any order. A missing column, or text that will not parse, leaves that
        /// property at the value new Ch() gives it. Any exception, including a null row, makes the
        /// whole call return null, so callers must check for null rather than get a partly filled
        /// record.
        /// </summary>
        public static Ch ToCh(this DataRow row)
        {

            try
            {
                Ch temp = new Ch();

                if (row.Table.Columns.Contains("ID"))
                {
                    // A database NULL comes back from the row indexer as DBNull.Value, not null,
                    // and its ToString() is empty. The TryParse calls therefore fail on NULL and
                    // leave the default in place.
                    var val = row["ID"];
                    if(val !=null)
                    {
                        long value;
                        // Going through ToString() means this works whether the column is typed as
                        // a number or as text. A value such as "12.0", or one beyond the range of
                        // long, fails to parse and is skipped.
                        if(long.TryParse(val.ToString(),out value))
                        {
                            temp.ID = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Choose"))
                {
                    var val = row["Choose"];
                    if (val != null)
                    {
                        bool value;
                        // bool.TryParse accepts only "True" or "False", ignoring case and
                        // surrounding white space. Numeric flag columns therefore drop to the
                        // fallback on the next line.
                        if (!bool.TryParse(val.ToString(), out value))
                        {
                            // Only the exact text "1" counts as true. Any other text, including
                            // "0", "-1", "" from a NULL, or " 1", is stored as false. Unlike the
                            // numeric columns, a flag column that is present always overwrites the
                            // default, even when its value cannot be read.
                            value =val.ToString()=="1";
                        }
                        temp.Choose = value;
                    }
                }
                if (row.Table.Columns.Contains("DisplayID"))
                {
                    var val = row["DisplayID"];
                    if (val != null)
                    {
                        int value;
                        if (int.TryParse(val.ToString(), out value))
                        {
                            temp.DisplayID = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var val = row["CYC"];
                    if (val != null)
                    {
                        int value;
                        if (int.TryParse(val.ToString(), out value))
                        {
                            temp.CYC = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dSdToSp"))
                {
                    var val = row["dSdToSp"];
                    if (val != null)
                    {
                        double value;
                        // double.TryParse with no culture argument uses the current culture. A
                        // value a DataRow already holds as a double is turned into text and read
                        // back in that same culture, so it survives. Text stored in the database
                        // with a different decimal separator, for example "1,5" read where "." is
                        // the separator, can be misread or rejected.
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.dSdToSp = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var val = row["TaskId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.TaskId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var val = row["PointId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.PointId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var val = row["StationId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.StationId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var val = row["StationName"];
                    if (val != null)
                    {

                        // String columns are taken as text without any parsing. A database NULL
                        // therefore becomes an empty string rather than null.
                        temp.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    var val = row["Time"];
                    DateTime value;
                    // The null check runs first, so ToString() is never called on null.
                    // DateTime.TryParse also uses the current culture. For a column typed as
                    // DateTime this is a round trip through the same culture. For a text column,
                    // the culture decides whether day or month comes first.
                    if (val != null && DateTime.TryParse(val.ToString(), out value))
                    {
                        {

                            // On failure Time keeps its default from new Ch(), so it cannot be
                            // told apart from a row that had no Time column at all.
                            temp.Time = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    var val = row["DoubleC"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.DoubleC = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    var val = row["IndexError"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.IndexError = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("LHar"))
                {
                    var val = row["LHar"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.LHar = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("RHar"))
                {
                    var val = row["RHar"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.RHar = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var val = row["IsControlPoint"];
                    if (val != null)
                    {
                        bool value;
                        if (!bool.TryParse(val.ToString(), out value))
                        {
                            // Same rule as Choose: only "True"/"False" text or the exact text "1"
                            // yields true; everything else is false.
                            value = val.ToString() == "1";
                        }
                        temp.IsControlPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("IsPublicPoint"))
                {
                    var val = row["IsPublicPoint"];
                    if (val != null)
                    {
                        bool value;
                        if (!bool.TryParse(val.ToString(), out value))
                        {
                            // Same rule as Choose: only "True"/"False" text or the exact text "1"
                            // yields true; everything else is false.
                            value = val.ToString() == "1";
                        }
                        temp.IsPublicPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("IsDeleted"))
                {
                    var val = row["IsDeleted"];
                    if (val != null)
                    {
                        bool value;
                        if (!bool.TryParse(val.ToString(), out value))
                        {
                            // Same rule as Choose: only "True"/"False" text or the exact text "1"
                            // yields true; everything else is false.
                            value = val.ToString() == "1";
                        }
                        temp.IsDeleted = value;
                    }
                }
                if (row.Table.Columns.Contains("MsOrder"))
                {
                    var val = row["MsOrder"];
                    if (val != null)
                    {
                        int value;
                        if (int.TryParse(val.ToString(), out value))
                        {
                            temp.MsOrder = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var val = row["CH"];
                    if (val != null)
                    {
                        int value;
                        if (int.TryParse(val.ToString(), out value))
                        {
                            temp.CH = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var val = row["POINT_NAME"];
                    if (val != null)
                    {

                        temp.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("L_Har"))
                {
                    var val = row["L_Har"];
                    if (val != null)
                    {

                        // Unlike LHar and RHar, these angle columns are kept as the text the row
                        // produces, so their format follows whatever that text is. For a numeric
                        // column type that is the current culture's formatting.
                        temp.L_Har = row["L_Har"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("R_Har"))
                {
                    var val = row["R_Har"];
                    if (val != null)
                    {

                        temp.R_Har = row["R_Har"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AvgHar"))
                {
                    var val = row["AvgHar"];
                    if (val != null)
                    {

                        temp.AvgHar = row["AvgHar"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("L_Var"))
                {
                    var val = row["L_Var"];
                    if (val != null)
                    {

                        temp.L_Var = row["L_Var"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("R_Var"))
                {
                    var val = row["R_Var"];
                    if (val != null)
                    {

                        temp.R_Var = row["R_Var"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var val = row["AvgVar"];
                    if (val != null)
                    {

                        temp.AvgVar = row["AvgVar"].ToString();
                    }
                }
                // The distances are parsed as numbers, unlike the L_Har/L_Var text fields above.
                if (row.Table.Columns.Contains("L_SD"))
                {
                    var val = row["L_SD"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.L_SD = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("R_SD"))
                {
                    var val = row["R_SD"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.R_SD = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CrossInclinationZero"))
                {
                    var val = row["CrossInclinationZero"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.CrossInclinationZero = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("LengthInclinationZero"))
                {
                    var val = row["LengthInclinationZero"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.LengthInclinationZero = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    var val = row["dSD"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.dSD = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var val = row["TargetHeight"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.TargetHeight = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var val = row["dAvgHar"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.dAvgHar = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var val = row["dAvgVar"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.dAvgVar = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Azimuth"))
                {
                    var val = row["Azimuth"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.Azimuth = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var val = row["dAvgSD"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.dAvgSD = value;
                        }
                    }
                }
                // Reached only if no column read threw; a column that merely fails to parse never
                // reaches the catch.
                return temp;


            }
            catch
            {
                // Every exception is swallowed and reported only as null, so the cause of a failed
                // row is lost at this point.
                return null;
            }
        }
        /// <summary>
        /// Copies the quality statistics of one point into a new instance of I, which may be a
        /// derived type. Only the properties listed here are carried over.
        /// </summary>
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
        /// Same rules as ToCh. Absent or unparsable columns keep their defaults, NULL text columns
        /// become empty strings, and any exception yields null.
        /// </summary>
        public static ChDtQlyStc ToChDtQlyStc(this DataRow row)
        {
            try
            {
                ChDtQlyStc temp = new ChDtQlyStc();
                if (row.Table.Columns.Contains("ID"))
                {
                    var val = row["ID"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.ID = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var val = row["CYC"];
                    if (val != null)
                    {
                        int value;
                        if (int.TryParse(val.ToString(), out value))
                        {
                            temp.CYC = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var val = row["POINT_NAME"];
                    if (val != null)
                    {
                        temp.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Max2cDiff"))
                {
                    var val = row["Max2cDiff"];
                    if (val != null)
                    {
                        double value;
                        // The maximum differences are parsed in the current culture. A NULL or
                        // non-numeric value leaves the default from new ChDtQlyStc().
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.Max2cDiff = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxIndexErrorDiff"))
                {
                    var val = row["MaxIndexErrorDiff"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.MaxIndexErrorDiff = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    var val = row["MaxSdDiff"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.MaxSdDiff = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("MaxRegZeroDiff"))
                {
                    var val = row["MaxRegZeroDiff"];
                    if (val != null)
                    {
                        double value;
                        if (double.TryParse(val.ToString(), out value))
                        {
                            temp.MaxRegZeroDiff = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var val = row["StationName"];
                    if (val != null)
                    {
                        temp.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    var val = row["Time"];
                    DateTime value;
                    // As in ToCh, a Time that cannot be read keeps its default and looks the same
                    // as a missing column.
                    if (val != null && DateTime.TryParse(val.ToString(), out value))
                    {
                        temp.Time = value;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var val = row["TaskId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.TaskId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var val = row["PointId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.PointId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var val = row["StationId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.StationId = value;
                        }
                    }
                }
                return temp;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies a convergence pair into a new instance of I. Point1 and Point2 are assigned as
        /// they are, next to their names and ids. Nothing here checks that the objects agree with
        /// Point1Id or Point2Id.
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
        /// Fills only the names and ids of the two points. Point1 and Point2 are never read from
        /// the row and keep whatever new ConvergenceMate() gives them. Any exception yields null.
        /// </summary>
        public static ConvergenceMate ToConvergenceMate(this DataRow row)
        {
            try
            {
                ConvergenceMate temp = new ConvergenceMate();
                if (row.Table.Columns.Contains("ID"))
                {
                    var val = row["ID"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.ID = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    var val = row["Name"];
                    if (val != null)
                    {
                        temp.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var val = row["TaskId"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.TaskId = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Point1Name"))
                {
                    var val = row["Point1Name"];
                    if (val != null)
                    {
                        temp.Point1Name = row["Point1Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Point1Id"))
                {
                    var val = row["Point1Id"];
                    if (val != null)
                    {
                        long value;
                        // Point1Id and Point2Id are read separately. A pair with only one readable
                        // id still comes back as a record, with the other id left at its default.
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.Point1Id = value;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Point2Name"))
                {
                    var val = row["Point2Name"];
                    if (val != null)
                    {
                        temp.Point2Name = row["Point2Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Point2Id"))
                {
                    var val = row["Point2Id"];
                    if (val != null)
                    {
                        long value;
                        if (long.TryParse(val.ToString(), out value))
                        {
                            temp.Point2Id = value;
                        }
                    }
                }
                return temp;
            }
            catch
            {
                // A null result means the row could not be read at all, not that the pair is
                // empty.
                return null;
            }
        }
    }
}
