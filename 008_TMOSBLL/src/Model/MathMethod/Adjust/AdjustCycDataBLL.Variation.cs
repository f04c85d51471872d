/*
 * Computes a cycle's point variations after the model has been solved, and holds per-cycle caches
 * for the data that feeds that step. The first CalVariation overload gathers reference data: the
 * previous five cycles, plus likely base and inherited cycles for the same point ids. The second
 * overload hands that data to CalVariationBLL for this-cycle and cumulative changes. It then
 * applies, in fixed order: the no-projection values, optional section rotation, appended
 * accumulated constants, speed, and rounding. The caches are mostly keyed by an int, and each has
 * its own lock object. The constructor builds the data-access helpers and routes every helper's
 * MsgBroadCast to risMsgBroadCast.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TMOS_DAL.MODEL;
using System.ComponentModel;
namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        #region 基本成员变量
        /// <summary>
        /// Section list that the section-rotation steps read back through GetSections.
        /// </summary>
        List<Section> Sections { get; } = new List<Section>();
        public bool IsJustCalSpecificStations { get; set; } = false;
        /// <summary>
        /// Defaults to an empty array rather than null, so code can iterate it or read Length
        /// without a null check.
        /// </summary>
        public long[] SpecificStations { get; set; } = new long[] { };
        #endregion
        #region AC数据准备
        #region 对TsInferInput的缓存
        /// <summary>
        /// Cached TsInferInput objects with room for 10 before growing; guard access with
        /// TsInferInputBuffersLocker.
        /// </summary>
        readonly List<TsInferInput> TsInferInputBuffers = new List<TsInferInput>(10);
        readonly object TsInferInputBuffersLocker = new object();
        #endregion
        #region 周期固定点%对CycFixCoordinateBase的缓存
        /// <summary>
        /// Fixed-point coordinate bases grouped under an int key, with initial room for 20 keys.
        /// </summary>
        readonly Dictionary<int, List<CycFixCoordinateBase>> totalCycFixCoordinateBases = new Dictionary<int, List<CycFixCoordinateBase>>(20);
        #endregion
        #region 周期断面_点P与%对CycBindingBaseKey的缓存
        readonly Dictionary<int, List<CycBindingBaseKey>> totalCycbindingBuffers = new Dictionary<int, List<CycBindingBaseKey>>(20);
        #endregion
        #region 对CycAdjustedData的缓存
        /// <summary>
        /// Each correction dictionary below pairs with its own locker object. The
        /// accumulated-constant dictionary starts with room for 200 keys, the others with room for
        /// 20.
        /// </summary>
        readonly Dictionary<int, List<TMOSAppendConstrain>> totalAppendConstrains = new Dictionary<int, List<TMOSAppendConstrain>>(20);
        readonly Dictionary<int, List<HdVdHarCorrection>> totalHdVdHarCorrections = new Dictionary<int, List<HdVdHarCorrection>>(20);
        readonly Dictionary<int, List<AccVarAppendConst>> totalAccVarAppendConsts = new Dictionary<int, List<AccVarAppendConst>>(200);
        readonly Dictionary<int, List<TMOSCenteringCorr>> totalTMOSCenteringCorrs = new Dictionary<int, List<TMOSCenteringCorr>>(20);
        readonly object totalAccVarAppendConstsLocker = new object();
        readonly object totalAppendConstrainsLocker = new object();
        readonly object totalHdVdHarCorrectionsLocker = new object();
        readonly object totalTMOSCenteringCorrsLocker = new object();
        #endregion
        /// <summary>
        /// Preallocated for 10000 entries; unlike the caches around it, no lock object is declared
        /// for it.
        /// </summary>
        readonly List<QuasiSteadyAdjustorBase> quasiSteadyAdjustorBases = new List<QuasiSteadyAdjustorBase>(10000);
        #region 对QsRefCoord的缓存
        /// <summary>
        /// Keyed by string rather than int. Because it is a list of pairs, finding a key means a
        /// linear scan, and the same key can appear twice.
        /// </summary>
        readonly List<KeyValuePair<string, List<IQusasiSteadyReferCoord>>> ReferCoordsBuffers = new List<KeyValuePair<string, List<IQusasiSteadyReferCoord>>>(20);
        readonly object ReferCoordsBuffersLocker = new object();
        #endregion
        #region 对Ch对象的缓存
        /// <summary>
        /// A list of pairs like ReferCoordsBuffers, so lookups by cycle are linear and duplicate
        /// keys are possible.
        /// </summary>
        readonly List<KeyValuePair<int, List<Ch>>> ChDatasBuffer = new List<KeyValuePair<int, List<Ch>>>(20);
        readonly object ChDatasBufferLocker = new object();
        #endregion
        #region 对Cycs的缓存
        /// <summary>
        /// 缓存中哪几个周期是基准周期，或者继承周期
        /// </summary>
        [Description("缓存中哪几个周期是基准周期，或者继承周期")]
        readonly List<int> baseOrInheritCycs = new List<int>(100);
        /// <summary>
        /// Adjusted cycle data cached per cycle; guard access with cycAdjustedDatasBufferLocker.
        /// </summary>
        readonly List<KeyValuePair<int, List<Cyc>>> CycAdjustedDatasBuffer = new List<KeyValuePair<int, List<Cyc>>>(20);
        readonly object cycAdjustedDatasBufferLocker = new object();
        #endregion
        #region  对pointDvd对象的缓存
        /// <summary>
        /// PointDvd rows cached per int key; guard access with pointDvdBuffersLocker.
        /// </summary>
        readonly List<KeyValuePair<int, List<PointDvd>>> PointDvdBuffers = new List<KeyValuePair<int, List<PointDvd>>>(20);
        readonly object pointDvdBuffersLocker = new object();
        #endregion

        #region sectionLocker
        readonly object sectionLocker = new object();
        #endregion
        #endregion
        /// <summary>
        /// Starts at -1, below any nonnegative cycle number.
        /// </summary>
        int maxCyc = -1;
        /// <summary>
        /// 为了不重复执行，提高性能
        /// </summary>
        [Description("为了不重复执行，提高性能")]
        bool haveReCover = false;
        /// <summary>
        /// Defaults to true; IsLogDetial defaults to false.
        /// </summary>
        public bool IsAutoCalVerAndSaveToDb { get; set; } = true;
        public bool IsLogDetial { get; set; } = false;
        /// <summary>
        /// CurrentProject, OpeningDB and Task must be set first, because every helper below takes
        /// the database name and cycbll also calls Task.GetAdjustorName(). Helpers built from
        /// CurrentProject.DBName get the same value as OpeningDB, since both come from
        /// project.DBName.
        /// </summary>
        public AdjustCycDataBLL(TMOS_DAL.MODEL.TMOSProject project, TMOS_DAL.MODEL.TMOSTask task)
        {
            this.CurrentProject = project;
            this.OpeningDB = project.DBName;
            this.Task = task;
            cycbll = new CycBLL(Task.GetAdjustorName(), OpeningDB);
            cycbll.MsgBroadCast += risMsgBroadCast;
            chBLL = new ChBLL(OpeningDB);
            chBLL.MsgBroadCast += risMsgBroadCast;
            spbll = new StudyPointBLL(OpeningDB);
            spbll.MsgBroadCast += risMsgBroadCast;
            qsRefbll = new ReferCoordBLL(OpeningDB);
            qsRefbll.MsgBroadCast += risMsgBroadCast;
            cycBasebll = new QuasiSteadyAdjustorBaseBLL(OpeningDB);
            cycBasebll.MsgBroadCast += risMsgBroadCast;
            cycFixCoordinateBaseBLL = new CycFixCoordinateBaseBLL(OpeningDB);
            cycFixCoordinateBaseBLL.MsgBroadCast += risMsgBroadCast;
            cpCycbll = new CpCycBLL(OpeningDB);
            cpCycbll.MsgBroadCast += risMsgBroadCast;
            cycBindingbll = new CycBindingBaseKeyBLL(CurrentProject.DBName);
            cycBindingbll.MsgBroadCast += risMsgBroadCast;
            spupdateRecordBLL = new StudyPointUpDateRecordBLL(CurrentProject.DBName);
            spupdateRecordBLL.MsgBroadCast += risMsgBroadCast;
            cycinfobll = new CycInfoBLL(CurrentProject.DBName);
            cycinfobll.MsgBroadCast += risMsgBroadCast;
            appendConstrainBLL = new TMOSAppendConstrainBLL(OpeningDB);
            appendConstrainBLL.MsgBroadCast += risMsgBroadCast;
            hdVdHarCorrectionBLL = new HdVdHarCorrectionBLL(OpeningDB);
            hdVdHarCorrectionBLL.MsgBroadCast += risMsgBroadCast;
            centeringCorrBLL = new TMOSCenteringCorrBLL(OpeningDB);
            centeringCorrBLL.MsgBroadCast += risMsgBroadCast;
            origlDataReplaceBLL = new OriglDataReplaceBLL(OpeningDB);
            origlDataReplaceBLL.MsgBroadCast += risMsgBroadCast;
            originalDataBLL = new OriginalDataBLL(OpeningDB);
            originalDataBLL.MsgBroadCast += risMsgBroadCast;
            pointDvdBLL = new PointDvdBLL(OpeningDB);
            pointDvdBLL.MsgBroadCast += risMsgBroadCast;
            accVarAppendConstBLL = new AccVarAppendConstBLL(OpeningDB);
            accVarAppendConstBLL.MsgBroadCast += risMsgBroadCast;

            // Loads all point ids once at construction into pointIds; the boolean that ListAll
            // returns is not checked.
            new PointIdBLL(OpeningDB).ListAll(out var pids);
            pointIds = pids;
        }

        /// <summary>
        /// Concatenates adjusted data for every cycle from beginCyc to endCyc inclusive. For
        /// example, 5..9 reads five cycles in order; if beginCyc is greater than endCyc, the result
        /// is an empty list.
        /// </summary>
        public List<Cyc> GetMulCycDatas(int beginCyc, int endCyc)
        {
            var cycs = new List<Cyc>(BUFFERCONST);
            for (int i = beginCyc; i <= endCyc; i++)
            {
                var xCycs = GetCycAdjustedDatas(i, false);
                cycs.AddRange(xCycs);
            }
            return cycs;
        }

        /// <summary>
        /// 在经过决定模型推算后，计算机变化量
        /// </summary>
        /// <param name="CycResults">本周期的数据</param>
        /// <param name="calControlPoint">是否计算控制点</param>
        /// <returns></returns>
        public CommonExecuteResult CalVariation(IEnumerable<CulCyc> CycResults, bool calControlPoint = false)
        {
            CommonExecuteResult result = new CommonExecuteResult();

            // With no input, the result carries only an InnerException and is returned without
            // setting IsSuccess.
            if (CycResults.Count() < 1)
            {
                (result).InnerException = new Exception(FormatHelper.GetWord("NoPeriodData"));
                return result;
            }
            else
            {
                // The cycle number comes from the first element, so all items are expected to
                // belong to the same cycle.
                var cyc = ((BaseCycData)CycResults.First()).CYC;
                var pointids = CycResults.GetPointIds();
                VerBaseDatas verBases = new VerBaseDatas();
                // The previous five cycles; for cycle 10 this reads cycles 5 through 9.
                verBases.LastCycs.AddRange(GetMulCycDatas(cyc - 5, cyc - 1));
                // Base and inherited cycles are fetched only for the point ids present in this
                // cycle's results.
                verBases.MostLikelyBaseCycs.AddRange(GetBaseCycAdjustedData(cyc, pointids));
                verBases.MostLikelyInheritCycs.AddRange(GetInheritAcCyc(cyc, pointids));

                return CalVariation(CycResults, verBases, calControlPoint);
            }
        }

        /// <summary>
        /// 在经过决定模型推算后，计算机变化量
        /// </summary>
        /// <param name="theCyc">本周期的数据</param>
        /// <param name="verBaseDatas">上一个周期、可能的基准周期及可能的继承周期的数据</param>
        /// <param name="calControlPoint">是否计算控制点</param>
        /// <returns></returns>
        public CommonExecuteResult CalVariation(IEnumerable<CulCyc> theCyc, VerBaseDatas verBaseDatas, bool calControlPoint = false)
        {
            CommonExecuteResult result = new CommonExecuteResult();
            // The same empty check is repeated here because this overload is public and can be
            // called with prepared reference data directly.
            if (theCyc.Count() == 0)
            {
                (result).InnerException = new Exception(FormatHelper.GetWord("NoPeriodData"));
                return result;
            }
            int cyc = theCyc.ElementAt(0).CYC;
            CalVariationBLL calVariationBLL = new CalVariationBLL(Task, CurrentProject.DBName);
            // Forwards calculation messages as important messages tagged with the cycle number,
            // with a newline appended.
            calVariationBLL.MsgBroadCast += (msg, s) =>
            {
                OnImportantMsgEvent?.Invoke(cyc, msg + Environment.NewLine);
            };

            // Prefixes each progress event from the calculator with this cycle's label.
            calVariationBLL.OnProgressChanged += (arg) => {
                OnProgressChanged?.Invoke(arg.SetProperties(ProgressCHangeEx.StringCombine( FormatHelper.GetWord("ThePeriodFormat", cyc), arg.Events)));
            };
            // Binding keys for this cycle's points; they feed only the cumulative-variation step.
            var cycBindingBaseKeys = getCycBindingBase(cyc, theCyc.GetPointIds());
            // The same progress object is reused for both stages. Its Value moves between 1 and 2,
            // and Events[1] is replaced before the second stage.
            ProgressDescription progressDescription = new ProgressDescription(2, 1, FormatHelper.GetWord("ThePeriodFormat", cyc), FormatHelper.GetWord("Calculate_the_change_amount_for_this_instance"));
            OnProgressChanged?.Invoke(progressDescription);
            // This-cycle variation is computed against LastCycs only. Base and inherited cycles
            // are used by AcVariation below.
            calVariationBLL.ThisVariation(theCyc.Select(e => (IThisVariation)e).ToList(), verBaseDatas.LastCycs, calControlPoint);
            progressDescription.Value = 2;
            OnProgressChanged?.Invoke(progressDescription);
            progressDescription.Value = 1;
            progressDescription.Events[1] = FormatHelper.GetWord("Calculate_the_cumulative_change_amount");
            OnProgressChanged?.Invoke(progressDescription);

            //累计变化量的计算
            calVariationBLL.AcVariation(theCyc.Select(e => (IAcVariation)e).ToList(), cycBindingBaseKeys, verBaseDatas, calControlPoint);

            progressDescription.Value = 2;
            OnProgressChanged?.Invoke(progressDescription);
            // Runs before any section rotation, so the rotation works on the values this step
            // sets.
            SetNoProjectionVer(theCyc);
            // Section rotation of coordinates and of variations are controlled separately by two
            // task flags.
            if (Task.CoordinateSetSection)
            {
                SetCoordinateDealWithSection(theCyc);
            }
            if (Task.VariationSetSection)
            {
                SetVariationDealWithSection(theCyc);
            }

            // Added after the section steps, so the appended constants themselves are never
            // rotated.
            AccVarAppendConstValue(theCyc);

            //速度计算
            foreach (var item in theCyc)
            {
                // Speed is computed per point after all variation adjustments, so it sees the
                // corrected values.
                CalVariationBLL.CalSubtractionSpeed(item);
            }
            // Rounding runs last so earlier steps work at full precision. CulCyc items pass here
            // as Cyc.
            SetMathRound(theCyc,CurrentProject.NVariationPre, CurrentProject.NCoordinatePre);

            AdjustorFactory.GetAdjustor(Task.AdjustorName, Task.GetAdjustorArgs(OpeningDB));
            // The only path that sets IsSuccess.
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 设置累加常数改正
        /// </summary>
        /// <param name="theCyc"></param>
        private void AccVarAppendConstValue(IEnumerable<CulCyc> theCyc)
        {
            // Returns on empty input before First() is called.
            if(theCyc.Count()==0)
            {
                return;
            }
            var cyc = theCyc.First().CYC;
            // Constants are fetched once for the cycle of the first element. Each point then takes
            // the first constant with a matching PointId, and points without one are left
            // unchanged.
            var appendConsts = GetAccVarAppendConsts(cyc);
            foreach (var cycdata in theCyc)
            {
                var appendConst = appendConsts.FirstOrDefault(t => t.PointId == cycdata.PointId);
                if (appendConst != null)
                {
                    cycdata.Ac_dN += appendConst.AccdNAppend;
                    cycdata.Ac_dE += appendConst.AccdEAppend;
                    cycdata.Ac_dZ += appendConst.AccdZAppend;

                    // The appended value is added to the variation as is and to the coordinate
                    // divided by 1000. For example, AccdNAppend of 2.5 adds 2.5 to Ac_dN and
                    // 0.0025 to N, so the code treats coordinates as 1000 times coarser units than
                    // variations.
                    cycdata.N += appendConst.AccdNAppend / 1000;
                    cycdata.E += appendConst.AccdEAppend / 1000;
                    cycdata.Z += appendConst.AccdZAppend / 1000;
                }
            }
        }

        /// <summary>
        /// 变化量根据断面旋转
        /// </summary>
        /// <param name="theCyc"></param>
        [Description("变化量根据断面旋转")]
        private void SetVariationDealWithSection(IEnumerable<CulCyc> theCyc)
        {
            // Walks each section's point ids and rotates the matching point's cumulative and
            // this-cycle variations. Points in no section stay untouched; a point listed in two
            // sections is rotated twice.
            var ss = GetSections();
            foreach (var item in ss)
            {
                foreach (var pid in item.PointIds)
                {
                    var p = theCyc.FirstOrDefault(t => t.PointId == pid);
                    if (p != null)
                    {
                        SetCoordBySectionBLL.VariationDealWithSection((IAcVariation)p, item);
                        SetCoordBySectionBLL.VariationDealWithSection((IThisVariation)p, item);
                    }
                }
            }
        }

        /// <summary>
        /// 坐标根据断面旋转
        /// </summary>
        /// <param name="theCyc"></param>
        [Description("坐标根据断面旋转")]
        private void SetCoordinateDealWithSection(IEnumerable<CulCyc> theCyc)
        {
            // Same walk as the variation rotation, but it rotates the coordinates, with the same
            // effects for points in no section or in several sections.
            var ss = GetSections();
            foreach (var item in ss)
            {
                foreach (var pid in item.PointIds)
                {
                    var p = theCyc.FirstOrDefault(t => t.PointId == pid);
                    if (p != null)
                    {
                        //坐标要根据断面旋转一下，并且要使用断面的坐标零点作为基准点
                        AngCoordCaculater.CoordinateDealWithSection(p, item);
                    }
                }
            }
        }

        /// <summary>
        /// 单纯保存数据
        /// </summary>
        [Description("单纯保存数据")]
        public void SaveCycData(IEnumerable<Cyc> cycs)
        {
            // Passes data straight to cycbll.AddRange, without rounding or checks.
            cycbll.AddRange(cycs);
        }

        /// <summary>
        /// 根据任务配置的重分配数据，舍入一下
        /// </summary>
        /// <param name="newCycs"></param>
        public void SetMathRound(IEnumerable<Cyc> newCycs)
        {
            // Rounds each item using the current project's precision settings.
            foreach (var item in newCycs)
            {
                SetMathRound(item, CurrentProject.NVariationPre, CurrentProject.NCoordinatePre);
            }
        }

        /// <summary>
        /// 根据任务配置的重分配数据，舍入一下
        /// </summary>
        /// <param name="newCycs"></param>
        public static void SetMathRound(IEnumerable<Cyc> newCycs, int NVariationPre, int NCoordinatePre)
        {
            // Static form for callers without an instance; it delegates per item to the single-Cyc
            // overload.
            foreach (var item in newCycs)
            {
                AdjustCycDataBLL.SetMathRound(item, NVariationPre, NCoordinatePre);
            }
        }

        /// <summary>
        /// 根据任务配置的重分配数据，舍入一下
        /// </summary>
        /// <param name="newCyc"></param>
        public void SetMathRound(Cyc newCyc)
        {
            SetMathRound(newCyc, CurrentProject.NVariationPre, CurrentProject.NCoordinatePre);
        }

        /// <summary>
        /// 根据任务配置的重分配数据，舍入一下
        /// </summary>
        /// <param name="newCyc"></param>
        public static void SetMathRound(Cyc newCyc, int NVariationPre, int NCoordinatePre)
        {
            // Variation and speed fields are rounded to NVariationPre+1 decimals; for example,
            // NVariationPre 2 turns 1.23456 into 1.235. Math.Round throws
            // ArgumentOutOfRangeException if the digit count is below 0 or above 15, so each
            // precision must lie between -1 and 14.
            newCyc.AccXy = Math.Round(newCyc.AccXy, NVariationPre + 1);
            newCyc.AccX = Math.Round(newCyc.AccX, NVariationPre + 1);
            newCyc.AccY = Math.Round(newCyc.AccY, NVariationPre + 1);
            newCyc.AccZ = Math.Round(newCyc.AccZ, NVariationPre + 1);
            newCyc.SpdN = Math.Round(newCyc.SpdN, NVariationPre + 1);
            newCyc.SpdE = Math.Round(newCyc.SpdE, NVariationPre + 1);
            newCyc.SpdZ = Math.Round(newCyc.SpdZ, NVariationPre + 1);

            newCyc.Ac_dN = Math.Round(newCyc.Ac_dN, NVariationPre + 1);
            newCyc.Ac_dE = Math.Round(newCyc.Ac_dE, NVariationPre + 1);
            newCyc.Ac_dZ = Math.Round(newCyc.Ac_dZ, NVariationPre + 1);
            newCyc.Ac_dNE = Math.Round(newCyc.Ac_dNE, NVariationPre + 1);
            newCyc.This_dN = Math.Round(newCyc.This_dN, NVariationPre + 1);
            newCyc.This_dE = Math.Round(newCyc.This_dE, NVariationPre + 1);
            newCyc.This_dZ = Math.Round(newCyc.This_dZ, NVariationPre + 1);
            newCyc.This_dNE = Math.Round(newCyc.This_dNE, NVariationPre + 1);
            newCyc.This_dNspd = Math.Round(newCyc.This_dNspd, NVariationPre + 1);
            newCyc.This_dEspd = Math.Round(newCyc.This_dEspd, NVariationPre + 1);
            newCyc.This_dZspd = Math.Round(newCyc.This_dZspd, NVariationPre + 1);
            newCyc.Ac_dNspd = Math.Round(newCyc.Ac_dNspd, NVariationPre + 1);
            newCyc.Ac_dEspd = Math.Round(newCyc.Ac_dEspd, NVariationPre + 1);
            newCyc.Ac_dZspd = Math.Round(newCyc.Ac_dZspd, NVariationPre + 1);
            // Coordinates and dAvgSD use the coordinate precision plus one digit instead.
            newCyc.N = Math.Round(newCyc.N, NCoordinatePre + 1);
            newCyc.E = Math.Round(newCyc.E, NCoordinatePre + 1);
            newCyc.Z = Math.Round(newCyc.Z, NCoordinatePre + 1);
            newCyc.dAvgSD = Math.Round(newCyc.dAvgSD, NCoordinatePre + 1);
        }

        #region 静态方法

        /// <summary>
        /// Returns true when fewer distinct stations have original data for this task and cycle
        /// than there are instruments on the task; for example, 3 instruments but data from 2
        /// stations gives true. If the distinct query fails, it returns false. If Count fails,
        /// instrumentCount stays 0, so the result can only be false.
        /// </summary>
        static bool IsStCountNoEnought(string dbName, long taskId, int selectCyc)
        {
            long instrumentCount = 0;
            TaskInstrumentBLL tibll = new TaskInstrumentBLL(dbName);
            tibll.Count(s => s.TaskId == taskId, out instrumentCount);
            OriginalDataBLL odbll = new OriginalDataBLL(dbName);
            List<long> ids = null;
            if (odbll.SelectDistinct(s => s.StationId, s => s.TaskId == taskId && s.CYC == selectCyc, out ids))
            {
                if (ids.Count < instrumentCount) return true;
            }
            return false;
        }

        /// <summary>
        /// 计算车站的关键信息，然后转为StInfo类型
        /// </summary>
        /// <param name="StationIds"></param>
        /// <param name="targetCYC"></param>
        /// <param name="taskId"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<StInfo> GetStInfo(IEnumerable<long> StationIds, int targetCYC, long taskId, string db)
        {
            // Results from ListEventIfNoExist are cloned into StInfo objects one by one, so the
            // returned list shares no instances with them.
            CycInfoBLL CycInfoBLL = new CycInfoBLL(db);
            return CycInfoBLL.ListEventIfNoExist(taskId, targetCYC, StationIds).Select(c => CloneTool.Clone<StInfo>(c)).ToList();
        }
        #endregion
    }
}
