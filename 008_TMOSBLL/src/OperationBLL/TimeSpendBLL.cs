/*
 * Reports how long surveying took, per station and cycle and per point, from the OriginalData
 * records of one task. The constructor finds the task's highest cycle, sets the selectable range
 * to start at 1 and end there, and loads the station names and the points that have data. It
 * returns early, with the range left at 1 and the lists empty, when no cycle of at least 1 is
 * found. GetCycStationTimes and GetAvgTimeSpend read SelectMinCyc and SelectMaxCyc at call time,
 * so the range can be changed before each query.
 */
using FreeSqlEx;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 点位时间花费统计
    /// </summary>
    public class TimeSpendBLL : MsgBroadcaster
    {
        public TimeSpendBLL(TMOSProject project, TMOSTask task)
        {
            dbManager = new FreeSqlEx.BaseDbManager<TMOS_DAL.MODEL.OriginalData>(project.DBName, DBSetting.GetSetting());
            taskId = task.ID;
            if (!dbManager.Max(t => t.CYC, t => t.TaskId == taskId, out int maxCyc) || maxCyc < 1)
            {
                return;
            }
            MaxCyc = maxCyc;
            SelectMinCyc = 1;
            SelectMaxCyc = maxCyc;
            if (dbManager.SelectDistinct(t => t.StationName, t => t.TaskId == taskId, out var a))
            {
                StationNames.AddRange(a);
            }

            List<long> pids = new List<long>();
            // These are the distinct point ids that have data for this task. They are used below
            // to keep only points that were actually observed.
            new OriginalDataBLL(project.DBName) { MsgBroadCast = risMsgBroadCast }.SelectDistinct(P => P.PointId, P => P.TaskId == taskId, out pids);
            SelectedPointBLL selectedPointBLL = new SelectedPointBLL(project.DBName);
            var allp = new List<SelectedPoint>();
            selectedPointBLL.ListAll(out allp);
            // Contains is a linear search on a list, so filtering costs the product of the two
            // list sizes.
            allp.RemoveAll(p => !pids.Contains(p.ID));
            allp.ForEach(t => t.IsChoosed = true);
            SelectPoints.AddRange(allp);
        }

        /// <summary>
        /// 该项目的点
        /// </summary>
        public ObservableRangeCollection<string> StationNames { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// 点
        /// </summary>
        public ObservableRangeCollection<SelectedPoint> SelectPoints { get; } = new ObservableRangeCollection<SelectedPoint>();

        private long taskId;

        private FreeSqlEx.BaseDbManager<OriginalData> dbManager;


        private int maxCyc = 1;
        /// <summary>
        /// 最大周期数
        /// </summary>
        public int MaxCyc
        {
            get => maxCyc; set { maxCyc = value; risPropertyChanged(); }
        }
        private int selectedMinCyc = 1;

        /// <summary>
        /// 选择最小周期
        /// </summary>
        public int SelectMinCyc
        {
            get => selectedMinCyc; set { selectedMinCyc = value; risPropertyChanged(); }
        }
        private int selectedMaxCyc = 1;

        /// <summary>
        /// 选择的最大周期
        /// </summary>
        public int SelectMaxCyc
        {
            get => selectedMaxCyc; set { selectedMaxCyc = value; risPropertyChanged(); }
        }

        public List<CycStationTime> GetCycStationTimes()
        {
            // The capacity is only a size hint. For cycles 1 to 3 with 2 stations it reserves (3 -
            // 1) * 2 = 4 slots, though up to 6 entries can be added, because the cycle range is
            // inclusive.
            List<CycStationTime> x = new List<CycStationTime>(Math.Max(0, (SelectMaxCyc - SelectMinCyc) * StationNames.Count));
            long a = 0;
            foreach (var st in StationNames)
            {
                // A station with no rows anywhere in the selected range is skipped before any
                // per-cycle queries are run.
                if (!dbManager.Count(t => t.TaskId == taskId && t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.StationName == st, out a) || a < 1)
                {
                    continue;
                }
                for (int j = SelectMinCyc; j <= SelectMaxCyc; j++)
                {
                    // A cycle is left out when either query reports failure. A cycle with a single
                    // observation gives a span of 0 minutes.
                    if (GetCycMaxDt(j, st, out var maxTime) && GetCycMinDt(j, st, out var minTime))
                    {
                        x.Add(new CycStationTime() { Cyc = j, StationName = st, TimeSpend = (maxTime - minTime).TotalMinutes });
                    }
                }
            }
            return x;
        }

        /// <summary>
        /// 某个周期某个站最大时间
        /// </summary>
        public bool GetCycMaxDt(int Cyc, string st, out DateTime maxTime)
        {
            // Returns the latest SEARCH_TIME for this task, cycle and station, and passes on the
            // query's success flag.
            return dbManager.Max(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == Cyc && t.StationName == st, out maxTime);
        }

        /// <summary>
        /// 某个周期某个站最小时间
        /// </summary>
        public bool GetCycMinDt(int Cyc, string st, out DateTime minTime)
        {
            // Returns the earliest SEARCH_TIME for the same filter. Together with the latest time
            // it bounds the station's working span for the cycle.
            return dbManager.Min(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == Cyc && t.StationName == st, out minTime);
        }


        /// <summary>
        /// 获取平均时间花费
        /// </summary>
        public bool GetAvgTimeSpend(string point, out double timeSpend)
        {
            // Rows with a TimeSpent of zero or less are left out of the average. The point is
            // matched by name, not by id.
            return dbManager.Avg(t => t.TimeSpent, t => t.POINT_NAME == point && t.TaskId == taskId && t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TimeSpent > 0, out timeSpend);
        }
    }
}
