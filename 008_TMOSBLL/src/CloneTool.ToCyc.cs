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
                    var value = row["AvgHar"];
                    if (value != null)
                        成果对象.AvgHar = row["AvgHar"].ToString();
                }
                if (row.Table.Columns.Contains("CorrectAzimuth"))
                {
                    var value = row["CorrectAzimuth"];
                    if (value != null)
                        成果对象.CorrectAzimuth = row["CorrectAzimuth"].ToString();
                }
                if (row.Table.Columns.Contains("AvgVar"))
                {
                    var value = row["AvgVar"];
                    if (value != null)
                        成果对象.AvgVar = row["AvgVar"].ToString();
                }
                if (row.Table.Columns.Contains("dCorrectAzimuth"))
                {
                    var value = row["dCorrectAzimuth"];
                    if (value != null)
                    {
                        // Numbers are parsed from the cell's text with the current culture. A
                        // stored "1,5" reads as 1.5 under a comma-decimal culture but does not
                        // under an invariant one. A database null does not parse, so the property
                        // keeps its default.
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dCorrectAzimuth = data;
                    }
                }
                if (row.Table.Columns.Contains("dAvgSD"))
                {
                    var value = row["dAvgSD"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dAvgSD = data;
                    }
                }
                if (row.Table.Columns.Contains("dAvgHar"))
                {
                    var value = row["dAvgHar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dAvgHar = data;
                    }
                }
                if (row.Table.Columns.Contains("dAvgVar"))
                {
                    var value = row["dAvgVar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dAvgVar = data;
                    }
                }
                if (row.Table.Columns.Contains("dAvgZeroAng"))
                {
                    var value = row["dAvgZeroAng"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dAvgZeroAng = data;
                    }
                }
                if (row.Table.Columns.Contains("IsControlPoint"))
                {
                    var value = row["IsControlPoint"];
                    if (value != null)
                    {
                        // Flags accept "True"/"False" in any letter case. Failing that, only the
                        // exact text "1" gives true. Any other text, such as "0", "yes" or " 1",
                        // and a database null all give false. Unlike the numeric fields, the flag
                        // is always assigned, so it is overwritten even when the text does not
                        // parse.
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsControlPoint = data;
                    }
                }
                if (row.Table.Columns.Contains("IsAcQsControlPoint"))
                {
                    var value = row["IsAcQsControlPoint"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsAcQsControlPoint = data;
                    }
                }
                if (row.Table.Columns.Contains("IsThQsControlPoint"))
                {
                    var value = row["IsThQsControlPoint"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsThQsControlPoint = data;
                    }
                }
                if (row.Table.Columns.Contains("IsStationPoint"))
                {
                    var value = row["IsStationPoint"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsStationPoint = data;
                    }
                }
                // The This_, Ac_ and unprefixed fields are separate columns copied independently.
                // Nothing here derives one from another.
                if (row.Table.Columns.Contains("This_dAvgHar"))
                {
                    var value = row["This_dAvgHar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.This_dAvgHar = result;
                    }
                }
                if (row.Table.Columns.Contains("This_dAvgVar"))
                {
                    var value = row["This_dAvgVar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.This_dAvgVar = result;
                    }
                }
                if (row.Table.Columns.Contains("This_dAvgSd"))
                {
                    var value = row["This_dAvgSd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.This_dAvgSd = result;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dAvgHar"))
                {
                    var value = row["Ac_dAvgHar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.Ac_dAvgHar = result;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dAvgVar"))
                {
                    var value = row["Ac_dAvgVar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.Ac_dAvgVar = result;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dAvgSd"))
                {
                    var value = row["Ac_dAvgSd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double result))
                            成果对象.Ac_dAvgSd = result;
                    }
                }
                if (row.Table.Columns.Contains("AccXy"))
                {
                    var value = row["AccXy"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double d))
                            成果对象.AccXy = d;
                    }
                }
                if (row.Table.Columns.Contains("AccZ"))
                {
                    var value = row["AccZ"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double d))
                            成果对象.AccZ = d;
                    }
                }
                if (row.Table.Columns.Contains("SpdN"))
                {
                    var value = row["SpdN"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double d))
                            成果对象.SpdN = d;
                    }
                }
                if (row.Table.Columns.Contains("SpdE"))
                {
                    var value = row["SpdE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double d))
                            成果对象.SpdE = d;
                    }
                }
                if (row.Table.Columns.Contains("SpdZ"))
                {
                    var value = row["SpdZ"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double d))
                            成果对象.SpdZ = d;
                    }
                }
                // Ids use long.TryParse, so a cell whose text reads "12.0" or "1e3" does not parse
                // and the id stays at its default.
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var value = row["TaskId"];
                    if (value != null)
                    {
                        if (long.TryParse(value.ToString(), out long data))
                            成果对象.TaskId = data;
                    }
                }
                // The NoProjection group is read by its own column names. When those columns are
                // absent, N, E and Z below still fill in independently.
                if (row.Table.Columns.Contains("N_NoProjection"))
                {
                    var value = row["N_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.N_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("E_NoProjection"))
                {
                    var value = row["E_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.E_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("Z_NoProjection"))
                {
                    var value = row["Z_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Z_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dN_NoProjection"))
                {
                    var value = row["Ac_dN_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dN_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dE_NoProjection"))
                {
                    var value = row["Ac_dE_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dE_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZ_NoProjection"))
                {
                    var value = row["Ac_dZ_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dZ_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dN_NoProjection"))
                {
                    var value = row["This_dN_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dN_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dE_NoProjection"))
                {
                    var value = row["This_dE_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dE_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dZ_NoProjection"))
                {
                    var value = row["This_dZ_NoProjection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dZ_NoProjection = data;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var value = row["StationId"];
                    if (value != null)
                    {
                        if (long.TryParse(value.ToString(), out long data))
                            成果对象.StationId = data;
                    }
                }
                if (row.Table.Columns.Contains("IsHistoryData"))
                {
                    var value = row["IsHistoryData"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsHistoryData = data;
                    }
                }
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    var value = row["IsKnowEdge"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsKnowEdge = data;
                    }
                }
                // Copied as its text only. Nothing here decodes or checks it.
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var value = row["EncrypCode"];
                    if (value != null)
                        成果对象.EncrypCode = row["EncrypCode"].ToString();
                }
                // int.TryParse rejects text outside the int range, and text with a fractional
                // part. The property then keeps its default rather than wrapping around.
                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    var value = row["SourceCyc"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.SourceCyc = data;
                    }
                }
                // The row id is treated like any other column. If it is missing or unparseable,
                // the object still comes back, with the default id.
                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    if (value != null)
                    {
                        if (long.TryParse(value.ToString(), out long data))
                            成果对象.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var value = row["PointId"];
                    if (value != null)
                    {
                        if (long.TryParse(value.ToString(), out long data))
                            成果对象.PointId = data;
                    }
                }
                // The cycle number is parsed as int. A column typed as decimal whose text reads
                // "3.0" fails and leaves the default.
                if (row.Table.Columns.Contains("CYC"))
                {
                    var value = row["CYC"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.CYC = data;
                    }
                }
                // The point name is kept as the cell's raw text.
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var value = row["POINT_NAME"];
                    if (value != null)
                        成果对象.POINT_NAME = row["POINT_NAME"].ToString();
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var value = row["N"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.N = data;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var value = row["E"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.E = data;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var value = row["Z"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Z = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dN"))
                {
                    var value = row["Ac_dN"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dN = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dE"))
                {
                    var value = row["Ac_dE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dE = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZ"))
                {
                    var value = row["Ac_dZ"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dZ = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dNE"))
                {
                    var value = row["Ac_dNE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dNE = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dN"))
                {
                    var value = row["This_dN"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dN = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dE"))
                {
                    var value = row["This_dE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dE = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dZ"))
                {
                    var value = row["This_dZ"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dZ = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dNE"))
                {
                    var value = row["This_dNE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dNE = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dNspd"))
                {
                    var value = row["Ac_dNspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dNspd = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dEspd"))
                {
                    var value = row["Ac_dEspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dEspd = data;
                    }
                }
                if (row.Table.Columns.Contains("Ac_dZspd"))
                {
                    var value = row["Ac_dZspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Ac_dZspd = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dNspd"))
                {
                    var value = row["This_dNspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dNspd = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dEspd"))
                {
                    var value = row["This_dEspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dEspd = data;
                    }
                }
                if (row.Table.Columns.Contains("This_dZspd"))
                {
                    var value = row["This_dZspd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.This_dZspd = data;
                    }
                }
                // DateTime.TryParse reads the cell's text with the current culture. A day-month
                // value can therefore read differently, or fail, on another machine's settings. A
                // DateTime cell's text is its ToString(), which turns back into the same value on
                // the same culture, apart from fractions of a second, which that text omits.
                if (row.Table.Columns.Contains("Time"))
                {
                    var value = row["Time"];
                    if (value != null)
                    {
                        if (DateTime.TryParse(value.ToString(), out DateTime data))
                            成果对象.Time = data;
                    }
                }
                // The IndexOf fields are int. Values outside the int range or with decimals leave
                // the default.
                if (row.Table.Columns.Contains("IndexOfX"))
                {
                    var value = row["IndexOfX"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.IndexOfX = data;
                    }
                }
                if (row.Table.Columns.Contains("IndexOfY"))
                {
                    var value = row["IndexOfY"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.IndexOfY = data;
                    }
                }
                if (row.Table.Columns.Contains("IndexOfZ"))
                {
                    var value = row["IndexOfZ"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.IndexOfZ = data;
                    }
                }
                if (row.Table.Columns.Contains("dNToNoInteration"))
                {
                    var value = row["dNToNoInteration"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dNToNoInteration = data;
                    }
                }
                if (row.Table.Columns.Contains("dEToNoInteration"))
                {
                    var value = row["dEToNoInteration"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dEToNoInteration = data;
                    }
                }
                if (row.Table.Columns.Contains("dZToNoInteration"))
                {
                    var value = row["dZToNoInteration"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.dZToNoInteration = data;
                    }
                }
                if (row.Table.Columns.Contains("NPrioriAccuracy"))
                {
                    var value = row["NPrioriAccuracy"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.NPrioriAccuracy = data;
                    }
                }
                if (row.Table.Columns.Contains("EPrioriAccuracy"))
                {
                    var value = row["EPrioriAccuracy"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.EPrioriAccuracy = data;
                    }
                }
                if (row.Table.Columns.Contains("ZPrioriAccuracy"))
                {
                    var value = row["ZPrioriAccuracy"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.ZPrioriAccuracy = data;
                    }
                }
                // The count is parsed as int. Text outside that range fails and keeps the default
                // instead of overflowing.
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var value = row["ChCount"];
                    if (value != null)
                    {
                        if (int.TryParse(value.ToString(), out int data))
                            成果对象.ChCount = data;
                    }
                }
                if (row.Table.Columns.Contains("AzimuthApproximate"))
                {
                    var value = row["AzimuthApproximate"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AzimuthApproximate = data;
                    }
                }
                if (row.Table.Columns.Contains("HarResidual"))
                {
                    var value = row["HarResidual"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.HarResidual = data;
                    }
                }
                if (row.Table.Columns.Contains("HarPar"))
                {
                    var value = row["HarPar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.HarPar = data;
                    }
                }
                if (row.Table.Columns.Contains("Vhar"))
                {
                    var value = row["Vhar"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Vhar = data;
                    }
                }
                if (row.Table.Columns.Contains("HDApproximate"))
                {
                    var value = row["HDApproximate"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.HDApproximate = data;
                    }
                }
                if (row.Table.Columns.Contains("HDResidual"))
                {
                    var value = row["HDResidual"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.HDResidual = data;
                    }
                }
                if (row.Table.Columns.Contains("Vhd"))
                {
                    var value = row["Vhd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Vhd = data;
                    }
                }
                if (row.Table.Columns.Contains("VDApproximate"))
                {
                    var value = row["VDApproximate"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.VDApproximate = data;
                    }
                }
                if (row.Table.Columns.Contains("VDResidual"))
                {
                    var value = row["VDResidual"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.VDResidual = data;
                    }
                }
                if (row.Table.Columns.Contains("Vvd"))
                {
                    var value = row["Vvd"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Vvd = data;
                    }
                }
                if (row.Table.Columns.Contains("Xn"))
                {
                    var value = row["Xn"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Xn = data;
                    }
                }
                if (row.Table.Columns.Contains("Xe"))
                {
                    var value = row["Xe"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Xe = data;
                    }
                }
                if (row.Table.Columns.Contains("Xz"))
                {
                    var value = row["Xz"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.Xz = data;
                    }
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var value = row["TargetHeight"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.TargetHeight = data;
                    }
                }
                if (row.Table.Columns.Contains("AvgHD"))
                {
                    var value = row["AvgHD"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AvgHD = data;
                    }
                }
                if (row.Table.Columns.Contains("AvgVD"))
                {
                    var value = row["AvgVD"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AvgVD = data;
                    }
                }
                if (row.Table.Columns.Contains("AdjustAngle"))
                {
                    var value = row["AdjustAngle"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AdjustAngle = data;
                    }
                }
                if (row.Table.Columns.Contains("OrglHD"))
                {
                    var value = row["OrglHD"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.OrglHD = data;
                    }
                }
                if (row.Table.Columns.Contains("OrglVD"))
                {
                    var value = row["OrglVD"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.OrglVD = data;
                    }
                }
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var value = row["HarAcc"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.HarAcc = data;
                    }
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var value = row["VarAcc"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.VarAcc = data;
                    }
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var value = row["SdAcc"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.SdAcc = data;
                    }
                }
                if (row.Table.Columns.Contains("CurvatureReftCorrection"))
                {
                    var value = row["CurvatureReftCorrection"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.CurvatureReftCorrection = data;
                    }
                }
                // This is a separate column from IsStationPoint above, with the same flag rules.
                // Neither one is derived from the other.
                if (row.Table.Columns.Contains("IsStation"))
                {
                    var value = row["IsStation"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsStation = data;
                    }
                }
                if (row.Table.Columns.Contains("AccX"))
                {
                    var value = row["AccX"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AccX = data;
                    }
                }
                if (row.Table.Columns.Contains("AccY"))
                {
                    var value = row["AccY"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.AccY = data;
                    }
                }
                if (row.Table.Columns.Contains("EllipseAzimuth"))
                {
                    var value = row["EllipseAzimuth"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.EllipseAzimuth = data;
                    }
                }
                if (row.Table.Columns.Contains("EllipseE"))
                {
                    var value = row["EllipseE"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.EllipseE = data;
                    }
                }
                if (row.Table.Columns.Contains("EllipseF"))
                {
                    var value = row["EllipseF"];
                    if (value != null)
                    {
                        if (double.TryParse(value.ToString(), out double data))
                            成果对象.EllipseF = data;
                    }
                }
                if (row.Table.Columns.Contains("IsVerControlPoint"))
                {
                    var value = row["IsVerControlPoint"];
                    if (value != null)
                    {
                        if (!bool.TryParse(value.ToString(), out bool data))
                            data = value.ToString() == "1";
                        成果对象.IsVerControlPoint = data;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var value = row["StationName"];
                    if (value != null)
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
