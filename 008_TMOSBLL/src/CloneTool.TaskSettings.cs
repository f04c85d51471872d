using System;
using System.Data;
using System.Runtime.CompilerServices;
using TMOS_DAL.MODEL;
using TsControl.Manager.TempPressureProvider;
using TsControlor;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL
{
    /// <summary>
    /// TMOS_DAL.MODEL下面的所有模型实体类的深度克隆的封装
    /// </summary>
    public static partial class CloneTool
    {
        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.TaskSelfDefineArgs模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this TaskSelfDefineArgs model) where I : TaskSelfDefineArgs, new()
        {
            // The constraint lets a caller copy into TaskSelfDefineArgs or any subclass with a
            // parameterless constructor; for a subclass only the four members assigned below come
            // from model, and anything the subclass adds keeps what its constructor gives it.
            // There is no null guard, so a null model throws NullReferenceException at the first
            // read of model.ID.
            I item = new I();
            item.ID = model.ID;
            item.TaskId = model.TaskId;
            item.ArgsType = model.ArgsType;
            // UserData is assigned directly rather than rebuilt, in the same way as the three
            // numeric members above it.
            item.UserData = model.UserData;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为任务自定义初始化数据实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的TaskSelfDefineArgs对象实例，这个过程中出现了错误，返回null</returns>
        public static TaskSelfDefineArgs ToTaskSelfDefineArgs(this DataRow row)
        {
            // Any exception raised while reading the row or setting a property is caught below and
            // turns the whole result into null. Examples are a null row, or a row whose RowState
            // is Deleted, whose values throw DeletedRowInaccessibleException when read. Callers
            // must therefore test for null rather than expect a partly filled object.
            try
            {
                // A fresh item is built on every call, so no instance is shared between converted
                // rows.
                TaskSelfDefineArgs item = new TaskSelfDefineArgs();
                // Every column is optional: when the table has no such column the property keeps
                // whatever the TaskSelfDefineArgs constructor left in it, so a query that selects
                // only some columns still converts.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    // The cell is rendered as text and reparsed instead of cast, so an ID stored
                    // as Int32, Int64, decimal or string converts the same way. A database NULL
                    // arrives as DBNull.Value, which passes the null test, but its text does not
                    // parse, so ID keeps its default; for example "42" sets ID to 42 while "4.2"
                    // changes nothing.
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    // TaskId follows the same long rule; a leading sign is allowed by
                    // long.TryParse, so a stored "-1" is accepted as -1.
                    var taskIdValue = row["TaskId"];
                    long taskId;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        item.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("ArgsType"))
                {
                    var argsTypeValue = row["ArgsType"];
                    int argsType;
                    // ArgsType is parsed as int, so a value outside the Int32 range, such as
                    // 3000000000, fails the parse and ArgsType keeps its default instead of
                    // wrapping around.
                    if (argsTypeValue != null && int.TryParse(argsTypeValue.ToString(), out argsType))
                    {
                        item.ArgsType = argsType;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    var userDataValue = row["UserData"];
                    // Text columns take whatever the cell renders as, with no parsing; a database
                    // NULL passes this test as DBNull.Value and becomes an empty string, not null.
                    if (userDataValue != null)
                    {
                        // The cell is read a second time by name here; it is the same value
                        // already held in userDataValue.
                        item.UserData = row["UserData"].ToString();
                    }
                }

                return item;
            }
            catch
            {
                // The caught exception is discarded, so the null result is the only sign that
                // conversion failed.
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.StationTaskState模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this StationTaskState model) where I : StationTaskState, new()
        {
            I item = new I();
            item.ID = model.ID;
            item.CYC = model.CYC;
            item.CH = model.CH;
            item.TaskId = model.TaskId;
            item.StationId = model.StationId;
            item.TeamId = model.TeamId;
            item.TeamSize = model.TeamSize;
            item.CurrentPointId = model.CurrentPointId;
            item.IsLeftSide = model.IsLeftSide;
            // UsedMsMethod is copied as its enum value with no check against the defined members.
            item.UsedMsMethod = model.UsedMsMethod;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为任务测站实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的StationTaskState对象实例，这个过程中出现了错误，返回null</returns>
        public static StationTaskState ToStationTaskState(this DataRow row)
        {
            // As in the other converters, a failure anywhere inside this block drops the partly
            // filled item and the method yields null.
            try
            {
                StationTaskState item = new StationTaskState();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                // CYC and CH are parsed as int while the identifier columns use long, so a large
                // value such as 5000000000 in CYC fails and leaves CYC at its default.
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cycValue = row["CYC"];
                    int cyc;
                    if (cycValue != null && int.TryParse(cycValue.ToString(), out cyc))
                    {
                        item.CYC = cyc;
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var chValue = row["CH"];
                    int ch;
                    if (chValue != null && int.TryParse(chValue.ToString(), out ch))
                    {
                        item.CH = ch;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    long taskId;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        item.TaskId = taskId;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    long stationId;
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out stationId))
                    {
                        item.StationId = stationId;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    var teamIdValue = row["TeamId"];
                    long teamId;
                    if (teamIdValue != null && long.TryParse(teamIdValue.ToString(), out teamId))
                    {
                        item.TeamId = teamId;
                    }
                }
                // TeamSize goes through long.TryParse. A decimal cell rendered as "3.0" does not
                // parse and leaves TeamSize at its default, while "3" gives 3.
                if (row.Table.Columns.Contains("TeamSize"))
                {
                    var teamSizeValue = row["TeamSize"];
                    long teamSize;
                    if (teamSizeValue != null && long.TryParse(teamSizeValue.ToString(), out teamSize))
                    {
                        item.TeamSize = teamSize;
                    }
                }
                if (row.Table.Columns.Contains("CurrentPointId"))
                {
                    // Whitespace around the digits, as in " 7 ", still parses, because the default
                    // integer style allows leading and trailing white space.
                    var currentPointIdValue = row["CurrentPointId"];
                    long currentPointId;
                    if (currentPointIdValue != null && long.TryParse(currentPointIdValue.ToString(), out currentPointId))
                    {
                        item.CurrentPointId = currentPointId;
                    }
                }
                if (row.Table.Columns.Contains("IsLeftSide"))
                {
                    var isLeftSideValue = row["IsLeftSide"];
                    if (isLeftSideValue != null)
                    {
                        // Booleans accept two encodings. bool.TryParse handles "True" or "False"
                        // in any letter case, which is how a Boolean cell renders. Any other text
                        // falls back to a comparison with "1". Traced: an integer cell 1 renders
                        // "1", fails TryParse and gives true; 0, 2, "yes" or a database NULL all
                        // give false.
                        if (!bool.TryParse(isLeftSideValue.ToString(), out bool isLeftSide))
                        {
                            isLeftSide = isLeftSideValue.ToString() == "1";
                        }
                        // Unlike the numeric columns, a present IsLeftSide column always
                        // overwrites the property, so an unparseable or NULL cell sets it to false
                        // rather than leaving the default untouched.
                        item.IsLeftSide = isLeftSide;
                    }
                }
                if (row.Table.Columns.Contains("UsedMsMethod"))
                {
                    var usedMsMethodValue = row["UsedMsMethod"];
                    int usedMsMethod;
                    // The integer is cast straight to TsControlor.Model.MsMethod; C# permits any
                    // int in such a cast, so a stored number with no matching enum member still
                    // becomes an MsMethod value.
                    if (usedMsMethodValue != null && int.TryParse(usedMsMethodValue.ToString(), out usedMsMethod))
                    {
                        item.UsedMsMethod = (TsControlor.Model.MsMethod)usedMsMethod;
                    }
                }

                // The item is returned even when no known column was present, so a non-null result
                // does not by itself show that the row held station data.
                return item;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.TaskTeam模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this TaskTeam model) where I : TaskTeam, new()
        {
            // Six members are copied: four long identifiers and the TeamName and BaseDir values,
            // which are assigned directly.
            I item = new I();
            item.ID = model.ID;
            item.TaskId = model.TaskId;
            item.TeamId = model.TeamId;
            item.BaseDirPointId = model.BaseDirPointId;
            item.TeamName = model.TeamName;
            item.BaseDir = model.BaseDir;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为编组方案名称表实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的TaskTeam对象实例，这个过程中出现了错误，返回null</returns>
        public static TaskTeam ToTaskTeam(this DataRow row)
        {
            // Any exception, for example from a null or deleted row, makes this converter return
            // null instead of propagating.
            try
            {
                TaskTeam item = new TaskTeam();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    long taskId;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        item.TaskId = taskId;
                    }
                }
                // TeamId is read as long like the other identifiers; a NULL cell leaves it at the
                // TaskTeam default.
                if (row.Table.Columns.Contains("TeamId"))
                {
                    var teamIdValue = row["TeamId"];
                    long teamId;
                    if (teamIdValue != null && long.TryParse(teamIdValue.ToString(), out teamId))
                    {
                        item.TeamId = teamId;
                    }
                }
                // BaseDirPointId is parsed as a long identifier, while the BaseDir column next to
                // it is kept as text with no parsing.
                if (row.Table.Columns.Contains("BaseDirPointId"))
                {
                    var baseDirPointIdValue = row["BaseDirPointId"];
                    long baseDirPointId;
                    if (baseDirPointIdValue != null && long.TryParse(baseDirPointIdValue.ToString(), out baseDirPointId))
                    {
                        item.BaseDirPointId = baseDirPointId;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    var teamNameValue = row["TeamName"];
                    if (teamNameValue != null)
                    {
                        // A NULL TeamName cell becomes an empty string here, so code that tests
                        // TeamName for null after loading will not see a stored NULL as null.
                        item.TeamName = row["TeamName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var baseDirValue = row["BaseDir"];
                    if (baseDirValue != null)
                    {
                        item.BaseDir = row["BaseDir"].ToString();
                    }
                }

                // A row lacking all six columns still returns a TaskTeam holding only constructor
                // defaults.
                return item;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.TempPressureProviderInfo模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this TempPressureProviderInfo model) where I : TempPressureProviderInfo, new()
        {
            // Eighteen members are copied one by one, including the mean-error limits, the three
            // min/max pairs and the three timing integers; no relation between a minimum and its
            // maximum is checked or adjusted.
            I item = new I();
            item.ID = model.ID;
            item.ProviderName = model.ProviderName;
            item.InstrumentId = model.InstrumentId;
            item.UserData = model.UserData;
            item.SeverIp = model.SeverIp;
            item.SeverPort = model.SeverPort;
            item.MaxTempMeanError = model.MaxTempMeanError;
            item.MaxPressMeanError = model.MaxPressMeanError;
            item.MaxHumidityMeanError = model.MaxHumidityMeanError;
            item.MaxTemp = model.MaxTemp;
            item.MinTemp = model.MinTemp;
            item.MaxPress = model.MaxPress;
            item.MinPress = model.MinPress;
            item.MaxHumidity = model.MaxHumidity;
            item.MinHumidity = model.MinHumidity;
            item.ReadInterval = model.ReadInterval;
            item.MinReadTime = model.MinReadTime;
            item.MaxReadTime = model.MaxReadTime;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为环境温度/气压参数实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的TempPressureProviderInfo对象实例，这个过程中出现了错误，返回null</returns>
        public static TempPressureProviderInfo ToTempPressureProviderInfo(this DataRow row)
        {
            // As with the other converters, any exception during reading or assignment yields null
            // for the whole row.
            try
            {
                TempPressureProviderInfo item = new TempPressureProviderInfo();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                // ProviderName is kept as text; a NULL cell becomes an empty string.
                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var providerNameValue = row["ProviderName"];
                    if (providerNameValue != null)
                    {
                        item.ProviderName = row["ProviderName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var instrumentIdValue = row["InstrumentId"];
                    long instrumentId;
                    if (instrumentIdValue != null && long.TryParse(instrumentIdValue.ToString(), out instrumentId))
                    {
                        item.InstrumentId = instrumentId;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    var userDataValue = row["UserData"];
                    if (userDataValue != null)
                    {
                        item.UserData = row["UserData"].ToString();
                    }
                }
                // SeverIp is stored as text without parsing, whereas SeverPort below must parse as
                // an int.
                if (row.Table.Columns.Contains("SeverIp"))
                {
                    var severIpValue = row["SeverIp"];
                    if (severIpValue != null)
                    {
                        item.SeverIp = row["SeverIp"].ToString();
                    }
                }
                // SeverPort is parsed as int with no range check, so a stored 70000 is accepted as
                // it is, while a non-numeric cell leaves the default.
                if (row.Table.Columns.Contains("SeverPort"))
                {
                    var severPortValue = row["SeverPort"];
                    int severPort;
                    if (severPortValue != null && int.TryParse(severPortValue.ToString(), out severPort))
                    {
                        item.SeverPort = severPort;
                    }
                }
                // The double columns are parsed with the current culture, the same culture the
                // cell's ToString used, so a numeric cell such as the double 0.2 renders and
                // parses back to 0.2.
                if (row.Table.Columns.Contains("MaxTempMeanError"))
                {
                    var maxTempMeanErrorValue = row["MaxTempMeanError"];
                    double maxTempMeanError;
                    if (maxTempMeanErrorValue != null && double.TryParse(maxTempMeanErrorValue.ToString(), out maxTempMeanError))
                    {
                        item.MaxTempMeanError = maxTempMeanError;
                    }
                }
                if (row.Table.Columns.Contains("MaxPressMeanError"))
                {
                    var maxPressMeanErrorValue = row["MaxPressMeanError"];
                    double maxPressMeanError;
                    if (maxPressMeanErrorValue != null && double.TryParse(maxPressMeanErrorValue.ToString(), out maxPressMeanError))
                    {
                        item.MaxPressMeanError = maxPressMeanError;
                    }
                }
                if (row.Table.Columns.Contains("MaxHumidityMeanError"))
                {
                    var maxHumidityMeanErrorValue = row["MaxHumidityMeanError"];
                    double maxHumidityMeanError;
                    if (maxHumidityMeanErrorValue != null && double.TryParse(maxHumidityMeanErrorValue.ToString(), out maxHumidityMeanError))
                    {
                        item.MaxHumidityMeanError = maxHumidityMeanError;
                    }
                }
                // The six range bounds are read independently; a row with MaxTemp present and
                // MinTemp missing yields an object whose MinTemp is still the constructor default.
                if (row.Table.Columns.Contains("MaxTemp"))
                {
                    var maxTempValue = row["MaxTemp"];
                    double maxTemp;
                    if (maxTempValue != null && double.TryParse(maxTempValue.ToString(), out maxTemp))
                    {
                        item.MaxTemp = maxTemp;
                    }
                }
                if (row.Table.Columns.Contains("MinTemp"))
                {
                    var minTempValue = row["MinTemp"];
                    double minTemp;
                    if (minTempValue != null && double.TryParse(minTempValue.ToString(), out minTemp))
                    {
                        item.MinTemp = minTemp;
                    }
                }
                if (row.Table.Columns.Contains("MaxPress"))
                {
                    var maxPressValue = row["MaxPress"];
                    double maxPress;
                    if (maxPressValue != null && double.TryParse(maxPressValue.ToString(), out maxPress))
                    {
                        item.MaxPress = maxPress;
                    }
                }
                if (row.Table.Columns.Contains("MinPress"))
                {
                    var minPressValue = row["MinPress"];
                    double minPress;
                    if (minPressValue != null && double.TryParse(minPressValue.ToString(), out minPress))
                    {
                        item.MinPress = minPress;
                    }
                }
                if (row.Table.Columns.Contains("MaxHumidity"))
                {
                    var maxHumidityValue = row["MaxHumidity"];
                    double maxHumidity;
                    if (maxHumidityValue != null && double.TryParse(maxHumidityValue.ToString(), out maxHumidity))
                    {
                        item.MaxHumidity = maxHumidity;
                    }
                }
                if (row.Table.Columns.Contains("MinHumidity"))
                {
                    var minHumidityValue = row["MinHumidity"];
                    double minHumidity;
                    if (minHumidityValue != null && double.TryParse(minHumidityValue.ToString(), out minHumidity))
                    {
                        item.MinHumidity = minHumidity;
                    }
                }
                // ReadInterval, MinReadTime and MaxReadTime are integers; a REAL cell such as 1.5
                // renders "1.5", fails int.TryParse and leaves the property at its default rather
                // than truncating to 1.
                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var readIntervalValue = row["ReadInterval"];
                    int readInterval;
                    if (readIntervalValue != null && int.TryParse(readIntervalValue.ToString(), out readInterval))
                    {
                        item.ReadInterval = readInterval;
                    }
                }
                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var minReadTimeValue = row["MinReadTime"];
                    int minReadTime;
                    if (minReadTimeValue != null && int.TryParse(minReadTimeValue.ToString(), out minReadTime))
                    {
                        item.MinReadTime = minReadTime;
                    }
                }
                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var maxReadTimeValue = row["MaxReadTime"];
                    int maxReadTime;
                    if (maxReadTimeValue != null && int.TryParse(maxReadTimeValue.ToString(), out maxReadTime))
                    {
                        item.MaxReadTime = maxReadTime;
                    }
                }

                // The returned object is built only from the columns present, so callers that need
                // every bound must supply all of them in the query.
                return item;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.ThreeDPointGroup模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this ThreeDPointGroup model) where I : ThreeDPointGroup, new()
        {
            // Four members are copied: ID, the FitType enum value, the Name text and the IsChoosed
            // flag.
            I item = new I();
            item.ID = model.ID;
            item.FitType = model.FitType;
            item.Name = model.Name;
            item.IsChoosed = model.IsChoosed;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为点云模型中的点簇记录实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的ThreeDPointGroup对象实例，这个过程中出现了错误，返回null</returns>
        public static ThreeDPointGroup ToThreeDPointGroup(this DataRow row)
        {
            try
            {
                ThreeDPointGroup item = new ThreeDPointGroup();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("FitType"))
                {
                    var fitTypeValue = row["FitType"];
                    int fitType;
                    if (fitTypeValue != null && int.TryParse(fitTypeValue.ToString(), out fitType))
                    {
                        // The int is cast to TMOS_DAL.MODEL.FitType without an Enum.IsDefined
                        // check, so any stored number is accepted as a FitType.
                        item.FitType = (TMOS_DAL.MODEL.FitType)fitType;
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    var nameValue = row["Name"];
                    if (nameValue != null)
                    {
                        // Name is read again by column name and rendered as text; a NULL cell
                        // gives an empty string.
                        item.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    var isChoosedValue = row["IsChoosed"];
                    if (isChoosedValue != null)
                    {
                        // Same two-step boolean rule as IsLeftSide: "True" or "false" parse
                        // directly and only "1" otherwise means true. For example, a stored 0 or a
                        // NULL cell sets IsChoosed to false, overwriting the default.
                        if (!bool.TryParse(isChoosedValue.ToString(), out bool isChoosed))
                        {
                            isChoosed = isChoosedValue.ToString() == "1";
                        }
                        item.IsChoosed = isChoosed;
                    }
                }

                // A group row without any of these columns still returns a ThreeDPointGroup with
                // default members.
                return item;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.ThreeDPointGroupMember模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this ThreeDPointGroupMember model) where I : ThreeDPointGroupMember, new()
        {
            // StudyPoint is assigned before N, E and Z, the same order ToThreeDPointGroupMember
            // uses, so the N, E and Z values taken from model are the last ones written to the
            // copy.
            I item = new I();
            item.ID = model.ID;
            item.POINT_NAME = model.POINT_NAME;
            item.PointId = model.PointId;
            item.GroupId = model.GroupId;
            item.StudyPoint = model.StudyPoint;
            item.N = model.N;
            item.E = model.E;
            item.Z = model.Z;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为点云模型中的点簇的点簇点成员实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的ThreeDPointGroupMember对象实例，这个过程中出现了错误，返回null</returns>
        public static ThreeDPointGroupMember ToThreeDPointGroupMember(this DataRow row)
        {
            try
            {
                ThreeDPointGroupMember item = new ThreeDPointGroupMember();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                // The column key "POINT_NAME" matches the property name in its upper-case form,
                // unlike the other mixed-case keys in this converter.
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var pointNameValue = row["POINT_NAME"];
                    if (pointNameValue != null)
                    {
                        item.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var pointIdValue = row["PointId"];
                    long pointId;
                    if (pointIdValue != null && long.TryParse(pointIdValue.ToString(), out pointId))
                    {
                        item.PointId = pointId;
                    }
                }
                if (row.Table.Columns.Contains("GroupId"))
                {
                    var groupIdValue = row["GroupId"];
                    long groupId;
                    if (groupIdValue != null && long.TryParse(groupIdValue.ToString(), out groupId))
                    {
                        item.GroupId = groupId;
                    }
                }
                // StudyPoint is read first, because N, E and Z are stored on it.
                if (row.Table.Columns.Contains("StudyPoint"))
                {
                    var studyPointValue = row["StudyPoint"];
                    if (studyPointValue != null)
                    {
                        // The cell is used only if it already holds a StudyPoint object, as a
                        // column of object type can. A string, a number or DBNull.Value fails the
                        // as-cast, and ?? keeps the StudyPoint the new member already had, so this
                        // column never aborts the conversion.
                        item.StudyPoint = studyPointValue as StudyPoint ?? item.StudyPoint;
                    }
                }
                // N, E and Z are parsed as doubles, and each is set only when its own column is
                // present and parses. A row with N and E but a NULL Z therefore keeps Z at
                // whatever the object held after the StudyPoint step.
                if (row.Table.Columns.Contains("N"))
                {
                    var nValue = row["N"];
                    double n;
                    if (nValue != null && double.TryParse(nValue.ToString(), out n))
                    {
                        item.N = n;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var eValue = row["E"];
                    double e;
                    if (eValue != null && double.TryParse(eValue.ToString(), out e))
                    {
                        item.E = e;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var zValue = row["Z"];
                    double z;
                    if (zValue != null && double.TryParse(zValue.ToString(), out z))
                    {
                        item.Z = z;
                    }
                }

                // Null comes back only on an exception; missing or unparseable coordinates alone
                // never cause it.
                return item;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.TraverseSetting模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this TraverseSetting model) where I : TraverseSetting, new()
        {
            // Sixteen members are copied one assignment each; MaxTraverseLenght and
            // AvgTraverseLenght use the same spelling here as the column names read in
            // ToTraverseSetting.
            I item = new I();
            item.ID = model.ID;
            item.TaskId = model.TaskId;
            item.CHCount = model.CHCount;
            item.MaxTraverseLenght = model.MaxTraverseLenght;
            item.AvgTraverseLenght = model.AvgTraverseLenght;
            item.HarMeanError = model.HarMeanError;
            item.AvgHdMeanError = model.AvgHdMeanError;
            item.RelativeHdMeanError = model.RelativeHdMeanError;
            item.AzimuthClosureError = model.AzimuthClosureError;
            item.TraRelatClosureError = model.TraRelatClosureError;
            item.HarDiffBetweenCh = model.HarDiffBetweenCh;
            item.BetweenChHdDiff = model.BetweenChHdDiff;
            item.VarDiffBetweenCh = model.VarDiffBetweenCh;
            item.BetweenChIndexErrorDiff = model.BetweenChIndexErrorDiff;
            item.DoubleCDiffInnerCh = model.DoubleCDiffInnerCh;
            item.HdReadingDiff = model.HdReadingDiff;

            return item;
        }

        /// <summary>
        /// 将数据库返回的DataRow类实例转化为导线平差设置表实体类
        /// </summary>
        /// <param name="row">数据集中的一行</param>
        /// <returns>转化后的TraverseSetting对象实例，这个过程中出现了错误，返回null</returns>
        public static TraverseSetting ToTraverseSetting(this DataRow row)
        {
            // An exception anywhere below discards the partly read settings and the method returns
            // null.
            try
            {
                TraverseSetting item = new TraverseSetting();
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    long id;
                    if (idValue != null && long.TryParse(idValue.ToString(), out id))
                    {
                        item.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    long taskId;
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out taskId))
                    {
                        item.TaskId = taskId;
                    }
                }
                // CHCount, BetweenChIndexErrorDiff and HdReadingDiff are the only int-typed
                // columns in this converter; the other tolerance columns are parsed as doubles.
                if (row.Table.Columns.Contains("CHCount"))
                {
                    var chCountValue = row["CHCount"];
                    int chCount;
                    if (chCountValue != null && int.TryParse(chCountValue.ToString(), out chCount))
                    {
                        item.CHCount = chCount;
                    }
                }
                // The column name must be spelled MaxTraverseLenght exactly; a column spelled
                // otherwise counts as absent and the property keeps its default with no error
                // raised.
                if (row.Table.Columns.Contains("MaxTraverseLenght"))
                {
                    var maxTraverseLenghtValue = row["MaxTraverseLenght"];
                    double maxTraverseLenght;
                    if (maxTraverseLenghtValue != null && double.TryParse(maxTraverseLenghtValue.ToString(), out maxTraverseLenght))
                    {
                        item.MaxTraverseLenght = maxTraverseLenght;
                    }
                }
                if (row.Table.Columns.Contains("AvgTraverseLenght"))
                {
                    var avgTraverseLenghtValue = row["AvgTraverseLenght"];
                    double avgTraverseLenght;
                    if (avgTraverseLenghtValue != null && double.TryParse(avgTraverseLenghtValue.ToString(), out avgTraverseLenght))
                    {
                        item.AvgTraverseLenght = avgTraverseLenght;
                    }
                }
                if (row.Table.Columns.Contains("HarMeanError"))
                {
                    var harMeanErrorValue = row["HarMeanError"];
                    double harMeanError;
                    if (harMeanErrorValue != null && double.TryParse(harMeanErrorValue.ToString(), out harMeanError))
                    {
                        item.HarMeanError = harMeanError;
                    }
                }
                if (row.Table.Columns.Contains("AvgHdMeanError"))
                {
                    var avgHdMeanErrorValue = row["AvgHdMeanError"];
                    double avgHdMeanError;
                    if (avgHdMeanErrorValue != null && double.TryParse(avgHdMeanErrorValue.ToString(), out avgHdMeanError))
                    {
                        item.AvgHdMeanError = avgHdMeanError;
                    }
                }
                if (row.Table.Columns.Contains("RelativeHdMeanError"))
                {
                    var relativeHdMeanErrorValue = row["RelativeHdMeanError"];
                    double relativeHdMeanError;
                    if (relativeHdMeanErrorValue != null && double.TryParse(relativeHdMeanErrorValue.ToString(), out relativeHdMeanError))
                    {
                        item.RelativeHdMeanError = relativeHdMeanError;
                    }
                }
                if (row.Table.Columns.Contains("AzimuthClosureError"))
                {
                    var azimuthClosureErrorValue = row["AzimuthClosureError"];
                    double azimuthClosureError;
                    if (azimuthClosureErrorValue != null && double.TryParse(azimuthClosureErrorValue.ToString(), out azimuthClosureError))
                    {
                        item.AzimuthClosureError = azimuthClosureError;
                    }
                }
                if (row.Table.Columns.Contains("TraRelatClosureError"))
                {
                    var traRelatClosureErrorValue = row["TraRelatClosureError"];
                    double traRelatClosureError;
                    if (traRelatClosureErrorValue != null && double.TryParse(traRelatClosureErrorValue.ToString(), out traRelatClosureError))
                    {
                        item.TraRelatClosureError = traRelatClosureError;
                    }
                }
                if (row.Table.Columns.Contains("HarDiffBetweenCh"))
                {
                    var harDiffBetweenChValue = row["HarDiffBetweenCh"];
                    double harDiffBetweenCh;
                    if (harDiffBetweenChValue != null && double.TryParse(harDiffBetweenChValue.ToString(), out harDiffBetweenCh))
                    {
                        item.HarDiffBetweenCh = harDiffBetweenCh;
                    }
                }
                if (row.Table.Columns.Contains("BetweenChHdDiff"))
                {
                    var betweenChHdDiffValue = row["BetweenChHdDiff"];
                    double betweenChHdDiff;
                    if (betweenChHdDiffValue != null && double.TryParse(betweenChHdDiffValue.ToString(), out betweenChHdDiff))
                    {
                        item.BetweenChHdDiff = betweenChHdDiff;
                    }
                }
                if (row.Table.Columns.Contains("VarDiffBetweenCh"))
                {
                    var varDiffBetweenChValue = row["VarDiffBetweenCh"];
                    double varDiffBetweenCh;
                    if (varDiffBetweenChValue != null && double.TryParse(varDiffBetweenChValue.ToString(), out varDiffBetweenCh))
                    {
                        item.VarDiffBetweenCh = varDiffBetweenCh;
                    }
                }
                // BetweenChIndexErrorDiff is parsed as int while the neighbouring difference
                // limits are doubles, so a stored 2.5 fails the parse and leaves the default,
                // whereas 2 is accepted.
                if (row.Table.Columns.Contains("BetweenChIndexErrorDiff"))
                {
                    var betweenChIndexErrorDiffValue = row["BetweenChIndexErrorDiff"];
                    int betweenChIndexErrorDiff;
                    if (betweenChIndexErrorDiffValue != null && int.TryParse(betweenChIndexErrorDiffValue.ToString(), out betweenChIndexErrorDiff))
                    {
                        item.BetweenChIndexErrorDiff = betweenChIndexErrorDiff;
                    }
                }
                if (row.Table.Columns.Contains("DoubleCDiffInnerCh"))
                {
                    var doubleCDiffInnerChValue = row["DoubleCDiffInnerCh"];
                    double doubleCDiffInnerCh;
                    if (doubleCDiffInnerChValue != null && double.TryParse(doubleCDiffInnerChValue.ToString(), out doubleCDiffInnerCh))
                    {
                        item.DoubleCDiffInnerCh = doubleCDiffInnerCh;
                    }
                }
                // The same int rule holds for HdReadingDiff: a decimal cell holding 3.00 renders
                // "3.00" and is rejected, leaving the default.
                if (row.Table.Columns.Contains("HdReadingDiff"))
                {
                    var hdReadingDiffValue = row["HdReadingDiff"];
                    int hdReadingDiff;
                    if (hdReadingDiffValue != null && int.TryParse(hdReadingDiffValue.ToString(), out hdReadingDiff))
                    {
                        item.HdReadingDiff = hdReadingDiff;
                    }
                }

                return item;
            }
            catch
            {
                // Null here means some step threw; a row that lacks every column still converts to
                // a TraverseSetting filled with constructor defaults.
                return null;
            }

        }


        /// <summary>
        /// 深度克隆TMOS_DAL.MODEL.UniteCalTaskRelate模型实体类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="model">目标模型类的实例</param>
        public static I Clone<I>(this UniteCalTaskRelate model) where I : UniteCalTaskRelate, new()
        {
            I item = new I();
            item.ID = model.ID;
            item.TaskId = model.TaskId;
            item.RelayTaskId = model.RelayTaskId;
            item.TaskName = model.TaskName;
            item.IsChoosed = model.IsChoosed;

            return item;
        }

    }
}
