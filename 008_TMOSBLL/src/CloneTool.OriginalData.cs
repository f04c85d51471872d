/*
 * Turns System.Data.DataRow rows into OriginalData, OriglDataReplace and PlaneAlarmLevel models,
 * and copies models into new instances of a subtype the caller chooses. Each To... method starts
 * from a new, empty model and checks a fixed list of column names. For each column that exists, it
 * converts the cell to text, parses it with the TryParse call for that property's type, and
 * assigns the value only if parsing succeeds. Any exception inside these methods makes them return
 * null. Each Clone<I> method copies a fixed list of properties into a new I. No method keeps
 * state, so they can be called in any order.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Builds an OriginalData from any row, so the query behind it may select only some
        /// columns. Columns it does not know are ignored. Properties whose column is absent or
        /// whose text does not parse keep the values the new model starts with. Callers must check
        /// for null, because any exception inside the method is swallowed and null is returned
        /// instead of a partial model.
        /// </summary>
        public static OriginalData ToOriginalData(this System.Data.DataRow row)
        {
            // The try covers the whole mapping, including a null row: reading row.Table then
            // throws, and the catch turns that into a null result.
            try
            {
                var model = new TMOS_DAL.MODEL.OriginalData();
                // Checking Columns.Contains before indexing matters because row["ID"] throws
                // ArgumentException for a missing column. Without the check, one missing column
                // would send the whole row to the catch and return null.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    // A database NULL comes back as DBNull.Value, not null, so the null test alone
                    // does not catch it. DBNull.Value.ToString() gives an empty string, which
                    // long.TryParse rejects, so ID keeps its initial value. A decimal cell such as
                    // 3.0 also fails, because long.TryParse accepts no fractional part.
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    // int.TryParse fails on values outside the Int32 range. For example,
                    // 2147483648 returns false, so CYC is left unchanged instead of wrapping
                    // around to a negative number.
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out int cyc))
                        model.CYC = cyc;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                        model.TaskId = taskId;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out long pointId))
                        model.PointId = pointId;
                }



                // This column takes two formats: the text True or False (any letter case, which
                // bool.TryParse accepts) or a numeric flag.
                if (row.Table.Columns.Contains("IsExcluded"))
                {
                    var isExcludedValue = row["IsExcluded"];
                    if (isExcludedValue != null)
                    {
                        // When the text is not a bool literal, isExcluded falls back to checking
                        // whether the text equals "1". Unlike every other field here, IsExcluded
                        // is assigned even when parsing fails. So "1" gives true, while "0", "2"
                        // or a DBNull (empty text) all write false.
                        if (!bool.TryParse(isExcludedValue.ToString(), out bool isExcluded))
                        {
                            isExcluded = isExcludedValue.ToString() == "1";
                        }
                        model.IsExcluded = isExcluded;
                    }
                }

                if (row.Table.Columns.Contains("SuppleFromId"))
                {
                    var suppleFromIdValue = row["SuppleFromId"];
                    if (suppleFromIdValue != null && long.TryParse(suppleFromIdValue.ToString(), out long suppleFromId))
                        model.SuppleFromId = suppleFromId;
                }


                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    // double.TryParse with no format arguments uses the current culture. The same
                    // cell text can therefore parse differently on machines with different decimal
                    // separators. This applies to every double, float and DateTime field in this
                    // file.
                    if (nValue != null && double.TryParse(nValue.ToString(), out double n))
                        model.N = n;
                }

                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    if (eValue != null && double.TryParse(eValue.ToString(), out double e))
                        model.E = e;
                }


                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    if (zValue != null && double.TryParse(zValue.ToString(), out double z))
                        model.Z = z;
                }


                if (row.Table.Columns.Contains("dN"))
                {
                    var dNValue = row["dN"];
                    if (dNValue != null && double.TryParse(dNValue.ToString(), out double dN))
                        model.dN = dN;
                }


                if (row.Table.Columns.Contains("dE"))
                {
                    var dEValue = row["dE"];
                    if (dEValue != null && double.TryParse(dEValue.ToString(), out double dE))
                        model.dE = dE;
                }



                if (row.Table.Columns.Contains("dZ"))
                {
                    var dZValue = row["dZ"];
                    if (dZValue != null && double.TryParse(dZValue.ToString(), out double dZ))
                        model.dZ = dZ;
                }

                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    var searchTimeValue = row["SEARCH_TIME"];
                    // The cell is turned into text and parsed back with DateTime.TryParse under
                    // the current culture. An empty string from a DBNull cell fails the parse, so
                    // SEARCH_TIME keeps its initial value.
                    if (searchTimeValue != null && System.DateTime.TryParse(searchTimeValue.ToString(), out System.DateTime searchTime))
                        model.SEARCH_TIME = searchTime;
                }





                if (row.Table.Columns.Contains("dSD"))
                {
                    var dSDValue = row["dSD"];
                    if (dSDValue != null && double.TryParse(dSDValue.ToString(), out double dSD))
                        model.dSD = dSD;
                }


                if (row.Table.Columns.Contains("DoubleC"))
                {
                    var doubleCValue = row["DoubleC"];
                    if (doubleCValue != null && double.TryParse(doubleCValue.ToString(), out double doubleC))
                        model.DoubleC = doubleC;
                }

                if (row.Table.Columns.Contains("LRdSd"))
                {
                    var lRdSdValue = row["LRdSd"];
                    if (lRdSdValue != null && double.TryParse(lRdSdValue.ToString(), out double lRdSd))
                        model.LRdSd = lRdSd;
                }

                if (row.Table.Columns.Contains("Face"))
                {
                    var faceValue = row["Face"];
                    // The integer is cast directly to TMC_FACE. A C# enum cast does not check the
                    // value, so a number with no named member is stored as is. Text that is not an
                    // integer, such as an enum name, fails int.TryParse and leaves Face unchanged.
                    if (faceValue != null && int.TryParse(faceValue.ToString(), out int face))
                        model.Face = (TsControlor.CMD.TMC_FACE)face;
                }

                if (row.Table.Columns.Contains("IndexError"))
                {
                    var indexErrorValue = row["IndexError"];
                    if (indexErrorValue != null && double.TryParse(indexErrorValue.ToString(), out double indexError))
                        model.IndexError = indexError;
                }



                if (row.Table.Columns.Contains("MaxHarDiff"))
                {
                    var maxHarDiffValue = row["MaxHarDiff"];
                    if (maxHarDiffValue != null && double.TryParse(maxHarDiffValue.ToString(), out double maxHarDiff))
                        model.MaxHarDiff = maxHarDiff;
                }

                if (row.Table.Columns.Contains("MaxVarDiff"))
                {
                    var maxVarDiffValue = row["MaxVarDiff"];
                    if (maxVarDiffValue != null && double.TryParse(maxVarDiffValue.ToString(), out double maxVarDiff))
                        model.MaxVarDiff = maxVarDiff;
                }


                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    var maxSdDiffValue = row["MaxSdDiff"];
                    if (maxSdDiffValue != null && double.TryParse(maxSdDiffValue.ToString(), out double maxSdDiff))
                        model.MaxSdDiff = maxSdDiff;
                }

                // String fields need no parsing. Because DBNull is not null, a NULL cell passes
                // the check and is stored as an empty string, not null.
                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var encrypCodeValue = row["EncrypCode"];
                    if (encrypCodeValue != null)
                        model.EncrypCode = row["EncrypCode"].ToString();
                }

                if (row.Table.Columns.Contains("TimeSpent"))
                {
                    var timeSpentValue = row["TimeSpent"];
                    if (timeSpentValue != null && double.TryParse(timeSpentValue.ToString(), out double timeSpent))
                        model.TimeSpent = timeSpent;
                }

                if (row.Table.Columns.Contains("Temperature"))
                {
                    var temperatureValue = row["Temperature"];
                    // Temperature is parsed as a float. Values with more digits than float can
                    // hold are rounded, for example 21.123456789 becomes about 21.12346.
                    if (temperatureValue != null && float.TryParse(temperatureValue.ToString(), out float temperature))
                        model.Temperature = temperature;
                }


                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                        model.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("CH"))
                {
                    var chValue = row["CH"];
                    if (chValue != null && int.TryParse(chValue.ToString(), out int ch))
                        model.CH = ch;
                }



                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }

                if (row.Table.Columns.Contains("Har"))
                {
                    var harValue = row["Har"];
                    if (harValue != null && double.TryParse(harValue.ToString(), out double har))
                        model.Har = har;
                }

                if (row.Table.Columns.Contains("Var"))
                {
                    var varValue = row["Var"];
                    if (varValue != null && double.TryParse(varValue.ToString(), out double varAngle))
                        model.Var = varAngle;
                }

                if (row.Table.Columns.Contains("SD"))
                {
                    var sdValue = row["SD"];
                    if (sdValue != null && double.TryParse(sdValue.ToString(), out double sd))
                        model.SD = sd;
                }

                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var harAccValue = row["HarAcc"];
                    if (harAccValue != null && double.TryParse(harAccValue.ToString(), out double harAcc))
                        model.HarAcc = harAcc;
                }

                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var varAccValue = row["VarAcc"];
                    if (varAccValue != null && double.TryParse(varAccValue.ToString(), out double varAcc))
                        model.VarAcc = varAcc;
                }


                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var sdAccValue = row["SdAcc"];
                    if (sdAccValue != null && double.TryParse(sdAccValue.ToString(), out double sdAcc))
                        model.SdAcc = sdAcc;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                        model.StationId = stationId;
                }

                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var targetHeightValue = row["TargetHeight"];
                    if (targetHeightValue != null && double.TryParse(targetHeightValue.ToString(), out double targetHeight))
                        model.TargetHeight = targetHeight;
                }

                if (row.Table.Columns.Contains("POINT_HAR"))
                {
                    var pointHarValue = row["POINT_HAR"];
                    if (pointHarValue != null)
                        model.POINT_HAR = row["POINT_HAR"].ToString();
                }
                if (row.Table.Columns.Contains("POINT_VAR"))
                {
                    var pointVarValue = row["POINT_VAR"];
                    if (pointVarValue != null)
                        model.POINT_VAR = row["POINT_VAR"].ToString();
                }

                if (row.Table.Columns.Contains("CrossIncl"))
                {
                    var crossInclValue = row["CrossIncl"];
                    if (crossInclValue != null && double.TryParse(crossInclValue.ToString(), out double crossIncl))
                        model.CrossIncl = crossIncl;
                }

                if (row.Table.Columns.Contains("LenIncl"))
                {
                    var lenInclValue = row["LenIncl"];
                    if (lenInclValue != null && double.TryParse(lenInclValue.ToString(), out double lenIncl))
                        model.LenIncl = lenIncl;
                }
                // Reached only when no check above threw. A row that has none of the known columns
                // still returns a model, with every property at its starting value.
                return model;
            }
            catch
            {
                // Catching everything means the caller cannot tell a null row from a failing
                // property setter; both give null.
                return null;
            }
        }

        public static I Clone<I>(this TMOS_DAL.MODEL.OriglDataReplace model) where I : TMOS_DAL.MODEL.OriglDataReplace, new()
        {
            var r = new I()
            {
                ID = model.ID,
                StartUseFromCyc = model.StartUseFromCyc,
                SourceCyc = model.SourceCyc,
                Time = model.Time,
                POINT_NAME = model.POINT_NAME,
                StationName = model.StationName,
                TaskId = model.TaskId,
                PointId = model.PointId,
                StationId = model.StationId,
            };
            return r;
        }

        /// <summary>
        /// Same column-by-column scheme as ToOriginalData, applied to the nine columns that match
        /// the properties Clone&lt;I&gt; copies. A row produced by this method and then cloned
        /// therefore carries every mapped field through.
        /// </summary>
        public static TMOS_DAL.MODEL.OriglDataReplace ToOriglDataReplace(this System.Data.DataRow row)
        {
            try
            {
                OriglDataReplace data = new OriglDataReplace();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        data.ID = id;
                }

                if (row.Table.Columns.Contains("StartUseFromCyc"))
                {
                    var startUseFromCycValue = row["StartUseFromCyc"];
                    // StartUseFromCyc and SourceCyc are Int32 values. For example, the text 12
                    // parses to 12, while 12.5 or an out-of-range number leaves the property
                    // unchanged.
                    if (startUseFromCycValue != null && int.TryParse(startUseFromCycValue.ToString(), out int startUseFromCyc))
                        data.StartUseFromCyc = startUseFromCyc;
                }

                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    var sourceCycValue = row["SourceCyc"];
                    if (sourceCycValue != null && int.TryParse(sourceCycValue.ToString(), out int sourceCyc))
                        data.SourceCyc = sourceCyc;
                }

                if (row.Table.Columns.Contains("Time"))
                {
                    var timeValue = row["Time"];
                    // Time goes through the same text round trip as SEARCH_TIME above. A DBNull
                    // cell leaves it at its initial value.
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out DateTime time))
                        data.Time = time;
                }

                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    // A NULL POINT_NAME or StationName cell becomes an empty string, because
                    // DBNull passes the null check.
                    if (pointNameValue != null)
                        data.POINT_NAME = row["POINT_NAME"].ToString();
                }

                if (row.Table.Columns.Contains("StationName"))
                {
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                        data.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                        data.TaskId = taskId;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out long pointId))
                        data.PointId = pointId;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                        data.StationId = stationId;
                }

                // Missing or unparseable columns do not stop the mapping; only an exception leads
                // to null.
                return data;
            }
            catch
            {
                // Null here has the same meaning as in ToOriginalData: either the row was null or
                // an assignment threw.
                return null;
            }
        }

        /// <summary>
        /// Copies the six listed properties (ID, DistanceToPlaneLimit and the four colour channels)
        /// into a new PlaneAlarmLevel or a type derived from it. As with the other Clone&lt;I&gt;
        /// methods, a null model throws instead of returning null.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.PlaneAlarmLevel model) where I : TMOS_DAL.MODEL.PlaneAlarmLevel, new()
        {
            var r = new I()
            {
                ID = model.ID,
                DistanceToPlaneLimit = model.DistanceToPlaneLimit,
                Alpha = model.Alpha,
                Red = model.Red,
                Green = model.Green,
                Blue = model.Blue,
            };
            return r;
        }

        /// <summary>
        /// Reads one PlaneAlarmLevel from a row, mapping the limit as a double and Alpha, Red,
        /// Green and Blue as integers.
        /// </summary>
        public static PlaneAlarmLevel ToPlaneAlarmLevel(this System.Data.DataRow row)
        {
            try
            {

                PlaneAlarmLevel data = new PlaneAlarmLevel();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        data.ID = id;
                }

                // DistanceToPlaneLimit uses double.TryParse, so it accepts fractions such as 0.05,
                // unlike the integer colour fields below.
                if (row.Table.Columns.Contains("DistanceToPlaneLimit"))
                {
                    var distanceToPlaneLimitValue = row["DistanceToPlaneLimit"];
                    if (distanceToPlaneLimitValue != null && double.TryParse(distanceToPlaneLimitValue.ToString(), out double distanceToPlaneLimit))
                        data.DistanceToPlaneLimit = distanceToPlaneLimit;
                }

                if (row.Table.Columns.Contains("Alpha"))
                {
                    var alphaValue = row["Alpha"];
                    // The colour channels go through int.TryParse without a range check. A cell
                    // holding 300 is stored as 300 even though a byte channel would need 0 to 255,
                    // while 12.0 fails the parse and leaves Alpha unchanged.
                    if (alphaValue != null && int.TryParse(alphaValue.ToString(), out int alpha))
                        data.Alpha = alpha;
                }

                if (row.Table.Columns.Contains("Red"))
                {
                    var redValue = row["Red"];
                    if (redValue != null && int.TryParse(redValue.ToString(), out int red))
                        data.Red = red;
                }

                if (row.Table.Columns.Contains("Green"))
                {
                    var greenValue = row["Green"];
                    if (greenValue != null && int.TryParse(greenValue.ToString(), out int green))
                        data.Green = green;
                }

                if (row.Table.Columns.Contains("Blue"))
                {
                    var blueValue = row["Blue"];
                    if (blueValue != null && int.TryParse(blueValue.ToString(), out int blue))
                        data.Blue = blue;
                }

                // The colour channels are set independently, so a row with only Red and Green
                // columns returns a model whose Blue and Alpha keep their initial values.
                return data;
            }
            catch
            {
                // Any exception, including one from a null row, becomes a null result here.
                return null;
            }
        }
        public static I Clone<I>(this PointDvd model) where I : PointDvd, new()
        {
            var r = new I()
            {
                ID=model.ID,
                CYC=model.CYC,
                BaseCyc=model.BaseCyc,
                PointId=model.PointId,
                StationId=model.StationId,
                TaskId=model.TaskId,
                BaseDirId=model.BaseDirId,
                IsPublicPoint=model.IsPublicPoint,
                IsControlPoint=model.IsControlPoint,
                Har=model.Har,
                Var=model.Var,
                Sd=model.Sd,
                BaseDirName=model.BaseDirName,
                BaseCycBaseDirAngle=model.BaseCycBaseDirAngle,
                ThisCycBaseDirAngle=model.ThisCycBaseDirAngle,
                ThisHar=model.ThisHar,
                BaseHar=model.BaseHar,
                dVDMeanError=model.dVDMeanError,
                dVDMean=model.dVDMean,
                HorizontalMovement=model.HorizontalMovement,
                VerticalMovement=model.VerticalMovement,
                dZeroAngle=model.dZeroAngle,
                dZeroAngleSubAvg=model.dZeroAngleSubAvg,
                dZeroAngleMean=model.dZeroAngleMean,
                dZeroAngleMeanError=model.dZeroAngleMeanError,
                dSd=model.dSd,
                AvgSd=model.AvgSd,
                CroupBySdIndex=model.CroupBySdIndex,
                StationName=model.StationName,
                POINT_NAME=model.POINT_NAME,
                ThisVd=model.ThisVd,
                BaseVd=model.BaseVd,
                dVD=model.dVD,
                IsSuspectedMove=model.IsSuspectedMove,
                dVdSubAvgdVd=model.dVdSubAvgdVd,
                AcXy=model.AcXy,
                AcZ=model.AcZ,
                HarDiff=model.HarDiff,
                ICPRadius=model.ICPRadius,
                
            };
            return r;
        }

    }
}
