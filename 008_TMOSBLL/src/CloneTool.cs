using QuariLor.TraverseNet.Adjust;
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;
namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        public static I Clone<I>(this AccVarAppendConst model) where I : AccVarAppendConst, new()
        {
            // new I() runs I's parameterless constructor first, so any property not assigned below
            // keeps the value that constructor gives, not the source's value.
            I _item = new I();
            _item.ID = model.ID;
            _item.TaskId = model.TaskId;
            _item.FromCyc = model.FromCyc;
            _item.POINT_NAME = model.POINT_NAME;
            _item.PointId = model.PointId;
            _item.AccdNAppend = model.AccdNAppend;
            _item.AccdEAppend = model.AccdEAppend;
            _item.AccdZAppend = model.AccdZAppend;
            return _item;
        }

        /// <summary>
        /// Each column is looked up by name and is optional: the Contains check lets rows from
        /// narrower queries map without error, leaving unmatched properties at their defaults. A
        /// database NULL arrives as DBNull.Value, whose text is empty, so TryParse fails and a
        /// numeric property is left untouched; for example, a NULL AccdNAppend keeps whatever the
        /// constructor set. Calling this on a null row throws inside the try and returns null.
        /// </summary>
        public static AccVarAppendConst ToAccVarAppendConst(this DataRow row)
        {
            try
            {
                AccVarAppendConst model = new AccVarAppendConst();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    // Values are turned into text and re-parsed rather than cast, so any column
                    // type whose text parses works: an int 42, a long 42 or the string "42" all
                    // give 42. A decimal stored as 42.0 renders as "42.0" and fails long.TryParse,
                    // leaving ID at its default.
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object fromCycValue = row["FromCyc"];
                    // int.TryParse rejects values outside the int range, such as 3000000000, and
                    // those leave FromCyc unchanged rather than wrapping around.
                    if (fromCycValue != null && int.TryParse(fromCycValue.ToString(), out int fromCyc))
                    {
                        model.FromCyc = fromCyc;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object pointNameValue = row["POINT_NAME"];
                    // A NULL name comes back as DBNull.Value, not null, so this test passes and
                    // POINT_NAME becomes the empty string rather than staying at its default.
                    if (pointNameValue != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out long pointId))
                    {
                        model.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("AccdNAppend"))
                {
                    object accdNAppendValue = row["AccdNAppend"];
                    // No format provider is given, so the text is read with the current culture's
                    // decimal and group separators.
                    if (accdNAppendValue != null && double.TryParse(accdNAppendValue.ToString(), out double accdNAppend))
                    {
                        model.AccdNAppend = accdNAppend;
                    }
                }
                if (row.Table.Columns.Contains("AccdEAppend"))
                {
                    object accdEAppendValue = row["AccdEAppend"];
                    if (accdEAppendValue != null && double.TryParse(accdEAppendValue.ToString(), out double accdEAppend))
                    {
                        model.AccdEAppend = accdEAppend;
                    }
                }
                if (row.Table.Columns.Contains("AccdZAppend"))
                {
                    object accdZAppendValue = row["AccdZAppend"];
                    if (accdZAppendValue != null && double.TryParse(accdZAppendValue.ToString(), out double accdZAppend))
                    {
                        model.AccdZAppend = accdZAppend;
                    }
                }
                // Reaching here means every present column was tried; a property whose column was
                // missing or unparsable cannot be told apart from one that held the default value.
                return model;
            }
            catch
            {
                // Any exception, including the NullReferenceException from a null row, is
                // swallowed and reported as null, so callers must test the result before use; a
                // partially filled model is never returned.
                return null;
            }
        }
        /// <summary>
        /// Copies four properties into a new I. AdjustorName and UserData are strings, as the row
        /// reader shows, so the copy holds nothing mutable in common with the source through these
        /// four.
        /// </summary>
        public static I Clone<I>(this AdjustorArgs model) where I : AdjustorArgs, new()
        {
            I _item = new I();
            _item.ID = model.ID;
            _item.TaskId = model.TaskId;
            _item.AdjustorName = model.AdjustorName;
            _item.UserData = model.UserData;
            return _item;
        }

        /// <summary>
        /// Uses the same optional-column pattern as ToAccVarAppendConst, with only two numeric
        /// fields; both text fields take the cell's string form, so a NULL UserData becomes an
        /// empty string.
        /// </summary>
        public static AdjustorArgs ToAdjustorArgs(this DataRow row)
        {
            try
            {
                AdjustorArgs model = new AdjustorArgs();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("AdjustorName"))
                {
                    object adjustorNameValue = row["AdjustorName"];
                    if (adjustorNameValue != null)
                    {
                        // AdjustorName takes the cell's ToString output, so a non-text column is
                        // stored as its printed form rather than rejected.
                        model.AdjustorName = row["AdjustorName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object userDataValue = row["UserData"];
                    if (userDataValue != null)
                    {
                        model.UserData = row["UserData"].ToString();
                    }
                }
                return model;
            }
            catch
            {
                // Returns null on any failure, matching the other readers.
                return null;
            }
        }
        /// <summary>
        /// Copies nine properties one by one; a property added to the model is not copied until a
        /// line is added here, and it is not read from a row until a matching column block is added
        /// to ToApiSmsPowerCtrlParmeter.
        /// </summary>
        public static I Clone<I>(this ApiSmsPowerCtrlParmeter model) where I : ApiSmsPowerCtrlParmeter, new()
        {
            I _item = new I();
            _item.ID = model.ID;
            _item.InstrumentName = model.InstrumentName;
            _item.CMD_PowerOn = model.CMD_PowerOn;
            _item.CMD_PowerOff = model.CMD_PowerOff;
            _item.Uid = model.Uid;
            _item.PassWord = model.PassWord;
            _item.Parmeters = model.Parmeters;
            _item.Tel = model.Tel;
            _item.SmsPlatformName = model.SmsPlatformName;
            return _item;
        }

        /// <summary>
        /// Only ID is parsed as a number; the other eight fields are taken as text, so a numeric
        /// Tel column yields whatever its ToString produces.
        /// </summary>
        public static ApiSmsPowerCtrlParmeter ToApiSmsPowerCtrlParmeter(this DataRow row)
        {
            try
            {
                ApiSmsPowerCtrlParmeter model = new ApiSmsPowerCtrlParmeter();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentName"))
                {
                    object instrumentNameValue = row["InstrumentName"];
                    if (instrumentNameValue != null)
                    {
                        model.InstrumentName = row["InstrumentName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CMD_PowerOn"))
                {
                    object cmdPowerOnValue = row["CMD_PowerOn"];
                    // Every text field here follows the same rule: an absent column leaves the
                    // property at its constructor value, while a NULL column sets it to the empty
                    // string.
                    if (cmdPowerOnValue != null)
                    {
                        model.CMD_PowerOn = row["CMD_PowerOn"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CMD_PowerOff"))
                {
                    object cmdPowerOffValue = row["CMD_PowerOff"];
                    if (cmdPowerOffValue != null)
                    {
                        model.CMD_PowerOff = row["CMD_PowerOff"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Uid"))
                {
                    object uidValue = row["Uid"];
                    if (uidValue != null)
                    {
                        model.Uid = row["Uid"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object passWordValue = row["PassWord"];
                    if (passWordValue != null)
                    {
                        model.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Parmeters"))
                {
                    object parmetersValue = row["Parmeters"];
                    if (parmetersValue != null)
                    {
                        model.Parmeters = row["Parmeters"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Tel"))
                {
                    object telValue = row["Tel"];
                    if (telValue != null)
                    {
                        model.Tel = row["Tel"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SmsPlatformName"))
                {
                    object smsPlatformNameValue = row["SmsPlatformName"];
                    if (smsPlatformNameValue != null)
                    {
                        model.SmsPlatformName = row["SmsPlatformName"].ToString();
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies 27 properties: TaskId, ID, the two point ids, AppendConstrainType, Point1 and
        /// Point2, FromCyc, the N/E/Z values and six d-terms for each point, and IsKnowEdge. Point1
        /// and Point2 are assigned, not deep-copied, so if they are reference types the clone and
        /// the source share them.
        /// </summary>
        public static I Clone<I>(this TMOSAppendConstrain model) where I : TMOSAppendConstrain, new()
        {
            I _item = new I();
            _item.TaskId = model.TaskId;
            _item.ID = model.ID;
            _item.P1Id = model.P1Id;
            _item.P2Id = model.P2Id;
            _item.AppendConstrainType=model.AppendConstrainType;
            _item.Point1 = model.Point1;
            _item.Point2 = model.Point2;
            _item.FromCyc = model.FromCyc;
            _item.P1N = model.P1N;
            _item.P1E = model.P1E;
            _item.P1Z = model.P1Z;
            _item.P2N = model.P2N;
            _item.P2E = model.P2E;
            _item.P2Z = model.P2Z;
            _item.P1dNN = model.P1dNN;
            _item.P1dEE = model.P1dEE;
            _item.P1dZZ = model.P1dZZ;
            _item.P1dNE = model.P1dNE;
            _item.P1dNZ = model.P1dNZ;
            _item.P1dEZ = model.P1dEZ;
            _item.P2dNN = model.P2dNN;
            _item.P2dEE = model.P2dEE;
            _item.P2dZZ = model.P2dZZ;
            _item.P2dNE = model.P2dNE;
            _item.P2dNZ = model.P2dNZ;
            _item.P2dEZ = model.P2dEZ;
            _item.IsKnowEdge = model.IsKnowEdge;
            return _item;
        }

        /// <summary>
        /// Reads 25 of the properties that Clone copies; Point1 and Point2 have no column block, so
        /// they keep the constructor's values after this call.
        /// </summary>
        public static TMOSAppendConstrain ToTMOSAppendConstrain(this DataRow row)
        {
            try
            {
                // Starting from a fresh model means fields absent from the row take the
                // constructor's defaults, never values left over from another row.
                TMOSAppendConstrain model = new TMOSAppendConstrain();
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("P1Id"))
                {
                    object p1IdValue = row["P1Id"];
                    if (p1IdValue != null && long.TryParse(p1IdValue.ToString(), out long p1Id))
                    {
                        model.P1Id = p1Id;
                    }
                }
                if (row.Table.Columns.Contains("P2Id"))
                {
                    object p2IdValue = row["P2Id"];
                    if (p2IdValue != null && long.TryParse(p2IdValue.ToString(), out long p2Id))
                    {
                        model.P2Id = p2Id;
                    }
                }
                if (row.Table.Columns.Contains("AppendConstrainType"))
                {
                    object appendConstrainTypeValue = row["AppendConstrainType"];
                    // The column is parsed as an int and cast to the enum. C# does not check the
                    // cast, so a stored number with no named member, such as 99, still becomes
                    // (AppendConstrainType)99 rather than failing.
                    if (appendConstrainTypeValue != null && int.TryParse(appendConstrainTypeValue.ToString(), out int appendConstrainType))
                    {
                        model.AppendConstrainType = (AppendConstrainType)appendConstrainType;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object fromCycValue = row["FromCyc"];
                    if (fromCycValue != null && int.TryParse(fromCycValue.ToString(), out int fromCyc))
                    {
                        model.FromCyc = fromCyc;
                    }
                }
                if (row.Table.Columns.Contains("P1N"))
                {
                    object p1nValue = row["P1N"];
                    if (p1nValue != null && double.TryParse(p1nValue.ToString(), out double p1n))
                    {
                        model.P1N = p1n;
                    }
                }
                if (row.Table.Columns.Contains("P1E"))
                {
                    object p1eValue = row["P1E"];
                    if (p1eValue != null && double.TryParse(p1eValue.ToString(), out double p1e))
                    {
                        model.P1E = p1e;
                    }
                }
                if (row.Table.Columns.Contains("P1Z"))
                {
                    object p1zValue = row["P1Z"];
                    if (p1zValue != null && double.TryParse(p1zValue.ToString(), out double p1z))
                    {
                        model.P1Z = p1z;
                    }
                }
                if (row.Table.Columns.Contains("P2N"))
                {
                    object p2nValue = row["P2N"];
                    if (p2nValue != null && double.TryParse(p2nValue.ToString(), out double p2n))
                    {
                        model.P2N = p2n;
                    }
                }
                if (row.Table.Columns.Contains("P2E"))
                {
                    object p2eValue = row["P2E"];
                    if (p2eValue != null && double.TryParse(p2eValue.ToString(), out double p2e))
                    {
                        model.P2E = p2e;
                    }
                }
                if (row.Table.Columns.Contains("P2Z"))
                {
                    object p2zValue = row["P2Z"];
                    if (p2zValue != null && double.TryParse(p2zValue.ToString(), out double p2z))
                    {
                        model.P2Z = p2z;
                    }
                }
                if (row.Table.Columns.Contains("P1dNN"))
                {
                    object p1dNNValue = row["P1dNN"];
                    // The twelve dXY columns follow the coordinate pattern. Each must parse as a
                    // double, otherwise that property keeps its prior value independently of the
                    // others, so one bad cell does not discard the rest of the row.
                    if (p1dNNValue != null && double.TryParse(p1dNNValue.ToString(), out double p1dNN))
                    {
                        model.P1dNN = p1dNN;
                    }
                }
                if (row.Table.Columns.Contains("P1dEE"))
                {
                    object p1dEEValue = row["P1dEE"];
                    if (p1dEEValue != null && double.TryParse(p1dEEValue.ToString(), out double p1dEE))
                    {
                        model.P1dEE = p1dEE;
                    }
                }
                if (row.Table.Columns.Contains("P1dZZ"))
                {
                    object p1dZZValue = row["P1dZZ"];
                    if (p1dZZValue != null && double.TryParse(p1dZZValue.ToString(), out double p1dZZ))
                    {
                        model.P1dZZ = p1dZZ;
                    }
                }
                if (row.Table.Columns.Contains("P1dNE"))
                {
                    object p1dNEValue = row["P1dNE"];
                    if (p1dNEValue != null && double.TryParse(p1dNEValue.ToString(), out double p1dNE))
                    {
                        model.P1dNE = p1dNE;
                    }
                }
                if (row.Table.Columns.Contains("P1dNZ"))
                {
                    object p1dNZValue = row["P1dNZ"];
                    if (p1dNZValue != null && double.TryParse(p1dNZValue.ToString(), out double p1dNZ))
                    {
                        model.P1dNZ = p1dNZ;
                    }
                }
                if (row.Table.Columns.Contains("P1dEZ"))
                {
                    object p1dEZValue = row["P1dEZ"];
                    if (p1dEZValue != null && double.TryParse(p1dEZValue.ToString(), out double p1dEZ))
                    {
                        model.P1dEZ = p1dEZ;
                    }
                }
                if (row.Table.Columns.Contains("P2dNN"))
                {
                    object p2dNNValue = row["P2dNN"];
                    if (p2dNNValue != null && double.TryParse(p2dNNValue.ToString(), out double p2dNN))
                    {
                        model.P2dNN = p2dNN;
                    }
                }
                if (row.Table.Columns.Contains("P2dEE"))
                {
                    object p2dEEValue = row["P2dEE"];
                    if (p2dEEValue != null && double.TryParse(p2dEEValue.ToString(), out double p2dEE))
                    {
                        model.P2dEE = p2dEE;
                    }
                }
                if (row.Table.Columns.Contains("P2dZZ"))
                {
                    object p2dZZValue = row["P2dZZ"];
                    if (p2dZZValue != null && double.TryParse(p2dZZValue.ToString(), out double p2dZZ))
                    {
                        model.P2dZZ = p2dZZ;
                    }
                }
                if (row.Table.Columns.Contains("P2dNE"))
                {
                    object p2dNEValue = row["P2dNE"];
                    if (p2dNEValue != null && double.TryParse(p2dNEValue.ToString(), out double p2dNE))
                    {
                        model.P2dNE = p2dNE;
                    }
                }
                if (row.Table.Columns.Contains("P2dNZ"))
                {
                    object p2dNZValue = row["P2dNZ"];
                    if (p2dNZValue != null && double.TryParse(p2dNZValue.ToString(), out double p2dNZ))
                    {
                        model.P2dNZ = p2dNZ;
                    }
                }
                if (row.Table.Columns.Contains("P2dEZ"))
                {
                    object p2dEZValue = row["P2dEZ"];
                    if (p2dEZValue != null && double.TryParse(p2dEZValue.ToString(), out double p2dEZ))
                    {
                        model.P2dEZ = p2dEZ;
                    }
                }
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    object isKnowEdgeValue = row["IsKnowEdge"];
                    if (isKnowEdgeValue != null)
                    {
                        // Unlike the numeric blocks, this one always assigns once the column
                        // exists. bool.TryParse accepts "True" or "False" in any case, which is
                        // how a bool column prints. Otherwise only the text "1" counts as true, so
                        // an integer 1 gives true, while 0, 2, "yes" and a NULL (empty text) all
                        // give false.
                        if (!bool.TryParse(isKnowEdgeValue.ToString(), out bool isKnowEdge))
                        {
                            isKnowEdge = isKnowEdgeValue.ToString() == "1";
                        }
                        model.IsKnowEdge = isKnowEdge;
                    }
                }
                return model;
            }
            catch
            {
                // A thrown exception becomes null here too, so none of the 25 reads reaches the
                // caller half-done.
                return null;
            }
        }
        /// <summary>
        /// Copies the same six properties that ToCalcalationIgnoreDataSetting reads, so a model
        /// read from a row and its clone agree on all of them.
        /// </summary>
        public static I Clone<I>(this CalcalationIgnoreDataSetting model) where I : CalcalationIgnoreDataSetting, new()
        {
            I _item = new I();
            _item.ID = model.ID;
            _item.TaskId = model.TaskId;
            _item.PointName = model.PointName;
            _item.StationName = model.StationName;
            _item.StationId = model.StationId;
            _item.PointId = model.PointId;
            return _item;
        }

        /// <summary>
        /// Names and ids are read independently. A row can fill PointName while PointId stays at
        /// its default, for example when the id cell is NULL and its empty text fails to parse.
        /// </summary>
        public static CalcalationIgnoreDataSetting ToCalcalationIgnoreDataSetting(this DataRow row)
        {
            try
            {
                CalcalationIgnoreDataSetting model = new CalcalationIgnoreDataSetting();
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("PointName"))
                {
                    object pointNameValue = row["PointName"];
                    if (pointNameValue != null)
                    {
                        model.PointName = row["PointName"].ToString();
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
                if (row.Table.Columns.Contains("StationId"))
                {
                    object stationIdValue = row["StationId"];
                    // StationId parses as long; an id too large for long, or written with a
                    // fractional part, fails and leaves StationId unchanged.
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                    {
                        model.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out long pointId))
                    {
                        model.PointId = pointId;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies fourteen properties, the same set ToTMOSCenteringCorr reads, including the two
        /// correction flags and the three Append values.
        /// </summary>
        public static I Clone<I>(this TMOSCenteringCorr model) where I : TMOSCenteringCorr, new()
        {
            I _item = new I();
            _item.TaskId = model.TaskId;
            _item.ID = model.ID;
            _item.PointId = model.PointId;
            _item.ToPointId = model.ToPointId;
            _item.FromCyc = model.FromCyc;
            _item.StationId = model.StationId;
            _item.ToTarget = model.ToTarget;
            _item.IsHorCorr = model.IsHorCorr;
            _item.IsVerCorr = model.IsVerCorr;
            _item.StationName = model.StationName;
            _item.POINT_NAME = model.POINT_NAME;
            _item.HdAppend = model.HdAppend;
            _item.HarAppend = model.HarAppend;
            _item.VDAppend = model.VDAppend;
            return _item;
        }

        /// <summary>
        /// Combines the reading styles used in this class: long ids, an int cycle, text for names
        /// and the target, two bool flags with the "1" fallback, and three doubles.
        /// </summary>
        public static TMOSCenteringCorr ToTMOSCenteringCorr(this DataRow row)
        {
            try
            {
                TMOSCenteringCorr model = new TMOSCenteringCorr();
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                    {
                        model.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                    {
                        model.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointIdValue = row["PointId"];
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out long pointId))
                    {
                        model.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("ToPointId"))
                {
                    object toPointIdValue = row["ToPointId"];
                    if (toPointIdValue != null && long.TryParse(toPointIdValue.ToString(), out long toPointId))
                    {
                        model.ToPointId = toPointId;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object fromCycValue = row["FromCyc"];
                    if (fromCycValue != null && int.TryParse(fromCycValue.ToString(), out int fromCyc))
                    {
                        model.FromCyc = fromCyc;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                    {
                        model.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("ToTarget"))
                {
                    object toTargetValue = row["ToTarget"];
                    // ToTarget is taken as text on its own; nothing here relates it to ToPointId
                    // or checks that the two agree.
                    if (toTargetValue != null)
                    {
                        model.ToTarget = row["ToTarget"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsHorCorr"))
                {
                    object isHorCorrValue = row["IsHorCorr"];
                    if (isHorCorrValue != null)
                    {
                        // Parses the same way as IsKnowEdge: "true" or "false" in any case, or the
                        // text "1" for true. Anything else, NULL included, gives false and
                        // overwrites the constructor value.
                        if (!bool.TryParse(isHorCorrValue.ToString(), out bool isHorCorr))
                        {
                            isHorCorr = isHorCorrValue.ToString() == "1";
                        }
                        model.IsHorCorr = isHorCorr;
                    }
                }
                if (row.Table.Columns.Contains("IsVerCorr"))
                {
                    object isVerCorrValue = row["IsVerCorr"];
                    if (isVerCorrValue != null)
                    {
                        // IsVerCorr is parsed separately from IsHorCorr, so a row can turn on
                        // either flag, both, or neither.
                        if (!bool.TryParse(isVerCorrValue.ToString(), out bool isVerCorr))
                        {
                            isVerCorr = isVerCorrValue.ToString() == "1";
                        }
                        model.IsVerCorr = isVerCorr;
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
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("HdAppend"))
                {
                    object hdAppendValue = row["HdAppend"];
                    if (hdAppendValue != null && double.TryParse(hdAppendValue.ToString(), out double hdAppend))
                    {
                        model.HdAppend = hdAppend;
                    }
                }
                if (row.Table.Columns.Contains("HarAppend"))
                {
                    object harAppendValue = row["HarAppend"];
                    // HarAppend, like the other doubles, stays at its prior value if the cell is
                    // NULL or its text does not parse in the current culture.
                    if (harAppendValue != null && double.TryParse(harAppendValue.ToString(), out double harAppend))
                    {
                        model.HarAppend = harAppend;
                    }
                }
                if (row.Table.Columns.Contains("VDAppend"))
                {
                    object vdAppendValue = row["VDAppend"];
                    if (vdAppendValue != null && double.TryParse(vdAppendValue.ToString(), out double vdAppend))
                    {
                        model.VDAppend = vdAppend;
                    }
                }
                // At this point each of the fourteen properties has either been read from the row
                // or left at its constructor value.
                return model;
            }
            catch
            {
                // As in the other readers, a thrown exception becomes null rather than propagating
                // to the caller.
                return null;
            }
        }
    }
}
