/*
 * Reads one DataRow into a newly built TMOS_DAL.MODEL.Cyc, column by column, and is called as
 * row.ToCyc() on any row. Every field takes the same path. The code checks that the row's table
 * has the column, reads the cell through the row indexer and turns it into text with ToString. It
 * then either copies that text or parses it with double, long, int, bool or DateTime TryParse
 * before setting the property. Fields share no state and do not depend on each other, so blocks
 * can be reordered, added or removed without affecting the rest. Only exceptions from reading the
 * row, or from a property setter, change the outcome for the whole object.
 */
using System;
using System.Data;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Extension that builds a Cyc from a DataRow by column name. Each column is optional: a
        /// missing column, or a value that does not parse to the property's type, leaves that
        /// property at whatever the new Cyc sets it to. The row is only read, never changed.
        /// Returns null instead of throwing when the row itself cannot be read, such as a null row
        /// or a deleted row.
        /// </summary>
        public static TMOS_DAL.MODEL.Cyc ToCyc(this DataRow row)
        {
            // Every step sits under one catch-all, so one bad access anywhere returns null for the
            // whole row. Values already copied into the object are then lost.
            try
            {
                // A fresh object for each call, so properties whose columns are absent or
                // unparseable keep their defaults. They are never left over from another row.
                var 成果对象 = new TMOS_DAL.MODEL.Cyc();
                // DataColumnCollection name lookups ignore case when the match is unambiguous. A
                // column spelled "avghar" is picked up here too. The check lets the same method
                // serve tables that carry only some of the columns.
                if (row.Table.Columns.Contains("AvgHar"))
                {
                    // The indexer reads the cell's default version. A row whose state is Deleted
                    // throws here, and the catch below turns that into a null result, even for
                    // columns already copied.
                    var avgHarValue = row["AvgHar"];
                    // The indexer returns a database null as DBNull.Value, not as null, so it
                    // reaches the assignment. The property then receives DBNull's text instead of
                    // keeping its default.
                    if (avgHarValue != null)
                        成果对象.AvgHar = row["AvgHar"].ToString();
                }
                // This text copy and the numeric dCorrectAzimuth further down come from two
                // different columns. Nothing here checks that they agree or fills one from the
                // other.
                if (row.Table.Columns.Contains("CorrectAzimuth"))
                {
                    var correctAzimuthValue = row["CorrectAzimuth"];
                    if (correctAzimuthValue != null)
                        成果对象.CorrectAzimuth = row["CorrectAzimuth"].ToString();
                }
                // A non-string cell is stored as its ToString() under the current culture. A
                // double cell holding 1.5 becomes "1.5" under an English culture but "1,5" under a
                // German one.
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var avgVarValue = row["AvgVar"];
                    if (avgVarValue != null)
                        成果对象.AvgVar = row["AvgVar"].ToString();
                }
                // Each numeric block takes the cell's text, runs TryParse and assigns only on
                // success. A failed parse is therefore silent and leaves no trace on the object.
                if (row.Table.Columns.Contains("dCorrectAzimuth"))
                {
                    var dCorrectAzimuthValue = row["dCorrectAzimuth"];
                    if (dCorrectAzimuthValue != null)
                    {
                        // Numbers are parsed from the cell's text with the current culture. A
                        // stored "1,5" reads as 1.5 under a comma-decimal culture but does not
                        // under an invariant one. A database null does not parse, so the property
                        // keeps its default.
                        if (double.TryParse(dCorrectAzimuthValue.ToString(), out double dCorrectAzimuth))
                            成果对象.dCorrectAzimuth = dCorrectAzimuth;
                    }
                }
                // In this form double.TryParse also accepts surrounding spaces, a leading sign and
                // an exponent, so the text " -2.5E-3 " gives -0.0025.
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var dAvgSDValue = row["dAvgSD"];
                    if (dAvgSDValue != null)
                    {
                        // This overload allows thousands separators. Under an English culture the
                        // text "1,5" parses to 15, not 1.5, and that 15 is assigned with no error.
                        if (double.TryParse(dAvgSDValue.ToString(), out double dAvgSD))
                            成果对象.dAvgSD = dAvgSD;
                    }
                }
                // dAvgHar here, and This_dAvgHar and Ac_dAvgHar later, are three separate columns
                // feeding three separate properties. A row may fill any subset of them.
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var dAvgHarValue = row["dAvgHar"];
                    if (dAvgHarValue != null)
                    {
                        // On failure TryParse sets the out variable to 0, but the assignment is
                        // skipped. The property therefore holds whatever the new Cyc gave it, not
                        // that 0.
                        if (double.TryParse(dAvgHarValue.ToString(), out double dAvgHar))
                            成果对象.dAvgHar = dAvgHar;
                    }
                }
                // A text cell such as "n/a" fails the parse and is skipped. No list of skipped
                // columns is kept, so callers cannot tell a missing value from a default one.
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var dAvgVarValue = row["dAvgVar"];
                    if (dAvgVarValue != null)
                    {
                        if (double.TryParse(dAvgVarValue.ToString(), out double dAvgVar))
                            成果对象.dAvgVar = dAvgVar;
                    }
                }
                // Parsed numbers get no range check. A negative or very large angle is copied
                // exactly as the text reads.
                if (row.Table.Columns.Contains("dAvgZeroAng"))
                {
                    var dAvgZeroAngValue = row["dAvgZeroAng"];
                    if (dAvgZeroAngValue != null)
                    {
                        if (double.TryParse(dAvgZeroAngValue.ToString(), out double dAvgZeroAng))
                            成果对象.dAvgZeroAng = dAvgZeroAng;
                    }
                }
                // Flag blocks differ from the numeric ones. Their final assignment sits outside
                // the parse test, so every present flag column sets its property.
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var isControlPointValue = row["IsControlPoint"];
                    if (isControlPointValue != null)
                    {
                        // Flags accept "True"/"False" in any letter case. Failing that, only the
                        // exact text "1" gives true. Any other text, such as "0", "yes" or " 1",
                        // and a database null all give false. Unlike the numeric fields, the flag
                        // is always assigned, so it is overwritten even when the text does not
                        // parse.
                        if (!bool.TryParse(isControlPointValue.ToString(), out bool isControlPoint))
                            isControlPoint = isControlPointValue.ToString() == "1";
                        // Worked case: an integer column holding 2 gives the text "2". That is
                        // neither a bool word nor exactly "1", so the flag becomes false.
                        成果对象.IsControlPoint = isControlPoint;
                    }
                }
                // bool.TryParse ignores surrounding white space, so " true " gives true here. By
                // contrast " 1" fails the parse and misses the exact "1" comparison, so it gives
                // false.
                if (row.Table.Columns.Contains("IsAcQsControlPoint"))
                {
                    var isAcQsControlPointValue = row["IsAcQsControlPoint"];
                    if (isAcQsControlPointValue != null)
                    {
                        if (!bool.TryParse(isAcQsControlPointValue.ToString(), out bool isAcQsControlPoint))
                            isAcQsControlPoint = isAcQsControlPointValue.ToString() == "1";
                        // A bool-typed column yields "True" or "False", which parse directly. The
                        // "1" fallback matters only for numeric or text columns.
                        成果对象.IsAcQsControlPoint = isAcQsControlPoint;
                    }
                }
                // Each flag may call ToString on the cell twice, once for bool.TryParse and once
                // for the "1" comparison. Both calls see the same cell value.
                if (row.Table.Columns.Contains("IsThQsControlPoint"))
                {
                    var isThQsControlPointValue = row["IsThQsControlPoint"];
                    if (isThQsControlPointValue != null)
                    {
                        if (!bool.TryParse(isThQsControlPointValue.ToString(), out bool isThQsControlPoint))
                            isThQsControlPoint = isThQsControlPointValue.ToString() == "1";
                        // An integer column holding -1 gives "-1", which is not "1", so this flag
                        // is set to false even though the number is non-zero.
                        成果对象.IsThQsControlPoint = isThQsControlPoint;
                    }
                }
                // "TRUE" and "false" parse in any letter case. Text such as "T", "Y" or "on" fails
                // both tests and gives false.
                if (row.Table.Columns.Contains("IsStationPoint"))
                {
                    var isStationPointValue = row["IsStationPoint"];
                    if (isStationPointValue != null)
                    {
                        if (!bool.TryParse(isStationPointValue.ToString(), out bool isStationPoint))
                            isStationPoint = isStationPointValue.ToString() == "1";
                        成果对象.IsStationPoint = isStationPoint;
                    }
                }
                // The This_, Ac_ and unprefixed fields are separate columns copied independently.
                // Nothing here derives one from another.
                if (row.Table.Columns.Contains("This_dAvgHar"))
                {
                    // These prefixed values parse under the same current-culture rules as their
                    // unprefixed counterparts, so a culture mismatch affects all of them alike.
                    var thisDAvgHarValue = row["This_dAvgHar"];
                    if (thisDAvgHarValue != null)
                    {
                        // If dAvgHar has a cell but This_dAvgHar has no column, only the This_
                        // value stays at its default. Neither property falls back on the other.
                        if (double.TryParse(thisDAvgHarValue.ToString(), out double thisDAvgHar))
                            成果对象.This_dAvgHar = thisDAvgHar;
                    }
                }
                if (row.Table.Columns.Contains("This_dAvgVar"))
                {
                    var thisDAvgVarValue = row["This_dAvgVar"];
                    if (thisDAvgVarValue != null)
                    {
                        if (double.TryParse(thisDAvgVarValue.ToString(), out double thisDAvgVar))
                            成果对象.This_dAvgVar = thisDAvgVar;
                    }
                }
                if (row.Table.Columns.Contains("This_dAvgSd"))
                {
                    // The indexer resolves the column name by the same rules as Contains. A name
                    // found by the check above is therefore also found by this read, which does
                    // not throw for it.
                    var thisDAvgSdValue = row["This_dAvgSd"];
                    if (thisDAvgSdValue != null)
                    {
                        if (double.TryParse(thisDAvgSdValue.ToString(), out double thisDAvgSd))
                            成果对象.This_dAvgSd = thisDAvgSd;
                    }
                }
                // Ac_ values follow the same path. If the table has no Ac_ columns at all, all
                // three keep their defaults and the rest of the object still fills.
                if (row.Table.Columns.Contains("Ac_dAvgHar"))
                {
                    var acDAvgHarValue = row["Ac_dAvgHar"];
                    if (acDAvgHarValue != null)
                    {
                        if (double.TryParse(acDAvgHarValue.ToString(), out double acDAvgHar))
                            成果对象.Ac_dAvgHar = acDAvgHar;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dAvgVar"))
                {
                    var acDAvgVarValue = row["Ac_dAvgVar"];
                    if (acDAvgVarValue != null)
                    {
                        // Under a culture whose decimal mark is a comma and whose group separator
                        // is a point, the text "0.5" is read with the point as a group separator
                        // and parses to 5.
                        if (double.TryParse(acDAvgVarValue.ToString(), out double acDAvgVar))
                            成果对象.Ac_dAvgVar = acDAvgVar;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dAvgSd"))
                {
                    var acDAvgSdValue = row["Ac_dAvgSd"];
                    if (acDAvgSdValue != null)
                    {
                        if (double.TryParse(acDAvgSdValue.ToString(), out double acDAvgSd))
                            成果对象.Ac_dAvgSd = acDAvgSd;
                    }
                }
                // AccXy is its own column. AccX and AccY, read near the end, are not combined into
                // it or split from it here.
                if (row.Table.Columns.Contains("AccXy"))
                {
                    var accXyValue = row["AccXy"];
                    if (accXyValue != null)
                    {
                        if (double.TryParse(accXyValue.ToString(), out double accXy))
                            成果对象.AccXy = accXy;
                    }
                }
                // AccZ is parsed alone. It can be set while AccXy is not, when only one of the two
                // columns exists.
                if (row.Table.Columns.Contains("AccZ"))
                {
                    var accZValue = row["AccZ"];
                    if (accZValue != null)
                    {
                        if (double.TryParse(accZValue.ToString(), out double accZ))
                            成果对象.AccZ = accZ;
                    }
                }
                // SpdN, SpdE and SpdZ are three independent parses. One bad cell leaves just that
                // component at its default while the others are set.
                if (row.Table.Columns.Contains("SpdN"))
                {
                    var spdNValue = row["SpdN"];
                    if (spdNValue != null)
                    {
                        if (double.TryParse(spdNValue.ToString(), out double spdN))
                            成果对象.SpdN = spdN;
                    }
                }
                if (row.Table.Columns.Contains("SpdE"))
                {
                    var spdEValue = row["SpdE"];
                    if (spdEValue != null)
                    {
                        // A cell holding only white space fails the parse and leaves SpdE at its
                        // default.
                        if (double.TryParse(spdEValue.ToString(), out double spdE))
                            成果对象.SpdE = spdE;
                    }
                }
                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var spdZValue = row["SpdZ"];
                    if (spdZValue != null)
                    {
                        if (double.TryParse(spdZValue.ToString(), out double spdZ))
                            成果对象.SpdZ = spdZ;
                    }
                }
                // Ids use long.TryParse, so a cell whose text reads "12.0" or "1e3" does not parse
                // and the id stays at its default.
                if (row.Table.Columns.Contains("TaskId"))
                {
                    // long.TryParse allows a leading sign and surrounding spaces, so "-7" and " 42
                    // " parse. "1,000" fails because integer parsing here does not accept
                    // thousands separators.
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null)
                    {
                        // A decimal column holding 12 with two decimal places gives the text
                        // "12.00", which long.TryParse rejects, leaving TaskId at its default.
                        if (long.TryParse(taskIdValue.ToString(), out long taskId))
                            成果对象.TaskId = taskId;
                    }
                }
                // The NoProjection group is read by its own column names. When those columns are
                // absent, N, E and Z below still fill in independently.
                if (row.Table.Columns.Contains("N_NoProjection"))
                {
                    var nNoProjectionValue = row["N_NoProjection"];
                    if (nNoProjectionValue != null)
                    {
                        // The parsed value is stored as read. No projection or conversion is
                        // applied here, whichever column set it comes from.
                        if (double.TryParse(nNoProjectionValue.ToString(), out double nNoProjection))
                            成果对象.N_NoProjection = nNoProjection;
                    }
                }
                if (row.Table.Columns.Contains("E_NoProjection"))
                {
                    var eNoProjectionValue = row["E_NoProjection"];
                    if (eNoProjectionValue != null)
                    {
                        if (double.TryParse(eNoProjectionValue.ToString(), out double eNoProjection))
                            成果对象.E_NoProjection = eNoProjection;
                    }
                }
                if (row.Table.Columns.Contains("Z_NoProjection"))
                {
                    var zNoProjectionValue = row["Z_NoProjection"];
                    if (zNoProjectionValue != null)
                    {
                        if (double.TryParse(zNoProjectionValue.ToString(), out double zNoProjection))
                            成果对象.Z_NoProjection = zNoProjection;
                    }
                }
                // The Ac_d…_NoProjection trio is read separately from Ac_dN, Ac_dE and Ac_dZ
                // further down. Each property maps to exactly one column name.
                if (row.Table.Columns.Contains("Ac_dN_NoProjection"))
                {
                    var acDNNoProjectionValue = row["Ac_dN_NoProjection"];
                    if (acDNNoProjectionValue != null)
                    {
                        if (double.TryParse(acDNNoProjectionValue.ToString(), out double acDNNoProjection))
                            成果对象.Ac_dN_NoProjection = acDNNoProjection;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dE_NoProjection"))
                {
                    var acDENoProjectionValue = row["Ac_dE_NoProjection"];
                    if (acDENoProjectionValue != null)
                    {
                        if (double.TryParse(acDENoProjectionValue.ToString(), out double acDENoProjection))
                            成果对象.Ac_dE_NoProjection = acDENoProjection;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZ_NoProjection"))
                {
                    var acDZNoProjectionValue = row["Ac_dZ_NoProjection"];
                    if (acDZNoProjectionValue != null)
                    {
                        if (double.TryParse(acDZNoProjectionValue.ToString(), out double acDZNoProjection))
                            成果对象.Ac_dZ_NoProjection = acDZNoProjection;
                    }
                }
                // The This_d…_NoProjection trio likewise has its own columns. A missing one
                // affects only its own property.
                if (row.Table.Columns.Contains("This_dN_NoProjection"))
                {
                    var thisDNNoProjectionValue = row["This_dN_NoProjection"];
                    if (thisDNNoProjectionValue != null)
                    {
                        if (double.TryParse(thisDNNoProjectionValue.ToString(), out double thisDNNoProjection))
                            成果对象.This_dN_NoProjection = thisDNNoProjection;
                    }
                }
                if (row.Table.Columns.Contains("This_dE_NoProjection"))
                {
                    var thisDENoProjectionValue = row["This_dE_NoProjection"];
                    if (thisDENoProjectionValue != null)
                    {
                        if (double.TryParse(thisDENoProjectionValue.ToString(), out double thisDENoProjection))
                            成果对象.This_dE_NoProjection = thisDENoProjection;
                    }
                }
                if (row.Table.Columns.Contains("This_dZ_NoProjection"))
                {
                    var thisDZNoProjectionValue = row["This_dZ_NoProjection"];
                    if (thisDZNoProjectionValue != null)
                    {
                        if (double.TryParse(thisDZNoProjectionValue.ToString(), out double thisDZNoProjection))
                            成果对象.This_dZ_NoProjection = thisDZNoProjection;
                    }
                }
                // StationId uses the same integer rules as TaskId and ID: whole-number text with
                // an optional sign and spaces, within the long range.
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null)
                    {
                        // Nothing records which columns were found. After the call, a caller
                        // cannot tell a StationId read from the row from the Cyc default.
                        if (long.TryParse(stationIdValue.ToString(), out long stationId))
                            成果对象.StationId = stationId;
                    }
                }
                // IsHistoryData follows the flag rules, so a database null sets it to false rather
                // than leaving the default.
                if (row.Table.Columns.Contains("IsHistoryData"))
                {
                    var isHistoryDataValue = row["IsHistoryData"];
                    if (isHistoryDataValue != null)
                    {
                        if (!bool.TryParse(isHistoryDataValue.ToString(), out bool isHistoryData))
                            isHistoryData = isHistoryDataValue.ToString() == "1";
                        成果对象.IsHistoryData = isHistoryData;
                    }
                }
                // A text column holding "1.0" makes this flag false. Once the bool parse fails,
                // only the exact text "1" counts as true.
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    var isKnowEdgeValue = row["IsKnowEdge"];
                    if (isKnowEdgeValue != null)
                    {
                        if (!bool.TryParse(isKnowEdgeValue.ToString(), out bool isKnowEdge))
                            isKnowEdge = isKnowEdgeValue.ToString() == "1";
                        成果对象.IsKnowEdge = isKnowEdge;
                    }
                }
                // Copied as its text only. Nothing here decodes or checks it.
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var encrypCodeValue = row["EncrypCode"];
                    // ToString on the cell is the only conversion here. A text cell is copied
                    // unchanged, while a cell of another type, such as a byte array, yields that
                    // type's ToString result instead of its content.
                    if (encrypCodeValue != null)
                        成果对象.EncrypCode = row["EncrypCode"].ToString();
                }
                // int.TryParse rejects text outside the int range, and text with a fractional
                // part. The property then keeps its default rather than wrapping around.
                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    // "-5" parses and is stored as -5. No check limits SourceCyc to positive
                    // values.
                    var sourceCycValue = row["SourceCyc"];
                    if (sourceCycValue != null)
                    {
                        // A long column holding 3000000000 gives text above the int range, which
                        // int.TryParse rejects, so SourceCyc stays at its default.
                        if (int.TryParse(sourceCycValue.ToString(), out int sourceCyc))
                            成果对象.SourceCyc = sourceCyc;
                    }
                }
                // The row id is treated like any other column. If it is missing or unparseable,
                // the object still comes back, with the default id.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null)
                    {
                        // A value above long.MaxValue, such as "9223372036854775808", fails the
                        // parse instead of throwing, and the id keeps its default.
                        if (long.TryParse(idValue.ToString(), out long id))
                            成果对象.ID = id;
                    }
                }
                // PointId follows the same rules. It is stored as read, with no check that it
                // matches any other id on the object.
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null)
                    {
                        if (long.TryParse(pointIdValue.ToString(), out long pointId))
                            成果对象.PointId = pointId;
                    }
                }
                // The cycle number is parsed as int. A column typed as decimal whose text reads
                // "3.0" fails and leaves the default.
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    if (cycValue != null)
                    {
                        // int.TryParse accepts " 3 " and "+3", both giving 3, since surrounding
                        // spaces and a leading sign are allowed.
                        if (int.TryParse(cycValue.ToString(), out int cyc))
                            成果对象.CYC = cyc;
                    }
                }
                // The point name is kept as the cell's raw text.
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    // The text is not trimmed, so padding spaces from a fixed-width column stay in
                    // POINT_NAME. A database null gives DBNull's text.
                    if (pointNameValue != null)
                        成果对象.POINT_NAME = row["POINT_NAME"].ToString();
                }
                // N, E and Z are parsed one by one. If only E fails, N and Z are still set, so the
                // object can hold a partial coordinate.
                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    if (nValue != null)
                    {
                        if (double.TryParse(nValue.ToString(), out double n))
                            成果对象.N = n;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    if (eValue != null)
                    {
                        if (double.TryParse(eValue.ToString(), out double e))
                            成果对象.E = e;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    if (zValue != null)
                    {
                        if (double.TryParse(zValue.ToString(), out double z))
                            成果对象.Z = z;
                    }
                }
                // The Ac_d deltas are read as stored. Nothing here subtracts coordinates to
                // produce them.
                if (row.Table.Columns.Contains("Ac_dN"))
                {
                    var acDNValue = row["Ac_dN"];
                    if (acDNValue != null)
                    {
                        if (double.TryParse(acDNValue.ToString(), out double acDN))
                            成果对象.Ac_dN = acDN;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dE"))
                {
                    var acDEValue = row["Ac_dE"];
                    if (acDEValue != null)
                    {
                        if (double.TryParse(acDEValue.ToString(), out double acDE))
                            成果对象.Ac_dE = acDE;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZ"))
                {
                    var acDZValue = row["Ac_dZ"];
                    if (acDZValue != null)
                    {
                        if (double.TryParse(acDZValue.ToString(), out double acDZ))
                            成果对象.Ac_dZ = acDZ;
                    }
                }
                // Ac_dNE comes from its own column and is not computed from Ac_dN and Ac_dE. The
                // three can therefore disagree if the row's values do.
                if (row.Table.Columns.Contains("Ac_dNE"))
                {
                    var acDNEValue = row["Ac_dNE"];
                    if (acDNEValue != null)
                    {
                        if (double.TryParse(acDNEValue.ToString(), out double acDNE))
                            成果对象.Ac_dNE = acDNE;
                    }
                }
                // The This_d deltas mirror the Ac_d set column for column and are filled by the
                // same rules.
                if (row.Table.Columns.Contains("This_dN"))
                {
                    var thisDNValue = row["This_dN"];
                    if (thisDNValue != null)
                    {
                        if (double.TryParse(thisDNValue.ToString(), out double thisDN))
                            成果对象.This_dN = thisDN;
                    }
                }
                if (row.Table.Columns.Contains("This_dE"))
                {
                    var thisDEValue = row["This_dE"];
                    if (thisDEValue != null)
                    {
                        if (double.TryParse(thisDEValue.ToString(), out double thisDE))
                            成果对象.This_dE = thisDE;
                    }
                }
                if (row.Table.Columns.Contains("This_dZ"))
                {
                    var thisDZValue = row["This_dZ"];
                    if (thisDZValue != null)
                    {
                        if (double.TryParse(thisDZValue.ToString(), out double thisDZ))
                            成果对象.This_dZ = thisDZ;
                    }
                }
                // Like Ac_dNE, This_dNE is taken from its own column rather than derived from
                // This_dN and This_dE.
                if (row.Table.Columns.Contains("This_dNE"))
                {
                    var thisDNEValue = row["This_dNE"];
                    if (thisDNEValue != null)
                    {
                        if (double.TryParse(thisDNEValue.ToString(), out double thisDNE))
                            成果对象.This_dNE = thisDNE;
                    }
                }
                // double.TryParse accepts the current culture's NaN symbol. A NaN written by
                // ToString under the same culture therefore reads back as NaN and is assigned.
                if (row.Table.Columns.Contains("Ac_dNspd"))
                {
                    var acDNspdValue = row["Ac_dNspd"];
                    if (acDNspdValue != null)
                    {
                        if (double.TryParse(acDNspdValue.ToString(), out double acDNspd))
                            成果对象.Ac_dNspd = acDNspd;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dEspd"))
                {
                    var acDEspdValue = row["Ac_dEspd"];
                    if (acDEspdValue != null)
                    {
                        if (double.TryParse(acDEspdValue.ToString(), out double acDEspd))
                            成果对象.Ac_dEspd = acDEspd;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZspd"))
                {
                    var acDZspdValue = row["Ac_dZspd"];
                    if (acDZspdValue != null)
                    {
                        if (double.TryParse(acDZspdValue.ToString(), out double acDZspd))
                            成果对象.Ac_dZspd = acDZspd;
                    }
                }
                // The This_d…spd set is independent of the Ac_d…spd set above. A row may carry
                // either, both or neither.
                if (row.Table.Columns.Contains("This_dNspd"))
                {
                    var thisDNspdValue = row["This_dNspd"];
                    if (thisDNspdValue != null)
                    {
                        if (double.TryParse(thisDNspdValue.ToString(), out double thisDNspd))
                            成果对象.This_dNspd = thisDNspd;
                    }
                }
                if (row.Table.Columns.Contains("This_dEspd"))
                {
                    var thisDEspdValue = row["This_dEspd"];
                    if (thisDEspdValue != null)
                    {
                        if (double.TryParse(thisDEspdValue.ToString(), out double thisDEspd))
                            成果对象.This_dEspd = thisDEspd;
                    }
                }
                if (row.Table.Columns.Contains("This_dZspd"))
                {
                    var thisDZspdValue = row["This_dZspd"];
                    if (thisDZspdValue != null)
                    {
                        if (double.TryParse(thisDZspdValue.ToString(), out double thisDZspd))
                            成果对象.This_dZspd = thisDZspd;
                    }
                }
                // DateTime.TryParse reads the cell's text with the current culture. A day-month
                // value can therefore read differently, or fail, on another machine's settings. A
                // DateTime cell's text is its ToString(), which turns back into the same value on
                // the same culture, apart from fractions of a second, which that text omits.
                if (row.Table.Columns.Contains("Time"))
                {
                    var timeValue = row["Time"];
                    if (timeValue != null)
                    {
                        // A DBNull cell gives text that fails the parse, so Time keeps the default
                        // the new Cyc gives it.
                        if (DateTime.TryParse(timeValue.ToString(), out DateTime time))
                            成果对象.Time = time;
                    }
                }
                // The IndexOf fields are int. Values outside the int range or with decimals leave
                // the default.
                if (row.Table.Columns.Contains("IndexOfX"))
                {
                    var indexOfXValue = row["IndexOfX"];
                    if (indexOfXValue != null)
                    {
                        // int.TryParse allows no exponent, so "1e3" is rejected and IndexOfX keeps
                        // its default.
                        if (int.TryParse(indexOfXValue.ToString(), out int indexOfX))
                            成果对象.IndexOfX = indexOfX;
                    }
                }
                if (row.Table.Columns.Contains("IndexOfY"))
                {
                    var indexOfYValue = row["IndexOfY"];
                    if (indexOfYValue != null)
                    {
                        if (int.TryParse(indexOfYValue.ToString(), out int indexOfY))
                            成果对象.IndexOfY = indexOfY;
                    }
                }
                if (row.Table.Columns.Contains("IndexOfZ"))
                {
                    var indexOfZValue = row["IndexOfZ"];
                    if (indexOfZValue != null)
                    {
                        if (int.TryParse(indexOfZValue.ToString(), out int indexOfZ))
                            成果对象.IndexOfZ = indexOfZ;
                    }
                }
                // dNToNoInteration, dEToNoInteration and dZToNoInteration are three separate
                // parses. A missing column leaves only its own property unset.
                if (row.Table.Columns.Contains("dNToNoInteration"))
                {
                    var dNToNoInterationValue = row["dNToNoInteration"];
                    if (dNToNoInterationValue != null)
                    {
                        if (double.TryParse(dNToNoInterationValue.ToString(), out double dNToNoInteration))
                            成果对象.dNToNoInteration = dNToNoInteration;
                    }
                }
                if (row.Table.Columns.Contains("dEToNoInteration"))
                {
                    var dEToNoInterationValue = row["dEToNoInteration"];
                    if (dEToNoInterationValue != null)
                    {
                        if (double.TryParse(dEToNoInterationValue.ToString(), out double dEToNoInteration))
                            成果对象.dEToNoInteration = dEToNoInteration;
                    }
                }
                if (row.Table.Columns.Contains("dZToNoInteration"))
                {
                    var dZToNoInterationValue = row["dZToNoInteration"];
                    if (dZToNoInterationValue != null)
                    {
                        if (double.TryParse(dZToNoInterationValue.ToString(), out double dZToNoInteration))
                            成果对象.dZToNoInteration = dZToNoInteration;
                    }
                }
                // The PrioriAccuracy values are copied as parsed. Zero or negative values are not
                // rejected here.
                if (row.Table.Columns.Contains("NPrioriAccuracy"))
                {
                    var nPrioriAccuracyValue = row["NPrioriAccuracy"];
                    if (nPrioriAccuracyValue != null)
                    {
                        if (double.TryParse(nPrioriAccuracyValue.ToString(), out double nPrioriAccuracy))
                            成果对象.NPrioriAccuracy = nPrioriAccuracy;
                    }
                }
                if (row.Table.Columns.Contains("EPrioriAccuracy"))
                {
                    var ePrioriAccuracyValue = row["EPrioriAccuracy"];
                    if (ePrioriAccuracyValue != null)
                    {
                        if (double.TryParse(ePrioriAccuracyValue.ToString(), out double ePrioriAccuracy))
                            成果对象.EPrioriAccuracy = ePrioriAccuracy;
                    }
                }
                if (row.Table.Columns.Contains("ZPrioriAccuracy"))
                {
                    var zPrioriAccuracyValue = row["ZPrioriAccuracy"];
                    if (zPrioriAccuracyValue != null)
                    {
                        if (double.TryParse(zPrioriAccuracyValue.ToString(), out double zPrioriAccuracy))
                            成果对象.ZPrioriAccuracy = zPrioriAccuracy;
                    }
                }
                // The count is parsed as int. Text outside that range fails and keeps the default
                // instead of overflowing.
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var chCountValue = row["ChCount"];
                    if (chCountValue != null)
                    {
                        // "12" sets ChCount to 12. "12.5" and "twelve" fail and leave the default,
                        // since int.TryParse takes whole numbers only.
                        if (int.TryParse(chCountValue.ToString(), out int chCount))
                            成果对象.ChCount = chCount;
                    }
                }
                // AzimuthApproximate, HarResidual, HarPar and Vhar are independent columns. No
                // relation among them is computed or checked here.
                if (row.Table.Columns.Contains("AzimuthApproximate"))
                {
                    var azimuthApproximateValue = row["AzimuthApproximate"];
                    if (azimuthApproximateValue != null)
                    {
                        if (double.TryParse(azimuthApproximateValue.ToString(), out double azimuthApproximate))
                            成果对象.AzimuthApproximate = azimuthApproximate;
                    }
                }
                if (row.Table.Columns.Contains("HarResidual"))
                {
                    var harResidualValue = row["HarResidual"];
                    if (harResidualValue != null)
                    {
                        if (double.TryParse(harResidualValue.ToString(), out double harResidual))
                            成果对象.HarResidual = harResidual;
                    }
                }
                if (row.Table.Columns.Contains("HarPar"))
                {
                    var harParValue = row["HarPar"];
                    if (harParValue != null)
                    {
                        if (double.TryParse(harParValue.ToString(), out double harPar))
                            成果对象.HarPar = harPar;
                    }
                }
                if (row.Table.Columns.Contains("Vhar"))
                {
                    var vharValue = row["Vhar"];
                    if (vharValue != null)
                    {
                        if (double.TryParse(vharValue.ToString(), out double vhar))
                            成果对象.Vhar = vhar;
                    }
                }
                // The HD group mirrors the Har group above: an approximate value, a residual and a
                // V value, each from its own column.
                if (row.Table.Columns.Contains("HDApproximate"))
                {
                    var hdApproximateValue = row["HDApproximate"];
                    if (hdApproximateValue != null)
                    {
                        if (double.TryParse(hdApproximateValue.ToString(), out double hdApproximate))
                            成果对象.HDApproximate = hdApproximate;
                    }
                }
                if (row.Table.Columns.Contains("HDResidual"))
                {
                    var hdResidualValue = row["HDResidual"];
                    if (hdResidualValue != null)
                    {
                        if (double.TryParse(hdResidualValue.ToString(), out double hdResidual))
                            成果对象.HDResidual = hdResidual;
                    }
                }
                if (row.Table.Columns.Contains("Vhd"))
                {
                    var vhdValue = row["Vhd"];
                    if (vhdValue != null)
                    {
                        if (double.TryParse(vhdValue.ToString(), out double vhd))
                            成果对象.Vhd = vhd;
                    }
                }
                // The VD group has the same three-column shape as the HD and Har groups and is
                // parsed the same way.
                if (row.Table.Columns.Contains("VDApproximate"))
                {
                    var vdApproximateValue = row["VDApproximate"];
                    if (vdApproximateValue != null)
                    {
                        if (double.TryParse(vdApproximateValue.ToString(), out double vdApproximate))
                            成果对象.VDApproximate = vdApproximate;
                    }
                }
                if (row.Table.Columns.Contains("VDResidual"))
                {
                    var vdResidualValue = row["VDResidual"];
                    if (vdResidualValue != null)
                    {
                        if (double.TryParse(vdResidualValue.ToString(), out double vdResidual))
                            成果对象.VDResidual = vdResidual;
                    }
                }
                if (row.Table.Columns.Contains("Vvd"))
                {
                    var vvdValue = row["Vvd"];
                    if (vvdValue != null)
                    {
                        if (double.TryParse(vvdValue.ToString(), out double vvd))
                            成果对象.Vvd = vvd;
                    }
                }
                // Xn, Xe and Xz are parsed one per column, so a row that fills only Xz leaves Xn
                // and Xe at their defaults.
                if (row.Table.Columns.Contains("Xn"))
                {
                    var xnValue = row["Xn"];
                    if (xnValue != null)
                    {
                        if (double.TryParse(xnValue.ToString(), out double xn))
                            成果对象.Xn = xn;
                    }
                }
                if (row.Table.Columns.Contains("Xe"))
                {
                    var xeValue = row["Xe"];
                    if (xeValue != null)
                    {
                        if (double.TryParse(xeValue.ToString(), out double xe))
                            成果对象.Xe = xe;
                    }
                }
                if (row.Table.Columns.Contains("Xz"))
                {
                    var xzValue = row["Xz"];
                    if (xzValue != null)
                    {
                        if (double.TryParse(xzValue.ToString(), out double xz))
                            成果对象.Xz = xz;
                    }
                }
                // TargetHeight is copied as parsed, with no unit conversion or range check.
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var targetHeightValue = row["TargetHeight"];
                    if (targetHeightValue != null)
                    {
                        if (double.TryParse(targetHeightValue.ToString(), out double targetHeight))
                            成果对象.TargetHeight = targetHeight;
                    }
                }
                // AvgHD and AvgVD are parsed as doubles. AvgHar and AvgVar near the top are stored
                // as text.
                if (row.Table.Columns.Contains("AvgHD"))
                {
                    var avgHDValue = row["AvgHD"];
                    if (avgHDValue != null)
                    {
                        if (double.TryParse(avgHDValue.ToString(), out double avgHD))
                            成果对象.AvgHD = avgHD;
                    }
                }
                if (row.Table.Columns.Contains("AvgVD"))
                {
                    var avgVDValue = row["AvgVD"];
                    if (avgVDValue != null)
                    {
                        if (double.TryParse(avgVDValue.ToString(), out double avgVD))
                            成果对象.AvgVD = avgVD;
                    }
                }
                // AdjustAngle is read as a plain double and is not wrapped into any fixed angle
                // range here.
                if (row.Table.Columns.Contains("AdjustAngle"))
                {
                    var adjustAngleValue = row["AdjustAngle"];
                    if (adjustAngleValue != null)
                    {
                        if (double.TryParse(adjustAngleValue.ToString(), out double adjustAngle))
                            成果对象.AdjustAngle = adjustAngle;
                    }
                }
                // OrglHD and OrglVD are separate from AvgHD and AvgVD. Each property reads only
                // its own column.
                if (row.Table.Columns.Contains("OrglHD"))
                {
                    var orglHDValue = row["OrglHD"];
                    if (orglHDValue != null)
                    {
                        if (double.TryParse(orglHDValue.ToString(), out double orglHD))
                            成果对象.OrglHD = orglHD;
                    }
                }
                if (row.Table.Columns.Contains("OrglVD"))
                {
                    var orglVDValue = row["OrglVD"];
                    if (orglVDValue != null)
                    {
                        if (double.TryParse(orglVDValue.ToString(), out double orglVD))
                            成果对象.OrglVD = orglVD;
                    }
                }
                // HarAcc, VarAcc and SdAcc are independent fields. Each stays at its default when
                // its column is absent or its text does not parse.
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var harAccValue = row["HarAcc"];
                    if (harAccValue != null)
                    {
                        if (double.TryParse(harAccValue.ToString(), out double harAcc))
                            成果对象.HarAcc = harAcc;
                    }
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var varAccValue = row["VarAcc"];
                    if (varAccValue != null)
                    {
                        if (double.TryParse(varAccValue.ToString(), out double varAcc))
                            成果对象.VarAcc = varAcc;
                    }
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var sdAccValue = row["SdAcc"];
                    if (sdAccValue != null)
                    {
                        if (double.TryParse(sdAccValue.ToString(), out double sdAcc))
                            成果对象.SdAcc = sdAcc;
                    }
                }
                // The table's column must match "CurvatureReftCorrection" up to letter case. Any
                // other spelling leaves the property at its default.
                if (row.Table.Columns.Contains("CurvatureReftCorrection"))
                {
                    var curvatureReftCorrectionValue = row["CurvatureReftCorrection"];
                    if (curvatureReftCorrectionValue != null)
                    {
                        if (double.TryParse(curvatureReftCorrectionValue.ToString(), out double curvatureReftCorrection))
                            成果对象.CurvatureReftCorrection = curvatureReftCorrection;
                    }
                }
                // This is a separate column from IsStationPoint above, with the same flag rules.
                // Neither one is derived from the other.
                if (row.Table.Columns.Contains("IsStation"))
                {
                    var isStationValue = row["IsStation"];
                    if (isStationValue != null)
                    {
                        if (!bool.TryParse(isStationValue.ToString(), out bool isStation))
                            isStation = isStationValue.ToString() == "1";
                        // Like every flag here, IsStation is assigned even for a database null,
                        // which sets it to false.
                        成果对象.IsStation = isStation;
                    }
                }
                // AccX and AccY are parsed separately from AccXy and AccZ earlier. A row may fill
                // any mix of them.
                if (row.Table.Columns.Contains("AccX"))
                {
                    var accXValue = row["AccX"];
                    if (accXValue != null)
                    {
                        if (double.TryParse(accXValue.ToString(), out double accX))
                            成果对象.AccX = accX;
                    }
                }
                if (row.Table.Columns.Contains("AccY"))
                {
                    var accYValue = row["AccY"];
                    if (accYValue != null)
                    {
                        if (double.TryParse(accYValue.ToString(), out double accY))
                            成果对象.AccY = accY;
                    }
                }
                // EllipseAzimuth, EllipseE and EllipseF are read as independent doubles, and no
                // check relates them to one another.
                if (row.Table.Columns.Contains("EllipseAzimuth"))
                {
                    var ellipseAzimuthValue = row["EllipseAzimuth"];
                    if (ellipseAzimuthValue != null)
                    {
                        if (double.TryParse(ellipseAzimuthValue.ToString(), out double ellipseAzimuth))
                            成果对象.EllipseAzimuth = ellipseAzimuth;
                    }
                }
                if (row.Table.Columns.Contains("EllipseE"))
                {
                    var ellipseEValue = row["EllipseE"];
                    if (ellipseEValue != null)
                    {
                        if (double.TryParse(ellipseEValue.ToString(), out double ellipseE))
                            成果对象.EllipseE = ellipseE;
                    }
                }
                if (row.Table.Columns.Contains("EllipseF"))
                {
                    var ellipseFValue = row["EllipseF"];
                    if (ellipseFValue != null)
                    {
                        if (double.TryParse(ellipseFValue.ToString(), out double ellipseF))
                            成果对象.EllipseF = ellipseF;
                    }
                }
                // IsVerControlPoint is read apart from IsControlPoint and the other control-point
                // flags. Each flag column sets only its own property.
                if (row.Table.Columns.Contains("IsVerControlPoint"))
                {
                    var isVerControlPointValue = row["IsVerControlPoint"];
                    if (isVerControlPointValue != null)
                    {
                        if (!bool.TryParse(isVerControlPointValue.ToString(), out bool isVerControlPoint))
                            isVerControlPoint = isVerControlPointValue.ToString() == "1";
                        成果对象.IsVerControlPoint = isVerControlPoint;
                    }
                }
                // StationName is text, like POINT_NAME. It is not checked against StationId.
                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    // A database null here writes DBNull's text into StationName. This is the last
                    // block, so the object is then returned as built.
                    if (stationNameValue != null)
                        成果对象.StationName = row["StationName"].ToString();
                }
                // Reached only when every cell access succeeded. Parse failures never reach the
                // catch, because TryParse reports them by its return value.
                return 成果对象;
            }
            catch
            {
                // Any exception, whatever its cause, ends up here with no logging. Callers must
                // treat null as "row could not be read", not as an empty record.
                return null;
            }
        }
    }
}
