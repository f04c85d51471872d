/*
 * Decides whether a monitoring data collection is uploaded, and strips out the points that exceed
 * their alarm limits. FiltDatas clones the collection and gets the over-limit point ids from
 * GetOverPoints. It compares their share of the cycle records with the task's maximum rate to set
 * the upload flag and to decide whether those points are removed from the clone. getOverFlowPoint
 * and GetStationOverFlowPoints both load the task's point-alarm links and the alarm definitions,
 * then pick each record's alarm by the requested level. GetStOverPoints reports, per station, the
 * over-limit points and their percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    public class UpLoadDataFilter : IUpLoadDataFilter
    {
        /// <summary>
        /// Returns a filtered copy, and the caller's dataCollection is not edited, because every
        /// removal works on re.Content. overFlowPointNames is filled before the removal step, so it
        /// lists the names even of points that are later removed.
        /// </summary>
        public CommonExecuteResult<UpLoadDataCollection> FiltDatas(DataCollection dataCollection, out bool isStillUpLoad, out List<string> overFlowPointNames)
        {
            overFlowPointNames = new List<string>();
            // Cloning first lets the filter-disabled and failure paths return an unchanged copy.
            var re = new CommonExecuteResult<UpLoadDataCollection> { Content = dataCollection.Clone<UpLoadDataCollection>() };
            if (!dataCollection.Task.IsUseUpLoadFilter)
            {
                re.IsSuccess = true;
                isStillUpLoad = true;
                return re;
            }

            var overPoints = GetOverPoints(dataCollection);
            if (!overPoints.IsSuccess)
            {
                re.IsSuccess = false;
                re.InnerException = overPoints.InnerException;
                isStillUpLoad = false;
                return re;
            }
            var pointIds = overPoints.Content;
            foreach (var id in pointIds)
            {
                // Names are looked up in OriginalDatas, so an over-limit id with no original row
                // adds no name.
                var tmp = re.Content.OriginalDatas.FirstOrDefault(s => s.PointId == id);
                if (tmp != null)
                {
                    overFlowPointNames.Add(tmp.POINT_NAME);
                }
            }

            var Cycs = dataCollection.Cycs.Count;
            // Share of cycle records whose points are over limit: 3 over-limit points among 20
            // cycle records gives 0.15. If Cycs is empty, 0 / 0 gives NaN, the comparison below is
            // false and the else branch runs.
            var rag = pointIds.Count * 1d / Cycs;
            bool IsEnableChoose = false;
            // The ratio is compared directly with MaxOverRatePercent, with no scaling. Above it,
            // SinglePointOverRate and PercentOverRate stop the upload, and any other condition
            // uploads after removing the over-limit points.
            if (rag > dataCollection.Task.MaxOverRatePercent)
            {
                if (dataCollection.Task.CancelUpdLoadCondition == CancelUpdLoadCondition.SinglePointOverRate
                    || dataCollection.Task.CancelUpdLoadCondition == CancelUpdLoadCondition.PercentOverRate)
                    isStillUpLoad = false;
                else
                {
                    isStillUpLoad = true;
                    IsEnableChoose = true;
                }
            }
            else
            {
                // Within the rate the upload goes ahead; only SinglePointOverRate keeps the
                // over-limit points, and every other condition removes them.
                isStillUpLoad = true;
                if (dataCollection.Task.CancelUpdLoadCondition == CancelUpdLoadCondition.SinglePointOverRate)
                {
                    IsEnableChoose = false;
                }
                else
                {
                    IsEnableChoose = true;
                }
            }
            if (isStillUpLoad && IsEnableChoose)
            {
                // Each over-limit id is removed from all five lists of the clone, so no Chs,
                // cycle, original, warm or error row of that point remains.
                foreach (var id in pointIds)
                {
                    re.Content.Chs.RemoveAll(s => s.PointId == id);

                    re.Content.Cycs.RemoveAll(s => s.PointId == id);
                    re.Content.OriginalDatas.RemoveAll(s => s.PointId == id);
                    re.Content.WarmDatas.RemoveAll(s => s.PointId == id);
                    re.Content.ErrorPoints.RemoveAll(s => s.PointId == id);
                }
            }
            re.IsSuccess = true;
            return re;
        }
        /// <summary>
        /// 获取所有超限点
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        CommonExecuteResult<List<long>> GetOverPoints(DataCollection dataCollection)
        {
            var re = new CommonExecuteResult<List<long>>() { Content = new List<long>() };
            if (!dataCollection.Task.IsUseUpLoadFilter)
            {
                re.IsSuccess = true;
                return re;
            }
            // FilterLeval chooses which of the point's three alarm names is used; see the switch
            // in getOverFlowPoint.
            AlarmLeval alarmLeval = dataCollection.Task.FilterLeval;
            return new CommonExecuteResult<List<long>>(getOverFlowPoint(dataCollection, alarmLeval));
        }

        /// <summary>
        /// Collects the distinct ids of points whose cycle record breaks its alarm limits at
        /// filtLevel. If either lookup fails, the empty list is returned, so a failed load looks
        /// the same as having no over-limit points.
        /// </summary>
        public static List<long> getOverFlowPoint(DataCollection dataCollection, AlarmLeval filtLevel)
        {
            List<long> pIds = new List<long>(dataCollection.Cycs.Count);
            var taskId = dataCollection.Task.ID;
            PointAlarmValueBLL pointAlarmValueBLL = new PointAlarmValueBLL(dataCollection.TMOSProject.DBName);
            if (!pointAlarmValueBLL.List(s => s.TaskId == taskId, out var pAs))
            {
                return pIds;
            }
            AlarmValueBLL alarmValueBLL = new AlarmValueBLL(dataCollection.TMOSProject.DBName);
            // Loads every alarm definition with a positive ID; each record is then matched to one
            // by name.
            if (!alarmValueBLL.List(s => s.ID > 0, out var alarms))
            {
                return pIds;
            }

            foreach (var HXCYCD in dataCollection.Cycs)
            {
                // A record whose point has no alarm link for this task, or whose alarm name has no
                // definition, is skipped and never counted as over limit.
                var pA = pAs.Find(s => s.PointId == HXCYCD.PointId);
                if (pA == null)
                    continue;
                #region 获取报警值
                AlarmValue alarm = null;
                switch (filtLevel)
                {
                    case AlarmLeval.First:
                        alarm = alarms.Find(s => s.ALarmValueName == pA.FirstAlarmName);
                        break;
                    case AlarmLeval.Second:
                        alarm = alarms.Find(s => s.ALarmValueName == pA.SecondAlarmName);
                        break;
                    // Any level other than First or Second falls back to the third alarm name.
                    default:
                        alarm = alarms.Find(s => s.ALarmValueName == pA.ThirdAlarmName);
                        break;
                }
                if (alarm == null)
                    continue;
                #endregion
                // A point is over limit when the absolute value of any of the six Ac_ or This_
                // components in N, E or Z is greater than its matching limit. For example, Ac_dN =
                // -4.2 against Ac_rN = 4 counts, but a value equal to the limit does not.
                if (Math.Abs(HXCYCD.Ac_dN) > alarm.Ac_rN || Math.Abs(HXCYCD.Ac_dE) > alarm.Ac_rE || Math.Abs(HXCYCD.Ac_dZ) > alarm.Ac_rZ ||
                    Math.Abs(HXCYCD.This_dN) > alarm.This_rN || Math.Abs(HXCYCD.This_dE) > alarm.This_rE || Math.Abs(HXCYCD.This_dZ) > alarm.This_rZ)
                {
                    // A point with several cycle records is listed only once.
                    if (!pIds.Contains(HXCYCD.PointId))
                        pIds.Add(HXCYCD.PointId);
                }
            }
            return pIds;
        }

        /// <summary>
        /// 获取各测站的超限情况
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        public static CommonExecuteResult<List<StationOverFlowPoints>> GetStOverPoints(DataCollection dataCollection, AlarmLeval alarmLeval)
        {
            var re = new CommonExecuteResult<List<StationOverFlowPoints>>() { Content = new List<StationOverFlowPoints>() };

            var taskId = dataCollection.Task.ID;

            PointAlarmValueBLL pointAlarmValueBLL = new PointAlarmValueBLL(dataCollection.TMOSProject.DBName);
            // Unlike getOverFlowPoint, a failed lookup here is returned as a failure carrying the
            // BLL's LastException.
            if (!pointAlarmValueBLL.List(s => s.TaskId == taskId, out var pAs))
            {
                re.IsSuccess = false;
                re.InnerException = pointAlarmValueBLL.LastException;
                return re;
            }
            AlarmValueBLL alarmValueBLL = new AlarmValueBLL(dataCollection.TMOSProject.DBName);
            if (!alarmValueBLL.List(s => s.ID > 0, out var alarms))
            {
                re.IsSuccess = false;
                re.InnerException = alarmValueBLL.LastException;
                return re;
            }

            // The loaded links and alarms are handed over so the grouping method does no database
            // work of its own.
            re.Content = GetStationOverFlowPoints(dataCollection, alarmLeval, pAs, alarms);

            re.IsSuccess = true;
            return re;
        }
        /// <summary>
        /// Builds one entry per station id greater than zero, so records with StationId of zero or
        /// less belong to no station. DataCount is the station's record count, and the station name
        /// is taken from its first record.
        /// </summary>
        public static List<StationOverFlowPoints> GetStationOverFlowPoints(
            DataCollection dataCollection, AlarmLeval alarmLeval, List<PointAlarmValue> pointAlarmValues, List<AlarmValue> alarms)
        {
            List<StationOverFlowPoints> poss = new List<StationOverFlowPoints>();

            StationOverFlowPoints stationOverFlowPoints;
            foreach (var st in dataCollection.Cycs.Where(t => t.StationId > 0).GroupBy(t => t.StationId))
            {
                stationOverFlowPoints = new StationOverFlowPoints
                {
                    StationId = st.Key,
                    StationName = st.First().StationName,
                    DataCount = st.Count()
                };
                poss.Add(stationOverFlowPoints);

                foreach (var HXCYCD in st)
                {
                    var pA = pointAlarmValues.Find(s => s.PointId == HXCYCD.PointId);
                    if (pA == null)
                        continue;
                    #region 获取报警值
                    AlarmValue alarm = null;
                    switch (alarmLeval)
                    {
                        case AlarmLeval.First:
                            alarm = alarms.Find(s => s.ALarmValueName == pA.FirstAlarmName);
                            break;
                        case AlarmLeval.Second:
                            alarm = alarms.Find(s => s.ALarmValueName == pA.SecondAlarmName);
                            break;
                        default:
                            alarm = alarms.Find(s => s.ALarmValueName == pA.ThirdAlarmName);
                            break;
                    }
                    if (alarm == null)
                        continue;
                    #endregion
                    // The over-limit test here is the record's own IsOverFlow against the chosen
                    // alarm.
                    if (HXCYCD.IsOverFlow(alarm))
                    {
                        // Each point is added once per station, keeping its first over-limit
                        // record.
                        if (stationOverFlowPoints.OverFlowPoints.FirstOrDefault(t => t.PointId == HXCYCD.PointId) == null)
                        {
                            stationOverFlowPoints.OverFlowPoints.Add(HXCYCD);
                        }
                    }
                }
                // Percentage of the station's records that belong to over-limit points, on a 0–100
                // scale: 2 points among 8 records gives 25. Every group has at least one record,
                // so DataCount is never zero here.
                stationOverFlowPoints.OverFlowPercentage = stationOverFlowPoints.OverFlowPoints.Count * 1d / stationOverFlowPoints.DataCount * 100;
            }
            return poss;
        }
    }
}
