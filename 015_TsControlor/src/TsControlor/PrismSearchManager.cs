/*
 * Drives a total station through a list of search areas to find reflector prisms, one area at a
 * time. GetSd assigns the instrument callbacks and starts a chain: set the search range, set the
 * reflector once, turn to the area position, then measure a slope distance. The result handlers
 * then record a new target, retry the same area, or move on through searchNextArea. Horizontal
 * areas flagged for vertical splitting are broken into vertical sub-areas, and those are searched
 * first. The search ends when enough distinct targets are found or when every area has been passed
 * MaxTotalSearchTime times; setFinishSearch then releases the instrument and drops all
 * subscribers.
 */
using QuariLor;
using AlveTix.GalrerenComunication.Tcp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor
{
    public class PrismSearchManager
    {
        #region 计时监视
        /// <summary>
        /// Watchdog timer. With AutoReset off it fires once per Start, and its handler starts it
        /// again after raising OnLongTimeNoAction, so it keeps firing until the manager is closed.
        /// </summary>
        System.Timers.Timer actionTimmer = null;
        #endregion
        /// <summary>
        /// 是否已经完成所有搜索
        /// </summary>
        bool isFinishTotalSearch = false;
        /// <summary>
        /// 已经开始
        /// </summary>
        bool haveStart = false;
        /// <summary>
        /// 两个搜索到的棱镜之间的要相距的最小距离
        /// </summary>
        public double MinDisBetweenPrism = 0.2;//0.2m
        /// <summary>
        /// 是否已经设置过反射器
        /// </summary>
        bool haveSetReflector = false;
        /// <summary>
        /// 还没有进行搜索区域
        /// </summary>
        List<SearchAreaDefine> remainSearchAreaDefines = new List<SearchAreaDefine>();
        /// <summary>
        /// 已经进行搜索的区域
        /// </summary>
        List<SearchAreaDefine> finishSearchAreaDefines = new List<SearchAreaDefine>();
        /// <summary>
        /// 还没有进行搜索区域
        /// </summary>
        List<VerSearchArea> remainVerSearchAreas = new List<VerSearchArea>();
        /// <summary>
        /// 已经进行搜索的区域
        /// </summary>
        List<VerSearchArea> finishVerSearchAreas = new List<VerSearchArea>();
        /// <summary>
        /// 当前要扫的区域
        /// </summary>
        SearchAreaPosition currentAreaPosition;
        /// <summary>
        /// 最多需要搜索到的棱镜个数
        /// </summary>
        int needPrismCount = 1;
        /// <summary>
        /// 整个区域要搜索的次数
        /// </summary>
        int MaxTotalSearchTime { get; set; } = 1;
        /// <summary>
        /// 整个区域已经搜索的次数
        /// </summary>
        int currentTotalSearchTime { get; set; } = 0;
        /// <summary>
        /// 当前水平范围已经搜索次数
        /// </summary>
        int currentHorAreaSearchTime { get; set; } = 0;
        /// <summary>
        /// 当前水平范围搜索次数最大搜索次数
        /// </summary>
        int maxCurrentHorAreaSearchTime { get; set; } = 1;
        /// <summary>
        /// 当前水平范围已经搜索次数
        /// </summary>
        int currentVerAreaSearchTime { get; set; } = 0;
        /// <summary>
        /// 当前水平范围搜索次数最大搜索次数
        /// </summary>
        int maxCurrentVerAreaSearchTime { get; set; } = 1;
        /// <summary>
        /// 搜索到的斜距
        /// </summary>
        public List<SDdata> SdDatas { get; } = new List<SDdata>();
        /// <summary>
        /// 当前正在搜索的区域
        /// </summary>
        SearchAreaDefine CurrentSearchArea { get; set; }
        /// <summary>
        /// 当前正在搜索的区域
        /// </summary>
        VerSearchArea CurrentVerSearchArea { get; set; }
        /// <summary>
        /// Raised by the Msg setter on every assignment, even when the text repeats.
        /// </summary>
        public event Action<PrismSearchManager, string> OnMsgBroadCast;
        string msg;
        /// <summary>
        /// Assigning Msg is how progress is reported: each assignment is forwarded at once, so
        /// consecutive assignments arrive as separate messages.
        /// </summary>
        public string Msg
        {
            get => msg; set
            {
                msg = value;
                OnMsgBroadCast?.Invoke(this, value);
            }
        }
        /// <summary>
        /// BaseTS wrapper built from Ts in its setter; its events supply the link-break, relink and
        /// message notifications handled below.
        /// </summary>
        ITS TS { get; set; }
        TSComunicationManager ts;
        public TSComunicationManager Ts
        {
            get => ts;
            // Replacing the communication manager builds a new BaseTS around it and attaches this
            // object's handlers to that new wrapper.
            set
            {
                ts = value;
                this.TS = new BaseTS(ts);
                TS.OnReBuildConnection += TS_OnReBuildConnection;
                TS.LinkBreakEvent += TS_LinkBreakEvent;
                // ReLinkEvent is assigned with = rather than +=, so it replaces any handler
                // already set on the wrapper.
                TS.ReLinkEvent = TS_ReLinkEvent;
                TS.TsMsgBroadCastEvent += TS_TsMsgBroadCastEvent;
            }
        }
        public ReflectorDefine Reflector { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        DateTime startTime;
        /// <summary>
        /// 最多需要搜索到的棱镜个数
        /// </summary>
        public int NeedPrismCount
        {
            get => needPrismCount;
            set
            {
                // Values below 1 are ignored and the previous count is kept; for example, setting
                // 0 leaves the default of 1.
                if (value >= 1)
                {
                    needPrismCount = value;
                }
            }
        }
        /// <summary>
        /// Instrument messages are passed on through Msg, so they reach the same subscribers as
        /// this manager's own messages.
        /// </summary>
        private Task TS_TsMsgBroadCastEvent(ITS ts, string msg)
        {
            Msg = msg;
            return Task.CompletedTask;
        }

        private Task TS_ReLinkEvent(ITS obj)
        {
            this.OnReTsReLink?.Invoke(this);
            return Task.CompletedTask;
        }

        private Task TS_LinkBreakEvent(ITS obj)
        {
            this.OnReTsLinkBreak?.Invoke(this);
            return Task.CompletedTask;
        }

        private Task TS_OnReBuildConnection(ITS ts, DisConnectArgs args)
        {
            // CancelReConnect is set to false, which leaves reconnection enabled when the
            // connection drops.
            args.CancelReConnect = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// These are single-delegate hooks, assigned rather than subscribed;
        /// PrismSearchStateManager sets them to route instrument events into its state machine.
        /// </summary>
        public Action<PrismSearchManager> OnReTsReLink { get; set; }
        public Action<PrismSearchManager> OnReTsLinkBreak { get; set; }
        public Action<PrismSearchManager> OnLongTimeNoAction { get; set; }
        /// <summary>
        /// 已经完成整个搜索
        /// </summary>
        public Action<PrismSearchManager> OnFinishTotalSearch { get; set; }
        /// <summary>
        /// 搜索到新目标
        /// </summary>
        public event Action<SDdata> OnSearchNewTarget;
        /// <summary>
        /// 搜索到新的区域
        /// </summary>
        public event Action<PrismSearchManager, SearchAreaDefine> OnSearchNewHorArea;
        /// <summary>
        /// 搜索到新垂直区域
        /// </summary>
        public event Action<PrismSearchManager, VerSearchArea> OnSearchNewVerArea;
        /// <summary>
        /// 还没有进行搜索的区域
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="searchAreaDefines"></param>
        public PrismSearchManager(TSComunicationManager ts, IEnumerable<SearchAreaDefine> searchAreaDefines)
        {
            // The timer is created but not started here. The Ts setter runs next, so the wrapper
            // and its handlers exist before any search. The given areas are queued in their given
            // order, and the first one is searched first.
            actionTimmer = new System.Timers.Timer();
            actionTimmer.Elapsed += ActionTimmer_Elapsed;
            actionTimmer.AutoReset = false;
            this.Ts = ts;
            this.remainSearchAreaDefines.AddRange(searchAreaDefines);
        }
        bool isClosed = false;
        private void ActionTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Once Close has set isClosed, a tick does nothing and the timer is not started again.
            // Otherwise the hook runs and, if the manager is still open afterwards, the one-shot
            // timer is re-armed.
            if (isClosed)
            {
                return;
            }
            OnLongTimeNoAction?.Invoke(this);
            if (!isClosed)
            {
                actionTimmer.Start();
            }
        }
        private void DisposeAllTimmer()
        {
            // The handler is detached before the timer is stopped and disposed, and the field is
            // set to null, so a second call does nothing.
            if (this.actionTimmer != null)
            {
                actionTimmer.Elapsed -= ActionTimmer_Elapsed;
                actionTimmer.Stop();
                actionTimmer.Dispose();
                actionTimmer = null;
            }
        }
        public void SetSearchAreaDefines(IEnumerable<SearchAreaDefine> searchAreaDefines)
        {

        }
        /// <summary>
        /// 开始搜索，只能执行一次
        /// </summary>
        public async Task StartSearch()
        {
            // This guard makes the search start only once per instance; a later call returns at
            // once without restarting.
            if (haveStart)
            {
                return;
            }
            // startTime is the base for the elapsed time printed by LogTargets.
            startTime = DateTime.Now;
            haveStart = true;
            await searchNextArea();
        }
        /// <summary>
        /// 搜索一个新的垂直、水平区域。
        /// </summary>
        private async Task searchNextArea()
        {
            // Pending vertical sub-areas come first, so a split horizontal area is fully searched
            // before the next horizontal area is taken.
            if (remainVerSearchAreas.Count > 0)
            {
                CurrentVerSearchArea = remainVerSearchAreas[0];
                remainVerSearchAreas.RemoveAt(0);
                // An area moves to the finished list as soon as it is taken, not when its
                // measurement completes.
                finishVerSearchAreas.Add(CurrentVerSearchArea);
            }
            else
            {
                CurrentVerSearchArea = null;
            }
            if (this.CurrentVerSearchArea != null)
            {
                // searchNextVerArea is synchronous and only starts the instrument chain; the
                // result handlers call back into this method later.
                searchNextVerArea(CurrentVerSearchArea);
                return;
            }
            if (remainSearchAreaDefines.Count > 0)
            {
                this.CurrentSearchArea = remainSearchAreaDefines[0];
                remainSearchAreaDefines.RemoveAt(0);
                finishSearchAreaDefines.Add(CurrentSearchArea);
            }
            else
            {
                this.CurrentSearchArea = null;
            }
            if (CurrentSearchArea != null)
            {
                await searchNextHorArea(CurrentSearchArea);
                return;
            }


            // Both queues are empty here, so one full pass over every area is done. Example with
            // three areas and MaxTotalSearchTime 1: the fourth call reaches this point, the count
            // becomes 1, which equals the maximum, and the search finishes.
            this.currentTotalSearchTime++;
            this.Msg = FormatHelper.GetWord("Overall_search_frequency_format", currentTotalSearchTime);
            if (this.currentTotalSearchTime == this.MaxTotalSearchTime)
            {
                this.Msg = FormatHelper.GetWord("The_overall_search_count_has_reached_the_upper_limit_and_the_search_has_been_completed");
                this.LogTargets();
                await this.setFinishSearch();
                return;
            }
            // For another pass, the finished horizontal areas are queued again in the same order.
            // Vertical sub-areas are only cleared, because they are built again when their parent
            // area is taken.
            remainSearchAreaDefines.AddRange(finishSearchAreaDefines);
            finishSearchAreaDefines.Clear();
            finishVerSearchAreas.Clear();
            await searchNextArea();
        }
        /// <summary>
        /// 新测量一个水平区间
        /// </summary>
        /// <param name="searchArea"></param>
        private async Task searchNextHorArea(SearchAreaDefine searchArea)
        {
            LogAreaPosition(searchArea.GetSearchAreaPosition());
            OnSearchNewHorArea?.Invoke(this, searchArea);
            this.CurrentSearchArea = searchArea;
            // The attempt counter restarts for each newly taken horizontal area.
            currentHorAreaSearchTime = 0;
            // An unsplit area is measured as a whole. For a split area, its vertical sub-areas
            // replace the vertical queue and searchNextArea takes the first of them, so the
            // horizontal area itself is never measured directly.
            if (searchArea.IsUserVerSplit == false)
            {
                this.CurrentVerSearchArea = null;
                GetSd(searchArea.GetSearchAreaPosition());
            }
            else
            {
                remainVerSearchAreas.Clear();
                remainVerSearchAreas.AddRange(AngCoordCaculater.GetVerSearchAreas<VerSearchArea>(searchArea));
                await searchNextArea();
            }
        }
        private void LogAreaPosition(SearchAreaPosition areaPosition)
        {
            // Each assignment to Msg sends one line: a title, the horizontal and vertical
            // position, the two ranges multiplied by 60 for display, and a blank line.
            Msg = FormatHelper.GetWord("SearchAreaTitle");
            Msg = FormatHelper.GetWord("DirectionHorizontalFormat", areaPosition.Har);
            Msg = FormatHelper.GetWord("VerticalDirectionPositionFormat", areaPosition.Var);
            Msg = FormatHelper.GetWord("Horizontal_Range_format", areaPosition.HorRange * 60);
            Msg = FormatHelper.GetWord("Vertical_range_format", areaPosition.VerRange * 60);
            Msg = "\r\n";
        }
        /// <summary>
        /// 新测量一个垂直区间
        /// </summary>
        /// <param name="verSearchArea"></param>
        private void searchNextVerArea(VerSearchArea verSearchArea)
        {
            LogAreaPosition(verSearchArea.GetSearchAreaPosition());
            OnSearchNewVerArea?.Invoke(this, verSearchArea);
            // The attempt counter restarts for each newly taken vertical sub-area.
            this.currentVerAreaSearchTime = 0;
            CurrentVerSearchArea = verSearchArea;
            GetSd(verSearchArea.GetSearchAreaPosition());
        }
        /// <summary>
        /// Success handler for a slope distance. It converts the new reading and each stored
        /// reading to coordinates. The new reading counts as an already found prism if any stored
        /// coordinate lies closer than MinDisBetweenPrism. With the default 0.2, a reading 0.15
        /// from an existing target is a repeat, and one 0.25 away is new.
        /// </summary>
        void DoAfterGetSd(TSComunicationManager css, SDdata sd)
        {
            this.Msg = FormatHelper.GetWord("SearchTargetSuccess");
            Coordinate newCoordinate = new Coordinate();
            AngCoordCaculater.CulCoordinate(newCoordinate, 0, sd.SD, sd.Har, sd.Var);
            bool isInSd = false;
            foreach (var item in SdDatas)
            {
                var itemCoordinate = new Coordinate();
                AngCoordCaculater.CulCoordinate(itemCoordinate, 0, item.SD, item.Har, item.Var);
                var distance = VectorTool.GetTwoCoordinateDistance(newCoordinate, itemCoordinate);
                if (distance < MinDisBetweenPrism)
                {
                    isInSd = true;
                    break;
                }
            }
            if (isInSd)
            {
                this.Msg = FormatHelper.GetWord("The_target_has_been_measured");
                // A repeated target counts as a failed attempt on the current area, so it follows
                // the same retry-or-advance rule as a timeout. Wait blocks this callback until the
                // next step has been started.
                SetParmetiesAfterGetSdCallBack().Wait();
            }
            else
            {
                SdDatas.Add(sd);
                OnSearchNewTarget?.Invoke(sd);
                // Example with NeedPrismCount 2: the first new target moves the search to the next
                // area, and the second ends the whole search.
                if (SdDatas.Count >= this.NeedPrismCount)
                {
                    this.Msg = FormatHelper.GetWord("The_target_quantity_has_reached_the_requirement");
                    this.LogTargets();
                    setFinishSearch().Wait();
                }
                else
                {
                    this.Msg = FormatHelper.GetWord("The_target_has_not_been_measured_search_for_the_next_area");
                    this.searchNextArea().Wait();
                }
            }
        }
        void DoAfterGetSdTimeOut(TSComunicationManager css)
        {
            this.Msg = FormatHelper.GetWord("SearchTimeout");
            // Timeouts, no-target replies and abnormal results all go through the same
            // retry-or-advance rule.
            this.SetParmetiesAfterGetSdCallBack().Wait();
        }
        void DoAfterNotTargetFound(TSComunicationManager css, AngleData sd)
        {
            this.Msg = FormatHelper.GetWord("TargetNotFoundFormat", sd.ER.ToFullExplainString());
            this.SetParmetiesAfterGetSdCallBack().Wait();
        }
        void DoAfterGetSdAbormal(TSComunicationManager css, ExecuteResult er)
        {
            this.Msg = FormatHelper.GetWord("TargetNoFoundFormat", er.ToFullExplainString());
            this.SetParmetiesAfterGetSdCallBack().Wait();
        }
        /// <summary>
        /// 对正在测量的【水平区间】、【垂直区间】的测量次数进行判定
        /// </summary>
        private async Task SetParmetiesAfterGetSdCallBack()
        {
            // When no area is current, the search has finished or been cleared, so a late result
            // is dropped.
            if (this.CurrentSearchArea == null)
            {
                return;
            }
            if (this.CurrentSearchArea.IsUserVerSplit == false)
            {
                // The counter is increased before the comparison with >. With a maximum of 1, an
                // area gets its first attempt plus one retry: the first failure makes the count 1
                // and retries, and the second makes it 2 and advances.
                currentHorAreaSearchTime++;
                if (currentHorAreaSearchTime > maxCurrentHorAreaSearchTime)
                {
                    this.currentHorAreaSearchTime = 0;
                    this.Msg = FormatHelper.GetWord("The_current_horizontal_partition_search_is_complete_search_for_the_next_area");
                    await this.searchNextArea();
                }
                else
                {
                    this.Msg = FormatHelper.GetWord("Current_Horizontal_Partition_Search_Times", currentHorAreaSearchTime);
                    GetSd(CurrentSearchArea.GetSearchAreaPosition());
                }
            }
            else
            {
                // For split areas, the vertical counter and the current vertical sub-area are used
                // instead of the horizontal ones.
                currentVerAreaSearchTime++;
                if (currentVerAreaSearchTime > maxCurrentVerAreaSearchTime)
                {
                    this.currentVerAreaSearchTime = 0;
                    this.Msg = FormatHelper.GetWord("The_current_vertical_partition_search_is_complete_search_for_the_next_area");
                    this.searchNextArea().Wait();
                }
                else
                {
                    Msg = FormatHelper.GetWord("Current_vertical_partition_search_count_format", currentVerAreaSearchTime);
                    this.GetSd(CurrentVerSearchArea.GetSearchAreaPosition());
                }
            }
        }
        /// <summary>
        /// Starts the measurement chain for one position. Every callback on the communication
        /// manager is assigned again on each call, so only handlers from the latest call are
        /// active. After SetSearchRange is issued, the rest runs from the callbacks: range set,
        /// reflector set, turn to Har/Var, then a rich slope-distance measurement whose outcome
        /// reaches the DoAfterGetSd handlers.
        /// </summary>
        private void GetSd(SearchAreaPosition areaPosition)
        {
            if (isClosed)
            {
                return;
            }
            // Stored so that the callbacks, the retries and Goon all use the position from the
            // latest request.
            currentAreaPosition = areaPosition;
            // Failures and timeouts in setting the reflector, turning or setting the range wait
            // one second, then repeat the same step; these handlers set no retry limit, and each
            // repeat is skipped once Close has set isClosed.
            Ts.DoAfterSetReflectorAbnormal = (css, er) =>
            {
                Msg = FormatHelper.GetWord("Set_reflector_abnormality_format", er.ToFullExplainString());
                Thread.Sleep(1000);
                if (!isClosed)
                {
                    Ts.SetReflector(Reflector, true, true);
                }
            };
            Ts.DoAfterSetReflectorTimeOut = (css) =>
            {
                Msg = FormatHelper.GetWord("ReflectorSetTimeout");
                Thread.Sleep(1000);
                if (!isClosed)
                {
                    Ts.SetReflector(Reflector, true, true);
                }
            };
            Ts.DoAfterSetReflectorSuccess = (css) =>
            {
                Msg = FormatHelper.GetWord("ReflectorCompletedSet");
                // Set only on success, so later chains go straight from the range setting to
                // turning.
                haveSetReflector = true;
                if (!isClosed)
                {
                    css.TurnPosition(currentAreaPosition.Har, currentAreaPosition.Var, true);
                }
            };
            Ts.DoAfterTurnPositionAbnormal = (css, er) =>
            {
                Msg = FormatHelper.GetWord("Abnormal_rotation_error_format", er.ToFullExplainString());
                Thread.Sleep(1000);
                if (!isClosed)
                {
                    css.TurnPosition(currentAreaPosition.Har, currentAreaPosition.Var, true);
                }
            };
            Ts.DoAfterTurningTimeOut = (css) =>
             {
                 Msg = FormatHelper.GetWord("MakePositionTimeOut");
                 Thread.Sleep(1000);
                 if (!isClosed)
                 {
                     css.TurnPosition(currentAreaPosition.Har, currentAreaPosition.Var, true);
                 }
             };
            Ts.DoAfterFinishTurning = (css) =>
            {
                Msg = FormatHelper.GetWord("FinishTurning");
                if (!isClosed)
                {
                    // The measurement goes through the BaseTS wrapper, while the other steps use
                    // the communication manager directly.
                    TS.GetRichSD(true, true);
                }
            };
            Ts.DoAfterGetSD = DoAfterGetSd;
            Ts.DoAfterGetSDAbnormal = DoAfterGetSdAbormal;
            Ts.DoAfterGetSDTimeOut = DoAfterGetSdTimeOut;
            Ts.DoAfterNoTargetFoundOnGetSD = DoAfterNotTargetFound;
            Ts.DoAfterSetSearchRangeAbnormal = (css, es) =>
            {
                Msg = FormatHelper.GetWord("Setting_search_scope_exception");
                Thread.Sleep(1000);
                if (!isClosed)
                {
                    // A failed range setting restarts the whole chain through GetSd, which assigns
                    // the callbacks again.
                    this.GetSd(currentAreaPosition);
                }
            };
            Ts.DoAfterSetSearchRangeTimeOut = (css) =>
             {
                 Msg = FormatHelper.GetWord("Set_search_scope_timeout");
                 Thread.Sleep(1000);
                 if (!isClosed)
                 {
                     this.GetSd(currentAreaPosition);
                 }
             };
            Ts.DoAfterSetSearchRangeSuccess = DoAfterSetSearchRange;
            Ts.SetSearchRange(areaPosition.HorRange, areaPosition.VerRange);
        }
        /// <summary>
        /// 旋转到指定位置，如果没有设置反射器，那么就设置反射器
        /// </summary>
        /// <param name="css"></param>
        private void DoAfterSetSearchRange(TSComunicationManager css)
        {
            // The reflector is set only until it first succeeds; after that, turning follows the
            // range setting directly.
            if (haveSetReflector == false)
            {
                Ts.SetReflector(this.Reflector, true, true);
            }
            else
            {
                Ts.TurnPosition(currentAreaPosition.Har, currentAreaPosition.Var, true);
            }
        }
        /// <summary>
        /// Resumes after a pause or a stall by restarting at the finest level known: the last
        /// requested position through GetSd, else the current vertical sub-area, else the current
        /// horizontal area. After the search has finished, or while nothing has been requested yet,
        /// no branch applies and nothing happens.
        /// </summary>
        public async Task Goon()
        {
            if (this.isFinishTotalSearch)
            {
                return;
            }
            if (currentAreaPosition != null)
            {
                this.GetSd(currentAreaPosition);
            }
            else if (this.CurrentVerSearchArea != null)
            {
                searchNextVerArea(CurrentVerSearchArea);
            }
            else if (this.CurrentSearchArea != null)
            {
                await this.searchNextHorArea(CurrentSearchArea);
            }
        }
        public void Pause()
        {
            // Pause only stops the instrument. Queues, counters and callbacks are left as they
            // are, so Goon can restart the interrupted position.
            if (isFinishTotalSearch)
            {
                return;
            }
            if (this.TS != null)
            {
                TS.StopMeasureAndMotor();
            }
        }
        public async Task Close()
        {
            if (isClosed)
            {
                return;
            }
            // isClosed is set before finishing, so GetSd and the retry callbacks stop sending
            // commands; repeated calls return at once.
            isClosed = true;
            await setFinishSearch();
        }
        private void LogTargets()
        {
            // Whole seconds since StartSearch; for example, 125 seconds prints as 2 minutes and 5
            // seconds.
            var ts = (int)((DateTime.Now - this.startTime).TotalSeconds);
            var miniute = ts / 60;
            var second = ts % 60;
            Msg = FormatHelper.GetWord("Total_time_taken_format", miniute, second);
            Msg = FormatHelper.GetWord("Each_Target_format");
            foreach (var item in SdDatas)
            {
                Msg = $"Har：{item.Har:F4}  Var：{item.Var:F4}  Sd：{item.SD:F4}";
            }
        }
        /// <summary>
        /// 设置完成测量状态
        /// </summary>
        private async Task setFinishSearch()
        {
            // The instrument is stopped, its signal masked and the instrument released, and only
            // then is the search marked finished.
            if (this.TS != null)
            {
                TS.StopMeasureAndMotor();
                TS.MaskSignal();
                await TS.Release(false);
            }
            isFinishTotalSearch = true;
            // OnFinishTotalSearch is invoked before the hooks are cleared. When it is wired to
            // PrismSearchStateManager and the search ends by itself, that handler calls Close, and
            // Close runs this method a second time before this call reaches the clearing steps.
            OnFinishTotalSearch?.Invoke(this);
            // With no current area or position left, Goon does nothing and
            // SetParmetiesAfterGetSdCallBack drops late results.
            currentAreaPosition = null;
            CurrentSearchArea = null;
            CurrentVerSearchArea = null;
            remainSearchAreaDefines.Clear();
            remainVerSearchAreas.Clear();
            finishSearchAreaDefines.Clear();
            finishVerSearchAreas.Clear();
            // All hooks and events are dropped so no subscriber is called after finishing, and the
            // watchdog timer is disposed last.
            OnFinishTotalSearch = null;
            OnReTsLinkBreak = null;
            OnReTsReLink = null;
            OnSearchNewHorArea = null;
            OnSearchNewVerArea = null;
            OnLongTimeNoAction = null;
            OnSearchNewTarget = null;
            OnMsgBroadCast = null;
            DisposeAllTimmer();
        }
    }
}
