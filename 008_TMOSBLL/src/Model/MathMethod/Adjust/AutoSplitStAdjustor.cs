/*
 * Adjusts a cycle by splitting its records into groups of stations that are tied to each other and
 * adjusting each group on its own task with its own DirectionNetAdjustor. SplitStationDatas makes
 * the groups: stations tied to no other form single groups, the rest are gathered into clusters by
 * the recursive findNext. Each task keeps its log in its own buffer, requires at least two control
 * points, promoting spare ones when CalParam allows, and adds its results to the shared package
 * under a lock. The result counts as success when at least one group produced a package.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [CalMethodDescription("IndirectAdjustment", Index = 0, IsCanUseMulThread = true, IsEnableAutoSetBaseCyc = true,
        IsEnableCulVerByCoordDirectly = true, IsEnableAutoUpdateSp = true, AjdustorClass = typeof(AutoSplitStAdjustor))]

    public class AutoSplitStAdjustor : IAdjust
    {
        #region needless

        public AutoSplitStAdjustor() { }

        #endregion

        #region public


        #region interface implement


        public bool IsLogDetail { get; set; }

        /// <summary>
        /// Virtual hook; the base version does nothing and reports success.
        /// </summary>
        public virtual CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            return CommonExecuteResult.Success;
        }

        public event Action<string, object> AdjustLogMsgEvent;
        public event ProgressChange OnProgressChanged;

        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var res = new CommonExecuteResult<TMOSTotalAdjResultPackage>();

            var resultPackage = new TMOSTotalAdjResultPackage(input);
            res.Content = resultPackage;

            var inputs = SplitStationDatas(input);

            // Both arrays are indexed by each group's position in inputs.
            var threads = new Task[inputs.Count];
            var msgger = new StringBuilder[inputs.Count];
            foreach (var oneInput in inputs)
            {
                // Each task writes only to its own buffer and sends it in one AdjustLogMsgEvent
                // call at the end, so the logs of concurrent groups are not interleaved.
                var logger = msgger[inputs.IndexOf(oneInput)] = new StringBuilder(600000);
                threads[inputs.IndexOf(oneInput)] = Task.Run(() =>
                {
                    var stInfo = string.Join("  ", oneInput.StInfos.Select(s => s.STATION_NAME));
                    // The station names go into progress reports only when there is more than one
                    // group.
                    string group = inputs.Count > 1 ? stInfo : string.Empty;
                    logger.Append(FormatHelper.GetWord("CalGroup") + " : " + stInfo + "\r\n");

                    // A group with fewer than two control points is first given its spare control
                    // points if the option allows; if it still has fewer than two, the spares are
                    // turned back into study points, a cancelled progress report is raised, the
                    // log is flushed and the group is skipped.
                    if (oneInput.GetControlPointCount() < 2)
                    {
                        if (input.CalParam.IsUseSpareCpWhileCpNoEnough)
                        {
                            logger.Append("起算控制点不足，使用备选控制点作为起算\r\n");
                            oneInput.SetSpareControlPointAsControlPoint();
                        }
                        if (oneInput.GetControlPointCount() < 2)
                        {
                            oneInput.RecoverSpareControlPointAsStudyPoint();
                            logger.Append("控制点或候选控制点不足，或未开启使用备选控制点选项");
                            OnProgressChanged?.Invoke(new ProgressDescription(2, 1, group)
                                .SetProperties(true, res.ErrorMessage));
                            AdjustLogMsgEvent?.Invoke(logger.ToString(), this);
                            return;
                        }

                    }

                    // A new adjustor per task, so concurrent groups share no adjustor state.
                    var adjustor = new DirectionNetAdjustor(input.CalParam)
                    {
                        IsLogDetail = IsLogDetail
                    };
                    adjustor.AdjustLogMsgEvent += (string msg, object sender) =>
                    {
                        logger.Append(msg);
                    };
                    adjustor.OnProgressChanged += (ProgressDescription progress) =>
                    {
                        OnProgressChanged?.Invoke(inputs.Count > 1
                     ? progress.SetProperties(ProgressCHangeEx.StringCombine(stInfo, progress.Events))
                     : progress);
                    };
                    var adjustCm = adjustor.CalOneCycDatas(oneInput, out var cyc);
                    if (adjustCm.IsSuccess)
                    {
                        OnProgressChanged?.Invoke(new ProgressDescription(1, 1, group));
                        // Tasks append to the same lists concurrently, and List is not
                        // thread-safe.
                        lock (resultPackage)
                        {
                            resultPackage.Results.AddRange(cyc);
                            resultPackage.TotalAdjResultPackages.Add(adjustCm.Content);
                        }
                    }
                    // Spares promoted above are turned back into study points whether or not the
                    // adjustment succeeded.
                    oneInput.RecoverSpareControlPointAsStudyPoint();

                    AdjustLogMsgEvent?.Invoke(logger.ToString(), this);
                    if (!res.IsSuccess && adjustCm.IsSuccess)
                    {
                        res.IsSuccess = true;
                    }
                });

            }
            // Every group has run by this point. A group that was skipped or failed leaves its
            // records out of Results; the outcome is a success only if some group was adjusted.
            Task.WaitAll(threads);
            res.IsSuccess = resultPackage.TotalAdjResultPackages.Any();

            return res;
        }

        #endregion

        /// <summary>
        /// With a single station the whole input is one group. Otherwise each station is tested
        /// against all records of the other stations; stations tied to none become their own
        /// groups, placed first in the result, and the tied stations are then merged into clusters
        /// whose records are concatenated.
        /// </summary>
        [Description("将没有连接的测站拆开，分组平差")]
        public static List<List<CulCyc>> SplitStationDatas(
             List<CulCyc> input,
             IEnumerable<BaseCenteringCorr> centeringCorrs,
              IEnumerable<BaseAppendConstrain> constrains)
        {
            var stStDatas = input.GroupBy(s => s.StationId).ToList();
            var res = new List<List<CulCyc>>(stStDatas.Count);
            var leftSts = new List<List<CulCyc>>(stStDatas.Count);
            if (stStDatas.Count() == 1)
            {
                leftSts.Add(input);
                return leftSts;
            }
            foreach (var stDatas in stStDatas)
            {
                if (stDatas.IsConnect(input.Where(t => t.StationId != stDatas.Key), centeringCorrs, constrains))
                {
                    res.Add(stDatas.ToList());
                }
                else
                {
                    leftSts.Add(stDatas.ToList());
                }

            }

            // Ends because findNext removes res[0] and every station it reaches from res on each
            // pass.
            while (res.Count > 0)
            {
                var st = res[0];
                var oneGroup = new List<List<CulCyc>>();
                oneGroup.Add(st);
                oneGroup.AddRange(findNext(st, res, centeringCorrs, constrains));
                var o = new List<CulCyc>();
                oneGroup.ForEach(s => o.AddRange(s));
                leftSts.Add(o);

            }
            return leftSts;
        }
        public static List<AdjustInput> SplitStationDatas(AdjustInput input)
        {
            var data = SplitStationDatas(input.UnAdjustCycData, input.CenteringCorrs, input.AppendConstrains);
            // The capacity is only a size hint; there can be more or fewer groups than stations.
            var res = new List<AdjustInput>(input.StInfos.Count);
            foreach (var item in data)
            {
                res.Add(AdjustInput.SplitAjustInput(item, input));
            }
            return res;
        }

        /// <summary>
        /// Removes st from leftSts, then walks a snapshot of the remaining station ids and recurses
        /// into each station tied to st. Stations reached in deeper calls are removed there, so
        /// FirstOrDefault returns null for them later. Example: A ties to B, B to C, A not to C;
        /// findNext(A) sees ids B and C, adds B and recurses to add C, then finds C gone and
        /// returns B and C.
        /// </summary>
        [Description("使用递归的方法，寻找与指定测站相连的下一个测站")]
        private static List<List<CulCyc>> findNext(List<CulCyc> st, List<List<CulCyc>> leftSts,
               IEnumerable<BaseCenteringCorr> centeringCorrs,
              IEnumerable<BaseAppendConstrain> constrains)
        {
            leftSts.Remove(st);
            var res = new List<List<CulCyc>>();
            var ids = new List<long>(leftSts.Select(t => t[0].StationId));
            while (ids.Count > 0)
            {
                if (leftSts.Count == 0)
                {
                    break;
                }
                var id = ids[0];
                var data = leftSts.FirstOrDefault(s => s[0].StationId == id);
                ids.RemoveAt(0);
                if (data == null)
                {
                    continue;
                }

                else if (st.IsConnect(data, centeringCorrs, constrains))
                {
                    res.Add(data);
                    res.AddRange(findNext(data, leftSts, centeringCorrs, constrains));
                }
            }
            return res;
        }


        #endregion
        /// <summary>
        /// Always returns a failed result whose exception says this algorithm cannot compute
        /// verification values directly.
        /// </summary>
        public CommonExecuteResult<List<Cyc>> ReCalAcVer(RecalAcVerInput recalVerInput)
        {
            return new CommonExecuteResult<List<Cyc>>(new Exception(FormatHelper.GetWord("TheAlgorithmNotSupportToCalVerDirectly")));
        }
    }
}
