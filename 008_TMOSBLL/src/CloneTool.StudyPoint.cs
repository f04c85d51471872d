/*
 * Turns DataTable rows into StudyPoint and Summy models, and copies Summy and TMOSTask objects
 * into new instances of a chosen type. Both row readers work the same way: they start from an
 * empty model, then, for each property in turn, check for a column of that name, read the cell,
 * turn it into text and parse it with the TryParse of the property's type. A property is assigned
 * only when parsing succeeds. Flag properties share one rule that accepts bool text or the digit
 * 1. Any exception inside a reader yields null for the whole row, while the Clone methods have no
 * such guard and copy property by property.
 */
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
            // The try spans the whole body, so a null row (row.Table throws) or a row in the
            // Deleted state, whose cells cannot be read, ends in the catch and returns null.
            try
            {
                // Any property that no branch below assigns keeps what the parameterless
                // StudyPoint constructor gives it. The result can therefore mix row values with
                // defaults, and the model alone does not show which columns were present.
                StudyPoint newModel = new StudyPoint()
                {
                };
                // Name lookup in a DataColumnCollection ignores letter case when only one column
                // matches, so a column spelled point_name also satisfies this check and the
                // indexer below.
                if (row.Table.Columns.Contains(nameof(newModel.POINT_NAME)))
                {
                    // A DBNull cell is not null, so it passes this check and DBNull.ToString()
                    // yields an empty string; the name becomes "" rather than staying at its
                    // default.
                    var pointNameValue = row[nameof(newModel.POINT_NAME)];
                    if (pointNameValue != null)
                    {
                        // Any column type is turned into text here. For example, a cell holding
                        // P-01 gives "P-01", and a numeric cell holding 5 gives "5".
                        newModel.POINT_NAME = row[nameof(newModel.POINT_NAME)].ToString();
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.N)))
                {
                    var nValue = row[nameof(newModel.N)];
                    // DBNull and blank strings fail TryParse, so a null coordinate in the table
                    // leaves N at its default instead of turning it into 0 from the cell. Parsing
                    // uses the current culture, so a value stored as text with a different decimal
                    // separator may also be skipped.
                    if (nValue != null && double.TryParse(nValue.ToString(), out double n))
                    {
                        // N, E and Z are read independently. A row with N "3456.789" and E as
                        // DBNull gives N = 3456.789, while E keeps its default.
                        newModel.N = n;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.E)))
                {
                    var eValue = row[nameof(newModel.E)];
                    if (eValue != null && double.TryParse(eValue.ToString(), out double e))
                    {
                        newModel.E = e;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Z)))
                {
                    var zValue = row[nameof(newModel.Z)];
                    if (zValue != null && double.TryParse(zValue.ToString(), out double z))
                    {
                        newModel.Z = z;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsControlPoint)))
                {
                    var isControlPointValue = row[nameof(newModel.IsControlPoint)];
                    if (isControlPointValue != null)
                    {
                        // Flags are accepted either as "True"/"False" (any case, as bool.TryParse
                        // allows) or as the numeric text "1". Any other text, including "0", "-1",
                        // "2" or an empty DBNull, ends as false, so a nonzero value other than 1
                        // does not count as set.
                        if (!bool.TryParse(isControlPointValue.ToString(), out bool isControlPoint))
                        {
                            // For example, a bit column read as 1 gives "1" and so true, while a
                            // DBNull cell gives "" and so false, overwriting any default of true.
                            isControlPoint = isControlPointValue.ToString() == "1";
                        }
                        // The flag is always assigned once the column exists, because the fallback
                        // comparison yields false instead of skipping. Numeric columns behave
                        // differently: an empty cell leaves them at their default.
                        newModel.IsControlPoint = isControlPoint;
                    }
                }
                // IsStation, IsPublicPoint and IsInitialPoint use the same two-step flag rule, and
                // each reads only its own column, so one unreadable flag never changes another.
                if (row.Table.Columns.Contains(nameof(newModel.IsStation)))
                {
                    var isStationValue = row[nameof(newModel.IsStation)];
                    if (isStationValue != null)
                    {
                        if (!bool.TryParse(isStationValue.ToString(), out bool isStation))
                        {
                            isStation = isStationValue.ToString() == "1";
                        }
                        newModel.IsStation = isStation;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsPublicPoint)))
                {
                    var isPublicPointValue = row[nameof(newModel.IsPublicPoint)];
                    if (isPublicPointValue != null)
                    {
                        if (!bool.TryParse(isPublicPointValue.ToString(), out bool isPublicPoint))
                        {
                            isPublicPoint = isPublicPointValue.ToString() == "1";
                        }
                        newModel.IsPublicPoint = isPublicPoint;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.IsInitialPoint)))
                {
                    var isInitialPointValue = row[nameof(newModel.IsInitialPoint)];
                    if (isInitialPointValue != null)
                    {
                        if (!bool.TryParse(isInitialPointValue.ToString(), out bool isInitialPoint))
                        {
                            isInitialPoint = isInitialPointValue.ToString() == "1";
                        }
                        newModel.IsInitialPoint = isInitialPoint;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.TargetHeight)))
                {
                    var targetHeightValue = row[nameof(newModel.TargetHeight)];
                    if (targetHeightValue != null && double.TryParse(targetHeightValue.ToString(), out double targetHeight))
                    {
                        // TargetHeight is parsed like the coordinates, so text with a unit such as
                        // "1.5 m" fails TryParse and leaves TargetHeight at its default.
                        newModel.TargetHeight = targetHeight;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.STATION_HIGHT)))
                {
                    var stationHightValue = row[nameof(newModel.STATION_HIGHT)];
                    if (stationHightValue != null && double.TryParse(stationHightValue.ToString(), out double stationHight))
                    {
                        // STATION_HIGHT follows the same rule: text that is not a plain number in
                        // the current culture is ignored rather than reported.
                        newModel.STATION_HIGHT = stationHight;
                    }
                }


                // Dnn, Dee, Dzz, Dne, Dnz and Dez each need their own column. A table holding only
                // Dnn and Dee fills those two, and the other four keep their defaults.
                if (row.Table.Columns.Contains(nameof(newModel.Dnn)))
                {
                    var dnnValue = row[nameof(newModel.Dnn)];
                    if (dnnValue != null && double.TryParse(dnnValue.ToString(), out double dnn))
                    {
                        newModel.Dnn = dnn;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Dee)))
                {
                    var deeValue = row[nameof(newModel.Dee)];
                    if (deeValue != null && double.TryParse(deeValue.ToString(), out double dee))
                    {
                        newModel.Dee = dee;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dzz)))
                {
                    var dzzValue = row[nameof(newModel.Dzz)];
                    if (dzzValue != null && double.TryParse(dzzValue.ToString(), out double dzz))
                    {
                        newModel.Dzz = dzz;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dne)))
                {
                    var dneValue = row[nameof(newModel.Dne)];
                    if (dneValue != null && double.TryParse(dneValue.ToString(), out double dne))
                    {
                        newModel.Dne = dne;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dnz)))
                {
                    var dnzValue = row[nameof(newModel.Dnz)];
                    if (dnzValue != null && double.TryParse(dnzValue.ToString(), out double dnz))
                    {
                        newModel.Dnz = dnz;
                    }
                }
                if (row.Table.Columns.Contains(nameof(newModel.Dez)))
                {
                    var dezValue = row[nameof(newModel.Dez)];
                    if (dezValue != null && double.TryParse(dezValue.ToString(), out double dez))
                    {
                        newModel.Dez = dez;
                    }
                }




                if (row.Table.Columns.Contains(nameof(newModel.ID)))
                {
                    var idValue = row[nameof(newModel.ID)];
                    // The ID is parsed as text, so an ID stored as a decimal like "12.0" fails
                    // long.TryParse and leaves ID at its default.
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        // No range check follows the parse, so a text such as "-5" is stored as ID
                        // -5.
                        newModel.ID = id;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglHar)))
                {
                    var orglHarValue = row[nameof(newModel.orglHar)];
                    if (orglHarValue != null)
                    {
                        // The original angle columns are copied as raw strings with no parsing,
                        // keeping whatever format the table holds; orglSd alongside them is parsed
                        // as a number.
                        newModel.orglHar = row[nameof(newModel.orglHar)].ToString();
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglVar)))
                {
                    var orglVarValue = row[nameof(newModel.orglVar)];
                    if (orglVarValue != null)
                    {
                        // Like orglHar, a DBNull cell becomes an empty string, so a missing angle
                        // reads as "" rather than null.
                        newModel.orglVar = row[nameof(newModel.orglVar)].ToString();
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.orglSd)))
                {
                    var orglSdValue = row[nameof(newModel.orglSd)];
                    if (orglSdValue != null && double.TryParse(orglSdValue.ToString(), out double orglSd))
                    {
                        // Unlike the two angle strings above it, orglSd keeps its default when the
                        // cell is empty or is not a number.
                        newModel.orglSd = orglSd;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.Har)))
                {
                    var harValue = row[nameof(newModel.Har)];
                    if (harValue != null && double.TryParse(harValue.ToString(), out double har))
                    {
                        // Har and Var are numbers even though orglHar and orglVar stay text, so a
                        // text such as "12d30m" would be kept in orglHar but skipped here.
                        newModel.Har = har;
                    }
                }


                if (row.Table.Columns.Contains(nameof(newModel.Var)))
                {
                    var varValue = row[nameof(newModel.Var)];
                    if (varValue != null && double.TryParse(varValue.ToString(), out double varAngle))
                    {
                        newModel.Var = varAngle;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.StationName)))
                {
                    var stationNameValue = row[nameof(newModel.StationName)];
                    if (stationNameValue != null)
                    {
                        // StationName is copied as text with no check that it matches the
                        // StationId read further down; each comes from its own column.
                        newModel.StationName = row[nameof(newModel.StationName)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.SEARCH_TIME)))
                {
                    var searchTimeValue = row[nameof(newModel.SEARCH_TIME)];
                    // DateTime.TryParse uses the current culture on the string form of the cell,
                    // so a DateTime column round-trips through ToString in the same culture; a
                    // blank or DBNull cell leaves SEARCH_TIME at its default.
                    if (searchTimeValue != null && DateTime.TryParse(searchTimeValue.ToString(), out DateTime searchTime))
                    {
                        // DateTime.ToString with the default format drops fractions of a second,
                        // so a cell holding 10:15:30.750 comes back as 10:15:30.
                        newModel.SEARCH_TIME = searchTime;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.OnlyAngleUseful)))
                {
                    var onlyAngleUsefulValue = row[nameof(newModel.OnlyAngleUseful)];
                    if (onlyAngleUsefulValue != null)
                    {
                        if (!bool.TryParse(onlyAngleUsefulValue.ToString(), out bool onlyAngleUseful))
                        {
                            onlyAngleUseful = onlyAngleUsefulValue.ToString() == "1";
                        }
                        // A flag stored as "Y" or "yes" ends false, since neither text parses as
                        // bool nor equals "1".
                        newModel.OnlyAngleUseful = onlyAngleUseful;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsSpareControlPoint)))
                {
                    var isSpareControlPointValue = row[nameof(newModel.IsSpareControlPoint)];
                    if (isSpareControlPointValue != null)
                    {
                        if (!bool.TryParse(isSpareControlPointValue.ToString(), out bool isSpareControlPoint))
                        {
                            isSpareControlPoint = isSpareControlPointValue.ToString() == "1";
                        }
                        // IsSpareControlPoint is read separately from IsControlPoint, so the table
                        // decides both flags on their own, and both can end true.
                        newModel.IsSpareControlPoint = isSpareControlPoint;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.StationId)))
                {
                    var stationIdValue = row[nameof(newModel.StationId)];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                    {
                        // StationId uses long.TryParse, so a decimal text such as "3.0" leaves it
                        // at its default.
                        newModel.StationId = stationId;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.DoubleC)))
                {
                    var doubleCValue = row[nameof(newModel.DoubleC)];
                    if (doubleCValue != null && double.TryParse(doubleCValue.ToString(), out double doubleC))
                    {
                        // DoubleC through MaxSdDiff are plain doubles with no range check, so a
                        // text equal to the current culture's NaN symbol parses and is stored as
                        // NaN.
                        newModel.DoubleC = doubleC;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IndexError)))
                {
                    var indexErrorValue = row[nameof(newModel.IndexError)];
                    if (indexErrorValue != null && double.TryParse(indexErrorValue.ToString(), out double indexError))
                    {
                        newModel.IndexError = indexError;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.TwoFaceSdDiff)))
                {
                    var twoFaceSdDiffValue = row[nameof(newModel.TwoFaceSdDiff)];
                    if (twoFaceSdDiffValue != null && double.TryParse(twoFaceSdDiffValue.ToString(), out double twoFaceSdDiff))
                    {
                        newModel.TwoFaceSdDiff = twoFaceSdDiff;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxHarDiff)))
                {
                    var maxHarDiffValue = row[nameof(newModel.MaxHarDiff)];
                    if (maxHarDiffValue != null && double.TryParse(maxHarDiffValue.ToString(), out double maxHarDiff))
                    {
                        newModel.MaxHarDiff = maxHarDiff;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxVarDiff)))
                {
                    var maxVarDiffValue = row[nameof(newModel.MaxVarDiff)];
                    if (maxVarDiffValue != null && double.TryParse(maxVarDiffValue.ToString(), out double maxVarDiff))
                    {
                        newModel.MaxVarDiff = maxVarDiff;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.MaxSdDiff)))
                {
                    var maxSdDiffValue = row[nameof(newModel.MaxSdDiff)];
                    if (maxSdDiffValue != null && double.TryParse(maxSdDiffValue.ToString(), out double maxSdDiff))
                    {
                        newModel.MaxSdDiff = maxSdDiff;
                    }
                }

                // Only the numeric form of DirMethod is read. If a cell holds an enum member's
                // name as text, int.TryParse fails and the default stays.
                if (row.Table.Columns.Contains(nameof(newModel.DirMethod)))
                {
                    var dirMethodValue = row[nameof(newModel.DirMethod)];
                    // The integer is cast straight to the enum without checking it is defined, so
                    // an unknown number is stored as an undefined DirMethod value rather than
                    // rejected.
                    if (dirMethodValue != null && int.TryParse(dirMethodValue.ToString(), out int dirMethod))
                    {
                        newModel.DirMethod = (TsControlor.BLL.DirMethod)dirMethod;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ResectionRecordId)))
                {
                    var resectionRecordIdValue = row[nameof(newModel.ResectionRecordId)];
                    if (resectionRecordIdValue != null)
                    {
                        // The resection record identifier is kept as text, unlike the numeric IDs
                        // parsed with long.TryParse above and below.
                        newModel.ResectionRecordId = row[nameof(newModel.ResectionRecordId)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BACKSIGNT_NAME)))
                {
                    var backsigntNameValue = row[nameof(newModel.BACKSIGNT_NAME)];
                    if (backsigntNameValue != null)
                    {
                        // BACKSIGNT_NAME, like the other string properties, takes any cell type as
                        // text and never keeps null, since DBNull gives an empty string.
                        newModel.BACKSIGNT_NAME = row[nameof(newModel.BACKSIGNT_NAME)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BACKSIGNT_ANGLE)))
                {
                    var backsigntAngleValue = row[nameof(newModel.BACKSIGNT_ANGLE)];
                    if (backsigntAngleValue != null)
                    {
                        // The back-sight angle stays text like the original angles, so a cell 90.5
                        // becomes the string "90.5" and is not parsed.
                        newModel.BACKSIGNT_ANGLE = row[nameof(newModel.BACKSIGNT_ANGLE)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Instrument_Name)))
                {
                    var instrumentNameValue = row[nameof(newModel.Instrument_Name)];
                    if (instrumentNameValue != null)
                    {
                        newModel.Instrument_Name = row[nameof(newModel.Instrument_Name)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.InstrumentID)))
                {
                    var instrumentIDValue = row[nameof(newModel.InstrumentID)];
                    // InstrumentID and Instrument_Name come from separate columns, and the name is
                    // not used to look up or check the ID.
                    if (instrumentIDValue != null && long.TryParse(instrumentIDValue.ToString(), out long instrumentID))
                    {
                        newModel.InstrumentID = instrumentID;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.BackSightId)))
                {
                    var backSightIdValue = row[nameof(newModel.BackSightId)];
                    if (backSightIdValue != null && long.TryParse(backSightIdValue.ToString(), out long backSightId))
                    {
                        newModel.BackSightId = backSightId;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.REMARK)))
                {
                    var remarkValue = row[nameof(newModel.REMARK)];
                    if (remarkValue != null)
                    {
                        // A DBNull remark becomes an empty string, so a null test on the returned
                        // REMARK finds "" instead of null.
                        newModel.REMARK = row[nameof(newModel.REMARK)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ReflectorName)))
                {
                    var reflectorNameValue = row[nameof(newModel.ReflectorName)];
                    if (reflectorNameValue != null)
                    {
                        newModel.ReflectorName = row[nameof(newModel.ReflectorName)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ReflectorId)))
                {
                    var reflectorIdValue = row[nameof(newModel.ReflectorId)];
                    if (reflectorIdValue != null && long.TryParse(reflectorIdValue.ToString(), out long reflectorId))
                    {
                        // ReflectorId is parsed apart from ReflectorName, so a row with only the
                        // name column leaves ReflectorId at its default.
                        newModel.ReflectorId = reflectorId;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.Mileage)))
                {
                    var mileageValue = row[nameof(newModel.Mileage)];
                    if (mileageValue != null)
                    {
                        // Mileage is kept as text, so a numeric cell such as 12.5 becomes its
                        // ToString form in the current culture.
                        newModel.Mileage = row[nameof(newModel.Mileage)].ToString();
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedLHar)))
                {
                    var expectedLHarValue = row[nameof(newModel.ExpectedLHar)];
                    if (expectedLHarValue != null && double.TryParse(expectedLHarValue.ToString(), out double expectedLHar))
                    {
                        // The five expected values, ExpectedLHar through ExpectedSd, are parsed
                        // one at a time. A missing ExpectedSd column does not stop the other four
                        // from being read.
                        newModel.ExpectedLHar = expectedLHar;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedLVar)))
                {
                    var expectedLVarValue = row[nameof(newModel.ExpectedLVar)];
                    if (expectedLVarValue != null && double.TryParse(expectedLVarValue.ToString(), out double expectedLVar))
                    {
                        newModel.ExpectedLVar = expectedLVar;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedRHar)))
                {
                    var expectedRHarValue = row[nameof(newModel.ExpectedRHar)];
                    if (expectedRHarValue != null && double.TryParse(expectedRHarValue.ToString(), out double expectedRHar))
                    {
                        newModel.ExpectedRHar = expectedRHar;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedRVar)))
                {
                    var expectedRVarValue = row[nameof(newModel.ExpectedRVar)];
                    if (expectedRVarValue != null && double.TryParse(expectedRVarValue.ToString(), out double expectedRVar))
                    {
                        newModel.ExpectedRVar = expectedRVar;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.ExpectedSd)))
                {
                    var expectedSdValue = row[nameof(newModel.ExpectedSd)];
                    if (expectedSdValue != null && double.TryParse(expectedSdValue.ToString(), out double expectedSd))
                    {
                        newModel.ExpectedSd = expectedSd;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsImportant)))
                {
                    var isImportantValue = row[nameof(newModel.IsImportant)];
                    if (isImportantValue != null)
                    {
                        if (!bool.TryParse(isImportantValue.ToString(), out bool isImportant))
                        {
                            isImportant = isImportantValue.ToString() == "1";
                        }
                        newModel.IsImportant = isImportant;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsChoosed)))
                {
                    var isChoosedValue = row[nameof(newModel.IsChoosed)];
                    if (isChoosedValue != null)
                    {
                        if (!bool.TryParse(isChoosedValue.ToString(), out bool isChoosed))
                        {
                            isChoosed = isChoosedValue.ToString() == "1";
                        }
                        // IsChoosed is read from the row like any stored flag; with no such column
                        // it stays at its constructor default.
                        newModel.IsChoosed = isChoosed;
                    }
                }

                if (row.Table.Columns.Contains(nameof(newModel.IsVerControlPoint)))
                {
                    var isVerControlPointValue = row[nameof(newModel.IsVerControlPoint)];
                    if (isVerControlPointValue != null)
                    {
                        if (!bool.TryParse(isVerControlPointValue.ToString(), out bool isVerControlPoint))
                        {
                            isVerControlPoint = isVerControlPointValue.ToString() == "1";
                        }
                        // IsVerControlPoint is read independently of IsControlPoint, so a row can
                        // set either flag without the other.
                        newModel.IsVerControlPoint = isVerControlPoint;
                    }
                }







                // Reaching this point means no read threw, not that any column matched. A row from
                // an unrelated table therefore yields a default-filled point rather than null.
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
            // new I() runs I's own constructor, so any values it sets for members beyond Summy
            // stay in the copy. The source is not checked for null, and with no try here a null
            // model throws NullReferenceException at the first read.
            I copy = new I()
            {

            };
            // Every field here is assigned by plain copy; any field that refers to an object is
            // shared with the source rather than duplicated.
            copy.ID = model.ID;
            copy.CYC = model.CYC;
            copy.CH = model.CH;
            copy.StationCount = model.StationCount;
            // count is a long and pCount an int, each copied into a property of the same type, so
            // no conversion or overflow happens during the copy.
            copy.count = model.count;
            copy.pCount = model.pCount;
            copy.CpCount = model.CpCount;
            copy.SupplePointCount = model.SupplePointCount;
            copy.PublicPointCount = model.PublicPointCount;
            copy.OppObsStationCount = model.OppObsStationCount;
            copy.Time = model.Time;
            copy.TaskId = model.TaskId;
            // IsCpCountNotExpected is copied as is; it is not recomputed from CpCount or any other
            // count.
            copy.IsCpCountNotExpected = model.IsCpCountNotExpected;
            // The result is always a separate object, even when model is already an I, so later
            // changes to the copy leave model unchanged.
            return copy;
        }
        /// <summary>
        /// Same column-by-column rules as ToStudyPoint: columns are matched by property name,
        /// absent or unparsable columns keep defaults, and any exception returns null.
        /// </summary>
        public static Summy ToSummy(this DataRow row)
        {
            // As in ToStudyPoint, the try turns a null row or a Deleted-state row into a null
            // result instead of an exception.
            try
            {
                // Properties without a matching column keep the values given by Summy's
                // parameterless constructor.
                Summy model = new Summy()
                {
                };
                if (row.Table.Columns.Contains(nameof(model.ID)))
                {
                    var idValue = row[nameof(model.ID)];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        // long.TryParse with default styles rejects exponents and decimal points,
                        // so "1e3" or "12.0" leave ID at its default.
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CYC)))
                {
                    var cycValue = row[nameof(model.CYC)];
                    // A cycle number beyond int range or written with a decimal point fails to
                    // parse and leaves CYC at its default.
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out int cyc))
                    {
                        model.CYC = cyc;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CH)))
                {
                    var chValue = row[nameof(model.CH)];
                    if (chValue != null && int.TryParse(chValue.ToString(), out int ch))
                    {
                        model.CH = ch;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.StationCount)))
                {
                    var stationCountValue = row[nameof(model.StationCount)];
                    if (stationCountValue != null && int.TryParse(stationCountValue.ToString(), out int stationCount))
                    {
                        // Counts carry no lower bound, so a text of "-1" is stored as -1.
                        model.StationCount = stationCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.count)))
                {
                    var countValue = row[nameof(model.count)];
                    // count is parsed as a long while the other counts use int, so a value beyond
                    // the int range is kept here but would be dropped for the other count columns.
                    if (countValue != null && long.TryParse(countValue.ToString(), out long count))
                    {
                        model.count = count;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.pCount)))
                {
                    var pCountValue = row[nameof(model.pCount)];
                    if (pCountValue != null && int.TryParse(pCountValue.ToString(), out int pCount))
                    {
                        model.pCount = pCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.CpCount)))
                {
                    var cpCountValue = row[nameof(model.CpCount)];
                    if (cpCountValue != null && int.TryParse(cpCountValue.ToString(), out int cpCount))
                    {
                        model.CpCount = cpCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.SupplePointCount)))
                {
                    var supplePointCountValue = row[nameof(model.SupplePointCount)];
                    if (supplePointCountValue != null && int.TryParse(supplePointCountValue.ToString(), out int supplePointCount))
                    {
                        // SupplePointCount and PublicPointCount are parsed as int, so a text
                        // beyond the int range, such as "3000000000", leaves them at their
                        // default.
                        model.SupplePointCount = supplePointCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.PublicPointCount)))
                {
                    var publicPointCountValue = row[nameof(model.PublicPointCount)];
                    if (publicPointCountValue != null && int.TryParse(publicPointCountValue.ToString(), out int publicPointCount))
                    {
                        model.PublicPointCount = publicPointCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.OppObsStationCount)))
                {
                    var oppObsStationCountValue = row[nameof(model.OppObsStationCount)];
                    if (oppObsStationCountValue != null && int.TryParse(oppObsStationCountValue.ToString(), out int oppObsStationCount))
                    {
                        model.OppObsStationCount = oppObsStationCount;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.Time)))
                {
                    var timeValue = row[nameof(model.Time)];
                    if (timeValue != null && DateTime.TryParse(timeValue.ToString(), out DateTime time))
                    {
                        // Time follows the same text round trip as SEARCH_TIME, so fractions of a
                        // second are lost and an empty cell leaves Time at its default.
                        model.Time = time;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.TaskId)))
                {
                    var taskIdValue = row[nameof(model.TaskId)];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        // TaskId is parsed separately from ID, and no check ties the summary to an
                        // existing task.
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains(nameof(model.IsCpCountNotExpected)))
                {
                    var isCpCountNotExpectedValue = row[nameof(model.IsCpCountNotExpected)];
                    if (isCpCountNotExpectedValue != null)
                    {
                        // Same flag rule as in ToStudyPoint: "True"/"False" text or "1" counts as
                        // true, and anything else, including DBNull, sets false.
                        if (!bool.TryParse(isCpCountNotExpectedValue.ToString(), out bool isCpCountNotExpected))
                        {
                            isCpCountNotExpected = isCpCountNotExpectedValue.ToString() == "1";
                        }
                        model.IsCpCountNotExpected = isCpCountNotExpected;
                    }
                }

                // The result is always a base Summy. ToSummy reads the same thirteen properties
                // that Clone<I> copies, so passing the result to Clone<I> carries all of them into
                // a subclass.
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
            I copy = new I();
            // The ID is copied too, so the clone refers to the same stored task unless the caller
            // resets ID before saving it as a new one.
            copy.ID = model.ID;
            copy.TaskName = model.TaskName;
            copy.CoordAppIterateStepLen = model.CoordAppIterateStepLen;
            copy.MeasureMethod = model.MeasureMethod;
            copy.TaskType = model.TaskType;
            // The section settings are copied by assignment; if they are reference types, the
            // clone and the source share the same section objects, and a change through one shows
            // in the other.
            copy.VariationSetSection = model.VariationSetSection;
            copy.CoordinateSetSection = model.CoordinateSetSection;
            copy.AutoUpLoadToPlatform = model.AutoUpLoadToPlatform;
            // BaseDir is copied as the same string, so the clone refers to the same directory as
            // the source, and the same holds for ReportDir below.
            copy.BaseDir = model.BaseDir;
            copy.DateTaskName = model.DateTaskName;
            copy.DefaultTeam = model.DefaultTeam;
            // DefaultTeam, TeamId and ReportTeam are copied separately, with no lookup tying them
            // to each other. The clone is only as consistent as the source.
            copy.TeamId = model.TeamId;
            copy.ReportTeam = model.ReportTeam;
            copy.AllowQuasiSteadySdDiff = model.AllowQuasiSteadySdDiff;
            copy.IsUseCoordinateBase = model.IsUseCoordinateBase;
            copy.IsOnlyAdjustHor = model.IsOnlyAdjustHor;
            copy.IsUseInterationSolveMatrix = model.IsUseInterationSolveMatrix;
            copy.IsUseUniqueHdObs = model.IsUseUniqueHdObs;
            // StationId and StationName travel together but are not cross-checked; whatever pair
            // the source holds is repeated.
            copy.StationId = model.StationId;
            copy.StationName = model.StationName;
            copy.REMARK = model.REMARK;
            copy.AutoRun = model.AutoRun;
            copy.AutoDeleteUseLessCyc = model.AutoDeleteUseLessCyc;
            copy.SettingName = model.SettingName;
            copy.DelCpCountNoEnoughtCyc = model.DelCpCountNoEnoughtCyc;
            // CpCountLimit is copied alongside DelCpCountNoEnoughtCyc just above it, so the clone
            // keeps both the limit and the flag that goes with it.
            copy.CpCountLimit = model.CpCountLimit;
            copy.SuppleDataCycSearchRange = model.SuppleDataCycSearchRange;
            copy.IsAutoSuppleData = model.IsAutoSuppleData;
            copy.IsOnlyCalEnoughStCyc = model.IsOnlyCalEnoughStCyc;
            copy.IsAutoUpdateSp = model.IsAutoUpdateSp;
            copy.IsAutoUpdateCp = model.IsAutoUpdateCp;
            copy.IsAutoSetBaseCyc = model.IsAutoSetBaseCyc;
            copy.IsPauseIfReflectlessOrTape = model.IsPauseIfReflectlessOrTape;
            copy.UseRemoteControl = model.UseRemoteControl;
            copy.IsDVdToAvgdVdLimitUseFixValue = model.IsDVdToAvgdVdLimitUseFixValue;
            copy.IsUseUpLoadFilter = model.IsUseUpLoadFilter;
            copy.FilterLeval = model.FilterLeval;
            copy.UniteMsStCount = model.UniteMsStCount;
            copy.CancelUpdLoadCondition = model.CancelUpdLoadCondition;
            copy.MaxOverRatePercent = model.MaxOverRatePercent;
            copy.CalculationMethod = model.CalculationMethod;
            // The adjustor name is copied as is; the clone uses the same adjustment choice as the
            // source until it is changed.
            copy.AdjustorName = model.AdjustorName;
            copy.UniteCalTaskOneCycInterval = model.UniteCalTaskOneCycInterval;
            copy.TaskPriority = model.TaskPriority;
            copy.MaxCyc = model.MaxCyc;
            // MaxDate and MaxCyc above it are copied as values, so the clone inherits the same
            // bounds until they are reset.
            copy.MaxDate = model.MaxDate;
            copy.StCount = model.StCount;
            copy.PointCount = model.PointCount;
            copy.ReportDir = model.ReportDir;
            copy.IsAutoSendExcelEmail = model.IsAutoSendExcelEmail;
            copy.IsUseAlarm = model.IsUseAlarm;
            copy.IsUseTaskObserve = model.IsUseTaskObserve;
            copy.IsAutoReport = model.IsAutoReport;
            copy.AssessStblePointMethod = model.AssessStblePointMethod;
            copy.IsContinue = model.IsContinue;
            copy.ChCount = model.ChCount;
            copy.IsMeasureOneCyc = model.IsMeasureOneCyc;
            copy.IsUseIndenpendProgressRunTask = model.IsUseIndenpendProgressRunTask;
            copy.PrioriAccuracyCulMethod = model.PrioriAccuracyCulMethod;
            copy.AcceptDisToSp=model.AcceptDisToSp;
            // AcceptDisToSp and its IsAcceptDisToSpFix flag are copied as a pair, so the distance
            // keeps the same meaning in the clone.
            copy.IsAcceptDisToSpFix = model.IsAcceptDisToSpFix;
            copy.IsUseSpareCpWhileCpNoEnough = model.IsUseSpareCpWhileCpNoEnough;
            copy.IsUseAppendConstrain = model.IsUseAppendConstrain;
            copy.IsAdjObsdataAppCorrValue = model.IsAdjObsdataAppCorrValue;
            copy.IsUseCentralCorrection = model.IsUseCentralCorrection;
            copy.IsUseOrglDReplacement = model.IsUseOrglDReplacement;
            copy.IsAlwaysUseOrglDReplacement = model.IsAlwaysUseOrglDReplacement;
            copy.SelectQsPointMode = model.SelectQsPointMode;
            // DVdToAvgdVdLimit is copied here, apart from IsDVdToAvgdVdLimitUseFixValue higher up.
            // Both are present in the list, so the limit and its mode stay matched.
            copy.DVdToAvgdVdLimit = model.DVdToAvgdVdLimit;
            copy.UseCurvatureReftCorrection = model.UseCurvatureReftCorrection;
            copy.IsUseExtraBsToCulAppSt = model.IsUseExtraBsToCulAppSt;
            copy.IsUseFullCmbToCulAppSt = model.IsUseFullCmbToCulAppSt;
            copy.QsAdjdNEThreshold = model.QsAdjdNEThreshold;
            copy.UseZeroAngle = model.UseZeroAngle;
            copy.ReCalStudyPoint = model.ReCalStudyPoint;
            copy.UseIteration = model.UseIteration;
            // The iteration limit is copied with UseIteration just above, so a clone iterates, or
            // does not, the same way as the source.
            copy.MaxIterationTimes = model.MaxIterationTimes;
            copy.DVPV = model.DVPV;
            copy.CalAdjustAcc = model.CalAdjustAcc;
            copy.NezCombAdj = model.NezCombAdj;
            copy.SetWeightMethod = model.SetWeightMethod;
            // InferTraverFirst is the last setting copied. Any TMOSTask property not named in this
            // list keeps its default in the clone.
            copy.InferTraverFirst = model.InferTraverFirst;
            // The returned object is a new instance of I, never the source model itself, so
            // reassigning its properties does not affect the original task.
            return copy;
        }
        #endregion
    }
}
