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
            // This builds an instance of the requested type I, so a caller can get a copy typed as
            // a derived class. Any extra members the derived class adds stay at their own defaults
            // because only the listed base members are copied.
            I item = new I();
            // Fields are copied one by one. A null model throws NullReferenceException here,
            // because this method has no catch.
            item.ID = model.ID;
            item.TaskId = model.TaskId;
            item.ArgsType = model.ArgsType;
            // The string reference is shared with the source. Strings are immutable, so a change
            // to the copy cannot affect the original.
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
            // Any exception raised while reading the row is swallowed here and turns into a null
            // result, so callers must check for null. For example, a null row, or a row that was
            // deleted and can no longer be read, both end up at the catch below.
            try
            {
                TaskSelfDefineArgs item = new TaskSelfDefineArgs();
                // Each column is optional. When the table lacks a column, the property keeps the
                // default that the constructor gave it, so a partial SELECT still yields a record.
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    // The cell is converted to text and then parsed. That way the same code
                    // accepts a numeric cell, a string cell or a cell of another integer type. A
                    // DBNull cell or non-numeric text fails the parse, and the property keeps its
                    // default instead of throwing.
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var cell = row["TaskId"];
                    long data;
                    // A value outside the long range fails TryParse and is skipped, so no overflow
                    // exception reaches the catch.
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TaskId = data;
                    }
                }
                if (row.Table.Columns.Contains("ArgsType"))
                {
                    var cell = row["ArgsType"];
                    int data;
                    // The int parse rejects fractional text such as "2.0" and values above
                    // int.MaxValue. In both cases ArgsType stays at its default.
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.ArgsType = data;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    var cell = row["UserData"];
                    // A DataRow indexer returns DBNull.Value rather than null for an empty cell,
                    // so this check lets DBNull through. UserData then receives DBNull's text form
                    // instead of staying at its default.
                    if (cell != null)
                    {
                        item.UserData = row["UserData"].ToString();
                    }
                }

                return item;
            }
            catch
            {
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
            // This copies only the listed members into a new I. Adding a property to
            // StationTaskState needs a matching line here, or the copy keeps that property's
            // default.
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
            // UsedMsMethod is an enum value, so the copy is independent of the source.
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
            try
            {
                // Start from a fresh record so that missing columns fall back to constructor
                // defaults.
                StationTaskState item = new StationTaskState();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("CYC"))
                {
                    var cell = row["CYC"];
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.CYC = data;
                    }
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var cell = row["CH"];
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.CH = data;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var cell = row["TaskId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TaskId = data;
                    }
                }
                if (row.Table.Columns.Contains("StationId"))
                {
                    var cell = row["StationId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.StationId = data;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    var cell = row["TeamId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TeamId = data;
                    }
                }
                if (row.Table.Columns.Contains("TeamSize"))
                {
                    var cell = row["TeamSize"];
                    // TeamSize is read as a long, like the id columns. A cell holding "3" gives 3,
                    // and "3.5" leaves the default.
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TeamSize = data;
                    }
                }
                if (row.Table.Columns.Contains("CurrentPointId"))
                {
                    var cell = row["CurrentPointId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.CurrentPointId = data;
                    }
                }
                if (row.Table.Columns.Contains("IsLeftSide"))
                {
                    var cell = row["IsLeftSide"];
                    if (cell != null)
                    {
                        // Text such as "True" or "false" goes through bool.TryParse. Any other
                        // text counts as true only when it is exactly "1". For example, "1" gives
                        // true, while "0", "yes" and DBNull give false.
                        if (!bool.TryParse(cell.ToString(), out bool data))
                        {
                            data = cell.ToString() == "1";
                        }
                        // Unlike the numeric columns, this assignment always runs once the column
                        // exists. An unreadable cell therefore overwrites the default with false
                        // rather than leaving it alone.
                        item.IsLeftSide = data;
                    }
                }
                if (row.Table.Columns.Contains("UsedMsMethod"))
                {
                    var cell = row["UsedMsMethod"];
                    int data;
                    // The number is cast to MsMethod without a range check. Any int that parses is
                    // stored, even one that matches no named member.
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        // The cast keeps the raw number. For example, a cell holding 7 becomes
                        // (MsMethod)7 whether or not that value is defined.
                        item.UsedMsMethod = (TsControlor.Model.MsMethod)data;
                    }
                }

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
            try
            {
                // Missing columns keep their defaults. Text columns below accept any cell, and
                // numeric ones only parse on success.
                TaskTeam item = new TaskTeam();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var cell = row["TaskId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TaskId = data;
                    }
                }
                if (row.Table.Columns.Contains("TeamId"))
                {
                    var cell = row["TeamId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TeamId = data;
                    }
                }
                if (row.Table.Columns.Contains("BaseDirPointId"))
                {
                    var cell = row["BaseDirPointId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.BaseDirPointId = data;
                    }
                }
                if (row.Table.Columns.Contains("TeamName"))
                {
                    var cell = row["TeamName"];
                    // As with the other text columns, DBNull passes this check and is stored as
                    // its text form.
                    if (cell != null)
                    {
                        item.TeamName = row["TeamName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var cell = row["BaseDir"];
                    if (cell != null)
                    {
                        item.BaseDir = row["BaseDir"].ToString();
                    }
                }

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
            // Every limit and connection setting is copied. A property left out of this list would
            // be silently reset to its default in the copy.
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
            try
            {
                // Each column below is optional. A parse failure affects only that one property,
                // and the rest of the record is still filled.
                TempPressureProviderInfo item = new TempPressureProviderInfo();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var cell = row["ProviderName"];
                    if (cell != null)
                    {
                        item.ProviderName = row["ProviderName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var cell = row["InstrumentId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.InstrumentId = data;
                    }
                }
                if (row.Table.Columns.Contains("UserData"))
                {
                    var cell = row["UserData"];
                    if (cell != null)
                    {
                        item.UserData = row["UserData"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SeverIp"))
                {
                    var cell = row["SeverIp"];
                    if (cell != null)
                    {
                        item.SeverIp = row["SeverIp"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("SeverPort"))
                {
                    var cell = row["SeverPort"];
                    // The port must parse as an int. A non-numeric cell leaves the default port.
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.SeverPort = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxTempMeanError"))
                {
                    var cell = row["MaxTempMeanError"];
                    // The limits below are stored independently. Nothing here checks that a Min
                    // value is below its Max.
                    double data;
                    // Doubles are parsed with the current culture. Text written with a different
                    // decimal separator than the running machine uses can fail the parse or be
                    // read with a different value, and then the limit keeps its default.
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxTempMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxPressMeanError"))
                {
                    var cell = row["MaxPressMeanError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxPressMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxHumidityMeanError"))
                {
                    var cell = row["MaxHumidityMeanError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxHumidityMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxTemp"))
                {
                    var cell = row["MaxTemp"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxTemp = data;
                    }
                }
                if (row.Table.Columns.Contains("MinTemp"))
                {
                    var cell = row["MinTemp"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MinTemp = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxPress"))
                {
                    var cell = row["MaxPress"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxPress = data;
                    }
                }
                if (row.Table.Columns.Contains("MinPress"))
                {
                    var cell = row["MinPress"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MinPress = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxHumidity"))
                {
                    var cell = row["MaxHumidity"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxHumidity = data;
                    }
                }
                if (row.Table.Columns.Contains("MinHumidity"))
                {
                    var cell = row["MinHumidity"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MinHumidity = data;
                    }
                }
                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var cell = row["ReadInterval"];
                    // The timing values are read as ints, so fractional text leaves their
                    // defaults.
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.ReadInterval = data;
                    }
                }
                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var cell = row["MinReadTime"];
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.MinReadTime = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var cell = row["MaxReadTime"];
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.MaxReadTime = data;
                    }
                }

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
            // This copies the group record only. The group's member points are separate records
            // and are not copied here.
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
                // Missing columns keep their defaults, the same as in the other converters.
                ThreeDPointGroup item = new ThreeDPointGroup();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("FitType"))
                {
                    var cell = row["FitType"];
                    int data;
                    // FitType is cast from the stored int without checking that it names a defined
                    // member.
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.FitType = (TMOS_DAL.MODEL.FitType)data;
                    }
                }
                if (row.Table.Columns.Contains("Name"))
                {
                    var cell = row["Name"];
                    if (cell != null)
                    {
                        item.Name = row["Name"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsChoosed"))
                {
                    var cell = row["IsChoosed"];
                    if (cell != null)
                    {
                        // The same rule applies as for IsLeftSide. "True" and "False" parse
                        // directly, "1" means true, and anything else, including DBNull, sets
                        // false.
                        if (!bool.TryParse(cell.ToString(), out bool data))
                        {
                            data = cell.ToString() == "1";
                        }
                        item.IsChoosed = data;
                    }
                }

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
            // This copies one member point, including its N, E and Z coordinates and its
            // StudyPoint value.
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
                // A point row with unreadable coordinates still returns a record, with the default
                // in place of each failed value.
                ThreeDPointGroupMember item = new ThreeDPointGroupMember();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("POINT_NAME"))
                {
                    var cell = row["POINT_NAME"];
                    if (cell != null)
                    {
                        item.POINT_NAME = row["POINT_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("PointId"))
                {
                    var cell = row["PointId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.PointId = data;
                    }
                }
                if (row.Table.Columns.Contains("GroupId"))
                {
                    var cell = row["GroupId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.GroupId = data;
                    }
                }
                // StudyPoint is read first, because N, E and Z are stored on it.
                if (row.Table.Columns.Contains("StudyPoint"))
                {
                    var cell = row["StudyPoint"];
                    if (cell != null)
                    {
                        item.StudyPoint = cell as StudyPoint ?? item.StudyPoint;
                    }
                }
                if (row.Table.Columns.Contains("N"))
                {
                    var cell = row["N"];
                    double data;
                    // Coordinates are parsed as doubles with the current culture, so the decimal
                    // separator in the stored text must match the machine's culture.
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.N = data;
                    }
                }
                if (row.Table.Columns.Contains("E"))
                {
                    var cell = row["E"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.E = data;
                    }
                }
                if (row.Table.Columns.Contains("Z"))
                {
                    var cell = row["Z"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.Z = data;
                    }
                }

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
            // All tolerance values are copied one to one. A new tolerance property needs its own
            // line here and in ToTraverseSetting.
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
            try
            {
                // Each tolerance is parsed on its own. One bad cell leaves only that tolerance at
                // its default.
                TraverseSetting item = new TraverseSetting();
                if (row.Table.Columns.Contains("ID"))
                {
                    var cell = row["ID"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.ID = data;
                    }
                }
                if (row.Table.Columns.Contains("TaskId"))
                {
                    var cell = row["TaskId"];
                    long data;
                    if (cell != null && long.TryParse(cell.ToString(), out data))
                    {
                        item.TaskId = data;
                    }
                }
                if (row.Table.Columns.Contains("CHCount"))
                {
                    var cell = row["CHCount"];
                    int data;
                    // CHCount is read as an int. Fractional or out-of-range text leaves the
                    // default.
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.CHCount = data;
                    }
                }
                if (row.Table.Columns.Contains("MaxTraverseLenght"))
                {
                    var cell = row["MaxTraverseLenght"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.MaxTraverseLenght = data;
                    }
                }
                if (row.Table.Columns.Contains("AvgTraverseLenght"))
                {
                    var cell = row["AvgTraverseLenght"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.AvgTraverseLenght = data;
                    }
                }
                if (row.Table.Columns.Contains("HarMeanError"))
                {
                    var cell = row["HarMeanError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.HarMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("AvgHdMeanError"))
                {
                    var cell = row["AvgHdMeanError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.AvgHdMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("RelativeHdMeanError"))
                {
                    var cell = row["RelativeHdMeanError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.RelativeHdMeanError = data;
                    }
                }
                if (row.Table.Columns.Contains("AzimuthClosureError"))
                {
                    var cell = row["AzimuthClosureError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.AzimuthClosureError = data;
                    }
                }
                if (row.Table.Columns.Contains("TraRelatClosureError"))
                {
                    var cell = row["TraRelatClosureError"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.TraRelatClosureError = data;
                    }
                }
                if (row.Table.Columns.Contains("HarDiffBetweenCh"))
                {
                    var cell = row["HarDiffBetweenCh"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.HarDiffBetweenCh = data;
                    }
                }
                if (row.Table.Columns.Contains("BetweenChHdDiff"))
                {
                    var cell = row["BetweenChHdDiff"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.BetweenChHdDiff = data;
                    }
                }
                if (row.Table.Columns.Contains("VarDiffBetweenCh"))
                {
                    var cell = row["VarDiffBetweenCh"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.VarDiffBetweenCh = data;
                    }
                }
                if (row.Table.Columns.Contains("BetweenChIndexErrorDiff"))
                {
                    var cell = row["BetweenChIndexErrorDiff"];
                    int data;
                    // This tolerance is read as an int while its neighbours are doubles. A stored
                    // value such as "2.5" fails this parse and leaves the default.
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.BetweenChIndexErrorDiff = data;
                    }
                }
                if (row.Table.Columns.Contains("DoubleCDiffInnerCh"))
                {
                    var cell = row["DoubleCDiffInnerCh"];
                    double data;
                    if (cell != null && double.TryParse(cell.ToString(), out data))
                    {
                        item.DoubleCDiffInnerCh = data;
                    }
                }
                if (row.Table.Columns.Contains("HdReadingDiff"))
                {
                    var cell = row["HdReadingDiff"];
                    // This is also read as an int, so fractional text leaves the default.
                    int data;
                    if (cell != null && int.TryParse(cell.ToString(), out data))
                    {
                        item.HdReadingDiff = data;
                    }
                }

                return item;
            }
            catch
            {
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
            // This copies the link between two tasks, and the copy can be changed without touching
            // the stored source.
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
