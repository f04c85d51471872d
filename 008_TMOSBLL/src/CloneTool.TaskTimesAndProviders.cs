/*
 * Converts DataRow records into TaskInstrument, DateTask, TimeTask, WindSpeedProviderInfo and
 * RainFallProviderInfo objects, and copies those models into new instances of a derived type. Each
 * To... method creates an empty model, then for each expected column name that the row's table
 * has, reads the cell, turns it into text and parses it into the property's type. Absent columns
 * and values that do not parse leave the property as the new object was created. Any exception
 * inside a To... method makes it return null instead of a half-filled object, while the Clone
 * methods copy a fixed list of properties and have no such guard.
 */
using System;
using System.Linq;
using TMOS_DAL.MODEL;
using SystemData = System.Data;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a TaskInstrument from a row whose table may hold any subset of the expected
        /// columns, so the same method serves queries that select only some fields; a null row
        /// throws inside the try and so yields null.
        /// </summary>
        public static TaskInstrument ToTaskInstrument(this SystemData.DataRow row)
        {
            // The try covers the whole conversion, so a failure at any column discards everything
            // read so far and the caller receives null.
            try
            {
                var targetInstru = new TaskInstrument();
                // Parsing goes through ToString, so the cell may hold a long, an int or numeric
                // text: "42" and 42 both set ID to 42, while an empty or non-numeric value leaves
                // ID unchanged.
                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        targetInstru.ID = id;
                }


                if (row.Table.Columns.Contains("StationName"))
                {
                    // A database null arrives as DBNull rather than null, so it passes this check,
                    // and its ToString gives an empty string, which becomes the StationName.
                    var stationNameValue = row["StationName"];
                    if (stationNameValue != null)
                        targetInstru.StationName = row["StationName"].ToString();
                }

                if (row.Table.Columns.Contains("StationId"))
                {
                    var stationIdValue = row["StationId"];
                    if (stationIdValue != null && long.TryParse(stationIdValue.ToString(), out long stationId))
                        targetInstru.StationId = stationId;
                }

                if (row.Table.Columns.Contains("TeamName"))
                {
                    var teamNameValue = row["TeamName"];
                    if (teamNameValue != null)
                        targetInstru.TeamName = row["TeamName"].ToString();
                }

                if (row.Table.Columns.Contains("TeamId"))
                {
                    var teamIdValue = row["TeamId"];
                    if (teamIdValue != null && long.TryParse(teamIdValue.ToString(), out long teamId))
                        targetInstru.TeamId = teamId;
                }

                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var baseDirValue = row["BaseDir"];
                    if (baseDirValue != null)
                        targetInstru.BaseDir = row["BaseDir"].ToString();
                }

                if (row.Table.Columns.Contains("MaxCYC"))
                {
                    var maxCYCValue = row["MaxCYC"];
                    // int.TryParse rejects decimal text and values beyond the int range, so "3.0"
                    // or "3000000000" leave MaxCYC unchanged instead of throwing.
                    if (maxCYCValue != null && int.TryParse(maxCYCValue.ToString(), out int maxCYC))
                        targetInstru.MaxCYC = maxCYC;
                }

                if (row.Table.Columns.Contains("NextCYC"))
                {
                    var nextCYCValue = row["NextCYC"];
                    if (nextCYCValue != null && int.TryParse(nextCYCValue.ToString(), out int nextCYC))
                        targetInstru.NextCYC = nextCYC;
                }

                if (row.Table.Columns.Contains("TaskId"))
                {
                    var taskIdValue = row["TaskId"];
                    if (taskIdValue != null && long.TryParse(taskIdValue.ToString(), out long taskId))
                        targetInstru.TaskId = taskId;
                }

                // Columns the row lacks are simply skipped, so the returned object may be only
                // partly filled.
                return targetInstru;
            }
            catch { return null; }
        }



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
        /// Applies the same column-by-column pattern as ToTaskInstrument to the date range, name
        /// and remark of a DateTask.
        /// </summary>
        public static DateTask ToDateTask(this SystemData.DataRow row)
        {

            try
            {
                var targetObj = new DateTask();
                if (row.Table.Columns.Contains("END_DATE"))
                {
                    var endDateValue = row["END_DATE"];
                    // DateTime.TryParse reads the cell's text with the current culture, so a
                    // DateTime cell goes through its default ToString form, which drops sub-second
                    // parts, and text in a format the culture rejects leaves END_DATE unchanged.
                    if (endDateValue != null && DateTime.TryParse(endDateValue.ToString(), out DateTime endDate))
                        targetObj.END_DATE = endDate;
                }

                if (row.Table.Columns.Contains("START_DATE"))
                {
                    var startDateValue = row["START_DATE"];
                    if (startDateValue != null && DateTime.TryParse(startDateValue.ToString(), out DateTime startDate))
                        targetObj.START_DATE = startDate;
                }

                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    // The nested checks act like the combined ones elsewhere: a null cell or text
                    // that is not a whole number within long range leaves ID unchanged.
                    if (idValue != null)
                        if (long.TryParse(idValue.ToString(), out long id))
                            targetObj.ID = id;
                }

                if (row.Table.Columns.Contains("DateTimeName"))
                {
                    var dateTimeNameValue = row["DateTimeName"];
                    if (dateTimeNameValue != null)
                        targetObj.DateTimeName = row["DateTimeName"].ToString();
                }

                if (row.Table.Columns.Contains("REMARK"))
                {
                    var remarkValue = row["REMARK"];
                    if (remarkValue != null)
                        targetObj.REMARK = row["REMARK"].ToString();
                }
                return targetObj;
            }
            catch { return null; }
        }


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
        /// Reads a TimeTask from a row; unlike the other fields, HaveMsToday is written whenever
        /// its cell is non-null, even when the text cannot be parsed.
        /// </summary>
        public static TimeTask ToTimeTask(this SystemData.DataRow row)
        {
            try
            {
                var targetObj = new TimeTask();


                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        targetObj.ID = id;
                }
                if (row.Table.Columns.Contains("HaveMsToday"))
                {
                    var haveMsTodayValue = row["HaveMsToday"];
                    if (haveMsTodayValue != null)
                    {
                        // bool.TryParse accepts only "True" or "False" in any letter case; on
                        // failure the text is compared with "1", so a stored 1 gives true, while
                        // 0, "yes" or a DBNull cell's empty text give false.
                        if (!bool.TryParse(haveMsTodayValue.ToString(), out bool haveMsToday))
                            haveMsToday = haveMsTodayValue.ToString() == "1";
                        targetObj.HaveMsToday = haveMsToday;
                    }
                }
                if (row.Table.Columns.Contains("TargetExcuteTime"))
                {
                    var targetExcuteTimeValue = row["TargetExcuteTime"];
                    // The same culture-based parsing as for the DateTask dates applies; an
                    // unreadable value keeps the TargetExcuteTime the new object started with.
                    if (targetExcuteTimeValue != null && DateTime.TryParse(targetExcuteTimeValue.ToString(), out DateTime targetExcuteTime))
                        targetObj.TargetExcuteTime = targetExcuteTime;
                }
                if (row.Table.Columns.Contains("CH"))
                {
                    var chValue = row["CH"];
                    if (chValue != null && int.TryParse(chValue.ToString(), out int ch))
                        targetObj.CH = ch;
                }
                if (row.Table.Columns.Contains("DateTaskName"))
                {
                    var dateTaskNameValue = row["DateTaskName"];
                    if (dateTaskNameValue != null)
                        targetObj.DateTaskName = row["DateTaskName"].ToString();
                }
                if (row.Table.Columns.Contains("Indx"))
                {
                    var indxValue = row["Indx"];
                    if (indxValue != null && int.TryParse(indxValue.ToString(), out int indx))
                        targetObj.Indx = indx;
                }
                if (row.Table.Columns.Contains("TimingHour"))
                {
                    var timingHourValue = row["TimingHour"];
                    if (timingHourValue != null && int.TryParse(timingHourValue.ToString(), out int timingHour))
                        targetObj.TimingHour = timingHour;
                }
                if (row.Table.Columns.Contains("TimingMinute"))
                {
                    var timingMinuteValue = row["TimingMinute"];
                    if (timingMinuteValue != null && int.TryParse(timingMinuteValue.ToString(), out int timingMinute))
                        targetObj.TimingMinute = timingMinute;
                }
                if (row.Table.Columns.Contains("StartTimeType"))
                {
                    var startTimeTypeValue = row["StartTimeType"];
                    if (startTimeTypeValue != null && int.TryParse(startTimeTypeValue.ToString(), out int startTimeType))
                        targetObj.StartTimeType = (AlveTix.OtherModel.TimeTaskStartTime)startTimeType;
                }
                if (row.Table.Columns.Contains("mInterval"))
                {
                    var mIntervalValue = row["mInterval"];
                    if (mIntervalValue != null && int.TryParse(mIntervalValue.ToString(), out int mInterval))
                        targetObj.mInterval = mInterval;
                }


                return targetObj;
            }
            catch { return null; }
        }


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
        /// Maps a row to WindSpeedProviderInfo with the same rules: missing columns and unparsable
        /// cells leave defaults, and any exception returns null.
        /// </summary>
        public static WindSpeedProviderInfo ToWindSpeedProviderInfo(this SystemData.DataRow row)
        {
            try
            {
                WindSpeedProviderInfo info = new WindSpeedProviderInfo();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        info.ID = id;
                }

                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var providerNameValue = row["ProviderName"];
                    if (providerNameValue != null)
                        info.ProviderName = row["ProviderName"].ToString();
                }

                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var instrumentIdValue = row["InstrumentId"];
                    if (instrumentIdValue != null && long.TryParse(instrumentIdValue.ToString(), out long instrumentId))
                        info.InstrumentId = instrumentId;
                }

                if (row.Table.Columns.Contains("UserData"))
                {
                    var userDataValue = row["UserData"];
                    if (userDataValue != null)
                        info.UserData = row["UserData"].ToString();
                }

                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var readIntervalValue = row["ReadInterval"];
                    if (readIntervalValue != null && int.TryParse(readIntervalValue.ToString(), out int readInterval))
                        info.ReadInterval = readInterval;
                }

                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var minReadTimeValue = row["MinReadTime"];
                    // MinReadTime and MaxReadTime are parsed independently; no ordering between
                    // them is checked here, and each is taken as stored.
                    if (minReadTimeValue != null && int.TryParse(minReadTimeValue.ToString(), out int minReadTime))
                        info.MinReadTime = minReadTime;
                }

                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var maxReadTimeValue = row["MaxReadTime"];
                    if (maxReadTimeValue != null && int.TryParse(maxReadTimeValue.ToString(), out int maxReadTime))
                        info.MaxReadTime = maxReadTime;
                }


                return info;
            }
            catch { return null; }
        }



        /// <summary>
        /// Performs the same copy as the wind-speed overload, plus MaxMeanError.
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
        /// Maps a row to RainFallProviderInfo; it differs from the wind-speed mapping only by the
        /// MaxMeanError column.
        /// </summary>
        public static RainFallProviderInfo ToRainFallProviderInfo(this SystemData.DataRow row)
        {
            try
            {
                RainFallProviderInfo info = new RainFallProviderInfo();

                if (row.Table.Columns.Contains("ID"))
                {
                    var idValue = row["ID"];
                    if (idValue != null && long.TryParse(idValue.ToString(), out long id))
                        info.ID = id;
                }

                if (row.Table.Columns.Contains("ProviderName"))
                {
                    var providerNameValue = row["ProviderName"];
                    if (providerNameValue != null)
                        info.ProviderName = row["ProviderName"].ToString();
                }

                if (row.Table.Columns.Contains("InstrumentId"))
                {
                    var instrumentIdValue = row["InstrumentId"];
                    if (instrumentIdValue != null && long.TryParse(instrumentIdValue.ToString(), out long instrumentId))
                        info.InstrumentId = instrumentId;
                }

                if (row.Table.Columns.Contains("UserData"))
                {
                    var userDataValue = row["UserData"];
                    if (userDataValue != null)
                        info.UserData = row["UserData"].ToString();
                }

                if (row.Table.Columns.Contains("MaxMeanError"))
                {
                    var maxMeanErrorValue = row["MaxMeanError"];
                    // double.TryParse reads the text with the current culture's number format;
                    // text it rejects leaves MaxMeanError unchanged.
                    if (maxMeanErrorValue != null && double.TryParse(maxMeanErrorValue.ToString(), out double maxMeanError))
                        info.MaxMeanError = maxMeanError;
                }
                if (row.Table.Columns.Contains("ReadInterval"))
                {
                    var readIntervalValue = row["ReadInterval"];
                    if (readIntervalValue != null && int.TryParse(readIntervalValue.ToString(), out int readInterval))
                        info.ReadInterval = readInterval;
                }

                if (row.Table.Columns.Contains("MinReadTime"))
                {
                    var minReadTimeValue = row["MinReadTime"];
                    if (minReadTimeValue != null && int.TryParse(minReadTimeValue.ToString(), out int minReadTime))
                        info.MinReadTime = minReadTime;
                }

                if (row.Table.Columns.Contains("MaxReadTime"))
                {
                    var maxReadTimeValue = row["MaxReadTime"];
                    if (maxReadTimeValue != null && int.TryParse(maxReadTimeValue.ToString(), out int maxReadTime))
                        info.MaxReadTime = maxReadTime;
                }


                return info;
            }
            catch { return null; }
        }


    }
}
