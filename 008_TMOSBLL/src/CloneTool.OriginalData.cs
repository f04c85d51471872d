using QuariLor.TraverseNet.Model;
using System;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Maps one row to an OriginalData, reading only columns the row's table has. A column that
        /// is missing or whose text fails to parse leaves that property at its default, so one
        /// partial row never fails the whole read. Any exception still escaping is caught and turns
        /// the result into null, so callers must check for null.
        /// </summary>
        public static OriginalData ToOriginalData(this System.Data.DataRow row)
        {
            try
            {
                var model = new TMOS_DAL.MODEL.OriginalData();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idObj = row["ID"];
                    // Values are parsed from their string form rather than cast, so the same code
                    // accepts a column whether the provider returns it as a number, a decimal or
                    // text. A database NULL arrives as DBNull, which is not null here but whose
                    // text is empty, so the parse fails and the default stays.
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        model.ID = id;
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var idObj = row["CYC"];
                    // An integer parse rejects text with a fractional part, such as "3.0", so a
                    // cycle stored as a floating type leaves CYC at its default.
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        model.CYC = id;
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var idObj = row["TaskId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        model.TaskId = id;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var idObj = row["PointId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        model.PointId = id;
                }



                if (row.Table.Columns.Contains("IsExcluded"))
                {
                    var idObj = row["IsExcluded"];
                    if (idObj != null)
                    {
                        // Accepts both "True"/"False" text and a numeric flag. When the text is
                        // not a boolean, only the exact string "1" counts as true, so "0", an
                        // empty value from NULL, or any other number all give false.
                        if (!bool.TryParse(idObj.ToString(), out bool IsExcluded))
                        {
                            IsExcluded = idObj.ToString() == "1";
                        }
                        // Unlike the other columns, this one is always assigned once the column
                        // exists, so a NULL or unreadable value sets false rather than keeping the
                        // default.
                        model.IsExcluded = IsExcluded;
                    }
                }

                if (row.Table.Columns.Contains("SuppleFromId"))
                {
                    var idObj = row["SuppleFromId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        model.SuppleFromId = id;
                }


                if (row.Table.Columns.Contains("N"))
                {
                    var idObj = row["N"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.N = id;
                }

                if (row.Table.Columns.Contains("E"))
                {
                    var idObj = row["E"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.E = id;
                }


                if (row.Table.Columns.Contains("Z"))
                {
                    var idObj = row["Z"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.Z = id;
                }


                if (row.Table.Columns.Contains("dN"))
                {
                    var idObj = row["dN"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.dN = id;
                }


                if (row.Table.Columns.Contains("dE"))
                {
                    var idObj = row["dE"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.dE = id;
                }



                if (row.Table.Columns.Contains("dZ"))
                {
                    var idObj = row["dZ"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.dZ = id;
                }

                if (row.Table.Columns.Contains("SEARCH_TIME"))
                {
                    var idObj = row["SEARCH_TIME"];
                    // DateTime parsing of the text uses the current culture. A value that DataRow
                    // returned as a DateTime goes through ToString and back in the same culture,
                    // but a date stored as text in another format may fail and leave the default.
                    if (idObj != null && System.DateTime.TryParse(idObj.ToString(), out System.DateTime id))
                        model.SEARCH_TIME = id;
                }





                if (row.Table.Columns.Contains("dSD"))
                {
                    var idObj = row["dSD"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.dSD = id;
                }


                if (row.Table.Columns.Contains("DoubleC"))
                {
                    var idObj = row["DoubleC"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.DoubleC = id;
                }

                if (row.Table.Columns.Contains("LRdSd"))
                {
                    var idObj = row["LRdSd"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.LRdSd = id;
                }

                if (row.Table.Columns.Contains("Face"))
                {
                    var idObj = row["Face"];
                    // The integer is cast straight to the enum, so a value with no matching member
                    // is kept as that raw number instead of being rejected.
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        model.Face = (TsControlor.CMD.TMC_FACE)id;
                }

                if (row.Table.Columns.Contains("IndexError"))
                {
                    var idObj = row["IndexError"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.IndexError = id;
                }



                if (row.Table.Columns.Contains("MaxHarDiff"))
                {
                    var idObj = row["MaxHarDiff"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.MaxHarDiff = id;
                }

                if (row.Table.Columns.Contains("MaxVarDiff"))
                {
                    var idObj = row["MaxVarDiff"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.MaxVarDiff = id;
                }


                if (row.Table.Columns.Contains("MaxSdDiff"))
                {
                    var idObj = row["MaxSdDiff"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.MaxSdDiff = id;
                }

                if (row.Table.Columns.Contains("EncrypCode"))
                {
                    var idObj = row["EncrypCode"];
                    // Text columns are copied without parsing, so a database NULL becomes an empty
                    // string rather than null.
                    if (idObj != null)
                        model.EncrypCode = row["EncrypCode"].ToString();
                }

                if (row.Table.Columns.Contains("TimeSpent"))
                {
                    var idObj = row["TimeSpent"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.TimeSpent = id;
                }

                if (row.Table.Columns.Contains("Temperature"))
                {
                    var idObj = row["Temperature"];
                    if (idObj != null && float.TryParse(idObj.ToString(), out float id))
                        model.Temperature = id;
                }


                if (row.Table.Columns.Contains("StationName"))
                {
                    var idObj = row["StationName"];
                    if (idObj != null)
                        model.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("CH"))
                {
                    var idObj = row["CH"];
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        model.CH = id;
                }



                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var idObj = row["POINT_NAME"];
                    if (idObj != null)
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                }

                if (row.Table.Columns.Contains("Har"))
                {
                    var idObj = row["Har"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.Har = id;
                }

                if (row.Table.Columns.Contains("Var"))
                {
                    var idObj = row["Var"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.Var = id;
                }

                if (row.Table.Columns.Contains("SD"))
                {
                    var idObj = row["SD"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.SD = id;
                }

                if (row.Table.Columns.Contains("HarAcc"))
                {
                    var idObj = row["HarAcc"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.HarAcc = id;
                }

                if (row.Table.Columns.Contains("VarAcc"))
                {
                    var idObj = row["VarAcc"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.VarAcc = id;
                }


                if (row.Table.Columns.Contains("SdAcc"))
                {
                    var idObj = row["SdAcc"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.SdAcc = id;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var idObj = row["StationId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        model.StationId = id;
                }

                if (row.Table.Columns.Contains("TargetHeight"))
                {
                    var idObj = row["TargetHeight"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.TargetHeight = id;
                }

                if (row.Table.Columns.Contains("POINT_HAR"))
                {
                    var idObj = row["POINT_HAR"];
                    if (idObj != null)
                        model.POINT_HAR = row["POINT_HAR"].ToString();
                }
                if (row.Table.Columns.Contains("POINT_VAR"))
                {
                    var idObj = row["POINT_VAR"];
                    if (idObj != null)
                        model.POINT_VAR = row["POINT_VAR"].ToString();
                }

                if (row.Table.Columns.Contains("CrossIncl"))
                {
                    var idObj = row["CrossIncl"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.CrossIncl = id;
                }

                if (row.Table.Columns.Contains("LenIncl"))
                {
                    var idObj = row["LenIncl"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        model.LenIncl = id;
                }
                // Reached only after every column present has been tried; properties for absent
                // columns keep the values set by the model's constructor.
                return model;
            }
            catch
            {
                // Swallows any failure, such as a null row or a setter that throws, and reports it
                // only as a null result.
                return null;
            }
        }

        /// <summary>
        /// Copies the replacement-record fields into a new instance of OriglDataReplace or a
        /// derived type, so a base record can be promoted to a subtype. Only the listed properties
        /// are copied; any member a derived type adds keeps the value its constructor gives.
        /// </summary>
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
        /// Builds an OriglDataReplace from whichever of its columns the row's table has. The rules
        /// match ToOriginalData: unparsable or NULL values leave defaults, text columns get an
        /// empty string for NULL, and any exception yields null.
        /// </summary>
        public static TMOS_DAL.MODEL.OriglDataReplace ToOriglDataReplace(this System.Data.DataRow row)
        {
            try
            {
                OriglDataReplace data = new OriglDataReplace();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idObj = row["ID"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        data.ID = id;
                }

                if (row.Table.Columns.Contains("StartUseFromCyc"))
                {
                    var idObj = row["StartUseFromCyc"];
                    // Cycle numbers are read as int, so a value beyond the int range or with a
                    // decimal point is skipped rather than truncated.
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.StartUseFromCyc = id;
                }

                if (row.Table.Columns.Contains("SourceCyc"))
                {
                    var idObj = row["SourceCyc"];
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.SourceCyc = id;
                }

                if (row.Table.Columns.Contains("Time"))
                {
                    var idObj = row["Time"];
                    if (idObj != null && DateTime.TryParse(idObj.ToString(), out DateTime id))
                        data.Time = id;
                }

                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var idObj = row["POINT_NAME"];
                    if (idObj != null)
                        data.POINT_NAME = row["POINT_NAME"].ToString();
                }

                if (row.Table.Columns.Contains("StationName"))
                {
                    var idObj = row["StationName"];
                    if (idObj != null)
                        data.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var idObj = row["TaskId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        data.TaskId = id;
                }

                if (row.Table.Columns.Contains("PointId"))
                {
                    var idObj = row["PointId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        data.PointId = id;
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var idObj = row["StationId"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        data.StationId = id;
                }

                return data;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies an alarm level's limit and colour into a new instance of PlaneAlarmLevel or a
        /// derived type. Fields not listed, including any added by the derived type, are not
        /// carried over.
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
        /// Builds a PlaneAlarmLevel from a row, reading only columns that exist. As elsewhere, a
        /// failed parse keeps the default and any exception returns null.
        /// </summary>
        public static PlaneAlarmLevel ToPlaneAlarmLevel(this System.Data.DataRow row)
        {
            try
            {

                PlaneAlarmLevel data = new PlaneAlarmLevel();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idObj = row["ID"];
                    if (idObj != null && long.TryParse(idObj.ToString(), out long id))
                        data.ID = id;
                }

                if (row.Table.Columns.Contains("DistanceToPlaneLimit"))
                {
                    var idObj = row["DistanceToPlaneLimit"];
                    if (idObj != null && double.TryParse(idObj.ToString(), out double id))
                        data.DistanceToPlaneLimit = id;
                }

                if (row.Table.Columns.Contains("Alpha"))
                {
                    var idObj = row["Alpha"];
                    // Colour channels are read as plain ints with no range check, so a value
                    // outside 0 to 255 is stored as it is.
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.Alpha = id;
                }

                if (row.Table.Columns.Contains("Red"))
                {
                    var idObj = row["Red"];
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.Red = id;
                }

                if (row.Table.Columns.Contains("Green"))
                {
                    var idObj = row["Green"];
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.Green = id;
                }

                if (row.Table.Columns.Contains("Blue"))
                {
                    var idObj = row["Blue"];
                    if (idObj != null && int.TryParse(idObj.ToString(), out int id))
                        data.Blue = id;
                }

                return data;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies every listed displacement field into a new instance of PointDvd or a derived
        /// type, letting a result be re-typed without a row round trip. A property added to
        /// PointDvd is not copied until it is added to this list.
        /// </summary>
        public static I Clone<I>(this PointDvd model) where I : PointDvd, new()
        {
            // Each property is copied by assignment, so any property of reference type ends up
            // shared between the source and the copy rather than duplicated.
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
