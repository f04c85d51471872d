using System;
using System.Linq;
using TsControlor.CMD;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// 克隆全站仪
        /// </summary>
        public static I Clone<I>(this Instrument model)
            where I : Instrument, new()
        {
            I newinstrument = new I();
            // Nothing here checks model or catches exceptions, so a null model throws
            // NullReferenceException on this first read and no copy is returned.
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
            // ConnectMethod and Connect_METHOD are separate properties and are copied separately.
            // ToInstrument reads them from two different columns, so their values can differ.
            newinstrument.ConnectMethod = model.ConnectMethod;
            newinstrument.InstrumentType = model.InstrumentType;
            newinstrument.HarSRange = model.HarSRange;
            newinstrument.VarSRange = model.VarSRange;
            newinstrument.PONTimesEach = model.PONTimesEach;
            newinstrument.PONInterval = model.PONInterval;
            newinstrument.PONTimes = model.PONTimes;
            newinstrument.PowerControl = model.PowerControl;
            newinstrument.ReceiveTimeOut = model.ReceiveTimeOut;
            newinstrument.IsRememberBluetooth = model.IsRememberBluetooth;
            newinstrument.IsUseProtectCover = model.IsUseProtectCover;
            newinstrument.Name = model.Name;
            newinstrument.COM = model.COM;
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


            // The result has the same property values as model for every property listed above. No
            // member of model is changed.
            return newinstrument;
        }
        /// <summary>
        /// Builds an Instrument from a row whose columns may be any subset of the property names. A
        /// column that is missing, or whose text does not parse, leaves that property at the
        /// Instrument constructor's value. Every column is read as text through ToString, so the
        /// row's column types do not matter as long as their text matches the parser. Callers must
        /// check for a null return.
        /// </summary>
        public static Instrument ToInstrument(this System.Data.DataRow row)
        {
            // One catch covers the whole body. Any exception, including a null row failing at
            // row.Table, makes the method return null instead of throwing.
            try
            {
                // The model starts at the defaults from its constructor. Each block below may
                // overwrite one property.
                Instrument model = new Instrument();



                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    // A database NULL arrives as DBNull.Value, which is not null and passes this
                    // check. Its ToString is empty text, so long.TryParse fails and ID keeps its
                    // default. Text "42" gives 42. Text "42.5" or "abc" fails and leaves ID
                    // unchanged.
                    if (!(idValue is null))
                    {
                        if (long.TryParse(idValue.ToString(), out long id))
                        {
                            model.ID = id;
                        }
                    }
                }


                if (row.Table.Columns.Contains("AutoConnect"))
                {
                    object autoConnectValue = row["AutoConnect"];
                    if (!(autoConnectValue is null))
                    {
                        // Boolean columns accept two forms. bool.TryParse takes "True" or "False"
                        // in any letter case. Any other text falls back to a comparison with "1".
                        // A cell holding the integer 1 gives true, 0 gives false, and "yes" gives
                        // false.
                        if (!bool.TryParse(autoConnectValue.ToString(), out bool autoConnect))
                        {
                            // Unlike the numeric columns, a boolean column always writes a value
                            // once it passes the null check. A DBNull cell gives empty text, which
                            // is not "1", so the property is set to false rather than left at its
                            // default.
                            autoConnect = (autoConnectValue.ToString() == "1");
                        }
                        model.AutoConnect = autoConnect;
                    }
                }


                // Every boolean column below follows the same two-step rule as AutoConnect: parse
                // the text as true or false, else compare it with "1".
                if (row.Table.Columns.Contains("IsUseTempPressureSensor"))
                {
                    object isUseTempPressureSensorValue = row["IsUseTempPressureSensor"];
                    if (!(isUseTempPressureSensorValue is null))
                    {
                        if (!bool.TryParse(isUseTempPressureSensorValue.ToString(), out bool isUseTempPressureSensor))
                        {
                            isUseTempPressureSensor = (isUseTempPressureSensorValue.ToString() == "1");
                        }
                        model.IsUseTempPressureSensor = isUseTempPressureSensor;
                    }
                }
                if (row.Table.Columns.Contains("IsUseRainFallSensor"))
                {
                    object isUseRainFallSensorValue = row["IsUseRainFallSensor"];
                    if (!(isUseRainFallSensorValue is null))
                    {
                        if (!bool.TryParse(isUseRainFallSensorValue.ToString(), out bool isUseRainFallSensor))
                        {
                            isUseRainFallSensor = (isUseRainFallSensorValue.ToString() == "1");
                        }
                        model.IsUseRainFallSensor = isUseRainFallSensor;
                    }
                }
                if (row.Table.Columns.Contains("IsUseWindSpeedSensor"))
                {
                    object isUseWindSpeedSensorValue = row["IsUseWindSpeedSensor"];
                    if (!(isUseWindSpeedSensorValue is null))
                    {
                        if (!bool.TryParse(isUseWindSpeedSensorValue.ToString(), out bool isUseWindSpeedSensor))
                        {
                            isUseWindSpeedSensor = (isUseWindSpeedSensorValue.ToString() == "1");
                        }
                        model.IsUseWindSpeedSensor = isUseWindSpeedSensor;
                    }
                }
                if (row.Table.Columns.Contains("Remark"))
                {
                    object remarkValue = row["Remark"];
                    if (!(remarkValue is null))
                    {
                        // String properties take the cell's text as-is. A DBNull cell becomes
                        // empty text, so Remark is never null after this block when the column
                        // exists. The cell is read again here instead of through remarkValue, but
                        // both reads give the same value.
                        model.Remark = row["Remark"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PoonWhileConnect"))
                {
                    object poonWhileConnectValue = row["PoonWhileConnect"];
                    if (!(poonWhileConnectValue is null))
                    {
                        if (!bool.TryParse(poonWhileConnectValue.ToString(), out bool poonWhileConnect))
                        {
                            poonWhileConnect = (poonWhileConnectValue.ToString() == "1");
                        }
                        model.PoonWhileConnect = poonWhileConnect;
                    }
                }
                if (row.Table.Columns.Contains("CmnModuleType"))
                {
                    object cmnModuleTypeValue = row["CmnModuleType"];
                    if (!(cmnModuleTypeValue is null))
                    {
                        // CmnModuleType is kept as text, so no parsing can fail. Whatever the
                        // column holds is stored.
                        model.CmnModuleType = row["CmnModuleType"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsUseCmnModule"))
                {
                    object isUseCmnModuleValue = row["IsUseCmnModule"];
                    if (!(isUseCmnModuleValue is null))
                    {
                        if (!bool.TryParse(isUseCmnModuleValue.ToString(), out bool isUseCmnModule))
                        {
                            isUseCmnModule = (isUseCmnModuleValue.ToString() == "1");
                        }
                        model.IsUseCmnModule = isUseCmnModule;
                    }
                }
                if (row.Table.Columns.Contains("MaxTrySetPoonTime"))
                {
                    object maxTrySetPoonTimeValue = row["MaxTrySetPoonTime"];
                    if (!(maxTrySetPoonTimeValue is null))
                    {
                        // int.TryParse accepts only whole-number text. A cell that prints as "3"
                        // sets 3. A decimal cell printing "3.0", or an empty DBNull text, fails
                        // and keeps the default.
                        if (int.TryParse(maxTrySetPoonTimeValue.ToString(), out int maxTrySetPoonTime))
                        {
                            model.MaxTrySetPoonTime = maxTrySetPoonTime;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsConvertToByteSendPowerCmd"))
                {
                    object isConvertToByteSendPowerCmdValue = row["IsConvertToByteSendPowerCmd"];
                    if (!(isConvertToByteSendPowerCmdValue is null))
                    {
                        if (!bool.TryParse(isConvertToByteSendPowerCmdValue.ToString(), out bool isConvertToByteSendPowerCmd))
                        {
                            isConvertToByteSendPowerCmd = (isConvertToByteSendPowerCmdValue.ToString() == "1");
                        }
                        model.IsConvertToByteSendPowerCmd = isConvertToByteSendPowerCmd;
                    }
                }
                if (row.Table.Columns.Contains("PowerControlName"))
                {
                    object powerControlNameValue = row["PowerControlName"];
                    if (!(powerControlNameValue is null))
                    {
                        model.PowerControlName = row["PowerControlName"].ToString();
                    }
                }


                // The CAN ids are parsed as decimal integer text. A value stored as hex text such
                // as "0x1A" fails int.TryParse and leaves the property at its default.
                if (row.Table.Columns.Contains("ReceiveCANId"))
                {
                    object receiveCANIdValue = row["ReceiveCANId"];
                    if (!(receiveCANIdValue is null))
                    {
                        if (int.TryParse(receiveCANIdValue.ToString(), out int receiveCANId))
                        {
                            model.ReceiveCANId = receiveCANId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("SendCANId"))
                {
                    object sendCANIdValue = row["SendCANId"];
                    if (!(sendCANIdValue is null))
                    {
                        if (int.TryParse(sendCANIdValue.ToString(), out int sendCANId))
                        {
                            model.SendCANId = sendCANId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("CANChannel"))
                {
                    object canChannelValue = row["CANChannel"];
                    if (!(canChannelValue is null))
                    {
                        if (int.TryParse(canChannelValue.ToString(), out int canChannel))
                        {
                            // An int cast to an enum is not range-checked. A stored 99 becomes a
                            // CANChannel value even if no named member has that number. Only text
                            // that fails to parse is skipped.
                            model.CANChannel = (AlveTix.GalrerenComunication.Interface.CANChannel)canChannel;
                        }
                    }
                }


                if (row.Table.Columns.Contains("SdMode"))
                {
                    object sdModeValue = row["SdMode"];
                    if (!(sdModeValue is null))
                    {
                        if (int.TryParse(sdModeValue.ToString(), out int sdMode))
                        {
                            // SdMode uses the same unchecked cast, from the stored integer to
                            // TMC_INCLINE_PRG. Any integer text is accepted.
                            model.SdMode = (TMC_INCLINE_PRG)sdMode;
                        }
                    }
                }
                if (row.Table.Columns.Contains("ConnectMethod"))
                {
                    object connectMethodValue = row["ConnectMethod"];
                    if (!(connectMethodValue is null))
                    {
                        if (int.TryParse(connectMethodValue.ToString(), out int connectMethod))
                        {
                            // ConnectMethod is read from the "ConnectMethod" column.
                            // Connect_METHOD, below, uses the same enum but reads its own column.
                            model.ConnectMethod = (AlveTix.GalrerenComunication.ConnectMethod)connectMethod;
                        }
                    }
                }
                if (row.Table.Columns.Contains("InstrumentType"))
                {
                    object instrumentTypeValue = row["InstrumentType"];
                    if (!(instrumentTypeValue is null))
                    {
                        if (int.TryParse(instrumentTypeValue.ToString(), out int instrumentType))
                        {
                            // InstrumentType is cast without a range check, like the other enum
                            // columns.
                            model.InstrumentType = (TsControl.Model.InstrumentType)instrumentType;
                        }
                    }
                }
                if (row.Table.Columns.Contains("HarSRange"))
                {
                    object harSRangeValue = row["HarSRange"];
                    if (!(harSRangeValue is null))
                    {
                        // double.TryParse uses the current culture. Text written by ToString in
                        // the same culture reads back unchanged, for example 12.5. Text using a
                        // different decimal separator may fail or read as another number.
                        if (double.TryParse(harSRangeValue.ToString(), out double harSRange))
                        {
                            model.HarSRange = harSRange;
                        }
                    }
                }
                if (row.Table.Columns.Contains("VarSRange"))
                {
                    object varSRangeValue = row["VarSRange"];
                    if (!(varSRangeValue is null))
                    {
                        if (double.TryParse(varSRangeValue.ToString(), out double varSRange))
                        {
                            model.VarSRange = varSRange;
                        }
                    }
                }
                // The three PON settings are read as independent integers. This method does not
                // check them against each other.
                if (row.Table.Columns.Contains("PONTimesEach"))
                {
                    object ponTimesEachValue = row["PONTimesEach"];
                    if (!(ponTimesEachValue is null))
                    {
                        if (int.TryParse(ponTimesEachValue.ToString(), out int ponTimesEach))
                        {
                            model.PONTimesEach = ponTimesEach;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PONInterval"))
                {
                    object ponIntervalValue = row["PONInterval"];
                    if (!(ponIntervalValue is null))
                    {
                        if (int.TryParse(ponIntervalValue.ToString(), out int ponInterval))
                        {
                            model.PONInterval = ponInterval;
                        }
                    }
                }
                if (row.Table.Columns.Contains("PONTimes"))
                {
                    object ponTimesValue = row["PONTimes"];
                    if (!(ponTimesValue is null))
                    {
                        if (int.TryParse(ponTimesValue.ToString(), out int ponTimes))
                        {
                            model.PONTimes = ponTimes;
                        }
                    }
                }
                // PowerControl, a boolean, follows the true/false-then-"1" rule and is set to
                // false for DBNull. PowerControlName, read earlier, is plain text.
                if (row.Table.Columns.Contains("PowerControl"))
                {
                    object powerControlValue = row["PowerControl"];
                    if (!(powerControlValue is null))
                    {
                        if (!bool.TryParse(powerControlValue.ToString(), out bool powerControl))
                        {
                            powerControl = (powerControlValue.ToString() == "1");
                        }
                        model.PowerControl = powerControl;
                    }
                }
                // ReceiveTimeOut is stored as the parsed integer with no unit conversion or range
                // check. A negative value is accepted.
                if (row.Table.Columns.Contains("ReceiveTimeOut"))
                {
                    object receiveTimeOutValue = row["ReceiveTimeOut"];
                    if (!(receiveTimeOutValue is null))
                    {
                        if (int.TryParse(receiveTimeOutValue.ToString(), out int receiveTimeOut))
                        {
                            model.ReceiveTimeOut = receiveTimeOut;
                        }
                    }
                }
                if (row.Table.Columns.Contains("IsRememberBluetooth"))
                {
                    object isRememberBluetoothValue = row["IsRememberBluetooth"];
                    if (!(isRememberBluetoothValue is null))
                    {
                        if (!bool.TryParse(isRememberBluetoothValue.ToString(), out bool isRememberBluetooth))
                        {
                            isRememberBluetooth = (isRememberBluetoothValue.ToString() == "1");
                        }
                        model.IsRememberBluetooth = isRememberBluetooth;
                    }
                }
                if (row.Table.Columns.Contains("IsUseProtectCover"))
                {
                    object isUseProtectCoverValue = row["IsUseProtectCover"];
                    if (!(isUseProtectCoverValue is null))
                    {
                        if (!bool.TryParse(isUseProtectCoverValue.ToString(), out bool isUseProtectCover))
                        {
                            isUseProtectCover = (isUseProtectCoverValue.ToString() == "1");
                        }
                        model.IsUseProtectCover = isUseProtectCover;
                    }
                }
                // Name, COM, LocalIP, RemoteIP and the Bluetooth fields are text columns. A DBNull
                // cell in any of them becomes an empty string.
                if (row.Table.Columns.Contains("Name"))
                {
                    object nameValue = row["Name"];
                    if (!(nameValue is null))
                    {
                        model.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("COM"))
                {
                    object comValue = row["COM"];
                    if (!(comValue is null))
                    {
                        model.COM = row["COM"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("Connect_METHOD"))
                {
                    // This block declares a second variable named connectMethod. That compiles
                    // because each earlier one is scoped to its own if block.
                    object connectMethodValue = row["Connect_METHOD"];
                    if (!(connectMethodValue is null))
                    {
                        if (int.TryParse(connectMethodValue.ToString(), out int connectMethod))
                        {
                            model.Connect_METHOD = (AlveTix.GalrerenComunication.ConnectMethod)connectMethod;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BaudRate"))
                {
                    object baudRateValue = row["BaudRate"];
                    if (!(baudRateValue is null))
                    {
                        // Serial settings such as a baud rate of 9600 are parsed as plain
                        // integers. No list of allowed values is checked.
                        if (int.TryParse(baudRateValue.ToString(), out int baudRate))
                        {
                            model.BaudRate = baudRate;
                        }
                    }
                }
                if (row.Table.Columns.Contains("DataBits"))
                {
                    object dataBitsValue = row["DataBits"];
                    if (!(dataBitsValue is null))
                    {
                        if (int.TryParse(dataBitsValue.ToString(), out int dataBits))
                        {
                            model.DataBits = dataBits;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Localport"))
                {
                    object localportValue = row["Localport"];
                    if (!(localportValue is null))
                    {
                        // Localport and RemotePort take any integer text, including values outside
                        // 0–65535. Nothing here limits the range.
                        if (int.TryParse(localportValue.ToString(), out int localport))
                        {
                            model.Localport = localport;
                        }
                    }
                }
                if (row.Table.Columns.Contains("LocalIP"))
                {
                    object localIPValue = row["LocalIP"];
                    if (!(localIPValue is null))
                    {
                        model.LocalIP = row["LocalIP"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TimeRefresh"))
                {
                    object timeRefreshValue = row["TimeRefresh"];
                    if (!(timeRefreshValue is null))
                    {
                        // TimeRefresh is a boolean and follows the same rule as the other flags.
                        if (!bool.TryParse(timeRefreshValue.ToString(), out bool timeRefresh))
                        {
                            timeRefresh = (timeRefreshValue.ToString() == "1");
                        }
                        model.TimeRefresh = timeRefresh;
                    }
                }
                if (row.Table.Columns.Contains("RemoteIP"))
                {
                    object remoteIPValue = row["RemoteIP"];
                    if (!(remoteIPValue is null))
                    {
                        model.RemoteIP = row["RemoteIP"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("RemotePort"))
                {
                    object remotePortValue = row["RemotePort"];
                    if (!(remotePortValue is null))
                    {
                        if (int.TryParse(remotePortValue.ToString(), out int remotePort))
                        {
                            model.RemotePort = remotePort;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BluetoothDeviceName"))
                {
                    object bluetoothDeviceNameValue = row["BluetoothDeviceName"];
                    if (!(bluetoothDeviceNameValue is null))
                    {
                        model.BluetoothDeviceName = row["BluetoothDeviceName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BluetoothAddress"))
                {
                    object bluetoothAddressValue = row["BluetoothAddress"];
                    if (!(bluetoothAddressValue is null))
                    {
                        model.BluetoothAddress = row["BluetoothAddress"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("StopBits"))
                {
                    object stopBitsValue = row["StopBits"];
                    if (!(stopBitsValue is null))
                    {
                        // StopBits and Parity, below, are cast from stored integers to their enums
                        // without validation, in the same way as ConnectMethod.
                        if (int.TryParse(stopBitsValue.ToString(), out int stopBits))
                        {
                            model.StopBits = (AlveTix.GalrerenComunication.StopBits)stopBits;
                        }
                    }
                }
                if (row.Table.Columns.Contains("Parity"))
                {
                    object parityValue = row["Parity"];
                    if (!(parityValue is null))
                    {
                        if (int.TryParse(parityValue.ToString(), out int parity))
                        {
                            model.Parity = (AlveTix.GalrerenComunication.Parity)parity;
                        }
                    }
                }

                // The model is returned with every readable column applied. Properties with no
                // usable column keep their constructor values.
                return model;
            }
            catch
            {
                // The exception is dropped with no logging. A null result means only that some
                // step threw, with no sign of which one.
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
            // The target comes from I's constructor. Only the thirteen properties below are
            // copied, and a null model throws on the next line.
            I newsection = new I();
            newsection.ID = model.ID;
            newsection.NAME = model.NAME;
            newsection.beginName = model.beginName;
            newsection.EndName = model.EndName;
            newsection.TaskId = model.TaskId;
            newsection.EDirPointName = model.EDirPointName;
            newsection.IsChoosed = model.IsChoosed;
            newsection.BaseN = model.BaseN;
            newsection.BaseE = model.BaseE;
            newsection.BeginN = model.BeginN;
            newsection.BeginE = model.BeginE;
            newsection.EndN = model.EndN;
            newsection.EndE = model.EndE;


            return newsection;

        }
        /// <summary>
        /// Builds a Section from a row using the same rules as ToInstrument. Optional columns are
        /// read as text, a failed parse keeps the default, a DBNull text cell becomes empty text,
        /// and any exception returns null.
        /// </summary>
        public static Section ToSection(this System.Data.DataRow row)
        {
            try
            {
                Section model = new Section();



                if (row.Table.Columns.Contains("ID"))
                {
                    object idValue = row["ID"];
                    if (!(idValue is null))
                    {
                        // ID and TaskId are parsed as long values. Text that is not a whole number
                        // leaves the property at its constructor value.
                        if (long.TryParse(idValue.ToString(), out long id))
                        {
                            model.ID = id;
                        }
                    }
                }
                if (row.Table.Columns.Contains("NAME"))
                {
                    object nameValue = row["NAME"];
                    if (!(nameValue is null))
                    {
                        // NAME, beginName, EndName and EDirPointName are stored as the cell's
                        // text. Their column names are matched exactly as written in the code.
                        model.NAME = row["NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("beginName"))
                {
                    object beginNameValue = row["beginName"];
                    if (!(beginNameValue is null))
                    {
                        model.beginName = row["beginName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("EndName"))
                {
                    object endNameValue = row["EndName"];
                    if (!(endNameValue is null))
                    {
                        model.EndName = row["EndName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    object taskIdValue = row["TaskId"];
                    if (!(taskIdValue is null))
                    {
                        if (long.TryParse(taskIdValue.ToString(), out long taskId))
                        {
                            model.TaskId = taskId;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EDirPointName"))
                {
                    object eDirPointNameValue = row["EDirPointName"];
                    if (!(eDirPointNameValue is null))
                    {
                        model.EDirPointName = row["EDirPointName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    object isChoosedValue = row["IsChoosed"];
                    if (!(isChoosedValue is null))
                    {
                        // IsChoosed accepts "True"/"False" or otherwise compares the text with
                        // "1". A DBNull cell sets it to false.
                        if (!bool.TryParse(isChoosedValue.ToString(), out bool isChoosed))
                        {
                            isChoosed = (isChoosedValue.ToString() == "1");
                        }
                        model.IsChoosed = isChoosed;
                    }
                }


                if (row.Table.Columns.Contains("BaseN"))
                {
                    object baseNValue = row["BaseN"];
                    if (!(baseNValue is null))
                    {
                        // Each coordinate, BaseN through EndE, is parsed separately with the
                        // current culture. One bad cell skips only its own property, and the
                        // others are still set.
                        if (double.TryParse(baseNValue.ToString(), out double baseN))
                        {
                            model.BaseN = baseN;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BaseE"))
                {
                    object baseEValue = row["BaseE"];
                    if (!(baseEValue is null))
                    {
                        if (double.TryParse(baseEValue.ToString(), out double baseE))
                        {
                            model.BaseE = baseE;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BeginN"))
                {
                    object beginNValue = row["BeginN"];
                    if (!(beginNValue is null))
                    {
                        if (double.TryParse(beginNValue.ToString(), out double beginN))
                        {
                            model.BeginN = beginN;
                        }
                    }
                }
                if (row.Table.Columns.Contains("BeginE"))
                {
                    object beginEValue = row["BeginE"];
                    if (!(beginEValue is null))
                    {
                        if (double.TryParse(beginEValue.ToString(), out double beginE))
                        {
                            model.BeginE = beginE;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EndN"))
                {
                    object endNValue = row["EndN"];
                    if (!(endNValue is null))
                    {
                        if (double.TryParse(endNValue.ToString(), out double endN))
                        {
                            model.EndN = endN;
                        }
                    }
                }
                if (row.Table.Columns.Contains("EndE"))
                {
                    object endEValue = row["EndE"];
                    if (!(endEValue is null))
                    {
                        if (double.TryParse(endEValue.ToString(), out double endE))
                        {
                            model.EndE = endE;
                        }
                    }
                }

                // The section is returned with each usable column applied and all other properties
                // at their defaults.
                return model;
            }
            catch
            {
                // Any failure, such as a null row, is turned into null with no details kept.
                return null;
            }
        }
        /// <summary>
        /// 克隆
        /// </summary>
        public static I Clone<I>(this StudyPoint model)
            where I : StudyPoint, new()
        {
            // The new point comes from I's parameterless constructor. Members that are not listed
            // keep their defaults, including any added by a derived I, and a null model throws on
            // the first read.
            I newStudyPoint = new I();
            newStudyPoint.POINT_NAME = model.POINT_NAME;
            // The position values and the six values that follow Z are copied as-is. No
            // recalculation happens in this method.
            newStudyPoint.N = model.N;
            newStudyPoint.E = model.E;
            newStudyPoint.Z = model.Z;
            newStudyPoint.IsControlPoint = model.IsControlPoint;
            newStudyPoint.IsStation = model.IsStation;
            newStudyPoint.IsPublicPoint = model.IsPublicPoint;
            newStudyPoint.IsInitialPoint = model.IsInitialPoint;
            newStudyPoint.TargetHeight = model.TargetHeight;
            newStudyPoint.STATION_HIGHT = model.STATION_HIGHT;
            newStudyPoint.Dnn = model.Dnn;
            newStudyPoint.Dee = model.Dee;
            newStudyPoint.Dzz = model.Dzz;
            newStudyPoint.Dne = model.Dne;
            newStudyPoint.Dnz = model.Dnz;
            newStudyPoint.Dez = model.Dez;
            // ID is assigned partway through the list. Each line sets one property independently,
            // so the order of these assignments only matters if a setter reads other properties.
            newStudyPoint.ID = model.ID;
            newStudyPoint.orglHar = model.orglHar;
            newStudyPoint.orglVar = model.orglVar;
            newStudyPoint.orglSd = model.orglSd;
            newStudyPoint.Har = model.Har;
            newStudyPoint.Var = model.Var;
            newStudyPoint.StationName = model.StationName;
            newStudyPoint.SEARCH_TIME = model.SEARCH_TIME;
            newStudyPoint.OnlyAngleUseful = model.OnlyAngleUseful;
            newStudyPoint.IsSpareControlPoint = model.IsSpareControlPoint;
            // StationId, BackSightId, InstrumentID, ReflectorId and ResectionRecordId are copied
            // along with their matching names, so the clone points to the same related records as
            // the source.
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
            // Reflector is assigned directly from model, in the same way as the scalar properties
            // around it.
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


            // The clone holds every listed property of model. model itself is not modified.
            return newStudyPoint;
        }
    }
}
