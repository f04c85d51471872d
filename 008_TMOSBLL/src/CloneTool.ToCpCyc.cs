using QuariLor.TraverseNet.Adjust;
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// Static holder for DataRow-to-model mapping extensions.
    /// </summary>
    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a CpCyc from one DataRow by column name. Only columns present in the row's table
        /// are read, so a query that selects a subset of columns still maps. Absent columns and
        /// unparsable values leave the CpCyc field at whatever the CpCyc constructor set. Every
        /// value goes through ToString and is parsed back, so the column's stored type doesn't
        /// matter, only its text form.
        /// </summary>
        public static CpCyc ToCpCyc(this DataRow row)
        {
            // Any exception in the mapping makes the whole method return null, not a partial
            // record. Examples are a null row (row.Table throws), a deleted row (its values can't
            // be read) or a property setter that throws. Callers must check for null.
            try
            {
                CpCyc result = new CpCyc();
                // DataColumnCollection.Contains matches names case-insensitively, so a column
                // spelled "equationscount" is also picked up here.
                if (row.Table.Columns.Contains("EquationsCount"))
                {
                    // A DataRow indexer gives DBNull.Value for a database NULL, and
                    // DBNull.Value.ToString() is an empty string. TryParse rejects that, so a NULL
                    // leaves the field unchanged rather than setting it to zero.
                    var temp = row["EquationsCount"];
                    int value = 0;
                    // int.TryParse takes only integer text. A decimal or float column holding 5
                    // formats as "5.00" or "5", and only the second parses. Values above
                    // int.MaxValue (2147483647) also fail and are skipped silently.
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.EquationsCount = value;
                }
                if (row.Table.Columns.Contains("CulByPoints"))
                {
                    var temp = row["CulByPoints"];
                    // Unlike the numeric fields, string fields are always assigned when the column
                    // exists. A database NULL arrives as DBNull and becomes an empty string, so a
                    // NULL is stored as "" and never as null.
                    if (temp != null) result.CulByPoints = row["CulByPoints"].ToString();
                }
                if (row.Table.Columns.Contains("AvgHar"))
                {
                    var temp = row["AvgHar"];
                    // AvgHar is kept as text, while dAvgHar below is parsed as a double. The two
                    // are mapped independently and are not cross-checked here.
                    if (temp != null) result.AvgHar = row["AvgHar"].ToString();
                }
                if (row.Table.Columns.Contains("CorrectAzimuth"))
                {
                    var temp = row["CorrectAzimuth"];
                    // CorrectAzimuth is kept as text, and dCorrectAzimuth below is parsed
                    // separately. Either may be present without the other.
                    if (temp != null) result.CorrectAzimuth = row["CorrectAzimuth"].ToString();
                }
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var temp = row["AvgVar"];
                    // AvgVar is kept as text, and dAvgVar below is parsed separately.
                    if (temp != null) result.AvgVar = row["AvgVar"].ToString();
                }
                if (row.Table.Columns.Contains("dCorrectAzimuth"))
                {
                    var temp = row["dCorrectAzimuth"];
                    double value = 0;
                    // On .NET Framework, double.ToString() keeps about 15 significant digits, so
                    // the round trip through text can drop the last bits. For example, 0.1 + 0.2
                    // is stored as 0.30000000000000004, formats as "0.3", and comes back as 0.3.
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dCorrectAzimuth = value;
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var temp = row["dAvgSD"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dAvgSD = value;
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var temp = row["dAvgHar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dAvgHar = value;
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var temp = row["dAvgVar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dAvgVar = value;
                }
                if (row.Table.Columns.Contains("dAvgZeroAng"))
                {
                    var temp = row["dAvgZeroAng"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dAvgZeroAng = value;
                }
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var temp = row["IsControlPoint"];
                    if (temp != null)
                    {
                        // bool.TryParse accepts only "True" or "False", ignoring case and
                        // surrounding whitespace. A bit or bool column formats that way and parses
                        // directly.
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            // The fallback treats exactly "1" as true. Anything else becomes
                            // false, including "0", "2", "-1", "yes", " 1" and the empty string
                            // from a database NULL. So when this column exists, the flag is always
                            // overwritten, and a NULL becomes false rather than keeping the
                            // constructor default.
                            value = temp.ToString() == "1";
                        }
                        // Assigned on both paths, so the existence of the column alone decides
                        // whether the flag is touched.
                        result.IsControlPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("IsAcQsControlPoint"))
                {
                    var temp = row["IsAcQsControlPoint"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsAcQsControlPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("IsThQsControlPoint"))
                {
                    var temp = row["IsThQsControlPoint"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsThQsControlPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("IsStationPoint"))
                {
                    var temp = row["IsStationPoint"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsStationPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("This_dAvgHar"))
                {
                    var temp = row["This_dAvgHar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dAvgHar = value;
                }
                if (row.Table.Columns.Contains("This_dAvgVar"))
                {
                    var temp = row["This_dAvgVar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dAvgVar = value;
                }
                if (row.Table.Columns.Contains("This_dAvgSd"))
                {
                    var temp = row["This_dAvgSd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dAvgSd = value;
                }
                if (row.Table.Columns.Contains("Ac_dAvgHar"))
                {
                    var temp = row["Ac_dAvgHar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dAvgHar = value;
                }
                if (row.Table.Columns.Contains("Ac_dAvgVar"))
                {
                    var temp = row["Ac_dAvgVar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dAvgVar = value;
                }
                if (row.Table.Columns.Contains("Ac_dAvgSd"))
                {
                    var temp = row["Ac_dAvgSd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dAvgSd = value;
                }
                if (row.Table.Columns.Contains("AccXy"))
                {
                    var temp = row["AccXy"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AccXy = value;
                }
                if (row.Table.Columns.Contains("AccZ"))
                {
                    var temp = row["AccZ"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AccZ = value;
                }
                if (row.Table.Columns.Contains("SpdN"))
                {
                    var temp = row["SpdN"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.SpdN = value;
                }
                if (row.Table.Columns.Contains("SpdE"))
                {
                    var temp = row["SpdE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.SpdE = value;
                }
                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var temp = row["SpdZ"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.SpdZ = value;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var temp = row["TaskId"];
                    long value = 0;
                    // Identifiers are parsed as long, so values up to 9223372036854775807 fit.
                    // Text with a fraction or a thousands separator fails, and TaskId keeps its
                    // default.
                    if (temp != null && long.TryParse(temp.ToString(), out value)) result.TaskId = value;
                }
                if (row.Table.Columns.Contains("N_NoProjection"))
                {
                    var temp = row["N_NoProjection"];
                    double value = 0;
                    // The NoProjection coordinates are parsed exactly like N, E and Z. No
                    // conversion between the two coordinate sets happens in this method.
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.N_NoProjection = value;
                }
                if (row.Table.Columns.Contains("E_NoProjection"))
                {
                    var temp = row["E_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.E_NoProjection = value;
                }
                if (row.Table.Columns.Contains("Z_NoProjection"))
                {
                    var temp = row["Z_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Z_NoProjection = value;
                }
                if (row.Table.Columns.Contains("Ac_dN_NoProjection"))
                {
                    var temp = row["Ac_dN_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dN_NoProjection = value;
                }
                if (row.Table.Columns.Contains("Ac_dE_NoProjection"))
                {
                    var temp = row["Ac_dE_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dE_NoProjection = value;
                }
                if (row.Table.Columns.Contains("Ac_dZ_NoProjection"))
                {
                    var temp = row["Ac_dZ_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dZ_NoProjection = value;
                }
                if (row.Table.Columns.Contains("This_dN_NoProjection"))
                {
                    var temp = row["This_dN_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dN_NoProjection = value;
                }
                if (row.Table.Columns.Contains("This_dE_NoProjection"))
                {
                    var temp = row["This_dE_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dE_NoProjection = value;
                }
                if (row.Table.Columns.Contains("This_dZ_NoProjection"))
                {
                    var temp = row["This_dZ_NoProjection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dZ_NoProjection = value;
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var temp = row["StationId"];
                    long value = 0;
                    // Parsed as long like the other identifiers. A NULL StationId leaves the field
                    // at its default, which callers can't tell apart from a real stored default
                    // value.
                    if (temp != null && long.TryParse(temp.ToString(), out value)) result.StationId = value;
                }
                if (row.Table.Columns.Contains("IsHistoryData"))
                {
                    var temp = row["IsHistoryData"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsHistoryData = value;
                    }
                }
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    var temp = row["IsKnowEdge"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsKnowEdge = value;
                    }
                }
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var temp = row["EncrypCode"];
                    // EncrypCode is copied verbatim as text. A NULL becomes "".
                    if (temp != null) result.EncrypCode = row["EncrypCode"].ToString();
                }
                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    var temp = row["SourceCyc"];
                    int value = 0;
                    // SourceCyc is an int. A numeric(…) column with scale formats with decimals,
                    // for example "3.0", fails int.TryParse and leaves the field unchanged.
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.SourceCyc = value;
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    var temp = row["ID"];
                    long value = 0;
                    // ID is parsed as long. A row without an ID column, or with a NULL ID, yields
                    // a record whose ID is the CpCyc default, so it must not be used as a key
                    // without checking.
                    if (temp != null && long.TryParse(temp.ToString(), out value)) result.ID = value;
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var temp = row["PointId"];
                    long value = 0;
                    // PointId follows the same long parsing: a NULL or non-integer text leaves the
                    // default in place.
                    if (temp != null && long.TryParse(temp.ToString(), out value)) result.PointId = value;
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var temp = row["CYC"];
                    int value = 0;
                    // CYC is an int. Values beyond int range, or text with decimals, leave the
                    // default cycle number.
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.CYC = value;
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var temp = row["POINT_NAME"];
                    // POINT_NAME is copied as text. A NULL becomes "", so a lookup by name can't
                    // separate "no name" from an empty name.
                    if (temp != null) result.POINT_NAME = row["POINT_NAME"].ToString();
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var temp = row["N"];
                    double value = 0;
                    // Coordinates go through the same text round trip as the other doubles. Large
                    // projected values such as 3512345.123456789 keep only about 15 significant
                    // digits, here 3512345.12345679.
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.N = value;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var temp = row["E"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.E = value;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var temp = row["Z"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Z = value;
                }
                if (row.Table.Columns.Contains("Ac_dN"))
                {
                    var temp = row["Ac_dN"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dN = value;
                }
                if (row.Table.Columns.Contains("Ac_dE"))
                {
                    var temp = row["Ac_dE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dE = value;
                }
                if (row.Table.Columns.Contains("Ac_dZ"))
                {
                    var temp = row["Ac_dZ"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dZ = value;
                }
                if (row.Table.Columns.Contains("Ac_dNE"))
                {
                    var temp = row["Ac_dNE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dNE = value;
                }
                if (row.Table.Columns.Contains("This_dN"))
                {
                    var temp = row["This_dN"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dN = value;
                }
                if (row.Table.Columns.Contains("This_dE"))
                {
                    var temp = row["This_dE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dE = value;
                }
                if (row.Table.Columns.Contains("This_dZ"))
                {
                    var temp = row["This_dZ"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dZ = value;
                }
                if (row.Table.Columns.Contains("This_dNE"))
                {
                    var temp = row["This_dNE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dNE = value;
                }
                if (row.Table.Columns.Contains("Ac_dNspd"))
                {
                    var temp = row["Ac_dNspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dNspd = value;
                }
                if (row.Table.Columns.Contains("Ac_dEspd"))
                {
                    var temp = row["Ac_dEspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dEspd = value;
                }
                if (row.Table.Columns.Contains("Ac_dZspd"))
                {
                    var temp = row["Ac_dZspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Ac_dZspd = value;
                }
                if (row.Table.Columns.Contains("This_dNspd"))
                {
                    var temp = row["This_dNspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dNspd = value;
                }
                if (row.Table.Columns.Contains("This_dEspd"))
                {
                    var temp = row["This_dEspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dEspd = value;
                }
                if (row.Table.Columns.Contains("This_dZspd"))
                {
                    var temp = row["This_dZspd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.This_dZspd = value;
                }
                if (row.Table.Columns.Contains("Time"))
                {
                    var temp = row["Time"];
                    // The DateTime.Now start value is replaced by TryParse on both success and
                    // failure, and result.Time is assigned only on success.
                    DateTime value = DateTime.Now;
                    // DateTime.ToString() uses the current culture's general format, which carries
                    // no fractional seconds. A stored time of 10:15:30.750 therefore comes back as
                    // 10:15:30, so times that differ only below one second compare equal
                    // afterwards. A NULL or unparsable text leaves Time unchanged, because the
                    // assignment happens only on success.
                    if (temp != null && DateTime.TryParse(temp.ToString(), out value)) result.Time = value;
                }
                if (row.Table.Columns.Contains("IndexOfX"))
                {
                    var temp = row["IndexOfX"];
                    int value = 0;
                    // Index fields are ints. A NULL leaves the default, so a missing index can't
                    // be told from index equal to the default.
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.IndexOfX = value;
                }
                if (row.Table.Columns.Contains("IndexOfY"))
                {
                    var temp = row["IndexOfY"];
                    int value = 0;
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.IndexOfY = value;
                }
                if (row.Table.Columns.Contains("IndexOfZ"))
                {
                    var temp = row["IndexOfZ"];
                    int value = 0;
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.IndexOfZ = value;
                }
                if (row.Table.Columns.Contains("dNToNoInteration"))
                {
                    var temp = row["dNToNoInteration"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dNToNoInteration = value;
                }
                if (row.Table.Columns.Contains("dEToNoInteration"))
                {
                    var temp = row["dEToNoInteration"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dEToNoInteration = value;
                }
                if (row.Table.Columns.Contains("dZToNoInteration"))
                {
                    var temp = row["dZToNoInteration"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.dZToNoInteration = value;
                }
                if (row.Table.Columns.Contains("NPrioriAccuracy"))
                {
                    var temp = row["NPrioriAccuracy"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.NPrioriAccuracy = value;
                }
                if (row.Table.Columns.Contains("EPrioriAccuracy"))
                {
                    var temp = row["EPrioriAccuracy"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.EPrioriAccuracy = value;
                }
                if (row.Table.Columns.Contains("ZPrioriAccuracy"))
                {
                    var temp = row["ZPrioriAccuracy"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.ZPrioriAccuracy = value;
                }
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var temp = row["ChCount"];
                    int value = 0;
                    // ChCount is an int. Text with decimals or beyond int range is skipped.
                    if (temp != null && int.TryParse(temp.ToString(), out value)) result.ChCount = value;
                }
                if (row.Table.Columns.Contains("AzimuthApproximate"))
                {
                    var temp = row["AzimuthApproximate"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AzimuthApproximate = value;
                }
                if (row.Table.Columns.Contains("HarResidual"))
                {
                    var temp = row["HarResidual"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.HarResidual = value;
                }
                if (row.Table.Columns.Contains("HarPar"))
                {
                    var temp = row["HarPar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.HarPar = value;
                }
                if (row.Table.Columns.Contains("Vhar"))
                {
                    var temp = row["Vhar"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Vhar = value;
                }
                if (row.Table.Columns.Contains("HDApproximate"))
                {
                    var temp = row["HDApproximate"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.HDApproximate = value;
                }
                if (row.Table.Columns.Contains("HDResidual"))
                {
                    var temp = row["HDResidual"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.HDResidual = value;
                }
                if (row.Table.Columns.Contains("Vhd"))
                {
                    var temp = row["Vhd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Vhd = value;
                }
                if (row.Table.Columns.Contains("VDApproximate"))
                {
                    var temp = row["VDApproximate"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.VDApproximate = value;
                }
                if (row.Table.Columns.Contains("VDResidual"))
                {
                    var temp = row["VDResidual"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.VDResidual = value;
                }
                if (row.Table.Columns.Contains("Vvd"))
                {
                    var temp = row["Vvd"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Vvd = value;
                }
                if (row.Table.Columns.Contains("Xn"))
                {
                    var temp = row["Xn"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Xn = value;
                }
                if (row.Table.Columns.Contains("Xe"))
                {
                    var temp = row["Xe"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Xe = value;
                }
                if (row.Table.Columns.Contains("Xz"))
                {
                    var temp = row["Xz"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.Xz = value;
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var temp = row["TargetHeight"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.TargetHeight = value;
                }
                if (row.Table.Columns.Contains("AvgHD"))
                {
                    var temp = row["AvgHD"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AvgHD = value;
                }
                if (row.Table.Columns.Contains("AvgVD"))
                {
                    var temp = row["AvgVD"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AvgVD = value;
                }
                if (row.Table.Columns.Contains("AdjustAngle"))
                {
                    var temp = row["AdjustAngle"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AdjustAngle = value;
                }
                if (row.Table.Columns.Contains("OrglHD"))
                {
                    var temp = row["OrglHD"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.OrglHD = value;
                }
                if (row.Table.Columns.Contains("OrglVD"))
                {
                    var temp = row["OrglVD"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.OrglVD = value;
                }
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var temp = row["HarAcc"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.HarAcc = value;
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var temp = row["VarAcc"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.VarAcc = value;
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var temp = row["SdAcc"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.SdAcc = value;
                }
                if (row.Table.Columns.Contains("CurvatureReftCorrection"))
                {
                    var temp = row["CurvatureReftCorrection"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.CurvatureReftCorrection = value;
                }
                if (row.Table.Columns.Contains("IsStation"))
                {
                    var temp = row["IsStation"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsStation = value;
                    }
                }
                if (row.Table.Columns.Contains("AccX"))
                {
                    var temp = row["AccX"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AccX = value;
                }
                if (row.Table.Columns.Contains("AccY"))
                {
                    var temp = row["AccY"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.AccY = value;
                }
                if (row.Table.Columns.Contains("EllipseAzimuth"))
                {
                    var temp = row["EllipseAzimuth"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.EllipseAzimuth = value;
                }
                if (row.Table.Columns.Contains("EllipseE"))
                {
                    var temp = row["EllipseE"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.EllipseE = value;
                }
                if (row.Table.Columns.Contains("EllipseF"))
                {
                    var temp = row["EllipseF"];
                    double value = 0;
                    if (temp != null && double.TryParse(temp.ToString(), out value)) result.EllipseF = value;
                }
                if (row.Table.Columns.Contains("IsVerControlPoint"))
                {
                    var temp = row["IsVerControlPoint"];
                    if (temp != null)
                    {
                        if (!bool.TryParse(temp.ToString(), out bool value))
                        {
                            value = temp.ToString() == "1";
                        }
                        // Same rule as IsControlPoint: "True"/"False" parse directly, only "1" is
                        // true otherwise, and NULL becomes false.
                        result.IsVerControlPoint = value;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var temp = row["StationName"];
                    // StationName is copied as text. A NULL becomes "".
                    if (temp != null) result.StationName = row["StationName"].ToString();
                }
                // Reached only when no read or setter threw. Fields whose columns were absent or
                // unparsable still hold their constructor defaults.
                return result;
            }
            catch
            {
                // The exception is discarded, so the cause of a failed mapping is not reported
                // anywhere by this method.
                return null;
            }
        }
    }
}
