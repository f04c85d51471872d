using System;
using System.Linq;
using TMOS_DAL.MODEL;
using SystemData = System.Data;

namespace TMOS_BLL
{
    /// <summary>
    /// Extension methods that turn DataRow values into settings objects and copy those objects
    /// field by field into a derived type.
    /// </summary>
    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a TaskInstrument from a row whose columns may be a subset. A column that is
        /// absent, or whose text does not parse, leaves that property at its default. Any exception
        /// returns null, so callers must check for null.
        /// </summary>
        public static TaskInstrument ToTaskInstrument(this SystemData.DataRow row)
        {
            try
            {
                var targetInstru = new TaskInstrument();
                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    // DBNull is not null and gives an empty string, which fails TryParse, so a
                    // NULL database value leaves ID at its default.
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        targetInstru.ID = valueOut;
                }


                if (row.Table.Columns.Contains("StationName"))
                {
                    var value = row["StationName"];
                    // For a DBNull value this null check passes and ToString gives an empty
                    // string, so a NULL text column becomes "" and not null.
                    if (value != null)
                        targetInstru.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var value = row["StationId"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        targetInstru.StationId = valueOut;
                }

                if (row.Table.Columns.Contains("TeamName"))
                {
                    var value = row["TeamName"];
                    if (value != null)
                        targetInstru.TeamName = row["TeamName"].ToString();
                }

                if (row.Table.Columns.Contains("TeamId"))
                {
                    var value = row["TeamId"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        targetInstru.TeamId = valueOut;
                }

                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var value = row["BaseDir"];
                    if (value != null)
                        targetInstru.BaseDir = row["BaseDir"].ToString();
                }

                if (row.Table.Columns.Contains("MaxCYC"))
                {
                    var value = row["MaxCYC"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetInstru.MaxCYC = valueOut;
                }

                if (row.Table.Columns.Contains("NextCYC"))
                {
                    var value = row["NextCYC"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetInstru.NextCYC = valueOut;
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var value = row["TaskId"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        targetInstru.TaskId = valueOut;
                }

                // Only returned when every lookup succeeded. The catch below swallows every
                // failure and turns it into null.
                return targetInstru;
            }
            catch { return null; }
        }



        /// <summary>
        /// Copies the five DateTask fields into a new instance of I, which may be a subtype. The
        /// subtype's own extra fields keep their defaults.
        /// </summary>
        public static I Clone<I>(this DateTask model) where I : DateTask, new()
        {
            var newObj = new I();
            newObj.END_DATE = model.END_DATE;
            newObj.START_DATE = model.START_DATE;
            newObj.ID = model.ID;
            newObj.DateTimeName = model.DateTimeName;
            newObj.REMARK = model.REMARK;
            return newObj;
        }

        /// <summary>
        /// Same column-optional pattern as ToTaskInstrument. Dates are parsed from their string
        /// form, so the result depends on the current culture's date format.
        /// </summary>
        public static DateTask ToDateTask(this SystemData.DataRow row)
        {

            try
            {
                var targetObj = new DateTask();
                if (row.Table.Columns.Contains("END_DATE"))
                {
                    var value = row["END_DATE"];
                    // A NULL or unparsable date leaves END_DATE at its default and does not fail
                    // the row.
                    if (value != null && DateTime.TryParse(value.ToString(), out DateTime valueOut))
                        targetObj.END_DATE = valueOut;
                }

                if (row.Table.Columns.Contains("START_DATE"))
                {
                    var value = row["START_DATE"];
                    if (value != null && DateTime.TryParse(value.ToString(), out DateTime valueOut))
                        targetObj.START_DATE = valueOut;
                }

                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    if (value != null)
                        if (long.TryParse(value.ToString(), out long valueOut))
                            targetObj.ID = valueOut;
                }

                if (row.Table.Columns.Contains("DateTimeName"))
                {
                    var value = row["DateTimeName"];
                    if (value != null)
                        targetObj.DateTimeName = row["DateTimeName"].ToString();
                }

                if (row.Table.Columns.Contains("REMARK"))
                {
                    var value = row["REMARK"];
                    if (value != null)
                        targetObj.REMARK = row["REMARK"].ToString();
                }
                return targetObj;
            }
            catch { return null; }
        }


        /// <summary>
        /// Field-by-field copy into I. Any TimeTask member not listed here is not carried over to
        /// the new object.
        /// </summary>
        public static I Clone<I>(this TimeTask model) where I : TimeTask, new()
        {
            var newObj = new I();

            newObj.ID = model.ID;
            newObj.HaveMsToday = model.HaveMsToday;
            newObj.TargetExcuteTime = model.TargetExcuteTime;
            newObj.CH = model.CH;
            newObj.DateTaskName = model.DateTaskName;
            newObj.Indx = model.Indx;
            newObj.TimingHour = model.TimingHour;
            newObj.TimingMinute = model.TimingMinute;
            newObj.StartTimeType = model.StartTimeType;
            newObj.mInterval = model.mInterval;


            return newObj;
        }
        /// <summary>
        /// Column-optional conversion to TimeTask. It returns null only when an exception escapes;
        /// a bad value in one column just leaves that field at its default.
        /// </summary>
        public static TimeTask ToTimeTask(this SystemData.DataRow row)
        {
            try
            {
                var targetObj = new TimeTask();


                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        targetObj.ID = valueOut;
                }
                if (row.Table.Columns.Contains("HaveMsToday"))
                {
                    var value = row["HaveMsToday"];
                    if (value != null)
                    {
                        // bool.TryParse accepts only "True" or "False", so numeric storage is
                        // handled as well: "1" gives true and anything else, including "0" and
                        // empty, gives false.
                        if (!bool.TryParse(value.ToString(), out bool valueOut))
                            valueOut = value.ToString() == "1";
                        targetObj.HaveMsToday = valueOut;
                    }
                }
                if (row.Table.Columns.Contains("TargetExcuteTime"))
                {
                    var value = row["TargetExcuteTime"];
                    if (value != null && DateTime.TryParse(value.ToString(), out DateTime valueOut))
                        targetObj.TargetExcuteTime = valueOut;
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var value = row["CH"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.CH = valueOut;
                }
                if (row.Table.Columns.Contains("DateTaskName"))
                {
                    var value = row["DateTaskName"];
                    if (value != null)
                        targetObj.DateTaskName = row["DateTaskName"].ToString();
                }
                if (row.Table.Columns.Contains("Indx"))
                {
                    var value = row["Indx"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.Indx = valueOut;
                }
                if (row.Table.Columns.Contains("TimingHour"))
                {
                    var value = row["TimingHour"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.TimingHour = valueOut;
                }
                if (row.Table.Columns.Contains("TimingMinute"))
                {
                    var value = row["TimingMinute"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.TimingMinute = valueOut;
                }
                if (row.Table.Columns.Contains("StartTimeType"))
                {
                    var value = row["StartTimeType"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.StartTimeType = (AlveTix.OtherModel.TimeTaskStartTime)valueOut;
                }
                if (row.Table.Columns.Contains("mInterval"))
                {
                    var value = row["mInterval"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        targetObj.mInterval = valueOut;
                }


                return targetObj;
            }
            catch { return null; }
        }


        /// <summary>
        /// Copies the weather-sensor provider settings field by field into a new I.
        /// </summary>
        public static I Clone<I>(this WindSpeedProviderInfo model) where I : WindSpeedProviderInfo, new()
        {
            I newobj = new I();
            newobj.ID = model.ID;
            newobj.ProviderName = model.ProviderName;
            newobj.InstrumentId = model.InstrumentId;
            newobj.UserData = model.UserData;
            newobj.ReadInterval = model.ReadInterval;
            newobj.MinReadTime = model.MinReadTime;
            newobj.MaxReadTime = model.MaxReadTime;
            return newobj;
        }
        /// <summary>
        /// Column-optional conversion to WindSpeedProviderInfo. It follows the same rules: a
        /// missing or unparsable column keeps the default, and an exception returns null.
        /// </summary>
        public static WindSpeedProviderInfo ToWindSpeedProviderInfo(this SystemData.DataRow row)
        {
            try
            {
                WindSpeedProviderInfo info = new WindSpeedProviderInfo();

                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        info.ID = valueOut;
                }

                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var value = row["ProviderName"];
                    if (value != null)
                        info.ProviderName = row["ProviderName"].ToString();
                }

                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var value = row["InstrumentId"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        info.InstrumentId = valueOut;
                }

                if (row.Table.Columns.Contains("UserData"))
                {
                    var value = row["UserData"];
                    if (value != null)
                        info.UserData = row["UserData"].ToString();
                }

                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var value = row["ReadInterval"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.ReadInterval = valueOut;
                }

                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var value = row["MinReadTime"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.MinReadTime = valueOut;
                }

                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var value = row["MaxReadTime"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.MaxReadTime = valueOut;
                }


                return info;
            }
            catch { return null; }
        }



        /// <summary>
        /// Same copy as for wind speed, plus MaxMeanError.
        /// </summary>
        public static I Clone<I>(this RainFallProviderInfo model) where I : RainFallProviderInfo, new()
        {
            I newobj = new I();
            newobj.ID = model.ID;
            newobj.ProviderName = model.ProviderName;
            newobj.InstrumentId = model.InstrumentId;
            newobj.UserData = model.UserData;
            newobj.MaxMeanError = model.MaxMeanError;
            newobj.ReadInterval = model.ReadInterval;
            newobj.MinReadTime = model.MinReadTime;
            newobj.MaxReadTime = model.MaxReadTime;
            return newobj;
        }
        /// <summary>
        /// Column-optional conversion to RainFallProviderInfo. It returns null if an exception
        /// escapes.
        /// </summary>
        public static RainFallProviderInfo ToRainFallProviderInfo(this SystemData.DataRow row)
        {
            try
            {
                RainFallProviderInfo info = new RainFallProviderInfo();

                if (row.Table.Columns.Contains("ID"))
                {
                    var value = row["ID"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        info.ID = valueOut;
                }

                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var value = row["ProviderName"];
                    if (value != null)
                        info.ProviderName = row["ProviderName"].ToString();
                }

                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var value = row["InstrumentId"];
                    if (value != null && long.TryParse(value.ToString(), out long valueOut))
                        info.InstrumentId = valueOut;
                }

                if (row.Table.Columns.Contains("UserData"))
                {
                    var value = row["UserData"];
                    if (value != null)
                        info.UserData = row["UserData"].ToString();
                }

                if (row.Table.Columns.Contains("MaxMeanError"))
                {
                    var value = row["MaxMeanError"];
                    // Parsed with the current culture, so under a culture that uses a decimal
                    // comma the text "0.5" may not parse as intended.
                    if (value != null && double.TryParse(value.ToString(), out double valueOut))
                        info.MaxMeanError = valueOut;
                }
                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var value = row["ReadInterval"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.ReadInterval = valueOut;
                }

                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var value = row["MinReadTime"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.MinReadTime = valueOut;
                }

                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var value = row["MaxReadTime"];
                    if (value != null && int.TryParse(value.ToString(), out int valueOut))
                        info.MaxReadTime = valueOut;
                }


                return info;
            }
            catch { return null; }
        }


    }
}
