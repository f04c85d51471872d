#region 引用命名空间

using AlveTix.GalrerenComunication;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControlor.CMD;
using TsControlor.Model;
#endregion

namespace TMOS_BLL
{
    /// <summary>
    /// 对象克隆工具
    /// </summary>
    public static partial class CloneTool
    {
        #region 下载平台

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据</returns>
        public static DownLoadPlatformInfo ToDownLoadPlatformInfo(this DataRow row)
        {
            // Everything, including the first access to row.Table, sits inside this try. A null
            // row therefore ends in the catch below and yields null instead of an exception.
            try
            {
                // Properties whose column is absent, or whose text fails to parse, keep whatever
                // value this new instance starts with.
                DownLoadPlatformInfo result = new DownLoadPlatformInfo();
                // The Contains check comes first because indexing a DataRow by a name its table
                // lacks throws. That exception would turn a query that selects fewer columns into
                // a null result for the whole row.
                if (row.Table.Columns.Contains("ID"))
                {
                    // A database NULL arrives as DBNull.Value, not null, so the null test below
                    // passes. DBNull's ToString() is an empty string, which long.TryParse rejects,
                    // so ID stays unset.
                    object id = row["ID"];
                    long _id;
                    // For example, a cell holding 42 becomes the text "42" and ID is set to 42.
                    // Text with a fraction such as "42.5", or a number beyond the long range,
                    // fails to parse and ID is left as it was.
                    if (id != null && long.TryParse(id.ToString(), out _id))
                    {
                        result.ID = _id;
                    }
                }
                if (row.Table.Columns.Contains("LocalIp"))
                {
                    object localIp = row["LocalIp"];
                    // For string properties a NULL cell yields an empty string rather than null,
                    // because DBNull passes this test and its text is "".
                    if (localIp != null)
                    {
                        result.LocalIp = row["LocalIp"].ToString();
                    }
                }
                // Integer fields are parsed from the cell's text form, so any integer column type
                // works while the value fits in an int. A value such as 70000 passes here even
                // though it is not a valid port number; no range check is made.
                if (row.Table.Columns.Contains("LocalPort"))
                {
                    object localPort = row["LocalPort"];
                    int _localPort;
                    if (localPort != null && int.TryParse(localPort.ToString(), out _localPort))
                    {
                        result.LocalPort = _localPort;
                    }
                }
                if (row.Table.Columns.Contains("PlatformName"))
                {
                    object platformName = row["PlatformName"];
                    if (platformName != null)
                    {
                        result.PlatformName = row["PlatformName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Ip"))
                {
                    object ip = row["Ip"];
                    if (ip != null)
                    {
                        result.Ip = row["Ip"].ToString();
                    }
                }
                // Port follows the same rule as LocalPort: for example, a cell 8080 gives "8080"
                // and Port becomes 8080, while "" from a NULL cell leaves Port unchanged.
                if (row.Table.Columns.Contains("Port"))
                {
                    object port = row["Port"];
                    int _port;
                    if (port != null && int.TryParse(port.ToString(), out _port))
                    {
                        result.Port = _port;
                    }
                }
                if (row.Table.Columns.Contains("UserName"))
                {
                    object userName = row["UserName"];
                    if (userName != null)
                    {
                        result.UserName = row["UserName"].ToString();
                    }
                }
                // The cell text is stored as it is, with no transformation applied in this method.
                if (row.Table.Columns.Contains("PassWord"))
                {
                    object passWord = row["PassWord"];
                    if (passWord != null)
                    {
                        result.PassWord = row["PassWord"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object userData = row["UserData"];
                    if (userData != null)
                    {
                        result.UserData = row["UserData"].ToString();
                    }
                }
                // TaskId is parsed as a long, like ID, so task identifiers beyond the int range
                // still convert.
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskId = row["TaskId"];
                    long _taskId;
                    if (taskId != null && long.TryParse(taskId.ToString(), out _taskId))
                    {
                        result.TaskId = _taskId;
                    }
                }
                if (row.Table.Columns.Contains("Url"))
                {
                    object url = row["Url"];
                    if (url != null)
                    {
                        result.Url = row["Url"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CycDataUrl"))
                {
                    object cycDataUrl = row["CycDataUrl"];
                    if (cycDataUrl != null)
                    {
                        result.CycDataUrl = row["CycDataUrl"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("OrglDFormat"))
                {
                    object orglDFormat = row["OrglDFormat"];
                    if (orglDFormat != null)
                    {
                        result.OrglDFormat = row["OrglDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("ResultDFormat"))
                {
                    object resultDFormat = row["ResultDFormat"];
                    if (resultDFormat != null)
                    {
                        result.ResultDFormat = row["ResultDFormat"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Description"))
                {
                    object description = row["Description"];
                    if (description != null)
                    {
                        result.Description = row["Description"].ToString();
                    }
                }
                // Reaching here means every present column was attempted. A failed TryParse only
                // skips its own property and never stops the conversion; only a thrown exception
                // does.
                return result;
            }
            catch
            {
                // The exception is discarded without being rethrown or recorded, so a null return
                // is the caller's only sign that conversion failed.
                return null;
            }
        }

        #endregion 下载平台

        #region 测站超差误差

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <typeparam name="I">数据结果</typeparam>
        /// <param name="model">模型</param>
        /// <returns>数据</returns>
        public static I Clone<I>(this ErrorPointBuff model) where I : ErrorPointBuff, new()
        {
            I result = new I()
            {
                ID = model.ID,
                POINT_NAME = model.POINT_NAME,
                StationName = model.StationName,
                CYC = model.CYC,
                CH = model.CH,
                Time = model.Time,
                ErrorReson = model.ErrorReson,
                IsBc = model.IsBc,
                TaskId = model.TaskId,
                PointId = model.PointId,
                StationId = model.StationId,
                ErrorDetail = model.ErrorDetail
            };
            // Later assignments to the returned object's properties do not change model, since the
            // two are distinct instances.
            return result;
        }

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据</returns>
        public static ErrorPointBuff ToErrorPointBuff(this DataRow row)
        {
            // As in the other row conversions, any exception inside this block, such as one from a
            // null row, results in a null return.
            try
            {
                // ErrorPointBuff is filled column by column. The order of the blocks carries no
                // dependency, because each block reads only its own cell.
                ErrorPointBuff result = new ErrorPointBuff();
                if (row.Table.Columns.Contains("ID"))
                {
                    object id = row["ID"];
                    long _id;
                    if (id != null && long.TryParse(id.ToString(), out _id))
                    {
                        result.ID = _id;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object pOINT_NAME = row["POINT_NAME"];
                    if (pOINT_NAME != null)
                    {
                        result.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object stationName = row["StationName"];
                    if (stationName != null)
                    {
                        result.StationName = row["StationName"].ToString();
                    }
                }
                // CYC and CH take whole numbers only: a cell holding 3 sets CYC to 3, while a
                // decimal-typed cell whose text is "3.0" fails int.TryParse and leaves CYC
                // unchanged.
                if (row.Table.Columns.Contains("CYC"))
                {
                    object cYC = row["CYC"];
                    int _cYC;
                    if (cYC != null && int.TryParse(cYC.ToString(), out _cYC))
                    {
                        result.CYC = _cYC;
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    object cH = row["CH"];
                    int _cH;
                    if (cH != null && int.TryParse(cH.ToString(), out _cH))
                    {
                        result.CH = _cH;
                    }
                }
                // The DateTime cell is turned into text and parsed back with the current culture.
                // The default text form carries no fractional seconds, so 12:00:00.750 comes back
                // as 12:00:00. A NULL cell gives "", which fails, and Time stays unchanged.
                if (row.Table.Columns.Contains("Time"))
                {
                    object time = row["Time"];
                    DateTime _time;
                    if (time != null && DateTime.TryParse(time.ToString(), out _time))
                    {
                        result.Time = _time;
                    }
                }
                if (row.Table.Columns.Contains("ErrorReson"))
                {
                    // ErrorReson is read as an integer and then cast to the
                    // TsControlor.Model.ErrorReason enumeration.
                    object iErrorReson = row["ErrorReson"];
                    int errorReson;
                    if (iErrorReson != null && int.TryParse(iErrorReson.ToString(), out errorReson))
                    {
                        // The integer is cast without checking that it names a defined member, so
                        // a stored 99 becomes (ErrorReason)99 rather than failing.
                        result.ErrorReson = (TsControlor.Model.ErrorReason)errorReson;
                    }
                }
                // IsBc accepts two encodings. A boolean column gives "True" or "False", which
                // bool.TryParse reads case-insensitively; otherwise only the exact text "1" means
                // true.
                if (row.Table.Columns.Contains("IsBc"))
                {
                    object iIsBc = row["IsBc"];
                    if (iIsBc != null)
                    {
                        bool errorReson;
                        // Example: "True" gives true, "1" gives true, while "0", "2", "yes" and
                        // the "" of a NULL cell all give false.
                        if (!bool.TryParse(iIsBc.ToString(), out errorReson))
                        {
                            errorReson = iIsBc.ToString() == "1";
                        }
                        // Unlike most fields, IsBc is always assigned once the column exists. A
                        // NULL or unrecognised cell therefore sets it to false instead of leaving
                        // it unchanged.
                        result.IsBc = errorReson;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object idTaskId = row["TaskId"];
                    long taskId;
                    if (idTaskId != null && long.TryParse(idTaskId.ToString(), out taskId))
                    {
                        result.TaskId = taskId;
                    }
                }
                // PointId and StationId are parsed as longs, matching the long IDs used for the
                // other keys in this conversion.
                if (row.Table.Columns.Contains("PointId"))
                {
                    object iPointId = row["PointId"];
                    long pointId;
                    if (iPointId != null && long.TryParse(iPointId.ToString(), out pointId))
                    {
                        result.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    object iStationId = row["StationId"];
                    long stationId;
                    if (iStationId != null && long.TryParse(iStationId.ToString(), out stationId))
                    {
                        result.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("ErrorDetail"))
                {
                    object iErrorDetail = row["ErrorDetail"];
                    int errorDetail;
                    // ErrorDetail is parsed as an integer and cast to ExecuteResult with no check
                    // that the value is defined, the same as ErrorReson.
                    if (iErrorDetail != null && int.TryParse(iErrorDetail.ToString(), out errorDetail))
                    {
                        result.ErrorDetail = (ExecuteResult)errorDetail;
                    }
                }
                // The object is returned even if no column matched, in which case it holds only
                // its initial values.
                return result;
            }
            catch
            {
                return null;
            }
        }

        #endregion 测站超差误差

        #region 防护罩连接数据

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <typeparam name="I">数据结果</typeparam>
        /// <param name="model">模型</param>
        /// <returns>数据</returns>
        public static I Clone<I>(this TMOSProtectCoverConnArgs model) where I : TMOSProtectCoverConnArgs, new()
        {
            I result = new I()
            {
                ID = model.ID,
                InstrumentId = model.InstrumentId,
                UserData = model.UserData,
                ProtectCoverName = model.ProtectCoverName,
                Protocol = model.Protocol,
                Name = model.Name,
                COM = model.COM,
                Connect_METHOD = model.Connect_METHOD,
                BaudRate = model.BaudRate,
                DataBits = model.DataBits,
                Localport = model.Localport,
                LocalIP = model.LocalIP,
                TimeRefresh = model.TimeRefresh,
                RemoteIP = model.RemoteIP,
                RemotePort = model.RemotePort,
                BluetoothDeviceName = model.BluetoothDeviceName,
                BluetoothAddress = model.BluetoothAddress,
                StopBits = model.StopBits,
                Parity = model.Parity,
                ReceiveCANId = model.ReceiveCANId,
                SendCANId = model.SendCANId,
                CANChannel = model.CANChannel
            };
            return result;
        }

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据</returns>
        public static TMOSProtectCoverConnArgs ToTMOSProtectCoverConnArgs(this DataRow row)
        {
            // Any exception while reading the row makes the method return null instead of a partly
            // filled TMOSProtectCoverConnArgs.
            try
            {
                TMOSProtectCoverConnArgs result = new TMOSProtectCoverConnArgs();
                if (row.Table.Columns.Contains("ID"))
                {
                    object id = row["ID"];
                    long _id;
                    if (id != null && long.TryParse(id.ToString(), out _id))
                    {
                        result.ID = _id;
                    }
                }
                // InstrumentId is parsed as a long; a NULL cell gives "", which fails, and
                // InstrumentId stays unchanged.
                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    object instrumentId = row["InstrumentId"];
                    long _instrumentId;
                    if (instrumentId != null && long.TryParse(instrumentId.ToString(), out _instrumentId))
                    {
                        result.InstrumentId = _instrumentId;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    object userData = row["UserData"];
                    if (userData != null)
                    {
                        result.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("ProtectCoverName"))
                {
                    object protectCoverName = row["ProtectCoverName"];
                    if (protectCoverName != null)
                    {
                        result.ProtectCoverName = row["ProtectCoverName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Protocol"))
                {
                    object protocol = row["Protocol"];
                    if (protocol != null)
                    {
                        result.Protocol = row["Protocol"].ToString();
                    }
                }

                if (row.Table.Columns.Contains("Name"))
                {
                    object name = row["Name"];
                    if (name != null)
                    {
                        result.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("COM"))
                {
                    object cOM = row["COM"];
                    if (cOM != null)
                    {
                        result.COM = row["COM"].ToString();
                    }
                }
                // Connect_METHOD is stored as an integer and cast to ConnectMethod.
                if (row.Table.Columns.Contains("Connect_METHOD"))
                {
                    object connect_METHOD = row["Connect_METHOD"];
                    int _connect_METHOD;
                    if (connect_METHOD != null && int.TryParse(connect_METHOD.ToString(), out _connect_METHOD))
                    {
                        // The cast is not validated, so an integer with no matching ConnectMethod
                        // member is kept as that raw numeric value.
                        result.Connect_METHOD = (ConnectMethod)_connect_METHOD;
                    }
                }
                // Serial settings are plain ints: a cell 9600 gives "9600" and BaudRate becomes
                // 9600, and DataBits such as 8 works the same way.
                if (row.Table.Columns.Contains("BaudRate"))
                {
                    object baudRate = row["BaudRate"];
                    int _baudRate;
                    if (baudRate != null && int.TryParse(baudRate.ToString(), out _baudRate))
                    {
                        result.BaudRate = _baudRate;
                    }
                }
                if (row.Table.Columns.Contains("DataBits"))
                {
                    object dataBits = row["DataBits"];
                    int _dataBits;
                    if (dataBits != null && int.TryParse(dataBits.ToString(), out _dataBits))
                    {
                        result.DataBits = _dataBits;
                    }
                }
                // The column name here is "Localport" with a lower-case p; it is used exactly as
                // written for both the lookup and the property.
                if (row.Table.Columns.Contains("Localport"))
                {
                    object localport = row["Localport"];
                    int _localport;
                    if (localport != null && int.TryParse(localport.ToString(), out _localport))
                    {
                        result.Localport = _localport;
                    }
                }
                if (row.Table.Columns.Contains("LocalIP"))
                {
                    object localIP = row["LocalIP"];
                    if (localIP != null)
                    {
                        result.LocalIP = row["LocalIP"].ToString();
                    }
                }
                // TimeRefresh uses the same two-encoding rule as IsBc. "True" and "1" give true,
                // while any other text, including the "" of a NULL cell, gives false.
                if (row.Table.Columns.Contains("TimeRefresh"))
                {
                    object timeRefresh = row["TimeRefresh"];
                    if (timeRefresh != null)
                    {
                        bool _timeRefresh;
                        if (!bool.TryParse(timeRefresh.ToString(), out _timeRefresh))
                        {
                            _timeRefresh = timeRefresh.ToString() == "1";
                        }
                        // The value is always assigned once the column exists, so a NULL cell
                        // clears TimeRefresh to false rather than leaving it unchanged.
                        result.TimeRefresh = _timeRefresh;
                    }
                }
                if (row.Table.Columns.Contains("RemoteIP"))
                {
                    object remoteIP = row["RemoteIP"];
                    if (remoteIP != null)
                    {
                        result.RemoteIP = row["RemoteIP"].ToString();
                    }
                }
                // RemotePort is read like the other integer fields, and no range check is made on
                // the parsed value.
                if (row.Table.Columns.Contains("RemotePort"))
                {
                    object remotePort = row["RemotePort"];
                    int _remotePort;
                    if (remotePort != null && int.TryParse(remotePort.ToString(), out _remotePort))
                    {
                        result.RemotePort = _remotePort;
                    }
                }
                if (row.Table.Columns.Contains("BluetoothDeviceName"))
                {
                    object bluetoothDeviceName = row["BluetoothDeviceName"];
                    if (bluetoothDeviceName != null)
                    {
                        result.BluetoothDeviceName = row["BluetoothDeviceName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BluetoothAddress"))
                {
                    object bluetoothAddress = row["BluetoothAddress"];
                    if (bluetoothAddress != null)
                    {
                        result.BluetoothAddress = row["BluetoothAddress"].ToString();
                    }
                }
                // StopBits is stored as an integer and cast directly to the StopBits enumeration,
                // so its stored numbers must match that enumeration's member values.
                if (row.Table.Columns.Contains("StopBits"))
                {
                    object stopBits = row["StopBits"];
                    int _stopBits;
                    if (stopBits != null && int.TryParse(stopBits.ToString(), out _stopBits))
                    {
                        result.StopBits = (StopBits)_stopBits;
                    }
                }
                // Parity follows the same integer-to-enumeration cast as StopBits, with no
                // validation of the value.
                if (row.Table.Columns.Contains("Parity"))
                {
                    object parity = row["Parity"];
                    int _parity;
                    if (parity != null && int.TryParse(parity.ToString(), out _parity))
                    {
                        result.Parity = (Parity)_parity;
                    }
                }
                // CAN identifiers must be stored as decimal text. A hexadecimal form such as
                // "0x18" fails int.TryParse, and the id stays unchanged.
                if (row.Table.Columns.Contains("ReceiveCANId"))
                {
                    object receiveCANId = row["ReceiveCANId"];
                    int _receiveCANId;
                    if (receiveCANId != null && int.TryParse(receiveCANId.ToString(), out _receiveCANId))
                    {
                        result.ReceiveCANId = _receiveCANId;
                    }
                }
                if (row.Table.Columns.Contains("SendCANId"))
                {
                    object sendCANId = row["SendCANId"];
                    int _sendCANId;
                    if (sendCANId != null && int.TryParse(sendCANId.ToString(), out _sendCANId))
                    {
                        result.SendCANId = _sendCANId;
                    }
                }
                // CANChannel goes through the same integer parse as the CAN identifiers before it
                // is cast to an enumeration.
                if (row.Table.Columns.Contains("CANChannel"))
                {
                    object canChannel = row["CANChannel"];
                    int _canChannel;
                    if (canChannel != null && int.TryParse(canChannel.ToString(), out _canChannel))
                    {
                        // The enumeration is named with its full namespace,
                        // AlveTix.GalrerenComunication.Interface.CANChannel, and the integer is
                        // cast without a range check.
                        result.CANChannel = (AlveTix.GalrerenComunication.Interface.CANChannel)_canChannel;
                    }
                }
                // A row with none of these columns still produces a non-null object holding only
                // its initial values.
                return result;
            }
            catch
            {
                return null;
            }
        }

        #endregion 防护罩连接数据

        #region 反射镜参数

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <typeparam name="I">数据结果</typeparam>
        /// <param name="model">模型</param>
        /// <returns>数据</returns>
        public static I Clone<I>(this TMOSReflectorDefine model) where I : TMOSReflectorDefine, new()
        {
            // Six properties are copied into a new I. A null model throws here because nothing
            // catches the dereference.
            I result = new I()
            {
                ID = model.ID,
                NAME = model.NAME,
                RefressType = model.RefressType,
                PrismType = model.PrismType,
                Prism_Constant = model.Prism_Constant,
                Prism_Aperture = model.Prism_Aperture,
            };
            return result;
        }

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据</returns>
        public static TMOSReflectorDefine ToTMOSReflectorDefine(this DataRow row)
        {
            // Any exception during the reflector conversion, such as one from a null row, returns
            // null.
            try
            {
                TMOSReflectorDefine result = new TMOSReflectorDefine();
                if (row.Table.Columns.Contains("ID"))
                {
                    object id = row["ID"];
                    long _id;
                    if (id != null && long.TryParse(id.ToString(), out _id))
                    {
                        result.ID = _id;
                    }
                }

                if (row.Table.Columns.Contains("NAME"))
                {
                    object name = row["NAME"];
                    if (name != null)
                    {
                        result.NAME = row["NAME"].ToString();
                    }
                }
                // The column is spelled "RefressType" and is cast from its integer value to
                // ReflectorType.
                if (row.Table.Columns.Contains("RefressType"))
                {
                    object refressType = row["RefressType"];
                    int _refressType;
                    if (refressType != null && int.TryParse(refressType.ToString(), out _refressType))
                    {
                        // An integer with no matching ReflectorType member is kept as that raw
                        // value, since the cast is not checked.
                        result.RefressType = (ReflectorType)_refressType;
                    }
                }
                // PrismType is stored as an integer and cast to BAP_PRISMTYPE, likewise without
                // validation.
                if (row.Table.Columns.Contains("PrismType"))
                {
                    object prismType = row["PrismType"];
                    int _prismType;
                    if (prismType != null && int.TryParse(prismType.ToString(), out _prismType))
                    {
                        result.PrismType = (BAP_PRISMTYPE)_prismType;
                    }
                }
                // Prism_Constant is parsed as a double using the current culture's number format.
                // For example, a cell -17.5 gives "-17.5" and parses back to -17.5. A NULL cell
                // gives "", which fails.
                if (row.Table.Columns.Contains("Prism_Constant"))
                {
                    object prism_Constant = row["Prism_Constant"];
                    double _prism_Constant;
                    if (prism_Constant != null && double.TryParse(prism_Constant.ToString(), out _prism_Constant))
                    {
                        result.Prism_Constant = _prism_Constant;
                    }
                }
                // Prism_Aperture is parsed as an int, not a double. A fractional text such as
                // "62.5" fails and leaves Prism_Aperture unchanged.
                if (row.Table.Columns.Contains("Prism_Aperture"))
                {
                    object prism_Aperture = row["Prism_Aperture"];
                    int _prism_Aperture;
                    if (prism_Aperture != null && int.TryParse(prism_Aperture.ToString(), out _prism_Aperture))
                    {
                        result.Prism_Aperture = _prism_Aperture;
                    }
                }
                // The object is returned with whichever of the six properties had a column and
                // parsable text.
                return result;
            }
            catch
            {
                return null;
            }
        }

        #endregion 反射镜参数

        #region 水平角垂直角

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <typeparam name="I">数据结果</typeparam>
        /// <param name="model">模型</param>
        /// <returns>数据</returns>
        public static I Clone<I>(this HdVdHarCorrection model) where I : HdVdHarCorrection, new()
        {
            // Ten properties are copied into a new I. A null model throws NullReferenceException,
            // because, unlike the row conversions, this method has no try.
            I result = new I()
            {
                ID = model.ID,
                TaskId = model.TaskId,
                FromCyc = model.FromCyc,
                StationId = model.StationId,
                PointId = model.PointId,
                StationName = model.StationName,
                POINT_NAME = model.POINT_NAME,
                HdAppend = model.HdAppend,
                HarAppend = model.HarAppend,
                VDAppend = model.VDAppend
            };
            return result;
        }

        /// <summary>
        /// 对象克隆
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据</returns>
        public static HdVdHarCorrection ToHdVdHarCorrection(this DataRow row)
        {
            // Any exception while reading the correction row results in a null return.
            try
            {
                HdVdHarCorrection result = new HdVdHarCorrection();
                if (row.Table.Columns.Contains("ID"))
                {
                    object id = row["ID"];
                    long _id;
                    if (id != null && long.TryParse(id.ToString(), out _id))
                    {
                        result.ID = _id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskId = row["TaskId"];
                    long _taskId;
                    if (taskId != null && long.TryParse(taskId.ToString(), out _taskId))
                    {
                        result.TaskId = _taskId;
                    }
                }
                // FromCyc is a whole-number cycle value: a cell 5 sets it to 5, while "" from a
                // NULL cell or a fractional "5.0" leaves it unchanged.
                if (row.Table.Columns.Contains("FromCyc"))
                {
                    object fromCyc = row["FromCyc"];
                    int _fromCyc;
                    if (fromCyc != null && int.TryParse(fromCyc.ToString(), out _fromCyc))
                    {
                        result.FromCyc = _fromCyc;
                    }
                }
                // StationId and PointId are parsed as longs, in line with the ID and TaskId fields
                // above.
                if (row.Table.Columns.Contains("StationId"))
                {
                    object stationId = row["StationId"];
                    long _stationId;
                    if (stationId != null && long.TryParse(stationId.ToString(), out _stationId))
                    {
                        result.StationId = _stationId;
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    object pointId = row["PointId"];
                    long _pointId;
                    if (pointId != null && long.TryParse(pointId.ToString(), out _pointId))
                    {
                        result.PointId = _pointId;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    object stationName = row["StationName"];
                    if (stationName != null)
                    {
                        result.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    object point_name = row["POINT_NAME"];
                    if (point_name != null)
                    {
                        result.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                // The three correction values are parsed as doubles in the current culture. For
                // example, a cell 0.0025 becomes "0.0025" and HdAppend is set to 0.0025.
                if (row.Table.Columns.Contains("HdAppend"))
                {
                    object hdAppend = row["HdAppend"];
                    double _hdAppend;
                    if (hdAppend != null && double.TryParse(hdAppend.ToString(), out _hdAppend))
                    {
                        result.HdAppend = _hdAppend;
                    }
                }
                // HarAppend follows the same rule: a NULL cell yields "", which fails to parse, so
                // HarAppend keeps its initial value.
                if (row.Table.Columns.Contains("HarAppend"))
                {
                    object harAppend = row["HarAppend"];
                    double _harAppend;
                    if (harAppend != null && double.TryParse(harAppend.ToString(), out _harAppend))
                    {
                        result.HarAppend = _harAppend;
                    }
                }
                // The column and property are spelled "VDAppend" with a capital D, unlike
                // HdAppend, and that spelling must match the row's column.
                if (row.Table.Columns.Contains("VDAppend"))
                {
                    object vDAppend = row["VDAppend"];
                    double _vDAppend;
                    if (vDAppend != null && double.TryParse(vDAppend.ToString(), out _vDAppend))
                    {
                        result.VDAppend = _vDAppend;
                    }
                }
                // Each correction value is set independently, so one unparsable cell does not stop
                // the other two from being filled.
                return result;
            }
            catch
            {
                // The exception is dropped, and callers only see null.
                return null;
            }
        }

        #endregion 水平角垂直角
    }
}
