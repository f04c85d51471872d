/*
 * Builds a CpCyc from a single DataRow by reading a fixed list of columns one at a time and
 * copying each value into the property of the same name. Every column is optional: the code reads
 * it only if the row's table has a column by that name, so rows from queries that select different
 * column sets can all be converted. Each value goes through its text form (ToString) and is then
 * parsed as int, long, double, DateTime or bool, or stored as a string. A value that will not
 * parse leaves its property as the new CpCyc had it, except that bool columns fall back to a
 * comparison with "1". Any exception during the conversion makes the whole call return null
 * instead of a partly filled object.
 */
using QuariLor.TraverseNet.Adjust;
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Extension method, so callers write row.ToCpCyc(). The column blocks run top to bottom
        /// and each writes only its own property, so they do not depend on each other and their
        /// order does not change the result. The return value is either a fully processed CpCyc or
        /// null, never one cut short partway through.
        /// </summary>
        public static CpCyc ToCpCyc(this DataRow row)
        {
            // A null row throws NullReferenceException at the first row.Table access, and the
            // exception ends up here. Any other exception raised while reading values or setting
            // properties is handled the same way. Callers therefore have to check for null, which
            // means the conversion failed, not that the row was empty.
            try
            {
                // The object starts with whatever values the CpCyc constructor and initialisers
                // give it. Every property whose column is absent or whose value fails to parse
                // keeps that starting value, so callers cannot tell a missing column from a bad
                // value just by looking at the result.
                CpCyc result = new CpCyc();
                // The Contains guard is what makes each column optional. Indexing a DataRow by a
                // column name its table does not have throws ArgumentException, which the catch
                // would turn into a null result for the whole row.
                if (row.Table.Columns.Contains("EquationsCount"))
                {
                    // Indexing by name returns the stored object. A database NULL arrives as
                    // DBNull.Value, not as null, so it passes the null test below and its ToString
                    // gives empty text.
                    var equationsCountValue = row["EquationsCount"];
                    int equationsCount = 0;
                    // Example: an int 12 becomes "12" and then 12. DBNull gives empty text,
                    // TryParse fails and EquationsCount is not assigned. A stored value of
                    // 3000000000 is too large for int, so TryParse fails and the property keeps
                    // its starting value. A value of 4.5 is also rejected, because it is not
                    // rounded.
                    if (equationsCountValue != null && int.TryParse(equationsCountValue.ToString(), out equationsCount)) result.EquationsCount = equationsCount;
                }
                if (row.Table.Columns.Contains("CulByPoints"))
                {
                    // String columns are copied as text with no parsing. A DBNull value therefore
                    // sets CulByPoints to an empty string, not null, because DBNull passes the
                    // null check. The value is read from the row a second time on the next line,
                    // and both reads return the same object.
                    var culByPointsValue = row["CulByPoints"];
                    if (culByPointsValue != null) result.CulByPoints = row["CulByPoints"].ToString();
                }
                if (row.Table.Columns.Contains("AvgHar"))
                {
                    // AvgHar is kept as text even though the dAvgHar column further down holds a
                    // double. Each property is filled only from its own column, and neither is
                    // derived from the other.
                    var avgHarValue = row["AvgHar"];
                    if (avgHarValue != null) result.AvgHar = row["AvgHar"].ToString();
                }
                if (row.Table.Columns.Contains("CorrectAzimuth"))
                {
                    var correctAzimuthValue = row["CorrectAzimuth"];
                    // The same string copy as above: whatever text the stored value produces is
                    // assigned as it is, including an empty string for a database NULL.
                    if (correctAzimuthValue != null) result.CorrectAzimuth = row["CorrectAzimuth"].ToString();
                }
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var avgVarValue = row["AvgVar"];
                    if (avgVarValue != null) result.AvgVar = row["AvgVar"].ToString();
                }
                if (row.Table.Columns.Contains("dCorrectAzimuth"))
                {
                    // Double columns go through text as well. ToString and double.TryParse both
                    // use the current culture, so a value stored as a double is written and read
                    // back under the same rules. A text column holding a number formatted for
                    // another culture may fail to parse, and the property then stays as it was.
                    var dCorrectAzimuthValue = row["dCorrectAzimuth"];
                    double dCorrectAzimuth = 0;
                    // Example: a stored 0.25 becomes "0.25" and then 0.25 under a culture that
                    // uses a point as its decimal separator. DBNull gives empty text, the parse
                    // fails and dCorrectAzimuth is left unassigned.
                    if (dCorrectAzimuthValue != null && double.TryParse(dCorrectAzimuthValue.ToString(), out dCorrectAzimuth)) result.dCorrectAzimuth = dCorrectAzimuth;
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var dAvgSDValue = row["dAvgSD"];
                    double dAvgSD = 0;
                    // Like the other double blocks, the local starts at 0, but that 0 is never
                    // what gets stored: TryParse overwrites it, and the assignment runs only when
                    // the parse succeeds.
                    if (dAvgSDValue != null && double.TryParse(dAvgSDValue.ToString(), out dAvgSD)) result.dAvgSD = dAvgSD;
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var dAvgHarValue = row["dAvgHar"];
                    double dAvgHar = 0;
                    if (dAvgHarValue != null && double.TryParse(dAvgHarValue.ToString(), out dAvgHar)) result.dAvgHar = dAvgHar;
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var dAvgVarValue = row["dAvgVar"];
                    double dAvgVar = 0;
                    if (dAvgVarValue != null && double.TryParse(dAvgVarValue.ToString(), out dAvgVar)) result.dAvgVar = dAvgVar;
                }
                if (row.Table.Columns.Contains("dAvgZeroAng"))
                {
                    var dAvgZeroAngValue = row["dAvgZeroAng"];
                    double dAvgZeroAng = 0;
                    if (dAvgZeroAngValue != null && double.TryParse(dAvgZeroAngValue.ToString(), out dAvgZeroAng)) result.dAvgZeroAng = dAvgZeroAng;
                }
                // Bool columns follow a different rule from the numeric ones: once the value is
                // not null, the property is always assigned, either true or false.
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var isControlPointValue = row["IsControlPoint"];
                    if (isControlPointValue != null)
                    {
                        // bool.TryParse accepts "True" or "False" in any letter case, with
                        // surrounding whitespace, which is how a stored bool prints.
                        if (!bool.TryParse(isControlPointValue.ToString(), out bool isControlPoint))
                        {
                            // Fallback for values that are not bool text. Example: a numeric 1
                            // prints as "1" and gives true. A 0, a 2, "yes" or the empty text of a
                            // DBNull all give false. Unlike a failed numeric parse, a database
                            // NULL here overwrites the property with false.
                            isControlPoint = isControlPointValue.ToString() == "1";
                        }
                        // Reached on both paths, so IsControlPoint always reflects this row once
                        // the column exists and its value is not null.
                        result.IsControlPoint = isControlPoint;
                    }
                }
                // Same bool rule: "True"/"False" text, or "1" for true, and anything else is
                // false.
                if (row.Table.Columns.Contains("IsAcQsControlPoint"))
                {
                    var isAcQsControlPointValue = row["IsAcQsControlPoint"];
                    if (isAcQsControlPointValue != null)
                    {
                        if (!bool.TryParse(isAcQsControlPointValue.ToString(), out bool isAcQsControlPoint))
                        {
                            isAcQsControlPoint = isAcQsControlPointValue.ToString() == "1";
                        }
                        result.IsAcQsControlPoint = isAcQsControlPoint;
                    }
                }
                // Same bool rule, read from its own column and independent of the two
                // control-point flags above.
                if (row.Table.Columns.Contains("IsThQsControlPoint"))
                {
                    var isThQsControlPointValue = row["IsThQsControlPoint"];
                    if (isThQsControlPointValue != null)
                    {
                        if (!bool.TryParse(isThQsControlPointValue.ToString(), out bool isThQsControlPoint))
                        {
                            isThQsControlPoint = isThQsControlPointValue.ToString() == "1";
                        }
                        result.IsThQsControlPoint = isThQsControlPoint;
                    }
                }
                // IsStationPoint has its own column, separate from the IsStation column near the
                // end. The two flags are never copied into each other.
                if (row.Table.Columns.Contains("IsStationPoint"))
                {
                    var isStationPointValue = row["IsStationPoint"];
                    if (isStationPointValue != null)
                    {
                        if (!bool.TryParse(isStationPointValue.ToString(), out bool isStationPoint))
                        {
                            isStationPoint = isStationPointValue.ToString() == "1";
                        }
                        result.IsStationPoint = isStationPoint;
                    }
                }
                // The This_ and Ac_ blocks that follow repeat the double pattern. Each one reads
                // only the column that matches its property name exactly, so renaming a property
                // without renaming the column string leaves that property unset without any error.
                if (row.Table.Columns.Contains("This_dAvgHar"))
                {
                    var thisDAvgHarValue = row["This_dAvgHar"];
                    double thisDAvgHar = 0;
                    if (thisDAvgHarValue != null && double.TryParse(thisDAvgHarValue.ToString(), out thisDAvgHar)) result.This_dAvgHar = thisDAvgHar;
                }
                if (row.Table.Columns.Contains("This_dAvgVar"))
                {
                    var thisDAvgVarValue = row["This_dAvgVar"];
                    double thisDAvgVar = 0;
                    if (thisDAvgVarValue != null && double.TryParse(thisDAvgVarValue.ToString(), out thisDAvgVar)) result.This_dAvgVar = thisDAvgVar;
                }
                if (row.Table.Columns.Contains("This_dAvgSd"))
                {
                    var thisDAvgSdValue = row["This_dAvgSd"];
                    double thisDAvgSd = 0;
                    if (thisDAvgSdValue != null && double.TryParse(thisDAvgSdValue.ToString(), out thisDAvgSd)) result.This_dAvgSd = thisDAvgSd;
                }
                if (row.Table.Columns.Contains("Ac_dAvgHar"))
                {
                    var acDAvgHarValue = row["Ac_dAvgHar"];
                    double acDAvgHar = 0;
                    if (acDAvgHarValue != null && double.TryParse(acDAvgHarValue.ToString(), out acDAvgHar)) result.Ac_dAvgHar = acDAvgHar;
                }
                if (row.Table.Columns.Contains("Ac_dAvgVar"))
                {
                    var acDAvgVarValue = row["Ac_dAvgVar"];
                    double acDAvgVar = 0;
                    if (acDAvgVarValue != null && double.TryParse(acDAvgVarValue.ToString(), out acDAvgVar)) result.Ac_dAvgVar = acDAvgVar;
                }
                if (row.Table.Columns.Contains("Ac_dAvgSd"))
                {
                    var acDAvgSdValue = row["Ac_dAvgSd"];
                    double acDAvgSd = 0;
                    if (acDAvgSdValue != null && double.TryParse(acDAvgSdValue.ToString(), out acDAvgSd)) result.Ac_dAvgSd = acDAvgSd;
                }
                // Double pattern again. If the parse fails, AccXy keeps its starting value rather
                // than being set to 0.
                if (row.Table.Columns.Contains("AccXy"))
                {
                    var accXyValue = row["AccXy"];
                    double accXy = 0;
                    if (accXyValue != null && double.TryParse(accXyValue.ToString(), out accXy)) result.AccXy = accXy;
                }
                if (row.Table.Columns.Contains("AccZ"))
                {
                    var accZValue = row["AccZ"];
                    double accZ = 0;
                    if (accZValue != null && double.TryParse(accZValue.ToString(), out accZ)) result.AccZ = accZ;
                }
                // The three Spd columns are read independently, so a row may fill SpdN and leave
                // SpdE untouched if only one column parses.
                if (row.Table.Columns.Contains("SpdN"))
                {
                    var spdNValue = row["SpdN"];
                    double spdN = 0;
                    if (spdNValue != null && double.TryParse(spdNValue.ToString(), out spdN)) result.SpdN = spdN;
                }
                if (row.Table.Columns.Contains("SpdE"))
                {
                    var spdEValue = row["SpdE"];
                    double spdE = 0;
                    if (spdEValue != null && double.TryParse(spdEValue.ToString(), out spdE)) result.SpdE = spdE;
                }
                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var spdZValue = row["SpdZ"];
                    double spdZ = 0;
                    if (spdZValue != null && double.TryParse(spdZValue.ToString(), out spdZ)) result.SpdZ = spdZ;
                }
                // Long columns use long.TryParse, so identifiers beyond the int range survive.
                // Example: 9000000000 parses as a long, though it would fail int.TryParse. A value
                // with a fractional part, such as 12.5, is rejected, and TaskId keeps its starting
                // value.
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    long taskId = 0;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId)) result.TaskId = taskId;
                }
                // The NoProjection blocks use the same double pattern, each tied to one column
                // name.
                if (row.Table.Columns.Contains("N_NoProjection"))
                {
                    var nNoProjectionValue = row["N_NoProjection"];
                    double nNoProjection = 0;
                    if (nNoProjectionValue != null && double.TryParse(nNoProjectionValue.ToString(), out nNoProjection)) result.N_NoProjection = nNoProjection;
                }
                if (row.Table.Columns.Contains("E_NoProjection"))
                {
                    var eNoProjectionValue = row["E_NoProjection"];
                    double eNoProjection = 0;
                    if (eNoProjectionValue != null && double.TryParse(eNoProjectionValue.ToString(), out eNoProjection)) result.E_NoProjection = eNoProjection;
                }
                if (row.Table.Columns.Contains("Z_NoProjection"))
                {
                    var zNoProjectionValue = row["Z_NoProjection"];
                    double zNoProjection = 0;
                    if (zNoProjectionValue != null && double.TryParse(zNoProjectionValue.ToString(), out zNoProjection)) result.Z_NoProjection = zNoProjection;
                }
                // Ac_ values without projection: double pattern, and an empty or unparseable value
                // leaves the property unset.
                if (row.Table.Columns.Contains("Ac_dN_NoProjection"))
                {
                    var acDNNoProjectionValue = row["Ac_dN_NoProjection"];
                    double acDNNoProjection = 0;
                    if (acDNNoProjectionValue != null && double.TryParse(acDNNoProjectionValue.ToString(), out acDNNoProjection)) result.Ac_dN_NoProjection = acDNNoProjection;
                }
                if (row.Table.Columns.Contains("Ac_dE_NoProjection"))
                {
                    var acDENoProjectionValue = row["Ac_dE_NoProjection"];
                    double acDENoProjection = 0;
                    if (acDENoProjectionValue != null && double.TryParse(acDENoProjectionValue.ToString(), out acDENoProjection)) result.Ac_dE_NoProjection = acDENoProjection;
                }
                if (row.Table.Columns.Contains("Ac_dZ_NoProjection"))
                {
                    var acDZNoProjectionValue = row["Ac_dZ_NoProjection"];
                    double acDZNoProjection = 0;
                    if (acDZNoProjectionValue != null && double.TryParse(acDZNoProjectionValue.ToString(), out acDZNoProjection)) result.Ac_dZ_NoProjection = acDZNoProjection;
                }
                // This_ values without projection, handled exactly like the Ac_ group above.
                if (row.Table.Columns.Contains("This_dN_NoProjection"))
                {
                    var thisDNNoProjectionValue = row["This_dN_NoProjection"];
                    double thisDNNoProjection = 0;
                    if (thisDNNoProjectionValue != null && double.TryParse(thisDNNoProjectionValue.ToString(), out thisDNNoProjection)) result.This_dN_NoProjection = thisDNNoProjection;
                }
                if (row.Table.Columns.Contains("This_dE_NoProjection"))
                {
                    var thisDENoProjectionValue = row["This_dE_NoProjection"];
                    double thisDENoProjection = 0;
                    if (thisDENoProjectionValue != null && double.TryParse(thisDENoProjectionValue.ToString(), out thisDENoProjection)) result.This_dE_NoProjection = thisDENoProjection;
                }
                if (row.Table.Columns.Contains("This_dZ_NoProjection"))
                {
                    var thisDZNoProjectionValue = row["This_dZ_NoProjection"];
                    double thisDZNoProjection = 0;
                    if (thisDZNoProjectionValue != null && double.TryParse(thisDZNoProjectionValue.ToString(), out thisDZNoProjection)) result.This_dZ_NoProjection = thisDZNoProjection;
                }
                // StationId is a long, parsed like TaskId. It is filled independently of the
                // StationName text read at the end.
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    long stationId = 0;
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out stationId)) result.StationId = stationId;
                }
                // Same bool rule as the control-point flags: any text other than "True", "False"
                // or "1" gives false, and so does a database NULL.
                if (row.Table.Columns.Contains("IsHistoryData"))
                {
                    var isHistoryDataValue = row["IsHistoryData"];
                    if (isHistoryDataValue != null)
                    {
                        if (!bool.TryParse(isHistoryDataValue.ToString(), out bool isHistoryData))
                        {
                            isHistoryData = isHistoryDataValue.ToString() == "1";
                        }
                        result.IsHistoryData = isHistoryData;
                    }
                }
                // Same bool rule for IsKnowEdge.
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    var isKnowEdgeValue = row["IsKnowEdge"];
                    if (isKnowEdgeValue != null)
                    {
                        if (!bool.TryParse(isKnowEdgeValue.ToString(), out bool isKnowEdge))
                        {
                            isKnowEdge = isKnowEdgeValue.ToString() == "1";
                        }
                        result.IsKnowEdge = isKnowEdge;
                    }
                }
                // The text is copied exactly as the row holds it. Nothing here decodes or checks
                // it.
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var encrypCodeValue = row["EncrypCode"];
                    if (encrypCodeValue != null) result.EncrypCode = row["EncrypCode"].ToString();
                }
                // SourceCyc is parsed as int, so a value above int.MaxValue or with a fractional
                // part leaves it unset.
                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    var sourceCycValue = row["SourceCyc"];
                    int sourceCyc = 0;
                    if (sourceCycValue != null && int.TryParse(sourceCycValue.ToString(), out sourceCyc)) result.SourceCyc = sourceCyc;
                }
                // ID is a long. If the column is missing, or its value is DBNull, ID keeps the
                // starting value of a new CpCyc, and nothing in the result marks it as not loaded.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id = 0;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id)) result.ID = id;
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    long pointId = 0;
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out pointId)) result.PointId = pointId;
                }
                // CYC is an int. Example: a double 5 prints as "5" and parses. A double 5.5 prints
                // as "5.5" and is rejected rather than truncated, so CYC is not set.
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    int cyc = 0;
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out cyc)) result.CYC = cyc;
                }
                // POINT_NAME is copied as text, and a database NULL becomes an empty string.
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null) result.POINT_NAME = row["POINT_NAME"].ToString();
                }
                // N, E and Z follow the double pattern, each from its own column.
                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    double n = 0;
                    if (nValue != null && double.TryParse(nValue.ToString(), out n)) result.N = n;
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    double e = 0;
                    if (eValue != null && double.TryParse(eValue.ToString(), out e)) result.E = e;
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    double z = 0;
                    if (zValue != null && double.TryParse(zValue.ToString(), out z)) result.Z = z;
                }
                // The Ac_ differences, including Ac_dNE, follow the double pattern, each from its
                // own column.
                if (row.Table.Columns.Contains("Ac_dN"))
                {
                    var acDNValue = row["Ac_dN"];
                    double acDN = 0;
                    if (acDNValue != null && double.TryParse(acDNValue.ToString(), out acDN)) result.Ac_dN = acDN;
                }
                if (row.Table.Columns.Contains("Ac_dE"))
                {
                    var acDEValue = row["Ac_dE"];
                    double acDE = 0;
                    if (acDEValue != null && double.TryParse(acDEValue.ToString(), out acDE)) result.Ac_dE = acDE;
                }
                if (row.Table.Columns.Contains("Ac_dZ"))
                {
                    var acDZValue = row["Ac_dZ"];
                    double acDZ = 0;
                    if (acDZValue != null && double.TryParse(acDZValue.ToString(), out acDZ)) result.Ac_dZ = acDZ;
                }
                if (row.Table.Columns.Contains("Ac_dNE"))
                {
                    var acDNEValue = row["Ac_dNE"];
                    double acDNE = 0;
                    if (acDNEValue != null && double.TryParse(acDNEValue.ToString(), out acDNE)) result.Ac_dNE = acDNE;
                }
                // The This_ differences, including This_dNE, are handled the same way and do not
                // depend on the Ac_ values.
                if (row.Table.Columns.Contains("This_dN"))
                {
                    var thisDNValue = row["This_dN"];
                    double thisDN = 0;
                    if (thisDNValue != null && double.TryParse(thisDNValue.ToString(), out thisDN)) result.This_dN = thisDN;
                }
                if (row.Table.Columns.Contains("This_dE"))
                {
                    var thisDEValue = row["This_dE"];
                    double thisDE = 0;
                    if (thisDEValue != null && double.TryParse(thisDEValue.ToString(), out thisDE)) result.This_dE = thisDE;
                }
                if (row.Table.Columns.Contains("This_dZ"))
                {
                    var thisDZValue = row["This_dZ"];
                    double thisDZ = 0;
                    if (thisDZValue != null && double.TryParse(thisDZValue.ToString(), out thisDZ)) result.This_dZ = thisDZ;
                }
                if (row.Table.Columns.Contains("This_dNE"))
                {
                    var thisDNEValue = row["This_dNE"];
                    double thisDNE = 0;
                    if (thisDNEValue != null && double.TryParse(thisDNEValue.ToString(), out thisDNE)) result.This_dNE = thisDNE;
                }
                // The spd columns of the Ac_ group are read as doubles.
                if (row.Table.Columns.Contains("Ac_dNspd"))
                {
                    var acDNspdValue = row["Ac_dNspd"];
                    double acDNspd = 0;
                    if (acDNspdValue != null && double.TryParse(acDNspdValue.ToString(), out acDNspd)) result.Ac_dNspd = acDNspd;
                }
                if (row.Table.Columns.Contains("Ac_dEspd"))
                {
                    var acDEspdValue = row["Ac_dEspd"];
                    double acDEspd = 0;
                    if (acDEspdValue != null && double.TryParse(acDEspdValue.ToString(), out acDEspd)) result.Ac_dEspd = acDEspd;
                }
                if (row.Table.Columns.Contains("Ac_dZspd"))
                {
                    var acDZspdValue = row["Ac_dZspd"];
                    double acDZspd = 0;
                    if (acDZspdValue != null && double.TryParse(acDZspdValue.ToString(), out acDZspd)) result.Ac_dZspd = acDZspd;
                }
                // The spd columns of the This_ group are read as doubles.
                if (row.Table.Columns.Contains("This_dNspd"))
                {
                    var thisDNspdValue = row["This_dNspd"];
                    double thisDNspd = 0;
                    if (thisDNspdValue != null && double.TryParse(thisDNspdValue.ToString(), out thisDNspd)) result.This_dNspd = thisDNspd;
                }
                if (row.Table.Columns.Contains("This_dEspd"))
                {
                    var thisDEspdValue = row["This_dEspd"];
                    double thisDEspd = 0;
                    if (thisDEspdValue != null && double.TryParse(thisDEspdValue.ToString(), out thisDEspd)) result.This_dEspd = thisDEspd;
                }
                if (row.Table.Columns.Contains("This_dZspd"))
                {
                    var thisDZspdValue = row["This_dZspd"];
                    double thisDZspd = 0;
                    if (thisDZspdValue != null && double.TryParse(thisDZspdValue.ToString(), out thisDZspd)) result.This_dZspd = thisDZspd;
                }
                // DateTime is parsed from text in the current culture.
                if (row.Table.Columns.Contains("Time"))
                {
                    var timeValue = row["Time"];
                    // DateTime.Now is only an initial value. TryParse always overwrites the out
                    // variable, and Time is assigned only on success, so this method never puts
                    // the current time into the result.
                    DateTime time = DateTime.Now;
                    // A DateTime column prints in the culture's general format, which has no
                    // fractional seconds. Example: a time of 12:30:45.678 comes back as 12:30:45.
                    // A DBNull gives empty text, and Time keeps its starting value.
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out time)) result.Time = time;
                }
                // The IndexOf columns are ints. A value too large for int, or one with a
                // fractional part, leaves the property at its starting value.
                if (row.Table.Columns.Contains("IndexOfX"))
                {
                    var indexOfXValue = row["IndexOfX"];
                    int indexOfX = 0;
                    if (indexOfXValue != null && int.TryParse(indexOfXValue.ToString(), out indexOfX)) result.IndexOfX = indexOfX;
                }
                if (row.Table.Columns.Contains("IndexOfY"))
                {
                    var indexOfYValue = row["IndexOfY"];
                    int indexOfY = 0;
                    if (indexOfYValue != null && int.TryParse(indexOfYValue.ToString(), out indexOfY)) result.IndexOfY = indexOfY;
                }
                if (row.Table.Columns.Contains("IndexOfZ"))
                {
                    var indexOfZValue = row["IndexOfZ"];
                    int indexOfZ = 0;
                    if (indexOfZValue != null && int.TryParse(indexOfZValue.ToString(), out indexOfZ)) result.IndexOfZ = indexOfZ;
                }
                // The three ToNoInteration values are doubles, each taken from the column spelled
                // exactly as here.
                if (row.Table.Columns.Contains("dNToNoInteration"))
                {
                    var dNToNoInterationValue = row["dNToNoInteration"];
                    double dNToNoInteration = 0;
                    if (dNToNoInterationValue != null && double.TryParse(dNToNoInterationValue.ToString(), out dNToNoInteration)) result.dNToNoInteration = dNToNoInteration;
                }
                if (row.Table.Columns.Contains("dEToNoInteration"))
                {
                    var dEToNoInterationValue = row["dEToNoInteration"];
                    double dEToNoInteration = 0;
                    if (dEToNoInterationValue != null && double.TryParse(dEToNoInterationValue.ToString(), out dEToNoInteration)) result.dEToNoInteration = dEToNoInteration;
                }
                if (row.Table.Columns.Contains("dZToNoInteration"))
                {
                    var dZToNoInterationValue = row["dZToNoInteration"];
                    double dZToNoInteration = 0;
                    if (dZToNoInterationValue != null && double.TryParse(dZToNoInterationValue.ToString(), out dZToNoInteration)) result.dZToNoInteration = dZToNoInteration;
                }
                // The PrioriAccuracy values for N, E and Z follow the double pattern independently
                // of each other.
                if (row.Table.Columns.Contains("NPrioriAccuracy"))
                {
                    var nPrioriAccuracyValue = row["NPrioriAccuracy"];
                    double nPrioriAccuracy = 0;
                    if (nPrioriAccuracyValue != null && double.TryParse(nPrioriAccuracyValue.ToString(), out nPrioriAccuracy)) result.NPrioriAccuracy = nPrioriAccuracy;
                }
                if (row.Table.Columns.Contains("EPrioriAccuracy"))
                {
                    var ePrioriAccuracyValue = row["EPrioriAccuracy"];
                    double ePrioriAccuracy = 0;
                    if (ePrioriAccuracyValue != null && double.TryParse(ePrioriAccuracyValue.ToString(), out ePrioriAccuracy)) result.EPrioriAccuracy = ePrioriAccuracy;
                }
                if (row.Table.Columns.Contains("ZPrioriAccuracy"))
                {
                    var zPrioriAccuracyValue = row["ZPrioriAccuracy"];
                    double zPrioriAccuracy = 0;
                    if (zPrioriAccuracyValue != null && double.TryParse(zPrioriAccuracyValue.ToString(), out zPrioriAccuracy)) result.ZPrioriAccuracy = zPrioriAccuracy;
                }
                // ChCount is an int, so an empty or fractional value leaves it unset.
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var chCountValue = row["ChCount"];
                    int chCount = 0;
                    if (chCountValue != null && int.TryParse(chCountValue.ToString(), out chCount)) result.ChCount = chCount;
                }
                // From here on, the angle, distance and residual values are all plain double
                // blocks. A failed parse on one of them does not stop the others.
                if (row.Table.Columns.Contains("AzimuthApproximate"))
                {
                    var azimuthApproximateValue = row["AzimuthApproximate"];
                    double azimuthApproximate = 0;
                    if (azimuthApproximateValue != null && double.TryParse(azimuthApproximateValue.ToString(), out azimuthApproximate)) result.AzimuthApproximate = azimuthApproximate;
                }
                if (row.Table.Columns.Contains("HarResidual"))
                {
                    var harResidualValue = row["HarResidual"];
                    double harResidual = 0;
                    if (harResidualValue != null && double.TryParse(harResidualValue.ToString(), out harResidual)) result.HarResidual = harResidual;
                }
                if (row.Table.Columns.Contains("HarPar"))
                {
                    var harParValue = row["HarPar"];
                    double harPar = 0;
                    if (harParValue != null && double.TryParse(harParValue.ToString(), out harPar)) result.HarPar = harPar;
                }
                if (row.Table.Columns.Contains("Vhar"))
                {
                    var vharValue = row["Vhar"];
                    double vhar = 0;
                    if (vharValue != null && double.TryParse(vharValue.ToString(), out vhar)) result.Vhar = vhar;
                }
                // The HD and VD groups each read an approximate value, a residual and a V value,
                // all as doubles from separate columns.
                if (row.Table.Columns.Contains("HDApproximate"))
                {
                    var hdApproximateValue = row["HDApproximate"];
                    double hdApproximate = 0;
                    if (hdApproximateValue != null && double.TryParse(hdApproximateValue.ToString(), out hdApproximate)) result.HDApproximate = hdApproximate;
                }
                if (row.Table.Columns.Contains("HDResidual"))
                {
                    var hdResidualValue = row["HDResidual"];
                    double hdResidual = 0;
                    if (hdResidualValue != null && double.TryParse(hdResidualValue.ToString(), out hdResidual)) result.HDResidual = hdResidual;
                }
                if (row.Table.Columns.Contains("Vhd"))
                {
                    var vhdValue = row["Vhd"];
                    double vhd = 0;
                    if (vhdValue != null && double.TryParse(vhdValue.ToString(), out vhd)) result.Vhd = vhd;
                }
                if (row.Table.Columns.Contains("VDApproximate"))
                {
                    var vdApproximateValue = row["VDApproximate"];
                    double vdApproximate = 0;
                    if (vdApproximateValue != null && double.TryParse(vdApproximateValue.ToString(), out vdApproximate)) result.VDApproximate = vdApproximate;
                }
                if (row.Table.Columns.Contains("VDResidual"))
                {
                    var vdResidualValue = row["VDResidual"];
                    double vdResidual = 0;
                    if (vdResidualValue != null && double.TryParse(vdResidualValue.ToString(), out vdResidual)) result.VDResidual = vdResidual;
                }
                if (row.Table.Columns.Contains("Vvd"))
                {
                    var vvdValue = row["Vvd"];
                    double vvd = 0;
                    if (vvdValue != null && double.TryParse(vvdValue.ToString(), out vvd)) result.Vvd = vvd;
                }
                // Xn, Xe and Xz are doubles read independently.
                if (row.Table.Columns.Contains("Xn"))
                {
                    var xnValue = row["Xn"];
                    double xn = 0;
                    if (xnValue != null && double.TryParse(xnValue.ToString(), out xn)) result.Xn = xn;
                }
                if (row.Table.Columns.Contains("Xe"))
                {
                    var xeValue = row["Xe"];
                    double xe = 0;
                    if (xeValue != null && double.TryParse(xeValue.ToString(), out xe)) result.Xe = xe;
                }
                if (row.Table.Columns.Contains("Xz"))
                {
                    var xzValue = row["Xz"];
                    double xz = 0;
                    if (xzValue != null && double.TryParse(xzValue.ToString(), out xz)) result.Xz = xz;
                }
                // TargetHeight uses the double pattern. A DBNull leaves it at its starting value
                // rather than 0.
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var targetHeightValue = row["TargetHeight"];
                    double targetHeight = 0;
                    if (targetHeightValue != null && double.TryParse(targetHeightValue.ToString(), out targetHeight)) result.TargetHeight = targetHeight;
                }
                if (row.Table.Columns.Contains("AvgHD"))
                {
                    var avgHDValue = row["AvgHD"];
                    double avgHD = 0;
                    if (avgHDValue != null && double.TryParse(avgHDValue.ToString(), out avgHD)) result.AvgHD = avgHD;
                }
                if (row.Table.Columns.Contains("AvgVD"))
                {
                    var avgVDValue = row["AvgVD"];
                    double avgVD = 0;
                    if (avgVDValue != null && double.TryParse(avgVDValue.ToString(), out avgVD)) result.AvgVD = avgVD;
                }
                // AdjustAngle and the Orgl distances are doubles. Nothing here computes or checks
                // them against the Avg values above.
                if (row.Table.Columns.Contains("AdjustAngle"))
                {
                    var adjustAngleValue = row["AdjustAngle"];
                    double adjustAngle = 0;
                    if (adjustAngleValue != null && double.TryParse(adjustAngleValue.ToString(), out adjustAngle)) result.AdjustAngle = adjustAngle;
                }
                if (row.Table.Columns.Contains("OrglHD"))
                {
                    var orglHDValue = row["OrglHD"];
                    double orglHD = 0;
                    if (orglHDValue != null && double.TryParse(orglHDValue.ToString(), out orglHD)) result.OrglHD = orglHD;
                }
                if (row.Table.Columns.Contains("OrglVD"))
                {
                    var orglVDValue = row["OrglVD"];
                    double orglVD = 0;
                    if (orglVDValue != null && double.TryParse(orglVDValue.ToString(), out orglVD)) result.OrglVD = orglVD;
                }
                // The accuracy values HarAcc, VarAcc and SdAcc are doubles, each read on its own.
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var harAccValue = row["HarAcc"];
                    double harAcc = 0;
                    if (harAccValue != null && double.TryParse(harAccValue.ToString(), out harAcc)) result.HarAcc = harAcc;
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var varAccValue = row["VarAcc"];
                    double varAcc = 0;
                    if (varAccValue != null && double.TryParse(varAccValue.ToString(), out varAcc)) result.VarAcc = varAcc;
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var sdAccValue = row["SdAcc"];
                    double sdAcc = 0;
                    if (sdAccValue != null && double.TryParse(sdAccValue.ToString(), out sdAcc)) result.SdAcc = sdAcc;
                }
                // CurvatureReftCorrection is a double, read from the column spelled exactly as
                // here.
                if (row.Table.Columns.Contains("CurvatureReftCorrection"))
                {
                    var curvatureReftCorrectionValue = row["CurvatureReftCorrection"];
                    double curvatureReftCorrection = 0;
                    if (curvatureReftCorrectionValue != null && double.TryParse(curvatureReftCorrectionValue.ToString(), out curvatureReftCorrection)) result.CurvatureReftCorrection = curvatureReftCorrection;
                }
                // IsStation uses the bool rule, and "1" or "True" gives true. It is separate from
                // IsStationPoint, which is read earlier.
                if (row.Table.Columns.Contains("IsStation"))
                {
                    var isStationValue = row["IsStation"];
                    if (isStationValue != null)
                    {
                        if (!bool.TryParse(isStationValue.ToString(), out bool isStation))
                        {
                            isStation = isStationValue.ToString() == "1";
                        }
                        result.IsStation = isStation;
                    }
                }
                // AccX and AccY are doubles, independent of the AccXy and AccZ values read
                // earlier.
                if (row.Table.Columns.Contains("AccX"))
                {
                    var accXValue = row["AccX"];
                    double accX = 0;
                    if (accXValue != null && double.TryParse(accXValue.ToString(), out accX)) result.AccX = accX;
                }
                if (row.Table.Columns.Contains("AccY"))
                {
                    var accYValue = row["AccY"];
                    double accY = 0;
                    if (accYValue != null && double.TryParse(accYValue.ToString(), out accY)) result.AccY = accY;
                }
                // The three Ellipse values are doubles, each from its own column.
                if (row.Table.Columns.Contains("EllipseAzimuth"))
                {
                    var ellipseAzimuthValue = row["EllipseAzimuth"];
                    double ellipseAzimuth = 0;
                    if (ellipseAzimuthValue != null && double.TryParse(ellipseAzimuthValue.ToString(), out ellipseAzimuth)) result.EllipseAzimuth = ellipseAzimuth;
                }
                if (row.Table.Columns.Contains("EllipseE"))
                {
                    var ellipseEValue = row["EllipseE"];
                    double ellipseE = 0;
                    if (ellipseEValue != null && double.TryParse(ellipseEValue.ToString(), out ellipseE)) result.EllipseE = ellipseE;
                }
                if (row.Table.Columns.Contains("EllipseF"))
                {
                    var ellipseFValue = row["EllipseF"];
                    double ellipseF = 0;
                    if (ellipseFValue != null && double.TryParse(ellipseFValue.ToString(), out ellipseF)) result.EllipseF = ellipseF;
                }
                // Last bool column, using the same rule: "True"/"False" text, then "1", and
                // anything else is false.
                if (row.Table.Columns.Contains("IsVerControlPoint"))
                {
                    var isVerControlPointValue = row["IsVerControlPoint"];
                    if (isVerControlPointValue != null)
                    {
                        if (!bool.TryParse(isVerControlPointValue.ToString(), out bool isVerControlPoint))
                        {
                            isVerControlPoint = isVerControlPointValue.ToString() == "1";
                        }
                        result.IsVerControlPoint = isVerControlPoint;
                    }
                }
                // StationName is copied as text, so a database NULL gives an empty string.
                // StationId is not consulted.
                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null) result.StationName = row["StationName"].ToString();
                }
                // Reached only when no block threw. A row with none of the listed columns still
                // returns a new CpCyc with its starting values, not null.
                return result;
            }
            catch
            {
                // The exception is discarded, so its type and message are lost, and the caller
                // sees only null for every kind of failure.
                return null;
            }
        }
    }
}
