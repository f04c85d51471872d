using System;
using System.Data;
using System.Linq;
using QuariLor.TraverseNet.Model;
using TMOS_DAL.MODEL;
using TsControlor.CMD;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {

        /// <summary>
        /// OriginalDataBuff 克隆
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static I Clone<I>(this OriginalDataBuff model) where I : OriginalDataBuff, new()
        {
            var result = new I();
            result.ID = model.ID;
            result.CYC = model.CYC;
            result.TaskId = model.TaskId;
            result.PointId = model.PointId;
            result.IsExcluded = model.IsExcluded;
            result.SuppleFromId = model.SuppleFromId;
            result.N = model.N;
            result.E = model.E;
            result.Z = model.Z;
            result.dN = model.dN;
            result.dE = model.dE;
            result.dZ = model.dZ;
            result.SEARCH_TIME = model.SEARCH_TIME;
            result.StudyPoint = model.StudyPoint;
            result.dSD = model.dSD;
            result.DoubleC = model.DoubleC;
            result.LRdSd = model.LRdSd;
            result.Face = model.Face;
            result.IndexError = model.IndexError;
            result.MaxHarDiff = model.MaxHarDiff;
            result.MaxVarDiff = model.MaxVarDiff;
            result.MaxSdDiff = model.MaxSdDiff;
            result.EncrypCode = model.EncrypCode;
            result.TimeSpent = model.TimeSpent;
            result.Temperature = model.Temperature;
            result.StationName = model.StationName;
            result.CH = model.CH;
            result.POINT_NAME = model.POINT_NAME;
            result.Har = model.Har;
            result.Var = model.Var;
            result.SD = model.SD;
            result.HarAcc = model.HarAcc;
            result.VarAcc = model.VarAcc;
            result.SdAcc = model.SdAcc;
            result.StationId = model.StationId;
            result.TargetHeight = model.TargetHeight;
            result.POINT_HAR = model.POINT_HAR;
            result.POINT_VAR = model.POINT_VAR;
            result.CrossIncl = model.CrossIncl;
            result.LenIncl = model.LenIncl;
            return result;
        }

        /// <summary>
        /// 从dataTable的数据中提取OriginalDataBuff中的数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static OriginalDataBuff ToOriginalDataBuff(this System.Data.DataRow row)
        {
            // Any exception, for example from a null row or a detached row whose Table is null,
            // makes the whole conversion return null instead of a partly filled model, so callers
            // must check for null.
            try
            {
                // Each column is optional: a missing column, a DBNull value or text that fails to
                // parse leaves that member at whatever the new instance holds, so a default here
                // cannot be told apart from a stored value.
                OriginalDataBuff model = new OriginalDataBuff();
                if (row.Table.Columns.Contains("ID"))
                {
                    object value = row["ID"];
                    // DBNull.Value is not null, so it reaches TryParse as an empty string, which
                    // fails, and the member is left unset rather than reset.
                    if (value != null && long.TryParse(value.ToString(), out var id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object value = row["CYC"];
                    if (value != null && int.TryParse(value.ToString(), out var CYC))
                    {
                        model.CYC = CYC;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object value = row["TaskId"];
                    if (value != null && long.TryParse(value.ToString(), out var TaskId))
                    {
                        model.TaskId = TaskId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object value = row["PointId"];
                    if (value != null && long.TryParse(value.ToString(), out var PointId))
                    {
                        model.PointId = PointId;
                    }
                }
                if (row.Table.Columns.Contains("IsExcluded"))
                {
                    object value = row["IsExcluded"];
                    if (value != null)
                    {
                        // bool.TryParse accepts only "True" or "False" in any case; numeric flag
                        // columns arrive as "0" or "1", so anything else falls back to comparing
                        // with "1". A DBNull or unexpected value therefore becomes false rather
                        // than staying unset, unlike the other columns.
                        if (!bool.TryParse(value.ToString(), out var IsExcluded))
                        {
                            IsExcluded = value.ToString() == "1";
                        }
                        model.IsExcluded = IsExcluded;
                    }
                }
                if (row.Table.Columns.Contains("SuppleFromId"))
                {
                    object value = row["SuppleFromId"];
                    if (value != null && long.TryParse(value.ToString(), out var SuppleFromId))
                    {
                        model.SuppleFromId = SuppleFromId;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object value = row["N"];
                    // TryParse here uses the current culture; a value stored as text with a
                    // decimal point can fail or misread under a culture that uses a comma, while
                    // numeric column values round-trip through ToString in that same culture.
                    if (value != null && double.TryParse(value.ToString(), out var N))
                    {
                        model.N = N;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object value = row["E"];
                    if (value != null && double.TryParse(value.ToString(), out var E))
                    {
                        model.E = E;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object value = row["Z"];
                    if (value != null && double.TryParse(value.ToString(), out var Z))
                    {
                        model.Z = Z;
                    }
                }
                if (row.Table.Columns.Contains("dN"))
                {
                    object value = row["dN"];
                    if (value != null && double.TryParse(value.ToString(), out var dN))
                    {
                        model.dN = dN;
                    }
                }
                if (row.Table.Columns.Contains("dE"))
                {
                    object value = row["dE"];
                    if (value != null && double.TryParse(value.ToString(), out var dE))
                    {
                        model.dE = dE;
                    }
                }
                if (row.Table.Columns.Contains("dZ"))
                {
                    object value = row["dZ"];
                    if (value != null && double.TryParse(value.ToString(), out var dZ))
                    {
                        model.dZ = dZ;
                    }
                }
                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    object value = row["SEARCH_TIME"];
                    // DateTime.TryParse also follows the current culture's date order, so a text
                    // column such as "03/04/2024" can land on a different month and day depending
                    // on machine settings.
                    if (value != null && DateTime.TryParse(value.ToString(), out var SEARCH_TIME))
                    {
                        model.SEARCH_TIME = SEARCH_TIME;
                    }
                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    object value = row["dSD"];
                    if (value != null && double.TryParse(value.ToString(), out var dSD))
                    {
                        model.dSD = dSD;
                    }
                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    object value = row["DoubleC"];
                    if (value != null && double.TryParse(value.ToString(), out var DoubleC))
                    {
                        model.DoubleC = DoubleC;
                    }
                }
                if (row.Table.Columns.Contains("LRdSd"))
                {
                    object value = row["LRdSd"];
                    if (value != null && double.TryParse(value.ToString(), out var LRdSd))
                    {
                        model.LRdSd = LRdSd;
                    }
                }
                if (row.Table.Columns.Contains("Face"))
                {
                    object value = row["Face"];
                    // The int is cast straight to TMC_FACE without checking it is a defined
                    // member, so an out-of-range number is kept as an undefined enum value.
                    if (value != null && int.TryParse(value.ToString(), out var Face))
                    {
                        model.Face = (TMC_FACE)Face;
                    }
                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    object value = row["IndexError"];
                    if (value != null && double.TryParse(value.ToString(), out var IndexError))
                    {
                        model.IndexError = IndexError;
                    }
                }
                if (row.Table.Columns.Contains("MaxHarDiff"))
                {
                    object value = row["MaxHarDiff"];
                    if (value != null && double.TryParse(value.ToString(), out var MaxHarDiff))
                    {
                        model.MaxHarDiff = MaxHarDiff;
                    }
                }
                if (row.Table.Columns.Contains("MaxVarDiff"))
                {
                    object value = row["MaxVarDiff"];
                    if (value != null && double.TryParse(value.ToString(), out var MaxVarDiff))
                    {
                        model.MaxVarDiff = MaxVarDiff;
                    }
                }
                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    object value = row["MaxSdDiff"];
                    if (value != null && double.TryParse(value.ToString(), out var MaxSdDiff))
                    {
                        model.MaxSdDiff = MaxSdDiff;
                    }
                }
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    object value = row["EncrypCode"];
                    // String columns skip parsing; a DBNull value becomes an empty string through
                    // ToString, so an empty result can mean either an empty or a null database
                    // value.
                    if (value != null)
                    {
                        model.EncrypCode = row["EncrypCode"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TimeSpent"))
                {
                    object value = row["TimeSpent"];
                    // The column Temperature is read in its own block below, as both Clone
                    // methods copy it.
                    if (value != null && double.TryParse(value.ToString(), out var TimeSpent))
                    {
                        model.TimeSpent = TimeSpent;
                    }
                }
                if (row.Table.Columns.Contains("Temperature"))
                {
                    object value = row["Temperature"];
                    if (value != null && float.TryParse(value.ToString(), out var Temperature))
                    {
                        model.Temperature = Temperature;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object value = row["StationName"];
                    if (value != null)
                    {
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    object value = row["CH"];
                    // CH is parsed as int; a value larger than int.MaxValue or with a fractional
                    // part fails and leaves the member unset.
                    if (value != null && int.TryParse(value.ToString(), out var CH))
                    {
                        model.CH = CH;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object value = row["POINT_NAME"];
                    if (value != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Har"))
                {
                    object value = row["Har"];
                    if (value != null && double.TryParse(value.ToString(), out var Har))
                    {
                        model.Har = Har;
                    }
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    object value = row["Var"];
                    if (value != null && double.TryParse(value.ToString(), out var Var))
                    {
                        model.Var = Var;
                    }
                }
                if (row.Table.Columns.Contains("SD"))
                {
                    object value = row["SD"];
                    if (value != null && double.TryParse(value.ToString(), out var SD))
                    {
                        model.SD = SD;
                    }
                }
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    object value = row["HarAcc"];
                    if (value != null && double.TryParse(value.ToString(), out var HarAcc))
                    {
                        model.HarAcc = HarAcc;
                    }
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    object value = row["VarAcc"];
                    if (value != null && double.TryParse(value.ToString(), out var VarAcc))
                    {
                        model.VarAcc = VarAcc;
                    }
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    object value = row["SdAcc"];
                    if (value != null && double.TryParse(value.ToString(), out var SdAcc))
                    {
                        model.SdAcc = SdAcc;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object value = row["StationId"];
                    // Ids use long; for example "12345678901" parses, while "1.0" fails and leaves
                    // the id unset.
                    if (value != null && long.TryParse(value.ToString(), out var StationId))
                    {
                        model.StationId = StationId;
                    }
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    object value = row["TargetHeight"];
                    if (value != null && double.TryParse(value.ToString(), out var TargetHeight))
                    {
                        model.TargetHeight = TargetHeight;
                    }
                }
                if (row.Table.Columns.Contains("POINT_HAR"))
                {
                    object value = row["POINT_HAR"];
                    if (value != null)
                    {
                        // POINT_HAR and POINT_VAR are stored as strings, so their text is kept
                        // exactly as ToString renders the cell, with no numeric parsing.
                        model.POINT_HAR = row["POINT_HAR"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("POINT_VAR"))
                {
                    object value = row["POINT_VAR"];
                    if (value != null)
                    {
                        model.POINT_VAR = row["POINT_VAR"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CrossIncl"))
                {
                    object value = row["CrossIncl"];
                    if (value != null && double.TryParse(value.ToString(), out var CrossIncl))
                    {
                        model.CrossIncl = CrossIncl;
                    }
                }
                if (row.Table.Columns.Contains("LenIncl"))
                {
                    object value = row["LenIncl"];
                    if (value != null && double.TryParse(value.ToString(), out var LenIncl))
                    {
                        model.LenIncl = LenIncl;
                    }
                }
                // StudyPoint is not read from the row, so it stays at its default even though both
                // Clone methods copy it.
                return model;
            }
            catch { return null; }
        }

        /// <summary>
        /// OriginalData 克隆
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static I Clone<I>(this OriginalData model) where I : OriginalData, new()
        {
            // Same member list as the OriginalDataBuff overload, kept separately because
            // OriginalData is a distinct constraint; a member added to one list should be checked
            // against the other. A null model throws NullReferenceException.
            var result = new I();
            result.ID = model.ID;
            result.CYC = model.CYC;
            result.TaskId = model.TaskId;
            result.PointId = model.PointId;
            result.IsExcluded = model.IsExcluded;
            result.SuppleFromId = model.SuppleFromId;
            result.N = model.N;
            result.E = model.E;
            result.Z = model.Z;
            result.dN = model.dN;
            result.dE = model.dE;
            result.dZ = model.dZ;
            result.SEARCH_TIME = model.SEARCH_TIME;
            result.StudyPoint = model.StudyPoint;
            result.dSD = model.dSD;
            result.DoubleC = model.DoubleC;
            result.LRdSd = model.LRdSd;
            result.Face = model.Face;
            result.IndexError = model.IndexError;
            result.MaxHarDiff = model.MaxHarDiff;
            result.MaxVarDiff = model.MaxVarDiff;
            result.MaxSdDiff = model.MaxSdDiff;
            result.EncrypCode = model.EncrypCode;
            result.TimeSpent = model.TimeSpent;
            result.Temperature = model.Temperature;
            result.StationName = model.StationName;
            result.CH = model.CH;
            result.POINT_NAME = model.POINT_NAME;
            result.Har = model.Har;
            result.Var = model.Var;
            result.SD = model.SD;
            result.HarAcc = model.HarAcc;
            result.VarAcc = model.VarAcc;
            result.SdAcc = model.SdAcc;
            result.StationId = model.StationId;
            result.TargetHeight = model.TargetHeight;
            result.POINT_HAR = model.POINT_HAR;
            result.POINT_VAR = model.POINT_VAR;
            result.CrossIncl = model.CrossIncl;
            result.LenIncl = model.LenIncl;
            return result;
        }
    }
}
