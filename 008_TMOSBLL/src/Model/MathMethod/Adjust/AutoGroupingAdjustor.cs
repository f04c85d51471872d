/*
 * Splits one cycle's observation records into GroupingCount batches and adjusts each batch in turn
 * with one shared DirectionNetAdjustor, merging all results into a single
 * TMOSTotalAdjResultPackage. Records that link stations (crux records) are kept out of the split
 * and copied into every batch so each batch keeps the network's ties. The remaining records are
 * dealt out per station, averageCount per station per batch, and the last batch takes whatever is
 * left. The CurrentGroup field, stepped by the loop, lets the relayed progress reports name the
 * batch in work. A failed batch ends the run at once with its exception.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class AutoGroupingAdjustor
    {
        /// <summary>
        /// Created once in the constructor and reused for every batch, so its event handlers are
        /// wired only once.
        /// </summary>
        private DirectionNetAdjustor adjustor;

        /// <summary>
        /// Number of batches; zero makes the division that sets averageCount throw
        /// DivideByZeroException.
        /// </summary>
        public int GroupingCount { get; set; } = 3;
        /// <summary>
        /// Loop variable of CalOneCycDatas kept as a field so Adjustor_OnProgressChanged can put
        /// the current batch number into its text.
        /// </summary>
        private int CurrentGroup;

        #region construction & event handles
        public AutoGroupingAdjustor()
        {
            adjustor = new DirectionNetAdjustor();
            adjustor.AdjustLogMsgEvent += Adjustor_AdjustLogMsgEvent;
            adjustor.OnProgressChanged += Adjustor_OnProgressChanged;
        }
        /// <summary>
        /// One instance reused for every progress report this class raises.
        /// </summary>
        ProgressDescription progressDescription = new ProgressDescription(1);

        private void Adjustor_OnProgressChanged(ProgressDescription progress)
        {
            // Takes max, value and cancel state from the inner report but replaces its text with
            // the batch label built from CurrentGroup.
            OnProgressChanged?.Invoke(progressDescription.SetProperties(progress.Max, progress.Value)
                .SetProperties(progress.isCancel, progress.MsgOfCancel)
                .SetProperties(FormatHelper.GetWord("TheGroupFormat", CurrentGroup)
                ));
        }
        private void Adjustor_AdjustLogMsgEvent(string arg1, object arg2)
        {
            // Forwards the text but names this object as sender, dropping the inner sender.
            AdjustLogMsgEvent?.Invoke(arg1, this);
        }
        #endregion

        #region public

        public bool IsLogDetail
        {
            get => adjustor != null
                ? adjustor.IsLogDetail
                : false;
            set
            {
                if (adjustor != null)
                {
                    adjustor.IsLogDetail = value;
                }
            }
        }
        public event Action<string, object> AdjustLogMsgEvent;
        public event ProgressChange OnProgressChanged;
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var watch = new Stopwatch();
            watch.Start();
            var res = new CommonExecuteResult<TMOSTotalAdjResultPackage>();
            res.Content = new TMOSTotalAdjResultPackage(input);
            #region 分组
            var UnAdjustCycData = input.UnAdjustCycData;
            var StInfos = input.StInfos;
            var Csps = input.Csps;
            var cruxs = GetCruxPoints(UnAdjustCycData, Csps);
            // Every station gets an entry, even one whose records are all crux records, so a list
            // here can be empty.
            var stdatas = new Dictionary<long, List<CulCyc>>();
            foreach (var item in UnAdjustCycData)
            {
                if (!stdatas.Keys.Contains(item.StationId))
                {
                    stdatas.Add(item.StationId, new List<CulCyc>());
                }
                if (!cruxs.Contains(item))
                {
                    stdatas[item.StationId].Add(item);
                }
            }
            // Starts at 1, so with no non-crux records averageCount is 1 / GroupingCount, which is
            // 0 for any count above 1.
            int stMaxCount = 1;
            foreach (var item in stdatas)
            {
                if (item.Value.Count > stMaxCount)
                {
                    stMaxCount = item.Value.Count;
                }
            }
            #endregion
            // Integer division. Example: stations with 10, 7 and 4 non-crux records and
            // GroupingCount 3 give stMaxCount 10 and averageCount 3; the batches then take 3/3/4,
            // 3/3/1 and 3/1/0 records from those stations.
            var averageCount = stMaxCount / GroupingCount;
            for (CurrentGroup = 0; CurrentGroup < GroupingCount; CurrentGroup++)
            {
                var oneGroup = new List<CulCyc>();

                if (CurrentGroup < GroupingCount - 1)
                {
                    foreach (var item in stdatas)
                    {
                        for (int i = 0; i < averageCount; i++)
                        {
                            if (item.Value.Count > 0)
                            {
                                // Taking from the front keeps each station's records in their
                                // original order across batches.
                                oneGroup.Add(item.Value[0]);
                                item.Value.RemoveAt(0);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in stdatas)
                    {
                        if (item.Value.Count > 0)
                        {
                            oneGroup.AddRange(item.Value);
                            item.Value.Clear();
                        }
                    }
                }
                // Every batch gets the crux records through Clone rather than the shared
                // instances, so adjusting one batch does not change the records another batch
                // uses.
                oneGroup.AddRange(cruxs.Select(c => c.Clone()));

                #region 分
                var newInput = AdjustInput.SplitAjustInput(oneGroup, input);

                #endregion
                var adjustCm = adjustor.CalOneCycDatas(newInput, out var cyc);
                if (adjustCm.IsSuccess)
                {
                    res.Content.Results.AddRange(cyc);
                    res.Content.TotalAdjResultPackages.Add(adjustCm.Content);

                }
                else
                {
                    // Returns before IsSuccess is set; results of earlier batches stay in Content.
                    res.InnerException = adjustCm.InnerException;
                    return res;

                }
                // Reports finished batches out of GroupingCount, with the text cleared.
                OnProgressChanged?.Invoke(progressDescription.SetProperties(GroupingCount, CurrentGroup + 1)
                    .SetProperties(string.Empty));

            }
            watch.Stop();
            AdjustLogMsgEvent?.Invoke(FormatHelper.GetWord("Total_calculated_time_consumption_format", watch.ElapsedMilliseconds), this);
            AdjustLogMsgEvent?.Invoke("\r\n", this);
            res.Content.TimeSpan = watch.ElapsedMilliseconds;
            res.IsSuccess = true;
            return res;
        }


        /// <summary>
        /// A record counts as crux when its PointId is also observed from another station, when its
        /// PointId is the id of a station in the data, or when it is a control point in Csps;
        /// Contains keeps each record at most once.
        /// </summary>
        private List<CulCyc> GetCruxPoints(List<CulCyc> UnAdjustCycData, List<IAdjIniPoint> Csps)
        {
            var res = new List<CulCyc>();
            var stGroup = UnAdjustCycData.GroupBy(s => s.StationId);
            // Deferred query of the station ids, evaluated again on each Contains call below.
            var oneStDist = UnAdjustCycData.Select(s => s.StationId).Distinct();
            var cps = Csps.Where(s => s.IsControlPoint).Select(s => s.ID);
            foreach (var stCyc in stGroup)
            {
                foreach (var cyc in stCyc)
                {
                    if ((UnAdjustCycData.Exists(c => c.PointId == cyc.PointId && c.StationId != cyc.StationId)) ||
                        oneStDist.Contains(cyc.PointId) || cps.Contains(cyc.PointId))
                    {
                        if (!res.Contains(cyc))
                        {
                            res.Add(cyc);
                        }
                    }
                }
            }
            return res;

        }
        #endregion
    }

}
