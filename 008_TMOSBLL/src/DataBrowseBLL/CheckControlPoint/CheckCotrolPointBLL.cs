/*
 * Checks whether control points stayed stable between a base observation cycle and a calculation
 * cycle of one task, working one station at a time. The constructor finds the task's latest cycle
 * and builds the point list, and the caller can then change the cycle and threshold properties
 * before calling one of the GetCpMoveLevel methods or CalStability. Every method reads the task's
 * round records through GetChs, keeping only points whose IsChoosed flag is set. Results replace
 * the contents of MoveRanks or Stabilities, and progress and log text go out through risDisProcess
 * and LogBroadCastEvent.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    /// <summary>
    /// 控制点稳定性检查：比较基准周期与计算周期中各测站所测控制点，给出每点的移动等级
    /// (按限差、假设检验、七参数线性代数、矢量长度四种方法)，以及两周期间的高差差稳定性。
    /// </summary>
    public class CheckCotrolPointBLL : MsgBroadcaster
    {
        public CheckCotrolPointBLL(TMOSProject project, TMOSTask task)
        {
            SelectProj = project;
            Task = task;
            chbll = new ChBLL(project.DBName) { MsgBroadCast = risMsgBroadCast };
            StudyPointBLL spbll = new StudyPointBLL(project.DBName) { MsgBroadCast = risMsgBroadCast };
            long taskId = task.ID;
            // When the task has records, the latest cycle becomes the default calculation cycle
            // and the end of the hypothesis-test base range. Otherwise TheMaxCYC stays 0 and every
            // selected cycle keeps its default of 1.
            if (chbll.Max(c => c.CYC, c => c.TaskId == taskId, out int cyc))
            {
                TheMaxCYC = cyc;
                SelectCalCyc = cyc;
                SelectBaseEndCyc = cyc;
            }
            //任务中观测过的点，控制点默认选中
            if (chbll.SelectDistinct(c => c.PointId, c => c.TaskId == taskId, out List<long> pointIds)
                && spbll.List(s => pointIds.Contains(s.ID), out List<StudyPoint> sps))
            {
                foreach (var sp in sps)
                {
                    Points.Add(new MoveRank() { POINT_NAME = sp.POINT_NAME, IsChoosed = sp.IsControlPoint });
                }
            }
        }

        private readonly ChBLL chbll;

        public TMOSProject SelectProj { get; }

        public TMOSTask Task { get; }

        /// <summary>
        /// 当前的最大观测周期
        /// </summary>
        public int TheMaxCYC { get; set; }

        /// <summary>
        /// 基准周期
        /// </summary>
        public int SelectBaseCyc { get; set; } = 1;

        /// <summary>
        /// 计算周期
        /// </summary>
        public int SelectCalCyc { get; set; } = 1;

        /// <summary>
        /// 假设检验：基准数据的起始周期
        /// </summary>
        public int SelectBaseStartCyc { get; set; } = 1;

        /// <summary>
        /// 假设检验：基准数据的结束周期
        /// </summary>
        public int SelectBaseEndCyc { get; set; } = 1;

        /// <summary>
        /// 允许误差限值，单位mm
        /// </summary>
        public double AllowErrorThreshold { get; set; } = 3;

        /// <summary>
        /// 基准数据粗差检验的显著性水平
        /// </summary>
        public double BaseDataGrossErrorLevel { get; set; } = 0.05;

        /// <summary>
        /// 检验周期移动检验的显著性水平
        /// </summary>
        public double CheckCycMoveLevel { get; set; } = 0.05;

        /// <summary>
        /// 参与计算的点，IsChoosed为选中
        /// </summary>
        public ObservableRangeCollection<MoveRank> Points { get; } = new ObservableRangeCollection<MoveRank>();

        /// <summary>
        /// 各测站控制点的移动等级
        /// </summary>
        public ObservableRangeCollection<MoveRank> MoveRanks { get; } = new ObservableRangeCollection<MoveRank>();

        /// <summary>
        /// 各测站两周期间的高差差稳定性
        /// </summary>
        public ObservableRangeCollection<OneStPointDvds> Stabilities { get; } = new ObservableRangeCollection<OneStPointDvds>();

        /// <summary>
        ///  日志广播器
        /// </summary>
        public event Action<string, object> LogBroadCastEvent;

        /// <summary>
        /// The null-conditional call makes logging a no-op when nothing has subscribed.
        /// </summary>
        private void Log(string str, object sender)
        {
            LogBroadCastEvent?.Invoke(str, sender);
        }

        /// <summary>
        /// 选中点在指定周期范围内的测回数据(不含已删除的)
        /// </summary>
        private List<Ch> GetChs(int minCyc, int maxCyc)
        {
            long taskId = Task.ID;
            // The chosen names are read on every call, so changes to IsChoosed take effect on the
            // next calculation.
            var names = Points.Where(p => p.IsChoosed).Select(p => p.POINT_NAME).ToList();
            // The cycle range is inclusive at both ends. A failed query gives an empty list, so
            // callers then find no stations rather than an error.
            if (!chbll.List(c => c.TaskId == taskId && c.CYC >= minCyc && c.CYC <= maxCyc, out List<Ch> chs))
            {
                return new List<Ch>();
            }
            return chs.Where(c => !c.IsDeleted && names.Contains(c.POINT_NAME)).ToList();
        }

        /// <summary>
        /// 一个周期各测站的测回均值
        /// </summary>
        private Dictionary<long, List<BaseAdjData>> GetStAvgDatas(int cyc)
        {
            // Round records are averaged per station and then keyed by StationId. Each group has
            // at least one element, which lets callers read Value[0] for the station name.
            return CycStatistics.GetAvgCYCbyStGroup(GetChs(cyc, cyc))
                .GroupBy(c => c.StationId)
                .ToDictionary(g => g.Key, g => g.Select(c => (BaseAdjData)c).ToList());
        }

        /// <summary>
        /// 按测站逐个计算移动等级
        /// </summary>
        private void CalEachSt(int baseCyc, int calCyc, Func<List<BaseAdjData>, List<BaseAdjData>, List<MoveRank>> calOneSt)
        {
            // Earlier results are cleared before the new data is read, so a run that finds no
            // stations leaves MoveRanks empty.
            MoveRanks.Clear();
            var baseDatas = GetStAvgDatas(baseCyc);
            var calDatas = GetStAvgDatas(calCyc);
            int i = 0;
            foreach (var st in baseDatas)
            {
                // Progress is reported for every base station, including ones skipped below. The
                // call with (1, 1) after the loop marks the end.
                risDisProcess(baseDatas.Count, ++i, st.Value[0].StationName);
                // A station with no data in the calculation cycle is skipped without a log line.
                if (!calDatas.TryGetValue(st.Key, out var cal))
                {
                    continue;
                }
                Log(FormatHelper.GetFormatString("CheckControlPointOfTheStationFormat", st.Value[0].StationName) + "\r\n", this);
                var ranks = calOneSt(st.Value, cal);
                // The per-station delegate returns null to signal failure, which drops only that
                // station.
                if (ranks == null)
                {
                    continue;
                }
                // The delegates give no station or cycle, so every rank is stamped here with the
                // station name and the calculation cycle.
                ranks.ForEach(r =>
                {
                    r.StationName = st.Value[0].StationName;
                    r.CYC = calCyc;
                });
                MoveRanks.AddRange(ranks);
            }
            risDisProcess(1, 1);
        }

        /// <summary>
        /// 按允许误差限值计算控制点移动等级
        /// </summary>
        public void GetCpMoveLevel()
        {
            CalEachSt(SelectBaseCyc, SelectCalCyc, (b, c) =>
            {
                var analysor = new RelativeVarAnalysor();
                // The threshold is passed in mm. On failure the analysor's LastError is logged,
                // and null makes CalEachSt skip the station.
                if (!analysor.CalCpMoveLevel_Q(b, c, AllowErrorThreshold, out List<MoveRank> ranks))
                {
                    Log(analysor.LastError + "\r\n", this);
                    return null;
                }
                foreach (var r in ranks)
                {
                    Log($"{r.POINT_NAME}\t{r.Rank}\t{r.Description}\r\n", this);
                }
                return ranks;
            });
        }

        /// <summary>
        /// 假设检验法计算控制点移动等级：基准数据取起始到结束周期，检验计算周期
        /// </summary>
        public void GetCpMoveLevel_HypothesisTest()
        {
            // This method bypasses CalEachSt because it works on raw round records, not on
            // per-cycle averages.
            MoveRanks.Clear();
            // The base sample combines every cycle from SelectBaseStartCyc to SelectBaseEndCyc.
            // For example, start 1 and end 3 pools three cycles of rounds for each station.
            var baseChs = GetChs(SelectBaseStartCyc, SelectBaseEndCyc);
            var calChs = GetChs(SelectCalCyc, SelectCalCyc);
            var prec = new InstrumentPrecision();
            var analysor = new RelativeVarAnalysor_HypothesisTest();
            // A new analysor is created on each call, so this subscription is never added twice to
            // the same object.
            analysor.LogBroadCastEvent += Log;
            var sts = baseChs.GroupBy(c => c.StationId).ToList();
            int i = 0;
            foreach (var st in sts)
            {
                risDisProcess(sts.Count, ++i, st.First().StationName);
                // If a station has no rounds in the calculation cycle, it still gets an empty list
                // here and is not skipped.
                var cal = calChs.Where(c => c.StationId == st.Key).ToList();
                if (analysor.CalCpMoveLevel_Chi(st.ToList(), cal, BaseDataGrossErrorLevel, CheckCycMoveLevel, prec, out List<MoveRank> ranks))
                {
                    // Only the cycle is stamped here. StationName is left as the analysor set it,
                    // and a station whose test fails adds nothing.
                    ranks.ForEach(r => r.CYC = SelectCalCyc);
                    MoveRanks.AddRange(ranks);
                }
            }
            risDisProcess(1, 1);
        }

        /// <summary>
        /// 七参数(线性代数)法计算控制点移动等级
        /// </summary>
        /// <param name="setBase">是否统一两期的零方向</param>
        public void GetCpMoveLevel_Algerbra(bool setBase)
        {
            var checker = new CheckCpByLinearAlgerbra();
            checker.LogBroadCastEvent += Log;
            CalEachSt(SelectBaseCyc, SelectCalCyc, (b, c) =>
                checker.CalOneStMoveRange(b, c, setBase, out List<MoveRank> ranks) ? ranks : null);
        }

        /// <summary>
        /// 矢量长度法计算控制点移动等级
        /// </summary>
        /// <param name="setBase">是否统一两期的零方向</param>
        public void GetCpMoveLevel_VectorLenghtCheck(bool setBase)
        {
            var checker = new CheckCpByVector();
            checker.LogBroadCastEvent += Log;
            // The list from the vector checker is passed on unchanged, so a null result skips the
            // station.
            CalEachSt(SelectBaseCyc, SelectCalCyc, (b, c) => checker.CalOneStMoveRange(b, c, setBase));
        }

        /// <summary>
        /// 计算两周期间各测站的高差差稳定性
        /// </summary>
        public void CalStability(int baseCyc, int calCyc)
        {
            var prec = new InstrumentPrecision();
            var baseDatas = GetStAvgDatas(baseCyc);
            var calDatas = GetStAvgDatas(calCyc);
            var result = new List<OneStPointDvds>();
            int i = 0;
            // Only stations measured in both cycles produce a result. Note that the calculation
            // data comes before the base data in the call below.
            foreach (var st in baseDatas)
            {
                risDisProcess(baseDatas.Count, ++i, st.Value[0].StationName);
                if (calDatas.TryGetValue(st.Key, out var cal))
                {
                    result.Add(RelativeVarAnalysor.CulOneStPointDvds(cal, st.Value, prec));
                }
            }
            // Results are gathered in a local list and swapped in only after the loop, so an
            // exception thrown mid-loop leaves the previous Stabilities in place.
            Stabilities.Clear();
            Stabilities.AddRange(result);
            risDisProcess(1, 1);
        }
    }
}
