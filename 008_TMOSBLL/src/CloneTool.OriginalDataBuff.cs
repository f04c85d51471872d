/*
 * Copies survey-record models through extension methods. Two generic Clone overloads copy a fixed
 * list of members from an OriginalDataBuff or an OriginalData into a new instance of a type the
 * caller picks. ToOriginalDataBuff builds an OriginalDataBuff from one DataRow, reading each
 * column by name. It reads the same names the Clone methods copy, except StudyPoint. The methods
 * share no state, so they can be called in any order.
 */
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
            // An extension method can be called on a null reference, so a null model arrives here
            // as null, and reading its first member throws NullReferenceException.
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
            // StudyPoint is copied here, but ToOriginalDataBuff has no block that reads it, so its
            // value carries over only between objects that already exist.
            result.StudyPoint = model.StudyPoint;
            result.dSD = model.dSD;
            result.DoubleC = model.DoubleC;
            result.LRdSd = model.LRdSd;
            result.Face = model.Face;
            result.IndexError = model.IndexError;
            result.MaxHarDiff = model.MaxHarDiff;
            result.MaxVarDiff = model.MaxVarDiff;
            result.MaxSdDiff = model.MaxSdDiff;
            // Strings such as EncrypCode are copied by reference. This is harmless because .NET
            // strings cannot change in place. A reference-typed member of another kind would end
            // up shared between model and result.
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
            // The source object is only read, never changed, so model and result can be edited
            // apart afterwards, except through any shared reference-typed member.
            return result;
        }

        /// <summary>
        /// 从dataTable的数据中提取OriginalDataBuff中的数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static OriginalDataBuff ToOriginalDataBuff(this System.Data.DataRow row)
        {
            // The catch below swallows any exception thrown while reading and returns null
            // instead. For example, a null row fails at row.Table, and a deleted row refuses
            // access to its values. Callers must therefore test for null and cannot rely on an
            // exception.
            try
            {
                // The model starts with default member values. A column that is missing, or whose
                // text fails to parse, leaves its member at the value this constructor set, so a
                // row with only some of the columns still yields a model.
                OriginalDataBuff model = new OriginalDataBuff();
                // Each block follows the same pattern: check that the column exists by name, read
                // the cell, turn it into text with ToString, and parse that text. Going through
                // text lets an int, long, decimal or string column all feed the same member.
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    // A database null arrives as DBNull.Value, not null, so the null test passes.
                    // DBNull's text is empty, so TryParse fails and ID keeps its default. An int
                    // cell holding 42 gives "42", which parses to 42L.
                    if (idValue != null && long.TryParse(idValue.ToString(), out var id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    object cycValue = row["CYC"];
                    // int.TryParse rejects text with a decimal part, so a cell whose text is "3.5"
                    // leaves CYC unset. A value outside the int range also fails rather than
                    // wrapping around.
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out var cyc))
                    {
                        model.CYC = cyc;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out var taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out var pointId))
                    {
                        model.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("IsExcluded"))
                {
                    object isExcludedValue = row["IsExcluded"];
                    if (isExcludedValue != null)
                    {
                        // bool.TryParse accepts only "True" or "False", in any letter case. For
                        // any other text, the fallback treats exactly "1" as true. For example, an
                        // integer cell holding 1 gives "1" and becomes true, and 0 gives "0" and
                        // becomes false.
                        if (!bool.TryParse(isExcludedValue.ToString(), out var isExcluded))
                        {
                            isExcluded = isExcludedValue.ToString() == "1";
                        }
                        // Unlike the numeric blocks, this block assigns whenever the cell is not
                        // null. An empty DBNull cell, "0", "yes" or any other text all set
                        // IsExcluded to false instead of leaving the default.
                        model.IsExcluded = isExcluded;
                    }
                }
                if (row.Table.Columns.Contains("SuppleFromId"))
                {
                    object suppleFromIdValue = row["SuppleFromId"];
                    if (suppleFromIdValue != null && long.TryParse(suppleFromIdValue.ToString(), out var suppleFromId))
                    {
                        model.SuppleFromId = suppleFromId;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    object nValue = row["N"];
                    // double.TryParse and the ToString before it both use the current culture, so
                    // a numeric cell converts the same way within one culture. A text cell written
                    // with another decimal mark can change value. For example, "1,5" under a
                    // culture whose decimal mark is '.' parses to 15, because the default style
                    // takes the comma as a group separator.
                    if (nValue != null && double.TryParse(nValue.ToString(), out var n))
                    {
                        model.N = n;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    object eValue = row["E"];
                    if (eValue != null && double.TryParse(eValue.ToString(), out var e))
                    {
                        model.E = e;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    object zValue = row["Z"];
                    if (zValue != null && double.TryParse(zValue.ToString(), out var z))
                    {
                        model.Z = z;
                    }
                }
                if (row.Table.Columns.Contains("dN"))
                {
                    object dNValue = row["dN"];
                    if (dNValue != null && double.TryParse(dNValue.ToString(), out var dN))
                    {
                        model.dN = dN;
                    }
                }
                if (row.Table.Columns.Contains("dE"))
                {
                    object dEValue = row["dE"];
                    if (dEValue != null && double.TryParse(dEValue.ToString(), out var dE))
                    {
                        model.dE = dE;
                    }
                }
                if (row.Table.Columns.Contains("dZ"))
                {
                    object dZValue = row["dZ"];
                    if (dZValue != null && double.TryParse(dZValue.ToString(), out var dZ))
                    {
                        model.dZ = dZ;
                    }
                }
                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    object searchTimeValue = row["SEARCH_TIME"];
                    // A DateTime cell goes through its default ToString, which shows whole seconds
                    // only, so milliseconds are dropped before the text is parsed back. For
                    // example, 12:00:00.750 comes back as 12:00:00. Text in a date format that the
                    // current culture does not read fails and leaves SEARCH_TIME at its default.
                    if (searchTimeValue != null && DateTime.TryParse(searchTimeValue.ToString(), out var searchTime))
                    {
                        model.SEARCH_TIME = searchTime;
                    }
                }
                if (row.Table.Columns.Contains("dSD"))
                {
                    object dSDValue = row["dSD"];
                    if (dSDValue != null && double.TryParse(dSDValue.ToString(), out var dSD))
                    {
                        model.dSD = dSD;
                    }
                }
                if (row.Table.Columns.Contains("DoubleC"))
                {
                    object doubleCValue = row["DoubleC"];
                    if (doubleCValue != null && double.TryParse(doubleCValue.ToString(), out var doubleC))
                    {
                        model.DoubleC = doubleC;
                    }
                }
                if (row.Table.Columns.Contains("LRdSd"))
                {
                    object lRdSdValue = row["LRdSd"];
                    if (lRdSdValue != null && double.TryParse(lRdSdValue.ToString(), out var lRdSd))
                    {
                        model.LRdSd = lRdSd;
                    }
                }
                if (row.Table.Columns.Contains("Face"))
                {
                    object faceValue = row["Face"];
                    if (faceValue != null && int.TryParse(faceValue.ToString(), out var face))
                    {
                        // The parsed int is cast straight to TMC_FACE with no check against the
                        // enum's defined members. Any integer, such as 7, is stored as it is.
                        model.Face = (TMC_FACE)face;
                    }
                }
                if (row.Table.Columns.Contains("IndexError"))
                {
                    object indexErrorValue = row["IndexError"];
                    if (indexErrorValue != null && double.TryParse(indexErrorValue.ToString(), out var indexError))
                    {
                        model.IndexError = indexError;
                    }
                }
                if (row.Table.Columns.Contains("MaxHarDiff"))
                {
                    object maxHarDiffValue = row["MaxHarDiff"];
                    if (maxHarDiffValue != null && double.TryParse(maxHarDiffValue.ToString(), out var maxHarDiff))
                    {
                        model.MaxHarDiff = maxHarDiff;
                    }
                }
                if (row.Table.Columns.Contains("MaxVarDiff"))
                {
                    object maxVarDiffValue = row["MaxVarDiff"];
                    if (maxVarDiffValue != null && double.TryParse(maxVarDiffValue.ToString(), out var maxVarDiff))
                    {
                        model.MaxVarDiff = maxVarDiff;
                    }
                }
                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    object maxSdDiffValue = row["MaxSdDiff"];
                    if (maxSdDiffValue != null && double.TryParse(maxSdDiffValue.ToString(), out var maxSdDiff))
                    {
                        model.MaxSdDiff = maxSdDiff;
                    }
                }
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    object encrypCodeValue = row["EncrypCode"];
                    if (encrypCodeValue != null)
                    {
                        // The cell is read a second time by name instead of reusing
                        // encrypCodeValue, which gives the same object. A DBNull cell becomes the
                        // empty string rather than null. The same holds for StationName,
                        // POINT_NAME, POINT_HAR and POINT_VAR below.
                        model.EncrypCode = row["EncrypCode"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TimeSpent"))
                {
                    object timeSpentValue = row["TimeSpent"];
                    // The column Temperature is read in its own block below, as both Clone
                    // methods copy it.
                    if (timeSpentValue != null && double.TryParse(timeSpentValue.ToString(), out var timeSpent))
                    {
                        model.TimeSpent = timeSpent;
                    }
                }
                if (row.Table.Columns.Contains("Temperature"))
                {
                    object temperatureValue = row["Temperature"];
                    // Temperature is parsed as float, not double, so only about seven significant
                    // digits survive. For example, "12.3456789" is stored as roughly 12.34568.
                    if (temperatureValue != null && float.TryParse(temperatureValue.ToString(), out var temperature))
                    {
                        model.Temperature = temperature;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                    {
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    object chValue = row["CH"];
                    // CH goes through int parsing like CYC, so text with a fraction or a value too
                    // large for int leaves it at its default.
                    if (chValue != null && int.TryParse(chValue.ToString(), out var ch))
                    {
                        model.CH = ch;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Har"))
                {
                    object harValue = row["Har"];
                    if (harValue != null && double.TryParse(harValue.ToString(), out var har))
                    {
                        model.Har = har;
                    }
                }
                if (row.Table.Columns.Contains("Var"))
                {
                    object varValue = row["Var"];
                    // Har and Var are taken as plain doubles from the cell's text, with no range
                    // check or unit conversion, so any parsable number is stored as it is.
                    if (varValue != null && double.TryParse(varValue.ToString(), out var varAngle))
                    {
                        model.Var = varAngle;
                    }
                }
                if (row.Table.Columns.Contains("SD"))
                {
                    object sdValue = row["SD"];
                    if (sdValue != null && double.TryParse(sdValue.ToString(), out var sd))
                    {
                        model.SD = sd;
                    }
                }
                if (row.Table.Columns.Contains("HarAcc"))
                {
                    object harAccValue = row["HarAcc"];
                    if (harAccValue != null && double.TryParse(harAccValue.ToString(), out var harAcc))
                    {
                        model.HarAcc = harAcc;
                    }
                }
                if (row.Table.Columns.Contains("VarAcc"))
                {
                    object varAccValue = row["VarAcc"];
                    if (varAccValue != null && double.TryParse(varAccValue.ToString(), out var varAcc))
                    {
                        model.VarAcc = varAcc;
                    }
                }
                if (row.Table.Columns.Contains("SdAcc"))
                {
                    object sdAccValue = row["SdAcc"];
                    if (sdAccValue != null && double.TryParse(sdAccValue.ToString(), out var sdAcc))
                    {
                        model.SdAcc = sdAcc;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object stationIdValue = row["StationId"];
                    // StationId, like ID, TaskId, PointId and SuppleFromId, is parsed as long.
                    // Text such as "12.0" from a decimal cell fails, while "12" succeeds.
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out var stationId))
                    {
                        model.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    object targetHeightValue = row["TargetHeight"];
                    if (targetHeightValue != null && double.TryParse(targetHeightValue.ToString(), out var targetHeight))
                    {
                        model.TargetHeight = targetHeight;
                    }
                }
                if (row.Table.Columns.Contains("POINT_HAR"))
                {
                    object pointHarValue = row["POINT_HAR"];
                    if (pointHarValue != null)
                    {
                        // POINT_HAR and POINT_VAR are kept as text, unlike Har and Var, so
                        // whatever the cell holds is stored without any format check.
                        model.POINT_HAR = row["POINT_HAR"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("POINT_VAR"))
                {
                    object pointVarValue = row["POINT_VAR"];
                    if (pointVarValue != null)
                    {
                        model.POINT_VAR = row["POINT_VAR"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CrossIncl"))
                {
                    object crossInclValue = row["CrossIncl"];
                    if (crossInclValue != null && double.TryParse(crossInclValue.ToString(), out var crossIncl))
                    {
                        model.CrossIncl = crossIncl;
                    }
                }
                if (row.Table.Columns.Contains("LenIncl"))
                {
                    object lenInclValue = row["LenIncl"];
                    // LenIncl and CrossIncl follow the double pattern. An empty cell keeps the
                    // default, and text that does not parse is ignored without raising an error.
                    if (lenInclValue != null && double.TryParse(lenInclValue.ToString(), out var lenIncl))
                    {
                        model.LenIncl = lenIncl;
                    }
                }
                // This line is reached only when no block threw. A row with none of these columns
                // still returns a model holding only defaults, not null.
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
            // This overload does for OriginalData what the first one does for OriginalDataBuff,
            // assigning the same 40 members in the same order. Which overload runs depends on the
            // static type of the argument. A member added to either type needs its own line in
            // each method that should copy it.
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
            // Temperature is copied as it is, so whatever precision it holds in model is kept
            // exactly.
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
