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
        /// Builds the record column by column. A column that is absent, or whose text does not
        /// parse, leaves that property at its constructor default instead of failing the whole row.
        /// </summary>
        public static AccVarAppendConst ToAccVarAppendConst(this DataRow row)
        {
            // Any exception, including a null row or reading a deleted row, makes the method
            // return null rather than a partly filled record, so callers must check for null.
            try
            {
                AccVarAppendConst model = new AccVarAppendConst();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    // A database null is a DBNull value, not a C# null, so it passes this check
                    // but then fails the parse. ID therefore stays at its default when the cell is
                    // empty.
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.TaskId = val;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object obj = row["FromCyc"];
                    // int.TryParse rejects values outside the Int32 range and text such as "3.0",
                    // so FromCyc keeps its default in those cases rather than being truncated.
                    if (obj != null && int.TryParse(obj.ToString(), out int val))
                    {
                        model.FromCyc = val;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object obj = row["POINT_NAME"];
                    // DBNull also passes this check, so a database null still overwrites
                    // POINT_NAME with the text of DBNull instead of leaving it unset.
                    if (obj != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object obj = row["PointId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.PointId = val;
                    }
                }
                if (row.Table.Columns.Contains("AccdNAppend"))
                {
                    object obj = row["AccdNAppend"];
                    // double.TryParse uses the current culture here. A value stored with a
                    // different decimal separator may be read as a different number or rejected.
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.AccdNAppend = val;
                    }
                }
                if (row.Table.Columns.Contains("AccdEAppend"))
                {
                    object obj = row["AccdEAppend"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.AccdEAppend = val;
                    }
                }
                if (row.Table.Columns.Contains("AccdZAppend"))
                {
                    object obj = row["AccdZAppend"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.AccdZAppend = val;
                    }
                }
                // Only returned once every present column has been read. An exception at any later
                // column discards the values already set on this record.
                return model;
            }
            catch
            {
                return null;
            }
        }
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
        /// Same per-column rules as the other row readers. Absent or unparsable columns keep their
        /// defaults, and any exception returns null.
        /// </summary>
        public static AdjustorArgs ToAdjustorArgs(this DataRow row)
        {
            try
            {
                AdjustorArgs model = new AdjustorArgs();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.TaskId = val;
                    }
                }
                if (row.Table.Columns.Contains("AdjustorName"))
                {
                    object obj = row["AdjustorName"];
                    if (obj != null)
                    {
                        model.AdjustorName = row["AdjustorName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object obj = row["UserData"];
                    // UserData is taken as raw text with no parsing, so whatever format it holds
                    // is passed through unchanged.
                    if (obj != null)
                    {
                        model.UserData = row["UserData"].ToString();
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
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
        /// Every column except ID is read as text, so only ID can be skipped for failing to parse.
        /// A present string column is always assigned, even when its cell holds a database null.
        /// </summary>
        public static ApiSmsPowerCtrlParmeter ToApiSmsPowerCtrlParmeter(this DataRow row)
        {
            try
            {
                ApiSmsPowerCtrlParmeter model = new ApiSmsPowerCtrlParmeter();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("InstrumentName"))
                {
                    object obj = row["InstrumentName"];
                    if (obj != null)
                    {
                        model.InstrumentName = row["InstrumentName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CMD_PowerOn"))
                {
                    object obj = row["CMD_PowerOn"];
                    if (obj != null)
                    {
                        model.CMD_PowerOn = row["CMD_PowerOn"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CMD_PowerOff"))
                {
                    object obj = row["CMD_PowerOff"];
                    if (obj != null)
                    {
                        model.CMD_PowerOff = row["CMD_PowerOff"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Uid"))
                {
                    object obj = row["Uid"];
                    if (obj != null)
                    {
                        model.Uid = row["Uid"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object obj = row["PassWord"];
                    if (obj != null)
                    {
                        model.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Parmeters"))
                {
                    object obj = row["Parmeters"];
                    if (obj != null)
                    {
                        model.Parmeters = row["Parmeters"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Tel"))
                {
                    object obj = row["Tel"];
                    if (obj != null)
                    {
                        model.Tel = row["Tel"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SmsPlatformName"))
                {
                    object obj = row["SmsPlatformName"];
                    if (obj != null)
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
        /// Copies all TMOSAppendConstrain properties, both point coordinate sets and both sets of
        /// six covariance-style terms, into a new I. The copy is shallow.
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
        /// Reads a constraint row. Each of the many numeric columns is independent, so one bad
        /// value leaves only that property at its default while the others still load.
        /// </summary>
        public static TMOSAppendConstrain ToTMOSAppendConstrain(this DataRow row)
        {
            try
            {
                TMOSAppendConstrain model = new TMOSAppendConstrain();
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.TaskId = val;
                    }
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("P1Id"))
                {
                    object obj = row["P1Id"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.P1Id = val;
                    }
                }
                if (row.Table.Columns.Contains("P2Id"))
                {
                    object obj = row["P2Id"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.P2Id = val;
                    }
                }
                if (row.Table.Columns.Contains("AppendConstrainType"))
                {
                    object obj = row["AppendConstrainType"];
                    // Only integer text is accepted. The parsed number is then cast to the enum
                    // without any range check, so a number with no named member still becomes the
                    // constraint type.
                    if (obj != null && int.TryParse(obj.ToString(), out int val))
                    {
                        model.AppendConstrainType = (AppendConstrainType)val;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object obj = row["FromCyc"];
                    if (obj != null && int.TryParse(obj.ToString(), out int val))
                    {
                        model.FromCyc = val;
                    }
                }
                if (row.Table.Columns.Contains("P1N"))
                {
                    object obj = row["P1N"];
                    // The coordinate and d-term columns all go through the same culture-dependent
                    // double parse. A cell that fails it keeps 0 or whatever the constructor sets,
                    // so it cannot be told apart from a stored zero.
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1N = val;
                    }
                }
                if (row.Table.Columns.Contains("P1E"))
                {
                    object obj = row["P1E"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1E = val;
                    }
                }
                if (row.Table.Columns.Contains("P1Z"))
                {
                    object obj = row["P1Z"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1Z = val;
                    }
                }
                if (row.Table.Columns.Contains("P2N"))
                {
                    object obj = row["P2N"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2N = val;
                    }
                }
                if (row.Table.Columns.Contains("P2E"))
                {
                    object obj = row["P2E"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2E = val;
                    }
                }
                if (row.Table.Columns.Contains("P2Z"))
                {
                    object obj = row["P2Z"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2Z = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dNN"))
                {
                    object obj = row["P1dNN"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dNN = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dEE"))
                {
                    object obj = row["P1dEE"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dEE = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dZZ"))
                {
                    object obj = row["P1dZZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dZZ = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dNE"))
                {
                    object obj = row["P1dNE"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dNE = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dNZ"))
                {
                    object obj = row["P1dNZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dNZ = val;
                    }
                }
                if (row.Table.Columns.Contains("P1dEZ"))
                {
                    object obj = row["P1dEZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P1dEZ = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dNN"))
                {
                    object obj = row["P2dNN"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dNN = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dEE"))
                {
                    object obj = row["P2dEE"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dEE = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dZZ"))
                {
                    object obj = row["P2dZZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dZZ = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dNE"))
                {
                    object obj = row["P2dNE"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dNE = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dNZ"))
                {
                    object obj = row["P2dNZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dNZ = val;
                    }
                }
                if (row.Table.Columns.Contains("P2dEZ"))
                {
                    object obj = row["P2dEZ"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.P2dEZ = val;
                    }
                }
                if (row.Table.Columns.Contains("IsKnowEdge"))
                {
                    object obj = row["IsKnowEdge"];
                    if (obj != null)
                    {
                        // bool.TryParse accepts "True" or "False" in any letter case, with
                        // surrounding white space. Any other text falls through to the "1" check.
                        if (!bool.TryParse(obj.ToString(), out bool val))
                        {
                            // Only the exact text "1" counts as true here. "0", "yes", " 1" and a
                            // database null all become false, and this overwrites the default
                            // rather than keeping it.
                            val = obj.ToString() == "1";
                        }
                        model.IsKnowEdge = val;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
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
        /// Reads an ignored-observation row. The station and point are held both by name and by id,
        /// and each is filled only from its own column, so either may be missing without the other.
        /// </summary>
        public static CalcalationIgnoreDataSetting ToCalcalationIgnoreDataSetting(this DataRow row)
        {
            try
            {
                CalcalationIgnoreDataSetting model = new CalcalationIgnoreDataSetting();
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.TaskId = val;
                    }
                }
                if (row.Table.Columns.Contains("PointName"))
                {
                    object obj = row["PointName"];
                    if (obj != null)
                    {
                        model.PointName = row["PointName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object obj = row["StationName"];
                    if (obj != null)
                    {
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object obj = row["StationId"];
                    // An id that is absent, a database null, or outside the Int64 range leaves
                    // StationId at its default.
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.StationId = val;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object obj = row["PointId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.PointId = val;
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
        /// Shallow copy of the centering correction, both flags and the three append values
        /// included, into a new I.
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
        /// Reads a centering-correction row with the same rules as the other readers. Any exception
        /// while reading returns null instead of a partial record.
        /// </summary>
        public static TMOSCenteringCorr ToTMOSCenteringCorr(this DataRow row)
        {
            try
            {
                TMOSCenteringCorr model = new TMOSCenteringCorr();
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.TaskId = val;
                    }
                }
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ID = val;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object obj = row["PointId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.PointId = val;
                    }
                }
                if (row.Table.Columns.Contains("ToPointId"))
                {
                    object obj = row["ToPointId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.ToPointId = val;
                    }
                }
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object obj = row["FromCyc"];
                    if (obj != null && int.TryParse(obj.ToString(), out int val))
                    {
                        model.FromCyc = val;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object obj = row["StationId"];
                    if (obj != null && long.TryParse(obj.ToString(), out long val))
                    {
                        model.StationId = val;
                    }
                }
                if (row.Table.Columns.Contains("ToTarget"))
                {
                    object obj = row["ToTarget"];
                    if (obj != null)
                    {
                        // ToTarget is kept as text, and a database null in this column still
                        // assigns the text of DBNull.
                        model.ToTarget = row["ToTarget"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsHorCorr"))
                {
                    object obj = row["IsHorCorr"];
                    if (obj != null)
                    {
                        // Same two-step flag rule as IsKnowEdge: first a case-insensitive "True"
                        // or "False", otherwise true only for the exact text "1".
                        if (!bool.TryParse(obj.ToString(), out bool val))
                        {
                            // A database null or any value other than "1" sets IsHorCorr to false,
                            // even if the constructor default were true.
                            val = obj.ToString() == "1";
                        }
                        model.IsHorCorr = val;
                    }
                }
                if (row.Table.Columns.Contains("IsVerCorr"))
                {
                    object obj = row["IsVerCorr"];
                    if (obj != null)
                    {
                        if (!bool.TryParse(obj.ToString(), out bool val))
                        {
                            // Same rule as IsHorCorr. The two flags are parsed separately, so rows
                            // may enable either one, both or neither.
                            val = obj.ToString() == "1";
                        }
                        model.IsVerCorr = val;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object obj = row["StationName"];
                    if (obj != null)
                    {
                        model.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object obj = row["POINT_NAME"];
                    if (obj != null)
                    {
                        model.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("HdAppend"))
                {
                    object obj = row["HdAppend"];
                    // HdAppend, HarAppend and VDAppend are parsed independently with the current
                    // culture. A failed parse keeps the default, which is indistinguishable from a
                    // stored zero.
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.HdAppend = val;
                    }
                }
                if (row.Table.Columns.Contains("HarAppend"))
                {
                    object obj = row["HarAppend"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.HarAppend = val;
                    }
                }
                if (row.Table.Columns.Contains("VDAppend"))
                {
                    object obj = row["VDAppend"];
                    if (obj != null && double.TryParse(obj.ToString(), out double val))
                    {
                        model.VDAppend = val;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
    }
}
