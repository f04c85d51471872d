/*
 * Finds point and station pairs that lack measured records in a cycle, looks for replacement
 * records in nearby cycles, and writes copies of them back into the gap cycle. Copied rows are
 * told apart from measured rows by SuppleFromId: measured rows hold -1, and copies hold the ID of
 * their source row. GetInFactMissingPoint detects the gaps. FindRecentCycDatas and
 * GetBestSuppleData choose the best source for each gap, and SupplementData inserts the copies.
 * Other static methods delete weak cycles and renumber the rest (ArrangementCycIndex), or build
 * whole cycles for days without data (SimpleComplete, GetTimeRanges, SetTimeRangeDays). The
 * instance side holds a project and a task, and assigning Task loads the latest cycle, whose
 * SelectedCyc setter rebuilds ErrorPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TMOS_DAL;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet.Model;
using AlveTix;
using AlveTix.OtherModel;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// The static members work only on their arguments and the database named in them. The instance
    /// members keep bindable state and raise change notifications through the inherited
    /// risPropertyChanged.
    /// </summary>
    public class DataCompleteBLL : MsgBroadcaster
    {
        /// <summary>
        /// 从周期查找最近的数据
        /// </summary>
        public static CommonExecuteResult<List<GetRecentCycDataResult>> FindRecentCycDatas(TMOSTask task,
            TMOSProject project, List<MissingPoint> oneCycErrorPoints, FindDataMode findDataMode,
            Action<int, int, string> risDisProcess = null)
        {

            // Content starts as an empty list, so a caller can enumerate it even when IsSuccess is
            // false.
            CommonExecuteResult<List<GetRecentCycDataResult>> ret =
                    new CommonExecuteResult<List<GetRecentCycDataResult>>() { Content = new List<GetRecentCycDataResult>() };
            //如果没有数据，直接返回
            if (oneCycErrorPoints.Count < 1)
            {
                // An empty input is reported as a failure here, while SupplementData reports an
                // empty input as a success.
                ret.IsSuccess = false;
                return ret;
            }
            OriginalDataBLL oDATAbll = new OriginalDataBLL(project.DBName);
            // epIdx is incremented before each progress report, so with three points the reports
            // carry 2, 3 and 4 against a total of 3.
            int epIdx = 1;
            foreach (var ep in oneCycErrorPoints)
            {
                epIdx++;

                risDisProcess?.Invoke(oneCycErrorPoints.Count, epIdx,
                    FormatHelper.GetFormatString("ExecutingSearchPointDataFormat", ep.POINT_NAME));

                if (ep.IsSuppled)
                {
                    continue;
                }
                // The return value says whether the query ran. The out flag says whether a
                // non-excluded record already exists for this task, point, station and cycle, and
                // in that case nothing needs to be found. If the query fails, the call stops with
                // LastException, and the results gathered so far are left in Content while
                // IsSuccess stays false.
                if (!oDATAbll.Exists(s => s.TaskId == task.ID && s.PointId == ep.PointId && 
                s.StationId == ep.StationId && s.CYC == ep.CYC && s.IsExcluded == false, out bool isSuppled))
                {
                    ret.InnerException = oDATAbll.LastException;
                    return ret;
                }
                if (isSuppled)
                {
                    continue;
                }
                // A point and station pair that already has a successful entry in this call's
                // results is not searched again.
                bool isInRetContent= ret.Content.Exists(t => t.IsSuccess && t.RecentCycData != null&&
                t.RecentCycData.PointId==ep.PointId&&t.RecentCycData.MissingPoint.StationId==ep.StationId);
                if (isInRetContent)
                {//如果存在于ret里，则直接跳到下次循环
                    continue;
                }
                CommonExecuteResult<RecentCycData> res = GetBestSuppleData(task, project, ep, findDataMode);
                if (res.IsSuccess)
                {
                    ret.Content.Add(new GetRecentCycDataResult()
                    {
                        IsSuccess = true,
                        MissingPoint = ep,
                        Content = res.Content,
                    });
                }
                else
                {
                    // A NoDataException only marks this point as failed and the loop goes on. Any
                    // other exception, including a null one, ends the whole search with IsSuccess
                    // false.
                    if (!(res.InnerException is NoDataException))
                    {
                        ret.InnerException = res.InnerException;
                        return ret;
                    }
                    else
                    {
                        ret.Content.Add(new GetRecentCycDataResult()
                        {
                            IsSuccess = false,
                            MissingPoint = ep,
                            InnerException = res.InnerException,
                        });
                    }
                }
            }
            ret.IsSuccess = true;
            return ret;
        }

        #region 自动补全

        /// <summary>
        /// Collects measured, non-excluded records of the same point and station from a window of
        /// cycles around the missing cycle. It turns each cycle and CH group into one candidate,
        /// averages the candidates' coordinates, and returns the candidate nearest that mean.
        /// </summary>
        private static CommonExecuteResult<RecentCycData> GetBestSuppleData(TMOSTask task, TMOSProject project, MissingPoint ep, FindDataMode findDataMode)
        {
            int beginCyc;
            int endCyc;
            OriginalDataBLL oDATAbll = new OriginalDataBLL(project.DBName);
            CommonExecuteResult<RecentCycData> ret = new CommonExecuteResult<RecentCycData>();
            int selectCyc = ep.CYC;
            // Cycle 1 returns a failure with no InnerException. Because null is not a
            // NoDataException, FindRecentCycDatas then stops its whole search at this point.
            if (selectCyc == 1)
            {
                ret.IsSuccess = false;
                return ret;
            }
            // For example, with CYC 15 and a range of 10, OnlyFromPrevious searches cycles 5 to
            // 14, OnlyFromNext searches 16 to 25, and the default mode searches 5 to 25. The query
            // below leaves out cycle 15 itself. A lower bound below 1 just matches nothing there.
            if (findDataMode == FindDataMode.OnlyFromPrevious)
            {
                beginCyc = selectCyc - task.SuppleDataCycSearchRange;
                endCyc = selectCyc - 1;
            }
            else if (findDataMode == FindDataMode.OnlyFromNext)
            {
                beginCyc = selectCyc + 1;
                endCyc = selectCyc + task.SuppleDataCycSearchRange;
            }
            else
            {
                beginCyc = selectCyc - task.SuppleDataCycSearchRange;
                endCyc = selectCyc + task.SuppleDataCycSearchRange;
            }

            // SuppleFromId == -1 keeps copies made by earlier supplements from being used as
            // sources.
            if (!oDATAbll.List(c => c.CYC >= beginCyc && c.CYC <= endCyc && c.CYC != selectCyc && c.TaskId == task.ID &&
            c.PointId == ep.PointId && c.StationId == ep.StationId && c.IsExcluded == false && c.SuppleFromId == -1, out List<OriginalData> oDs))
            {
                ret.InnerException = oDATAbll.LastException;
                return ret;
            }
            // An empty window is a NoDataException, which FindRecentCycDatas records per point
            // without stopping.
            if (oDs.Count < 1)
            {
                ret.IsSuccess = false;
                ret.InnerException = new NoDataException(FormatHelper.GetFormatString("CompleteDataFailTipsFormat", ep.POINT_NAME, beginCyc, endCyc));
                return ret;
            }
            List<RecentCycData> rcds = new List<RecentCycData>();
            // Each distinct pair of cycle and CH becomes its own candidate, so two CH groups in
            // the same cycle compete separately.
            foreach (var cOD in from c in oDs group c by c.CYC)
            {
                foreach (var cH in from c in cOD group c by c.CH)
                {

                    RecentCycData rcd = new RecentCycData()
                    {
                        MissingPoint = ep,
                    };
                    // A group of exactly two records is taken whole. Otherwise only the first
                    // record with Var above 180 and the first with Var below 180 are kept, and
                    // records with Var equal to 180 are dropped. For example, records with Var 90,
                    // 95 and 270 keep 90 and 270.
                    if (cH.Count() == 2)
                    {
                        rcd.OrglDatas.AddRange(cH);
                    }
                    else
                    {
                        foreach (var od in cH)
                        {
                            if (od.Var > 180)
                            {
                                if (!rcd.OrglDatas.Exists(s => s.Var > 180))
                                {
                                    rcd.OrglDatas.Add(od);
                                }
                            }
                            else if (od.Var < 180)
                            {
                                if (!rcd.OrglDatas.Exists(s => s.Var < 180))
                                {
                                    rcd.OrglDatas.Add(od);
                                }
                            }
                        }
                    }
                    rcds.Add(rcd);
                }
            }
            if (rcds.Count == 0)
            {
                ret.IsSuccess = false;
                ret.InnerException = new NoDataException(FormatHelper.GetFormatString("CompleteDataFailTipsFormat", ep.POINT_NAME, beginCyc, endCyc));
                return ret;
            }
            //3d平均坐标计算
            ICoordinate avgCoord = new Coordinate()
            {
                N = rcds.Average(s => s.Coordinate.N),
                E = rcds.Average(s => s.Coordinate.E),
                Z = rcds.Average(s => s.Coordinate.Z),
            };
            // Each candidate stores the number of candidates and its distance to the mean
            // coordinate multiplied by 1000, and the smallest of these distances decides the
            // choice.
            rcds.ForEach(s =>
            {
                s.InvokeChCount = rcds.Count;
                s.DisToAvg = VectorTool.GetTwoCoordinateDistance(s.Coordinate, avgCoord) * 1000;
            });
            double minDis = rcds.Min(t => t.DisToAvg);


            // If two candidates are equally near the mean, the first in cycle and CH grouping
            // order wins.
            ret.Content = rcds.FirstOrDefault(s => s.DisToAvg == minDis);
            ret.IsSuccess = ret.Content != null;
            return ret;
        }

        /// <summary>
        /// Inserts copies of the chosen source records into each missing cycle. Entries that failed
        /// earlier are passed through as failed results, and pairs that already have copies in the
        /// cycle are skipped.
        /// </summary>
        public static CommonExecuteResult<List<OnePointSuppleResult>> SupplementData(TMOSTask task,
            TMOSProject project, List<GetRecentCycDataResult> recentCycDatas)
        {

            CommonExecuteResult<List<OnePointSuppleResult>> ret =
                new CommonExecuteResult<List<OnePointSuppleResult>>() { Content = new List<OnePointSuppleResult>() };
            //如果没有数据，直接返回
            if (recentCycDatas.Count < 1)
            {
                // An empty list counts as success, so a caller with nothing selected sees no
                // error.
                ret.IsSuccess = true;
                return ret;
            }
            OriginalDataBLL oDATAbll = new OriginalDataBLL(project.DBName);
            long taskId = task.ID;
            // The cycle used for the duplicate check is read from the first entry only, so the
            // list is expected to hold points of a single cycle.
            int cyc = recentCycDatas[0].MissingPoint.CYC;
            foreach (var rcd in recentCycDatas)
            {
                // A failed search becomes a failed result that carries only the exception, with no
                // MissingPoint.
                if (!rcd.IsSuccess)
                {
                    ret.Content.Add(new OnePointSuppleResult()
                    {
                        InnerException = rcd.InnerException,
                    });
                    continue;
                }
                long pid = rcd.MissingPoint.PointId;
                long stid = rcd.MissingPoint.StationId;
                // The pair is skipped only when the query runs and finds an existing copy. A
                // failed query is not treated as a match, so the pair is still supplemented.
                if (oDATAbll.Exists(s => s.TaskId == taskId && s.CYC == cyc && s.SuppleFromId != -1 && s.PointId == pid && s.StationId == stid, out bool isSuppled) && isSuppled)
                {
                    continue;
                }
                // The source cycle is read before the loop below overwrites CYC on these same
                // objects.
                int sourceCyc = rcd.Content.OrglDatas[0].CYC;
                // The records held in rcd.Content are changed in place: they are moved to the
                // missing cycle, CH is set to 0, and SuppleFromId takes each source row's ID,
                // which marks them as copies.
                foreach (var od in rcd.Content.OrglDatas)
                {
                    od.CYC = rcd.MissingPoint.CYC;
                    od.CH = 0;
                    od.SuppleFromId = od.ID;
                }
                // On success the point records its source cycle, which the list shows. On failure
                // the call stops and keeps the DAL message, and inserts already made for earlier
                // points stay in the database.
                if (oDATAbll.AddRange(rcd.Content.OrglDatas))
                {
                    rcd.MissingPoint.SourceCyc = sourceCyc;
                    OnePointSuppleResult resPoint = new OnePointSuppleResult()
                    {
                        IsSuccess = true,
                        MissingPoint = rcd.MissingPoint,
                    };
                    resPoint.SuppleOrglDs.AddRange(rcd.Content.OrglDatas);
                    ret.Content.Add(resPoint);
                }
                else
                {
                    ret.InnerException = new Exception(oDATAbll.LastException.Message)
                    {
                        Source = "DataCompleteBLL.SupplementData()"
                    };
                    return ret;
                }
            }
            ret.IsSuccess = true;
            return ret;
        }

        #endregion

        #region 检查差缺数据


        /// <summary>
        /// Holds the missing point and station pairs for SelectedCyc. Only the SelectedCyc setter
        /// refills it.
        /// </summary>
        private ObservableRangeCollection<MissingPoint> _ErrorPoints = new ObservableRangeCollection<MissingPoint>();
        public ObservableRangeCollection<MissingPoint> ErrorPoints
        {
            get { return _ErrorPoints; }
        }
        public MissingPoint SelectErrorPoint { get; set; }
        private int theMaxCYC;
        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            set { theMaxCYC = value; risPropertyChanged(); }
        }
        private int selectedCyc;
        public int SelectedCyc
        {
            get { return selectedCyc; }
            // Every change clears both result lists first. Cycles at or below 1 are left empty,
            // and a failed query also leaves them empty.
            set
            {
                selectedCyc = value;
                risPropertyChanged();
                RecentCycDatas.Clear();
                ErrorPoints.Clear();
                if (value <= 1) return;

                // This reads Task, so Task must be set first. The Task setter assigns task before
                // it sets SelectedCyc.
                long taskId = Task.ID;
                if (!orglbll.List(s => s.TaskId == taskId && s.CYC == value, out List<OrglPointInfo> checkCycDatas))
                {
                    return;
                }
                ErrorPoints.AddRange(GetInFactMissingPoints(taskId, TMOSProject.DBName, SuppleDataCycSearchRange,
                    checkCycDatas.ToList<IOrglPointInfo>()));
            }
        }
        /// <summary>
        /// Created anew each time Task is assigned, and also used by CancelSupplementData.
        /// </summary>
        private TMOSDbManager<OrglPointInfo> orglbll;

        /// <summary>
        /// Adds SourceCyc to the missing points by following the first supplemented row of each
        /// pair back to the cycle of its source row. For example, a copy in cycle 12 with
        /// SuppleFromId 345, where row 345 is in cycle 9, gives SourceCyc 9.
        /// </summary>
        private static List<MissingPoint> GetInFactMissingPoints(long taskId, string projectDB, int cycSuppleSearchRange, IEnumerable<IOrglPointInfo> compareCycs)
        {
            OriginalDataBLL odBll = new OriginalDataBLL(projectDB);
            var missPoints = GetInFactMissingPoint(projectDB, taskId, cycSuppleSearchRange, compareCycs);
            if (!compareCycs.Any())
            {
                return missPoints;
            }
            // All compared records are taken to belong to one cycle, namely that of the first
            // record.
            int cyc = compareCycs.ElementAt(0).CYC;
            foreach (var e in missPoints)
            {
                long stId = e.StationId;
                long pid = e.PointId;
                if (odBll.GetFrist(z => z.SuppleFromId, q => q.TaskId == taskId && q.CYC == cyc && q.StationId == stId && q.PointId == pid, out long fromId))
                {
                    if (odBll.GetFrist(s => s.CYC, t => t.ID == fromId, out int sourceCyc))
                    {
                        e.SourceCyc = sourceCyc;
                    }
                }
            }
            return missPoints;

        }

        /// <summary>
        /// Returns the point and station pairs that have measured records somewhere between the
        /// base cycle and checkCyc + cycRange but no measured record in the checked cycle. Only
        /// stations that appear in checkCycDatas are examined.
        /// </summary>
        public static List<MissingPoint> GetInFactMissingPoint(string db, long taskId, int cycRange, IEnumerable<IOrglPointInfo> checkCycDatas)
        {
            if (checkCycDatas.Count() == 0)
            {
                return new List<MissingPoint>();
            }
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(db);
            int checkCyc = checkCycDatas.ElementAt(0).CYC;
            //寻找基准基本权组
            int baseCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(checkCyc, taskId);
            TMOSDbManager<PointId> pointBLL = new TMOSDbManager<PointId>(db);
            // One list serves for both station names and point names, since both are looked up by
            // ID below.
            pointBLL.ListAll(out List<PointId> stationAndPoints);
            int minCyc = baseCyc;//最小周期为基准周期
            int maxCyc = checkCyc + cycRange;
            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            List<MissingPoint> re = new List<MissingPoint>();
            foreach (var g in from s in checkCycDatas group s by s.StationId)
            {
                long stid = g.Key;
                //先查汽车站中这个周期段的所有观测点，数据中存在相应周期段的所有观测点，后面减去当前周期的所有观测点，剩下的就是缺失的点
                if (!oDATAbll.SelectDistinct(t => t.PointId, t => t.TaskId == taskId && t.CYC >= minCyc && t.CYC <= maxCyc
                && t.StationId == stid && t.SuppleFromId == -1, out List<long> allPidInCycRange))
                {//拿到周期段所有点的记录
                    // If the distinct-point query fails for a station, that station is skipped
                    // instead of ending the scan.
                    continue;
                }
                foreach (var pid in allPidInCycRange)
                {
                    if (re.FirstOrDefault(v => v.PointId == pid && v.StationId == stid) != null)
                    {//已经添加过的不重复添加
                        continue;
                    }
                    //去掉已经添加过的需要补全的点位
                    if (checkCycDatas.FirstOrDefault(v => v.PointId == pid && v.StationId == stid)?.SuppleFromId == -1)
                    {//需要检查的周期已经包含的点位，且未补全，则忽略
                        continue;
                    }
                    // Reaching this line means the checked cycle has no record for the pair, or
                    // its first record for the pair is a copy. A name that cannot be found becomes
                    // an empty string.
                    PointId st = stationAndPoints.FirstOrDefault(t => t.ID == stid);
                    PointId p = stationAndPoints.FirstOrDefault(t => t.ID == pid);

                    //添加需要补全的点
                    MissingPoint ep = new MissingPoint()
                    {
                        CYC = checkCyc,
                        POINT_NAME = p != null ? p.POINT_NAME : "",
                        PointId = pid,
                        StationId = stid,
                        StationName = st != null ? st.POINT_NAME : "",
                        TaskId = taskId,
                    };
                    re.Add(ep);
                }
            }
            return re;
        }

        #endregion

        #region 自动数据补全

        /// <summary>
        /// Fills the gaps in every cycle of the task.
        /// </summary>
        public static void CompleteData(string db, long taskId)
        {
            SuppleAllCycData(db, taskId);
        }
        /// <summary>
        /// Goes through cycles 1 to the task's highest cycle. For each one it finds the missing
        /// pairs with a search range of 200 and passes them to AfterMsOneCycHandler.AutoSuppleData.
        /// </summary>
        public static void SuppleAllCycData(string db, long taskId)
        {
            OriginalDataBLL OriginalDataBLL = new OriginalDataBLL(db);
            OriginalDataBLL.Max(s => s.CYC, c => c.TaskId == taskId, out int maxCyc);
            for (int cyc = 1; cyc <= maxCyc; cyc++)
            {
                OriginalDataBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out List<OriginalData> oneCycOrual);
                //获取这个观测周期的基准周期，这个周期到基准周期的缺失点
                List<MissingPoint> cycErr = GetInFactMissingPoint(db, taskId, 200, oneCycOrual);


                // The task and project passed here carry only an ID and a DBName.
                var resp = AfterMsOneCycHandler.AutoSuppleData(new TMOSTask() { ID = taskId },
                    new TMOSProject() { DBName = db }, cycErr, FindDataMode.BothFromPreviousAndNext);
                // Before the new copies are added, the cycle's earlier copies (SuppleFromId > 0)
                // are deleted, so running this again replaces copies instead of duplicating them.
                if (resp.IsSuccess)
                {
                    //删除点
                    OriginalDataBLL.Delete(t => t.TaskId == taskId && t.CYC == cyc && t.SuppleFromId > 0);
                    foreach (var done in resp.Content)
                    {
                        foreach (var od in done.SuppleOrglDs)
                        {
                            // Each copy takes the cycle's first record time shifted by a random
                            // number of minutes. This indexes oneCycOrual[0], so it relies on the
                            // cycle having records whenever results come back.
                            od.SEARCH_TIME = oneCycOrual[0].SEARCH_TIME.AddMinutes(MathTool.GetRandomError(2));
                            OriginalDataBLL.Add(od);
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Removes every copied row of the task and leaves the measured rows in place.
        /// </summary>
        public static void DeleteSuppleData(string db, long taskId)
        {
            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            oDATAbll.Delete(t => t.SuppleFromId > 0 && t.TaskId == taskId);
        }

        /// <summary>
        /// Deletes each cycle that has fewer than dataCount records, together with its cycle info,
        /// then closes the numbering gaps. For example, with dataCount 50, a cycle 4 holding 30
        /// records is removed and cycles 5 and later move down by one.
        /// </summary>
        public static void DeleteCycWhileDateLess(string db, long taskId, int dataCount)
        {

            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            ChBLL cHBLL = new ChBLL(db);
            CYCInfoBLL cYCInfoBLL = new CYCInfoBLL(db);
            oDATAbll.Max(t => t.CYC, t => t.TaskId == taskId, out int maxCyc);
            for (int i = 1; i <= maxCyc; i++)
            {
                // A cycle whose count query fails is kept.
                if (!oDATAbll.Count(t => t.CYC == i && t.TaskId == taskId, out long count))
                {
                    continue;
                }
                if (count < dataCount)
                {
                    oDATAbll.Delete(t => t.TaskId == taskId && t.CYC == i);
                    cYCInfoBLL.Delete(t => t.TaskId == taskId && t.CYC == i);
                }
            }
            ArrangementCycIndex(maxCyc, taskId, db);
        }

        /// <summary>
        /// Builds cycles for calendar days that have no records by copying a nearby cycle with
        /// small random changes. GetTimeRanges finds the runs of empty days and already shifts
        /// later cycles to open numbered slots for them.
        /// </summary>
        public static void SimpleComplete(string db, long taskId, int? maxSetCyc = null, DateTime? startDate = null)
        {
            StudyPointBLL StudyPointBLL = new StudyPointBLL(db);
            CycInfoBLL CycInfoBLL = new CycInfoBLL(db);
            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            // the chosen start date, else the task's earliest reading
            DateTime startTime = startDate ?? default;
            if (startDate == null)
                oDATAbll.Min(t => t.SEARCH_TIME, t => t.TaskId == taskId, out startTime);

            // The start is cut to midnight, so GetTimeRanges walks whole days.
            startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
            List<TimeRange> ranges = GetTimeRanges(startTime, db, taskId);

            int maxCyc;
            // The highest cycle is read after GetTimeRanges has shifted cycles, so it includes the
            // opened slots.
            if (maxSetCyc == null)
            {
                oDATAbll.Max(s => s.CYC, s => s.TaskId == taskId, out maxCyc);
            }
            else
            {
                maxCyc = maxSetCyc.Value;
            }
            foreach (var item in ranges)
            {
                // The days of each range are split into four equal quarters of size Days.Count /
                // 4; any remainder falls into the last group, which the fourth loop fills from the
                // end. With fewer than 4 days quarterSize is 0 and only that last loop runs.
                int quarterSize = item.Days.Count / 4;
                // Example with 8 days and DstCyc 11 to 18 after cycle 10: the first quarter gets
                // sources 10 and 9, the second gets 9 and 10, the third gets 19 and 20, and the
                // last gets 20 and 19. Each source lies just outside the block of new cycles,
                // mirrored from each end.
                for (int i = 0; i < quarterSize; i++)
                {
                    item.Days[i].SrcCyc = item.Days[i].DstCyc - i - (i + 1);
                }
                for (int i = quarterSize, cmd = 0; i < 2 * quarterSize; i++, cmd++)
                {
                    // Second quarter: source is a fixed 2*quarterSize cycles before the target.
                    item.Days[i].SrcCyc = item.Days[i].DstCyc - 2 * quarterSize;
                }
                for (int i = quarterSize * 2; i < quarterSize * 3; i++)
                {
                    // Third quarter: source is a fixed 2*quarterSize cycles after the target.
                    item.Days[i].SrcCyc = item.Days[i].DstCyc + 2 * quarterSize;
                }
                // Walks back from the last day, so with 6 days (quarterSize 1) days 5, 4 and 3 get
                // DstCyc + 1, + 3 and + 5.
                for (int i = item.Days.Count - 1, cmd = 0; i >= 3 * quarterSize; i--, cmd++)
                {
                    item.Days[i].SrcCyc = item.Days[i].DstCyc + 2 * cmd + 1;
                }
            }
            foreach (var range in ranges)
            {
                int quarterSize = range.Days.Count / 4;
                foreach (var day in range.Days)
                {
                    int srcCyc = day.SrcCyc;


                    List<OriginalData> haveDataDays = new List<OriginalData>();
                    // idx is the position of the range in ranges, not of the day, so every day of
                    // one range searches in the same direction. The first range (idx 0) with at
                    // least 4 days has isAddSrcCyc false.
                    int idx = ranges.IndexOf(range);
                    bool isGetted = false;

                    bool isAddSrcCyc = (idx >= quarterSize && idx < 2 * quarterSize) || (idx >= 2 * quarterSize && idx < 3 * quarterSize);

                    // Steps from SrcCyc toward the preferred side until a cycle with records is
                    // found inside 1 to maxCyc. If none is found, the search restarts from SrcCyc
                    // in the other direction.
                    for (; srcCyc >= 1 && srcCyc <= maxCyc;)
                    {
                        if (oDATAbll.List(s => s.CYC == srcCyc && s.TaskId == taskId, out haveDataDays) && haveDataDays.Count > 0)
                        {
                            isGetted = true;
                            break;
                        }
                        if (isAddSrcCyc)
                        {
                            srcCyc++;
                        }
                        else
                        {
                            srcCyc--;
                        }
                    }

                    if (!isGetted)
                    {
                        srcCyc = day.SrcCyc;
                        for (; srcCyc >= 1 && srcCyc <= maxCyc;)
                        {
                            if (oDATAbll.List(s => s.CYC == srcCyc && s.TaskId == taskId, out haveDataDays) && haveDataDays.Count > 0)
                            {
                                isGetted = true;
                                break;
                            }
                            if (isAddSrcCyc)
                            {
                                srcCyc--;
                            }
                            else
                            {
                                srcCyc++;
                            }
                        }
                    }
                    // The stored source becomes the cycle that was found, or the out-of-range
                    // value where the search stopped.
                    day.SrcCyc = srcCyc;
                    List<CycInfo> cycInfos = new List<CycInfo>();
                    // Cycle info is taken from the source cycle or, if it has none, from the
                    // nearest lower cycle that has some.
                    for (; srcCyc >= 1 && srcCyc <= maxCyc; srcCyc--)
                    {
                        CycInfoBLL.List(s => s.CYC == srcCyc && s.TaskId == taskId, out cycInfos);
                        if (cycInfos.Count == 0)
                        {
                            continue;
                        }
                        break;
                    }
                    // Without source records nothing is created for this day, including its cycle
                    // info.
                    if (haveDataDays.Count < 1)
                    {
                        continue;
                    }
                    List<OriginalData> re = new List<OriginalData>();
                    List<CycInfo> cdrs = new List<CycInfo>();
                    double errMinite = MathTool.GetRandomError(30);


                    DateTime firstData;
                    // A positive random offset is lowered one minute at a time until the earliest
                    // source time plus the offset stays on the same day of the month. For example,
                    // 15 minutes at 23:50 drops to about 9. A negative offset is raised in the
                    // same way against the latest time.
                    if (errMinite > 0)
                    {
                        firstData = haveDataDays.Min(s => s.SEARCH_TIME);
                        //判断是否补超过24：00
                        while ((firstData.AddMinutes(errMinite)).Day - firstData.Day >= 1)
                        {
                            errMinite--;
                        }
                    }
                    else
                    {
                        DateTime maxDataSearchTime = haveDataDays.Max(s => s.SEARCH_TIME);
                        while ((maxDataSearchTime.AddMinutes(errMinite)).Day - maxDataSearchTime.Day < 0)
                        {
                            errMinite++;
                        }
                    }


                    // Each copy keeps its source ID in SuppleFromId, receives small random changes
                    // to Har, Var and SD with regenerated text forms, and moves to the target day
                    // at its own time of day plus the offset and a few random seconds.
                    foreach (var od in haveDataDays)
                    {
                        OriginalData newOD = od.CloneThis();
                        newOD.CYC = day.DstCyc;
                        newOD.SuppleFromId = od.ID;
                        newOD.Har += MathTool.GetRandomError(1) / 3600;
                        newOD.Var += MathTool.GetRandomError(1) / 3600;
                        newOD.SD += MathTool.GetRandomError(1) / 2000;
                        newOD.POINT_HAR = FormatHelper.DegreeAngToStringAng(newOD.Har, 1);
                        newOD.POINT_VAR = FormatHelper.DegreeAngToStringAng(newOD.Var, 1);
                        newOD.SEARCH_TIME = new DateTime(day.Day.Year, day.Day.Month, day.Day.Day,
                            newOD.SEARCH_TIME.Hour, newOD.SEARCH_TIME.Minute, newOD.SEARCH_TIME.Second).AddMinutes(errMinite)//计算当前数据在那一天
                            .AddSeconds(MathTool.GetRandomError(20));//再进行随机时间修正
                        re.Add(newOD);
                    }
                    oDATAbll.AddRange(re);
                    // The cycle info is copied with the same minute offset, but with separately
                    // drawn random seconds.
                    foreach (var ci in cycInfos)
                    {
                        CycInfo ciClone = ci.Clone();
                        ciClone.CYC = day.DstCyc;
                        ciClone.Time = new DateTime(day.Day.Year, day.Day.Month, day.Day.Day,
                            ciClone.Time.Hour, ciClone.Time.Minute, ciClone.Time.Second).AddMinutes(errMinite)
                            .AddSeconds(MathTool.GetRandomError(20));
                        cdrs.Add(ciClone);
                    }
                    CycInfoBLL.AddRange(cdrs);
                }
                // Prints each day with its target and source cycles as a trace.
                foreach (var day in range.Days)
                {
                    Console.WriteLine(string.Format("{0}  {1} {2}", day.Day, day.DstCyc, day.SrcCyc));
                }
            }
            Console.WriteLine("完成");
        }

        /// <summary>
        /// Deletes each cycle in which more than half of the Cyc rows have an N, E or Z change
        /// whose absolute value is above thisVerThreshold, then renumbers the cycles. For example,
        /// 3 of 5 rows above the threshold deletes the cycle, since 3 &gt; 2.5, while 2 of 4 does
        /// not.
        /// </summary>
        public static void DeleteCycAndSetCycIndex(string db, TMOSTask task, double thisVerThreshold = 20)
        {
            long taskId = task.ID;
            CycBLL cycBLL = new CycBLL(task.GetAdjustorName(), db);
            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            ChBLL cHBLL = new ChBLL(db);
            oDATAbll.Max(t => t.CYC, t => t.TaskId == taskId, out int maxCyc);
            int cyc = 1;
            for (int i = cyc; i <= maxCyc; i++)
            {
                cycBLL.List(t => t.TaskId == taskId && t.CYC == i, out List<Cyc> cycls);
                if (cycls.Count == 0)
                {
                    continue;
                }
                int highresidualsCount = 0;
                foreach (var cl in cycls)
                {
                    if ((Math.Abs(cl.This_dN) > thisVerThreshold || Math.Abs(cl.This_dE) > thisVerThreshold) || Math.Abs(cl.This_dZ) > thisVerThreshold)
                    {
                        highresidualsCount++;
                    }
                }
                if (highresidualsCount > cycls.Count / 2d)
                {
                    oDATAbll.Delete(t => t.TaskId == taskId && t.CYC == i);
                    cHBLL.Delete(t => t.TaskId == taskId && t.CYC == i);
                }
            }
            //重新排序周期索引
            ArrangementCycIndex(maxCyc, taskId, db);
        }

        /// <summary>
        /// Removes numbering gaps. When cycle i has no records, all later cycles in the records and
        /// in the cycle info move down by one, the maximum is read again, and i is checked once
        /// more. For example, cycles 1, 2, 4 and 5 become 1 to 4.
        /// </summary>
        public static void ArrangementCycIndex(int maxCyc, long taskId, string db)
        {
            int i = 1; long TaskID = taskId;
            OriginalDataBLL oDATAbll = new OriginalDataBLL(db);
            CycInfoBLL CycInfoDAL = new CycInfoBLL(db);
            for (; i < maxCyc;)
            {
                // A failed count query is handled like an empty cycle, so later cycles are shifted
                // down.
                if (oDATAbll.Count(d => d.CYC == i && d.TaskId == TaskID, out long dataCount) && dataCount > 0)
                {
                    i++;
                    continue;
                }
                oDATAbll.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                CycInfoDAL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                //以当前删掉的周期继续寻找
                //继续以当前周期，查找，因为上次的缺周期已经处理完了，后面的周期已经往前移动了一个周期
                oDATAbll.Max(t => t.CYC, t => t.TaskId == taskId, out maxCyc);
            }
        }


        /// <summary>
        /// Walks the days from startTime up to, but not including, the day of the latest record,
        /// and groups the days that have no records into runs of consecutive days. For example,
        /// with empty days 3, 4 and 7, the result is one range with days 3 and 4 and a second range
        /// with day 7.
        /// </summary>
        private static List<TimeRange> GetTimeRanges(DateTime startTime, string db, long taskId)
        {
            OriginalDataBLL OriginalDataBLL = new OriginalDataBLL(db);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(db);
            List<TimeRange> ranges = new List<TimeRange>() { new TimeRange() };
            OriginalDataBLL.Max(s => s.SEARCH_TIME, s => s.TaskId == taskId, out DateTime maxTime);
            DateTime maxTimeDay = new DateTime(maxTime.Year, maxTime.Month, maxTime.Day, 0, 0, 0);
            DateTime dayStart = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
            for (; dayStart < maxTimeDay;)
            {
                DateTime dayEnd = dayStart.AddDays(1).AddSeconds(-1);
                // A day that has records ends neither the current run nor the current day's check.
                // It is simply skipped.
                if (OriginalDataBLL.Exists(s => s.TaskId == taskId && s.SEARCH_TIME >= dayStart && s.SEARCH_TIME <= dayEnd, out bool exists) && exists)
                {
                    dayStart = dayStart.AddDays(1);
                    continue;
                }
                TimeRange timeRange = ranges[ranges.Count - 1];
                if (timeRange.Days.Count > 0 && (dayStart - timeRange.Days.Max(s => s.Day)).TotalDays > 1)//判断是否数据中断，大于一天，另起一段时间
                {
                    // Closing a range shifts the cycle numbers in the database at once, so the
                    // later ranges are numbered against the already shifted cycles. The same day
                    // is then added to the new range on the next pass, because dayStart is not
                    // advanced.
                    SetTimeRangeDays(db, taskId, timeRange);
                    ranges.Add(new TimeRange());
                    continue;
                }
                timeRange.Days.Add(new LackDay() { Day = dayStart });
                dayStart = dayStart.AddDays(1);
            }
            // The first range can stay empty when no day lacks data, and SetTimeRangeDays returns
            // early for it.
            SetTimeRangeDays(db, taskId, ranges[ranges.Count - 1]);
            return ranges;
        }

        /// <summary>
        /// Opens a block of cycle numbers for a range: it finds the highest cycle recorded before
        /// the range's first day, shifts all later cycles up by the number of days, and gives the
        /// days consecutive target cycles. For example, highest cycle 10 and 3 days move cycle 11
        /// to 14 and give the days 11, 12 and 13.
        /// </summary>
        private static void SetTimeRangeDays(string db, long taskId, TimeRange timeRange)
        {
            if (timeRange.Days.Count == 0)
            {
                return;
            }
            OriginalDataBLL OriginalDataBLL = new OriginalDataBLL(db);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(db);
            DateTime firstDay = timeRange.Days[0].Day;
            OriginalDataBLL.Max(s => s.CYC, s => s.SEARCH_TIME < firstDay && s.TaskId == taskId, out int finalCyc);
            int cycAdd = timeRange.Days.Count;
            OriginalDataBLL.Update(s => s.CYC, s => s.CYC + cycAdd, s => s.CYC > finalCyc && s.TaskId == taskId);
            cycInfoBLL.Update(s => s.CYC, s => s.CYC + cycAdd, s => s.CYC > finalCyc && s.TaskId == taskId);
            foreach (var timeRangeItem in timeRange.Days)
            {
                timeRangeItem.DstCyc = finalCyc + 1 + timeRange.Days.IndexOf(timeRangeItem);
            }
        }


        #region 公开属性


        //定义最近匹配数据集合
        private ObservableRangeCollection<GetRecentCycDataResult> _RecentCycDatas = new ObservableRangeCollection<GetRecentCycDataResult>();
        /// <summary>
        /// Filled by the instance FindRecentCycDatas and cleared whenever SelectedCyc changes.
        /// </summary>
        public ObservableRangeCollection<GetRecentCycDataResult> RecentCycDatas
        {
            get { return _RecentCycDatas; }
        }

        /// <summary>
        /// The starting value of 10 is replaced by the task's value when Task is assigned.
        /// </summary>
        private int suppleDataCycSearchRange = 10;
        /// <summary>
        /// 补全数据周期查找范围
        /// </summary>
        public int SuppleDataCycSearchRange
        {
            get { return suppleDataCycSearchRange; }
            set { suppleDataCycSearchRange = value; risPropertyChanged(); }
        }

        private bool isAutoSuppleData = false;
        public bool IsAutoSuppleData
        {
            get { return isAutoSuppleData; }
            set { isAutoSuppleData = value; risPropertyChanged(); }
        }


        #endregion

        #region 公开方法

        /// <summary>
        /// TMOSProject has to be assigned before Task, because the Task setter reads
        /// TMOSProject.DBName.
        /// </summary>
        public DataCompleteBLL(TMOSProject TMOSProject, TMOSTask Task)
        {
            this.TMOSProject = TMOSProject;
            this.Task = Task;
        }

        private TMOSProject TMOSProject { get; set; }
        /// <summary>
        /// Copies the two settings shown on screen into Task and saves the task to the project
        /// database.
        /// </summary>
        public void SetTask()
        {
            Task.SuppleDataCycSearchRange = SuppleDataCycSearchRange;
            Task.IsAutoSuppleData = IsAutoSuppleData;
            TMOSTaskBLL tMOSTaskBLL = new TMOSTaskBLL(TMOSProject.DBName);
            tMOSTaskBLL.Update(Task);
        }

        private TMOSTask task;
        public TMOSTask Task
        {
            get { return task; }
            // Assigning a task copies its settings and, if the highest cycle can be read, selects
            // that cycle, which starts the missing-point scan through SelectedCyc. The value must
            // not be null.
            set
            {
                task = value;
                orglbll = new TMOSDbManager<OrglPointInfo>(TMOSProject.DBName);
                IsAutoSuppleData = value.IsAutoSuppleData;
                SuppleDataCycSearchRange = value.SuppleDataCycSearchRange;
                if (orglbll.Max(s => s.CYC, c => c.TaskId == value.ID, out int maxCyc))
                {
                    TheMaxCYC = maxCyc;
                    SelectedCyc = maxCyc;
                }
            }
        }

        /// <summary>
        /// 从周期查找最近的数据
        /// </summary>
        public void FindRecentCycDatas()
        {
            // A clone carries the search range from the screen, so the stored Task is not changed
            // by a search.
            TMOSTask task1 = task.Clone();
            task1.SuppleDataCycSearchRange = SuppleDataCycSearchRange;
            var res = FindRecentCycDatas(task1, TMOSProject, ErrorPoints.ToList(), FindDataMode.BothFromPreviousAndNext);
            if (res.IsSuccess)
            {
                // The results are replaced only on success, inside AppDispatcher. A failed search
                // leaves the previous results in place.
                AppDispatcher(() =>
                {
                    RecentCycDatas.Clear();
                    RecentCycDatas.AddRange(res.Content);
                });
            }
        }

        /// <summary>
        /// Sets every entry's selection and raises its change notification, so the view refreshes
        /// each row.
        /// </summary>
        public void SelectALL(bool selectALL)
        {
            for (int i = 0; i < RecentCycDatas.Count; i++)
            {
                RecentCycDatas[i].IsChoosed = selectALL;
                RecentCycDatas[i].RisPropertyChanged();
            }
        }

        public void SupplementData()
        {
            // This query is deferred, so it is run once for the insert and once more for the
            // notifications. Both runs see the same entries, because IsChoosed is not changed in
            // between.
            var recentCycDatas = this.RecentCycDatas.Where(c => c.IsChoosed);
            var res = SupplementData(Task, TMOSProject, recentCycDatas.ToList());
            if (res.IsSuccess)
            {
                foreach (var d in recentCycDatas)
                {
                    d.MissingPoint.RisPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Deletes the copied rows (SuppleFromId != -1) of each given pair in its cycle. Only when
        /// the delete succeeds is SourceCyc reset to -1 and the point refreshed.
        /// </summary>
        public void CancelSupplementData(List<MissingPoint> missingPoints)
        {
            foreach (var missP in missingPoints)
            {
                long taskId = Task.ID;
                long pid = missP.PointId;
                long stid = missP.StationId;
                int cyc = missP.CYC;

                if (orglbll.Delete(s => s.TaskId == taskId && s.CYC == cyc && s.PointId == pid && s.StationId == stid &&
                s.SuppleFromId != -1))
                {
                    missP.SourceCyc = -1;
                    missP.RisPropertyChanged();
                }
            }
        }

        #endregion

    }
}
