using System;
using System.Linq;
using TsControlor.CMD;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet;

namespace TMOS_BLL
{
    /// <summary>
    /// Extension helpers that copy instrument, section and survey-point records into a new object
    /// of a chosen subtype, and build instrument and section records from DataRow values.
    /// </summary>
    public static partial class CloneTool
    {
        /// <summary>
        /// 克隆全站仪
        /// </summary>
        public static I Clone<I>(this Instrument model)
            where I : Instrument, new()
        {
            I newinstrument = new I();
            // The ID is copied as is, so the clone and the source compare equal by ID; give the
            // clone a new ID before saving it as a separate record.
            newinstrument.ID = model.ID;
            newinstrument.AutoConnect = model.AutoConnect;
            //------------------------------------------------
            newinstrument.IsUseTempPressureSensor = model.IsUseTempPressureSensor;
            newinstrument.IsUseRainFallSensor = model.IsUseRainFallSensor;
            newinstrument.IsUseWindSpeedSensor = model.IsUseWindSpeedSensor;
            newinstrument.Remark = model.Remark;
            newinstrument.PoonWhileConnect = model.PoonWhileConnect;
            newinstrument.CmnModuleType = model.CmnModuleType;
            newinstrument.IsUseCmnModule = model.IsUseCmnModule;
            newinstrument.MaxTrySetPoonTime = model.MaxTrySetPoonTime;
            newinstrument.IsConvertToByteSendPowerCmd = model.IsConvertToByteSendPowerCmd;
            newinstrument.PowerControlName = model.PowerControlName;
            //------------------------------------------------
            newinstrument.ReceiveCANId = model.ReceiveCANId;
            newinstrument.SendCANId = model.SendCANId;
            newinstrument.CANChannel = model.CANChannel;
            //------------------------------------------------
            newinstrument.TMOSProject = model.TMOSProject;
            newinstrument.SdMode = model.SdMode;
            newinstrument.ConnectMethod = model.ConnectMethod;
            newinstrument.InstrumentType = model.InstrumentType;
            newinstrument.HarSRange = model.HarSRange;
            newinstrument.VarSRange = model.VarSRange;
            newinstrument.PONTimesEach = model.PONTimesEach;
            newinstrument.PONInterval = model.PONInterval;
            newinstrument.PONTimes = model.PONTimes;
            // PowerControl is a bool flag, separate from PowerControlName above; both must be
            // copied for the power settings to match.
            newinstrument.PowerControl = model.PowerControl;
            newinstrument.ReceiveTimeOut = model.ReceiveTimeOut;
            newinstrument.IsRememberBluetooth = model.IsRememberBluetooth;
            newinstrument.IsUseProtectCover = model.IsUseProtectCover;
            newinstrument.Name = model.Name;
            newinstrument.COM = model.COM;
            // Connect_METHOD and ConnectMethod are two properties of the same enum type and are
            // copied independently.
            newinstrument.Connect_METHOD = model.Connect_METHOD;
            newinstrument.BaudRate = model.BaudRate;
            newinstrument.DataBits = model.DataBits;
            newinstrument.Localport = model.Localport;
            newinstrument.LocalIP = model.LocalIP;
            newinstrument.TimeRefresh = model.TimeRefresh;
            newinstrument.RemoteIP = model.RemoteIP;
            newinstrument.RemotePort = model.RemotePort;
            newinstrument.BluetoothDeviceName = model.BluetoothDeviceName;
            newinstrument.BluetoothAddress = model.BluetoothAddress;
            newinstrument.StopBits = model.StopBits;
            newinstrument.Parity = model.Parity;


            return newinstrument;
        }
        /// <summary>
        /// Builds an Instrument from a row whose table may hold only some of the columns. A missing
        /// column or an unparsable value leaves that property at the default of a new Instrument,
        /// so a partial query still gives a usable object. Any exception makes the whole method
        /// return null instead of a partly filled object, so callers must check for null.
        /// </summary>
        public static Instrument ToInstrument(this System.Data.DataRow row)
        {
            try
            {
                Instrument model = new Instrument();



                // A database NULL arrives as DBNull.Value, whose ToString() is an empty string.
                // For numeric columns the parse then fails and the default stays in place.
                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (!(obj is null))
                    {
                        // The value is read through its string form, so a column stored as int,
                        // long, decimal or text all parse. A fractional text such as "12.0" does
                        // not parse as long and leaves ID unchanged.
                        if (long.TryParse(obj.ToString(), out long target))
                        {
                            model.ID = target;
                        }
                    }
                }


                if (row.Table.Columns.Contains("AutoConnect"))
                {
                    object obj = row["AutoConnect"];
                    if (!(obj is null))
                    {
                        // bool.TryParse accepts "True" or "false" in any letter case. Any other
                        // text counts as true only when it is exactly "1", so "0", "yes", " 1" and
                        // a database NULL's empty string all give false. A bool column is
                        // therefore always assigned when present, unlike the numeric columns,
                        // which stay at their defaults on bad input.
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.AutoConnect = target;
                    }
                }


                if (row.Table.Columns.Contains("IsUseTempPressureSensor"))
                {
                    object obj = row["IsUseTempPressureSensor"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsUseTempPressureSensor = target;
                    }
                }
                if (row.Table.Columns.Contains("IsUseRainFallSensor"))
                {
                    object obj = row["IsUseRainFallSensor"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsUseRainFallSensor = target;
                    }
                }
                if (row.Table.Columns.Contains("IsUseWindSpeedSensor"))
                {
                    object obj = row["IsUseWindSpeedSensor"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsUseWindSpeedSensor = target;
                    }
                }
                if (row.Table.Columns.Contains("Remark"))
                {
                    object obj = row["Remark"];
                    if (!(obj is null))
                    {
                        // A database NULL gives an empty string here, not null, because
                        // DBNull.Value.ToString() returns "".
                        model.Remark = row["Remark"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PoonWhileConnect"))
                {
                    object obj = row["PoonWhileConnect"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.PoonWhileConnect = target;
                    }
                }
                if (row.Table.Columns.Contains("CmnModuleType"))
                {
                    object obj = row["CmnModuleType"];
                    if (!(obj is null))
                    {
                        model.CmnModuleType = row["CmnModuleType"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsUseCmnModule"))
                {
                    object obj = row["IsUseCmnModule"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsUseCmnModule = target;
                    }
                }
                if (row.Table.Columns.Contains("MaxTrySetPoonTime"))
                {
                    object obj = row["MaxTrySetPoonTime"];
                    if (!(obj is null))
                    {
                        // A value that does not parse as int, such as "2.5" or text outside the
                        // int range, leaves the default retry count in place.
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.MaxTrySetPoonTime = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsConvertToByteSendPowerCmd"))
                {
                    object obj = row["IsConvertToByteSendPowerCmd"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsConvertToByteSendPowerCmd = target;
                    }
                }
                if (row.Table.Columns.Contains("PowerControlName"))
                {
                    object obj = row["PowerControlName"];
                    if (!(obj is null))
                    {
                        model.PowerControlName = row["PowerControlName"].ToString();
                    }
                }


                if (row.Table.Columns.Contains("ReceiveCANId"))
                {
                    object obj = row["ReceiveCANId"];
                    if (!(obj is null))
                    {
                        // CAN ids are read as plain decimal integers; hex text such as "0x1A" does
                        // not parse, so the id keeps its default.
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.ReceiveCANId = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("SendCANId"))
                {
                    object obj = row["SendCANId"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.SendCANId = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CANChannel"))
                {
                    object obj = row["CANChannel"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            // The integer is cast to the enum without a range check, so a number
                            // with no named member is stored as is.
                            model.CANChannel = (AlveTix.GalrerenComunication.Interface.CANChannel)target;
                        }
                    }
                }


                if (row.Table.Columns.Contains("SdMode"))
                {
                    object obj = row["SdMode"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            // Any integer is accepted by this cast, including values outside the
                            // declared TMC_INCLINE_PRG members.
                            model.SdMode = (TMC_INCLINE_PRG)target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("ConnectMethod"))
                {
                    object obj = row["ConnectMethod"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.ConnectMethod = (AlveTix.GalrerenComunication.ConnectMethod)target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("InstrumentType"))
                {
                    object obj = row["InstrumentType"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.InstrumentType = (TsControl.Model.InstrumentType)target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("HarSRange"))
                {
                    object obj = row["HarSRange"];
                    if (!(obj is null))
                    {
                        // double.TryParse uses the current culture here, so "1.5" may fail to
                        // parse, or parse differently, where the decimal separator is a comma.
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.HarSRange = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("VarSRange"))
                {
                    object obj = row["VarSRange"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.VarSRange = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PONTimesEach"))
                {
                    object obj = row["PONTimesEach"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.PONTimesEach = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PONInterval"))
                {
                    object obj = row["PONInterval"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.PONInterval = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PONTimes"))
                {
                    object obj = row["PONTimes"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.PONTimes = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PowerControl"))
                {
                    object obj = row["PowerControl"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.PowerControl = target;
                    }
                }
                if (row.Table.Columns.Contains("ReceiveTimeOut"))
                {
                    object obj = row["ReceiveTimeOut"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.ReceiveTimeOut = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsRememberBluetooth"))
                {
                    object obj = row["IsRememberBluetooth"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsRememberBluetooth = target;
                    }
                }
                if (row.Table.Columns.Contains("IsUseProtectCover"))
                {
                    object obj = row["IsUseProtectCover"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsUseProtectCover = target;
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    object obj = row["Name"];
                    if (!(obj is null))
                    {
                        model.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("COM"))
                {
                    object obj = row["COM"];
                    if (!(obj is null))
                    {
                        model.COM = row["COM"].ToString();
                    }
                }
                // Connect_METHOD is read from its own column and is not derived from
                // ConnectMethod, so the two can differ.
                if (row.Table.Columns.Contains("Connect_METHOD"))
                {
                    object obj = row["Connect_METHOD"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.Connect_METHOD = (AlveTix.GalrerenComunication.ConnectMethod)target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BaudRate"))
                {
                    object obj = row["BaudRate"];
                    if (!(obj is null))
                    {
                        // BaudRate is taken as any parsed integer; 9600 stays 9600, and no check
                        // against standard rates is made here.
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.BaudRate = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("DataBits"))
                {
                    object obj = row["DataBits"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.DataBits = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Localport"))
                {
                    object obj = row["Localport"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.Localport = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("LocalIP"))
                {
                    object obj = row["LocalIP"];
                    if (!(obj is null))
                    {
                        model.LocalIP = row["LocalIP"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TimeRefresh"))
                {
                    object obj = row["TimeRefresh"];
                    if (!(obj is null))
                    {
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.TimeRefresh = target;
                    }
                }
                if (row.Table.Columns.Contains("RemoteIP"))
                {
                    object obj = row["RemoteIP"];
                    if (!(obj is null))
                    {
                        model.RemoteIP = row["RemoteIP"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("RemotePort"))
                {
                    object obj = row["RemotePort"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.RemotePort = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BluetoothDeviceName"))
                {
                    object obj = row["BluetoothDeviceName"];
                    if (!(obj is null))
                    {
                        model.BluetoothDeviceName = row["BluetoothDeviceName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BluetoothAddress"))
                {
                    object obj = row["BluetoothAddress"];
                    if (!(obj is null))
                    {
                        model.BluetoothAddress = row["BluetoothAddress"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("StopBits"))
                {
                    object obj = row["StopBits"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            // StopBits and Parity come from integer codes cast to the
                            // communication library's enums with no validation.
                            model.StopBits = (AlveTix.GalrerenComunication.StopBits)target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Parity"))
                {
                    object obj = row["Parity"];
                    if (!(obj is null))
                    {
                        if (int.TryParse(obj.ToString(), out int target))
                        {
                            model.Parity = (AlveTix.GalrerenComunication.Parity)target;
                        }
                    }
                }

                return model;
            }
            catch
            {
                // Every exception is swallowed here and reported only as a null result.
                return null;
            }
        }
        /// <summary>
        /// 克隆断面
        /// </summary>
        /// <param name="model">要克隆的断面</param>
        /// <returns>克隆得到的新数据</returns>
        public static I Clone<I>(this Section model)
            where I : Section, new()
        {
            // Fields not listed here keep the values set by I's constructor.
            I newsection = new I();
            // The clone keeps the source ID, so it matches the same database record until a new ID
            // is assigned.
            newsection.ID = model.ID;
            newsection.NAME = model.NAME;
            newsection.beginName = model.beginName;
            newsection.EndName = model.EndName;
            newsection.TaskId = model.TaskId;
            newsection.EDirPointName = model.EDirPointName;
            newsection.IsChoosed = model.IsChoosed;
            // The base, begin and end points are stored as separate north (N) and east (E) values;
            // each pair must be copied together for the section line to stay the same.
            newsection.BaseN = model.BaseN;
            newsection.BaseE = model.BaseE;
            newsection.BeginN = model.BeginN;
            newsection.BeginE = model.BeginE;
            newsection.EndN = model.EndN;
            newsection.EndE = model.EndE;


            return newsection;

        }
        /// <summary>
        /// Builds a Section from a row using the same rules as ToInstrument: missing columns and
        /// unparsable values keep the new object's defaults, and any exception returns null.
        /// </summary>
        public static Section ToSection(this System.Data.DataRow row)
        {
            try
            {
                Section model = new Section();



                if (row.Table.Columns.Contains("ID"))
                {
                    object obj = row["ID"];
                    if (!(obj is null))
                    {
                        if (long.TryParse(obj.ToString(), out long target))
                        {
                            model.ID = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("NAME"))
                {
                    object obj = row["NAME"];
                    if (!(obj is null))
                    {
                        // A database NULL in a text column becomes an empty string.
                        model.NAME = row["NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("beginName"))
                {
                    object obj = row["beginName"];
                    if (!(obj is null))
                    {
                        model.beginName = row["beginName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("EndName"))
                {
                    object obj = row["EndName"];
                    if (!(obj is null))
                    {
                        model.EndName = row["EndName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object obj = row["TaskId"];
                    if (!(obj is null))
                    {
                        // TaskId is read as long; a value such as "7.0" does not parse and leaves
                        // TaskId at its default.
                        if (long.TryParse(obj.ToString(), out long target))
                        {
                            model.TaskId = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EDirPointName"))
                {
                    object obj = row["EDirPointName"];
                    if (!(obj is null))
                    {
                        model.EDirPointName = row["EDirPointName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object obj = row["IsChoosed"];
                    if (!(obj is null))
                    {
                        // Only "true"/"false" in any letter case or exactly "1" can give true;
                        // everything else, including a NULL, gives false.
                        if (!bool.TryParse(obj.ToString(), out bool target))
                        {
                            target = (obj.ToString() == "1");
                        }
                        model.IsChoosed = target;
                    }
                }


                if (row.Table.Columns.Contains("BaseN"))
                {
                    object obj = row["BaseN"];
                    if (!(obj is null))
                    {
                        // Coordinates are parsed with the current culture's number format, so a
                        // comma-decimal locale may reject "1234.567", which leaves the coordinate
                        // at its default.
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.BaseN = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BaseE"))
                {
                    object obj = row["BaseE"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.BaseE = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BeginN"))
                {
                    object obj = row["BeginN"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.BeginN = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BeginE"))
                {
                    object obj = row["BeginE"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.BeginE = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EndN"))
                {
                    object obj = row["EndN"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.EndN = target;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EndE"))
                {
                    object obj = row["EndE"];
                    if (!(obj is null))
                    {
                        if (double.TryParse(obj.ToString(), out double target))
                        {
                            model.EndE = target;
                        }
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
        /// 克隆
        /// </summary>
        public static I Clone<I>(this StudyPoint model)
            where I : StudyPoint, new()
        {
            // Copies the survey point field by field into a new instance of I; members not listed
            // keep I's constructor defaults.
            I newStudyPoint = new I();
            newStudyPoint.POINT_NAME = model.POINT_NAME;
            // N, E and Z are copied together so the clone keeps the same three-dimensional
            // position.
            newStudyPoint.N = model.N;
            newStudyPoint.E = model.E;
            newStudyPoint.Z = model.Z;
            newStudyPoint.IsControlPoint = model.IsControlPoint;
            newStudyPoint.IsStation = model.IsStation;
            newStudyPoint.IsPublicPoint = model.IsPublicPoint;
            newStudyPoint.IsInitialPoint = model.IsInitialPoint;
            newStudyPoint.TargetHeight = model.TargetHeight;
            newStudyPoint.STATION_HIGHT = model.STATION_HIGHT;
            // The six D values are copied as one set and must stay together for the clone to keep
            // the same values for the point.
            newStudyPoint.Dnn = model.Dnn;
            newStudyPoint.Dee = model.Dee;
            newStudyPoint.Dzz = model.Dzz;
            newStudyPoint.Dne = model.Dne;
            newStudyPoint.Dnz = model.Dnz;
            newStudyPoint.Dez = model.Dez;
            // The ID is copied unchanged, so the clone refers to the same stored point until it is
            // given a new ID.
            newStudyPoint.ID = model.ID;
            // The orgl values and the Har and Var values are separate fields, and both sets are
            // copied.
            newStudyPoint.orglHar = model.orglHar;
            newStudyPoint.orglVar = model.orglVar;
            newStudyPoint.orglSd = model.orglSd;
            newStudyPoint.Har = model.Har;
            newStudyPoint.Var = model.Var;
            newStudyPoint.StationName = model.StationName;
            newStudyPoint.SEARCH_TIME = model.SEARCH_TIME;
            newStudyPoint.OnlyAngleUseful = model.OnlyAngleUseful;
            newStudyPoint.IsSpareControlPoint = model.IsSpareControlPoint;
            newStudyPoint.StationId = model.StationId;
            newStudyPoint.DoubleC = model.DoubleC;
            newStudyPoint.IndexError = model.IndexError;
            newStudyPoint.TwoFaceSdDiff = model.TwoFaceSdDiff;
            newStudyPoint.MaxHarDiff = model.MaxHarDiff;
            newStudyPoint.MaxVarDiff = model.MaxVarDiff;
            newStudyPoint.MaxSdDiff = model.MaxSdDiff;
            newStudyPoint.DirMethod = model.DirMethod;
            newStudyPoint.ResectionRecordId = model.ResectionRecordId;
            newStudyPoint.BACKSIGNT_NAME = model.BACKSIGNT_NAME;
            newStudyPoint.BACKSIGNT_ANGLE = model.BACKSIGNT_ANGLE;
            newStudyPoint.Instrument_Name = model.Instrument_Name;
            newStudyPoint.InstrumentID = model.InstrumentID;
            newStudyPoint.BackSightId = model.BackSightId;
            newStudyPoint.REMARK = model.REMARK;
            newStudyPoint.ReflectorName = model.ReflectorName;
            newStudyPoint.ReflectorId = model.ReflectorId;
            newStudyPoint.Mileage = model.Mileage;
            // The Reflector reference is assigned as well as ReflectorName and ReflectorId, so the
            // clone points to the same reflector object as the source.
            newStudyPoint.Reflector = model.Reflector;
            newStudyPoint.ExpectedLHar = model.ExpectedLHar;
            newStudyPoint.ExpectedLVar = model.ExpectedLVar;
            newStudyPoint.ExpectedRHar = model.ExpectedRHar;
            newStudyPoint.ExpectedRVar = model.ExpectedRVar;
            newStudyPoint.ExpectedSd = model.ExpectedSd;
            newStudyPoint.IsImportant = model.IsImportant;
            newStudyPoint.SetAzimuthSummy = model.SetAzimuthSummy;
            newStudyPoint.IsChoosed = model.IsChoosed;
            newStudyPoint.IsVerControlPoint = model.IsVerControlPoint;


            return newStudyPoint;
        }
    }
}
