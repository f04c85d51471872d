using System;
using System.Linq;
using TMOS_DAL.MODEL;
using System.Data;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        #region StudyPoint

        /// <summary>
        /// Builds a StudyPoint from a row whose columns may be any subset of the model's
        /// properties, matched by exact property name. A missing column or an unparsable value
        /// leaves that property at its constructor default rather than failing. Any exception
        /// thrown while reading makes the whole method return null, so callers must check for null
        /// instead of catching.
        /// </summary>
        public static StudyPoint ToStudyPoint(this DataRow row)
        {
            try
            {
                StudyPoint newModel = new StudyPoint()
                {
                };
                if (row.Table.Columns.Contains(nameof(newModel.POINT_NAME)))
                {
                    // A DBNull cell is not null, so it passes this check and DBNull.ToString()
                    // yields an empty string; the name becomes "" rather than staying at its
                    // default.
                    var cb = row[nameof(newModel.POINT_NAME)];
                    if (cb != null)
                    {
                        newModel.POINT_NAME = row[nameof(newModel.POINT_NAME)].ToString();
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.N)))
                {
                    var cb = row[nameof(newModel.N)];
                    // DBNull and blank strings fail TryParse, so a null coordinate in the table
                    // leaves N at its default instead of turning it into 0 from the cell. Parsing
                    // uses the current culture, so a value stored as text with a different decimal
                    // separator may also be skipped.
                    if (cb != null && double.TryParse(cb.ToString(), out double n))
                    {
                        newModel.N = n;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.E)))
                {
                    var cb = row[nameof(newModel.E)];
                    if (cb != null && double.TryParse(cb.ToString(), out double e))
                    {
                        newModel.E = e;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Z)))
                {
                    var cb = row[nameof(newModel.Z)];
                    if (cb != null && double.TryParse(cb.ToString(), out double z))
                    {
                        newModel.Z = z;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsControlPoint)))
                {
                    var cb = row[nameof(newModel.IsControlPoint)];
                    if (cb != null)
                    {
                        // Flags are accepted either as "True"/"False" (any case, as bool.TryParse
                        // allows) or as the numeric text "1". Any other text, including "0", "-1",
                        // "2" or an empty DBNull, ends as false, so a nonzero value other than 1
                        // does not count as set.
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            // For example, a bit column read as 1 gives "1" and so true, while a
                            // DBNull cell gives "" and so false, overwriting any default of true.
                            v = cb.ToString() == "1";
                        }
                        newModel.IsControlPoint = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsStation)))
                {
                    var cb = row[nameof(newModel.IsStation)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsStation = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsPublicPoint)))
                {
                    var cb = row[nameof(newModel.IsPublicPoint)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsPublicPoint = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsInitialPoint)))
                {
                    var cb = row[nameof(newModel.IsInitialPoint)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsInitialPoint = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.TargetHeight)))
                {
                    var cb = row[nameof(newModel.TargetHeight)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.TargetHeight = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.STATION_HIGHT)))
                {
                    var cb = row[nameof(newModel.STATION_HIGHT)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.STATION_HIGHT = v;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.Dnn)))
                {
                    var cb = row[nameof(newModel.Dnn)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dnn = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Dee)))
                {
                    var cb = row[nameof(newModel.Dee)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dee = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dzz)))
                {
                    var cb = row[nameof(newModel.Dzz)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dzz = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dne)))
                {
                    var cb = row[nameof(newModel.Dne)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dne = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dnz)))
                {
                    var cb = row[nameof(newModel.Dnz)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dnz = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dez)))
                {
                    var cb = row[nameof(newModel.Dez)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Dez = v;
                    }
                }




                if (row.Table.Columns.Contains(nameof(newModel.ID)))
                {
                    var cb = row[nameof(newModel.ID)];
                    // The ID is parsed as text, so an ID stored as a decimal like "12.0" fails
                    // long.TryParse and leaves ID at its default.
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        newModel.ID = v;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglHar)))
                {
                    var cb = row[nameof(newModel.orglHar)];
                    if (cb != null)
                    {
                        // The original angle columns are copied as raw strings with no parsing,
                        // keeping whatever format the table holds; orglSd alongside them is parsed
                        // as a number.
                        newModel.orglHar = row[nameof(newModel.orglHar)].ToString();
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglVar)))
                {
                    var cb = row[nameof(newModel.orglVar)];
                    if (cb != null)
                    {
                        newModel.orglVar = row[nameof(newModel.orglVar)].ToString();
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglSd)))
                {
                    var cb = row[nameof(newModel.orglSd)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.orglSd = v;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.Har)))
                {
                    var cb = row[nameof(newModel.Har)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Har = v;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.Var)))
                {
                    var cb = row[nameof(newModel.Var)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.Var = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.StationName)))
                {
                    var cb = row[nameof(newModel.StationName)];
                    if (cb != null)
                    {
                        newModel.StationName = row[nameof(newModel.StationName)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.SEARCH_TIME)))
                {
                    var cb = row[nameof(newModel.SEARCH_TIME)];
                    // DateTime.TryParse uses the current culture on the string form of the cell,
                    // so a DateTime column round-trips through ToString in the same culture; a
                    // blank or DBNull cell leaves SEARCH_TIME at its default.
                    if (cb != null && DateTime.TryParse(cb.ToString(), out DateTime v))
                    {
                        newModel.SEARCH_TIME = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.OnlyAngleUseful)))
                {
                    var cb = row[nameof(newModel.OnlyAngleUseful)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.OnlyAngleUseful = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsSpareControlPoint)))
                {
                    var cb = row[nameof(newModel.IsSpareControlPoint)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsSpareControlPoint = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.StationId)))
                {
                    var cb = row[nameof(newModel.StationId)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        newModel.StationId = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.DoubleC)))
                {
                    var cb = row[nameof(newModel.DoubleC)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.DoubleC = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IndexError)))
                {
                    var cb = row[nameof(newModel.IndexError)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.IndexError = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.TwoFaceSdDiff)))
                {
                    var cb = row[nameof(newModel.TwoFaceSdDiff)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.TwoFaceSdDiff = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxHarDiff)))
                {
                    var cb = row[nameof(newModel.MaxHarDiff)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.MaxHarDiff = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxVarDiff)))
                {
                    var cb = row[nameof(newModel.MaxVarDiff)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.MaxVarDiff = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxSdDiff)))
                {
                    var cb = row[nameof(newModel.MaxSdDiff)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.MaxSdDiff = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.DirMethod)))
                {
                    var cb = row[nameof(newModel.DirMethod)];
                    // The integer is cast straight to the enum without checking it is defined, so
                    // an unknown number is stored as an undefined DirMethod value rather than
                    // rejected.
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        newModel.DirMethod = (TsControlor.BLL.DirMethod)v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ResectionRecordId)))
                {
                    var cb = row[nameof(newModel.ResectionRecordId)];
                    if (cb != null)
                    {
                        // The resection record identifier is kept as text, unlike the numeric IDs
                        // parsed with long.TryParse above and below.
                        newModel.ResectionRecordId = row[nameof(newModel.ResectionRecordId)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BACKSIGNT_NAME)))
                {
                    var cb = row[nameof(newModel.BACKSIGNT_NAME)];
                    if (cb != null)
                    {
                        newModel.BACKSIGNT_NAME = row[nameof(newModel.BACKSIGNT_NAME)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BACKSIGNT_ANGLE)))
                {
                    var cb = row[nameof(newModel.BACKSIGNT_ANGLE)];
                    if (cb != null)
                    {
                        newModel.BACKSIGNT_ANGLE = row[nameof(newModel.BACKSIGNT_ANGLE)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Instrument_Name)))
                {
                    var cb = row[nameof(newModel.Instrument_Name)];
                    if (cb != null)
                    {
                        newModel.Instrument_Name = row[nameof(newModel.Instrument_Name)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.InstrumentID)))
                {
                    var cb = row[nameof(newModel.InstrumentID)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        newModel.InstrumentID = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BackSightId)))
                {
                    var cb = row[nameof(newModel.BackSightId)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        newModel.BackSightId = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.REMARK)))
                {
                    var cb = row[nameof(newModel.REMARK)];
                    if (cb != null)
                    {
                        newModel.REMARK = row[nameof(newModel.REMARK)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ReflectorName)))
                {
                    var cb = row[nameof(newModel.ReflectorName)];
                    if (cb != null)
                    {
                        newModel.ReflectorName = row[nameof(newModel.ReflectorName)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ReflectorId)))
                {
                    var cb = row[nameof(newModel.ReflectorId)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        newModel.ReflectorId = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Mileage)))
                {
                    var cb = row[nameof(newModel.Mileage)];
                    if (cb != null)
                    {
                        newModel.Mileage = row[nameof(newModel.Mileage)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedLHar)))
                {
                    var cb = row[nameof(newModel.ExpectedLHar)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.ExpectedLHar = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedLVar)))
                {
                    var cb = row[nameof(newModel.ExpectedLVar)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.ExpectedLVar = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedRHar)))
                {
                    var cb = row[nameof(newModel.ExpectedRHar)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.ExpectedRHar = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedRVar)))
                {
                    var cb = row[nameof(newModel.ExpectedRVar)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.ExpectedRVar = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedSd)))
                {
                    var cb = row[nameof(newModel.ExpectedSd)];
                    if (cb != null && double.TryParse(cb.ToString(), out double v))
                    {
                        newModel.ExpectedSd = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsImportant)))
                {
                    var cb = row[nameof(newModel.IsImportant)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsImportant = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsChoosed)))
                {
                    var cb = row[nameof(newModel.IsChoosed)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsChoosed = v;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsVerControlPoint)))
                {
                    var cb = row[nameof(newModel.IsVerControlPoint)];
                    if (cb != null)
                    {
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        newModel.IsVerControlPoint = v;
                    }
                }







                return newModel;
            }
            catch
            {
                // Callers get null here rather than a partly filled point, so one bad row can be
                // skipped without a try block at the call site.
                return null;
            }
        }
        #endregion
        #region Summy
        /// <summary>
        /// Makes a new instance of the requested Summy type (the base or a subclass) and copies the
        /// base Summy fields into it. Fields declared only on a subclass are not copied, so
        /// converting a subclass instance keeps just the shared fields, and the new object's own
        /// extra fields stay at their defaults.
        /// </summary>
        public static I Clone<I>(this Summy model) where I:Summy,new()
        {
            I simy = new I()
            {

            };
            // Every field here is assigned by plain copy; any field that refers to an object is
            // shared with the source rather than duplicated.
            simy.ID = model.ID;
            simy.CYC = model.CYC;
            simy.CH = model.CH;
            simy.StationCount = model.StationCount;
            simy.count = model.count;
            simy.pCount = model.pCount;
            simy.CpCount = model.CpCount;
            simy.SupplePointCount = model.SupplePointCount;
            simy.PublicPointCount = model.PublicPointCount;
            simy.OppObsStationCount = model.OppObsStationCount;
            simy.Time = model.Time;
            simy.TaskId = model.TaskId;
            simy.IsCpCountNotExpected = model.IsCpCountNotExpected;
            return simy;
        }
        /// <summary>
        /// Same column-by-column rules as ToStudyPoint: columns are matched by property name,
        /// absent or unparsable columns keep defaults, and any exception returns null.
        /// </summary>
        public static Summy ToSummy(this DataRow row)
        {
            try
            {
                Summy model = new Summy()
                {
                };
                if (row.Table.Columns.Contains(nameof(model.ID)))
                {
                    var cb = row[nameof(model.ID)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        model.ID = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CYC)))
                {
                    var cb = row[nameof(model.CYC)];
                    // A cycle number beyond int range or written with a decimal point fails to
                    // parse and leaves CYC at its default.
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.CYC = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CH)))
                {
                    var cb = row[nameof(model.CH)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.CH = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.StationCount)))
                {
                    var cb = row[nameof(model.StationCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.StationCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.count)))
                {
                    var cb = row[nameof(model.count)];
                    // count is parsed as a long while the other counts use int, so a value beyond
                    // the int range is kept here but would be dropped for the other count columns.
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        model.count = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.pCount)))
                {
                    var cb = row[nameof(model.pCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.pCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CpCount)))
                {
                    var cb = row[nameof(model.CpCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.CpCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.SupplePointCount)))
                {
                    var cb = row[nameof(model.SupplePointCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.SupplePointCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.PublicPointCount)))
                {
                    var cb = row[nameof(model.PublicPointCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.PublicPointCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.OppObsStationCount)))
                {
                    var cb = row[nameof(model.OppObsStationCount)];
                    if (cb != null && int.TryParse(cb.ToString(), out int v))
                    {
                        model.OppObsStationCount = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.Time)))
                {
                    var cb = row[nameof(model.Time)];
                    if (cb != null && DateTime.TryParse(cb.ToString(), out DateTime v))
                    {
                        model.Time = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.TaskId)))
                {
                    var cb = row[nameof(model.TaskId)];
                    if (cb != null && long.TryParse(cb.ToString(), out long v))
                    {
                        model.TaskId = v;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.IsCpCountNotExpected)))
                {
                    var cb = row[nameof(model.IsCpCountNotExpected)];
                    if (cb != null)
                    {
                        // Same flag rule as in ToStudyPoint: "True"/"False" text or "1" counts as
                        // true, and anything else, including DBNull, sets false.
                        if (!bool.TryParse(cb.ToString(), out bool v))
                        {
                            v = cb.ToString() == "1";
                        }
                        model.IsCpCountNotExpected = v;
                    }
                }

                return model;
            }
            catch
            {
                // A null return covers any failure reading the row, such as a column type whose
                // ToString throws.
                return null;
            }
        }
        #endregion
        #region TMOSTask
        public static I Clone<I>(this TMOSTask model) where I : TMOSTask, new()
        {
            I Clone = new I();
            // The ID is copied too, so the clone refers to the same stored task unless the caller
            // resets ID before saving it as a new one.
            Clone.ID = model.ID;
            Clone.TaskName = model.TaskName;
            Clone.CoordAppIterateStepLen = model.CoordAppIterateStepLen;
            Clone.MeasureMethod = model.MeasureMethod;
            Clone.TaskType = model.TaskType;
            // The section settings are copied by assignment; if they are reference types, the
            // clone and the source share the same section objects, and a change through one shows
            // in the other.
            Clone.VariationSetSection = model.VariationSetSection;
            Clone.CoordinateSetSection = model.CoordinateSetSection;
            Clone.AutoUpLoadToPlatform = model.AutoUpLoadToPlatform;
            Clone.BaseDir = model.BaseDir;
            Clone.DateTaskName = model.DateTaskName;
            Clone.DefaultTeam = model.DefaultTeam;
            Clone.TeamId = model.TeamId;
            Clone.ReportTeam = model.ReportTeam;
            Clone.AllowQuasiSteadySdDiff = model.AllowQuasiSteadySdDiff;
            Clone.IsUseCoordinateBase = model.IsUseCoordinateBase;
            Clone.IsOnlyAdjustHor = model.IsOnlyAdjustHor;
            Clone.IsUseInterationSolveMatrix = model.IsUseInterationSolveMatrix;
            Clone.IsUseUniqueHdObs = model.IsUseUniqueHdObs;
            Clone.StationId = model.StationId;
            Clone.StationName = model.StationName;
            Clone.REMARK = model.REMARK;
            Clone.AutoRun = model.AutoRun;
            Clone.AutoDeleteUseLessCyc = model.AutoDeleteUseLessCyc;
            Clone.SettingName = model.SettingName;
            Clone.DelCpCountNoEnoughtCyc = model.DelCpCountNoEnoughtCyc;
            Clone.CpCountLimit = model.CpCountLimit;
            Clone.SuppleDataCycSearchRange = model.SuppleDataCycSearchRange;
            Clone.IsAutoSuppleData = model.IsAutoSuppleData;
            Clone.IsOnlyCalEnoughStCyc = model.IsOnlyCalEnoughStCyc;
            Clone.IsAutoUpdateSp = model.IsAutoUpdateSp;
            Clone.IsAutoUpdateCp = model.IsAutoUpdateCp;
            Clone.IsAutoSetBaseCyc = model.IsAutoSetBaseCyc;
            Clone.IsPauseIfReflectlessOrTape = model.IsPauseIfReflectlessOrTape;
            Clone.UseRemoteControl = model.UseRemoteControl;
            Clone.IsDVdToAvgdVdLimitUseFixValue = model.IsDVdToAvgdVdLimitUseFixValue;
            Clone.IsUseUpLoadFilter = model.IsUseUpLoadFilter;
            Clone.FilterLeval = model.FilterLeval;
            Clone.UniteMsStCount = model.UniteMsStCount;
            Clone.CancelUpdLoadCondition = model.CancelUpdLoadCondition;
            Clone.MaxOverRatePercent = model.MaxOverRatePercent;
            Clone.CalculationMethod = model.CalculationMethod;
            // The adjustor name is copied as is; the clone uses the same adjustment choice as the
            // source until it is changed.
            Clone.AdjustorName = model.AdjustorName;
            Clone.UniteCalTaskOneCycInterval = model.UniteCalTaskOneCycInterval;
            Clone.TaskPriority = model.TaskPriority;
            Clone.MaxCyc = model.MaxCyc;
            Clone.MaxDate = model.MaxDate;
            Clone.StCount = model.StCount;
            Clone.PointCount = model.PointCount;
            Clone.ReportDir = model.ReportDir;
            Clone.IsAutoSendExcelEmail = model.IsAutoSendExcelEmail;
            Clone.IsUseAlarm = model.IsUseAlarm;
            Clone.IsUseTaskObserve = model.IsUseTaskObserve;
            Clone.IsAutoReport = model.IsAutoReport;
            Clone.AssessStblePointMethod = model.AssessStblePointMethod;
            Clone.IsContinue = model.IsContinue;
            Clone.ChCount = model.ChCount;
            Clone.IsMeasureOneCyc = model.IsMeasureOneCyc;
            Clone.IsUseIndenpendProgressRunTask = model.IsUseIndenpendProgressRunTask;
            Clone.PrioriAccuracyCulMethod = model.PrioriAccuracyCulMethod;
            Clone.AcceptDisToSp=model.AcceptDisToSp;
            Clone.IsAcceptDisToSpFix = model.IsAcceptDisToSpFix;
            Clone.IsUseSpareCpWhileCpNoEnough = model.IsUseSpareCpWhileCpNoEnough;
            Clone.IsUseAppendConstrain = model.IsUseAppendConstrain;
            Clone.IsAdjObsdataAppCorrValue = model.IsAdjObsdataAppCorrValue;
            Clone.IsUseCentralCorrection = model.IsUseCentralCorrection;
            Clone.IsUseOrglDReplacement = model.IsUseOrglDReplacement;
            Clone.IsAlwaysUseOrglDReplacement = model.IsAlwaysUseOrglDReplacement;
            Clone.SelectQsPointMode = model.SelectQsPointMode;
            Clone.DVdToAvgdVdLimit = model.DVdToAvgdVdLimit;
            Clone.UseCurvatureReftCorrection = model.UseCurvatureReftCorrection;
            Clone.IsUseExtraBsToCulAppSt = model.IsUseExtraBsToCulAppSt;
            Clone.IsUseFullCmbToCulAppSt = model.IsUseFullCmbToCulAppSt;
            Clone.QsAdjdNEThreshold = model.QsAdjdNEThreshold;
            Clone.UseZeroAngle = model.UseZeroAngle;
            Clone.ReCalStudyPoint = model.ReCalStudyPoint;
            Clone.UseIteration = model.UseIteration;
            // The iteration limit is copied with UseIteration just above, so a clone iterates, or
            // does not, the same way as the source.
            Clone.MaxIterationTimes = model.MaxIterationTimes;
            Clone.DVPV = model.DVPV;
            Clone.CalAdjustAcc = model.CalAdjustAcc;
            Clone.NezCombAdj = model.NezCombAdj;
            Clone.SetWeightMethod = model.SetWeightMethod;
            Clone.InferTraverFirst = model.InferTraverFirst;
            // The returned object is a new instance of I, never the source model itself, so
            // reassigning its properties does not affect the original task.
            return Clone;
        }
        #endregion
    }
}
