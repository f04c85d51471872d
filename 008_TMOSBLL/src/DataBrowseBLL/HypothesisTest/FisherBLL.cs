/*
 * Adjusts two chosen observation cycles of one task separately and passes both results to
 * FisherSnedecor_.IsDifferenceObvious. The constructor sets SelectProj before Task so that the
 * Task setter can look up the highest cycle number in the project's database.
 * AdjustCycDataAndSetProperties fills MeanError1 and Freedom1 from SelectedCyc1, then MeanError2
 * and Freedom2 from SelectedCyc2. Both adjustments use the one list of study points loaded for the
 * first cycle. IsDiffObv reads the four values that method leaves behind, or the defaults of 1 if
 * it has not run.
 */
using QuariLor.HypothesisTest;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.HypothesisTest
{
    /// <summary>
    /// F检验
    /// </summary>
    public class FisherBLL : MsgBroadcaster
    {
        private TMOSTask task = null;
        public double MeanError1 { get => meanError1; set {
                meanError1 = value;
                risPropertyChanged(nameof(MeanError1));
            } }
        private double meanError1 = 1;
        /// <summary>
        /// Here the degrees of freedom are doubles. They are written only from the adjuster's F
        /// result.
        /// </summary>
        public double Freedom1 { get => freedom1;
            set {
                freedom1 = value;
                risPropertyChanged(nameof(Freedom1));
            }
        }
        private double freedom1 = 1;
        public double MeanError2
        {
            get => meanError2;
            set
            {
                meanError2 = value;
                risPropertyChanged(nameof(MeanError2));
            }
        }
        private double meanError2 = 1;
        public double Freedom2
        {
            get => freedom2;
            set
            {
                freedom2 = value;
                risPropertyChanged(nameof(Freedom2));
            }
        }
        private double freedom2 = 1;
        private int maxCyc = 1;

        public TMOSProject SelectProj { get; set; }

        
        /// <summary>
        /// Same rules as the other hypothesis tests: a null task is ignored, and MaxCyc changes
        /// only when a project is set and the Max query on the original data succeeds.
        /// </summary>
        public TMOSTask Task
        {
            get => task; set
            {
                if (value == null)
                {
                    return;
                }
                task = value;
                risPropertyChanged(nameof(Task));
                if (SelectProj == null)
                {
                    return;
                }
                var bll = new OriginalDataBLL(SelectProj.DBName)
                {
                    MsgBroadCast = risMsgBroadCast,
                };
                if (bll.Max((c) => c.CYC, (c) => c.TaskId == value.ID, out int maxV))
                {
                    MaxCyc = maxV;
                }
            }
        }

        
        /// <summary>
        /// Raises no change notification, unlike the mean errors and freedoms.
        /// </summary>
        public int MaxCyc { get => maxCyc; set => maxCyc = value; }
        private double a_ = 5;
        /// <summary>
        /// A percentage: the default 5 reaches IsDiffObv as 0.05.
        /// </summary>
        public double a
        {
            get => a_; set => a_ = value;
        }
        /// <summary>
        /// Both selected cycles start at 0 and need to be set before AdjustCycDataAndSetProperties
        /// runs.
        /// </summary>
        private int selectedCyc1;

        public int SelectedCyc1 { get => selectedCyc1; set => selectedCyc1 = value; }
        private int selectedCyc2;

        public int SelectedCyc2 { get => selectedCyc2; set => selectedCyc2 = value; }

        public FisherBLL(TMOSProject proj, TMOSTask task)
        {
            SelectProj = proj;
            Task = task;
        }
        public void AdjustCycDataAndSetProperties()
        {
            // One adjuster object serves both cycles.
            AdjustCycDataBLL adjuster = new AdjustCycDataBLL(SelectProj, Task);

            var spbll = new StudyPointUpDateRecordBLL(SelectProj.DBName);
            // The study points are loaded once, for SelectedCyc1, and reused for the second cycle
            // below.
            if (!spbll.ListALLSp(task.ID, SelectedCyc1, out List<Csp> Csps))
            {
                return;
            }

            var chBLL = new ChBLL(SelectProj.DBName);
            // If the first cycle's Ch query fails, the method returns before the second cycle is
            // processed.
            if (!chBLL.List(t => t.CYC == SelectedCyc1 && t.TaskId == Task.ID, out List<Ch> _ch))
            {
                return;
            }
            // Station info comes only from stations that have Ch rows in the first cycle.
            var stInfos = AdjustCycDataBLL.GetStInfo(_ch.Select(c => c.StationId).Distinct().ToList(), SelectedCyc1, Task.ID, SelectProj.DBName);
            var adjIn = new AdjustInput(Task)
            { ExtralArgs = Task.GetAdjustorArgs(SelectProj.DBName) };
            adjIn.StInfos.AddRange(stInfos);
            adjIn.Csps.AddRange(Csps);
            adjIn.UnAdjustCycData.AddRange(CycStatistics.GetAvgCYCbyStGroup(_ch, Csps));

            var re = adjuster.CalCycData(adjIn);
            // A failed first adjustment does not stop the second; Freedom1 and MeanError1 then
            // keep their previous values.
            if (re.IsSuccess)
            {
                Freedom1 = re.F;
                MeanError1 = re.PlaneMeanError;
            }
            else
            {
                if (re.InnerException != null)
                    risMsgBroadCast(re.InnerException.Message);
            }
            // Reuses the same chBLL, now filtered on SelectedCyc2. A failure here returns after
            // the first cycle's values have already been written.
            if (!chBLL.List(t => t.CYC == SelectedCyc2 && t.TaskId == Task.ID, out var _ch2))
            {
                return;
            }
            var stInfos2 = AdjustCycDataBLL.GetStInfo(_ch2.Select(c => c.StationId).Distinct().ToList(), SelectedCyc2, Task.ID, SelectProj.DBName);
            // This second input is built with ExtralArgs, like the first, so the two cycles
            // are adjusted with the same arguments.
            adjIn = new AdjustInput(Task)
            { ExtralArgs = Task.GetAdjustorArgs(SelectProj.DBName) };
            adjIn.StInfos.AddRange(stInfos2);
            // Csps here are the study points loaded for SelectedCyc1, not a list loaded for
            // SelectedCyc2.
            adjIn.Csps.AddRange(Csps);
            adjIn.UnAdjustCycData.AddRange(CycStatistics.GetAvgCYCbyStGroup(_ch2, Csps));
            re = adjuster.CalCycData(adjIn);
            if (re.IsSuccess)
            {
                Freedom2 = re.F;
                MeanError2 = re.PlaneMeanError;
            }
            else
            {
                if (re.InnerException != null)
                    risMsgBroadCast(re.InnerException.Message);
            }
        }

        public bool IsDiffObv()
        {
            // The level is a/100 (5 gives 0.05). It is followed by the mean error and freedom of
            // cycle 1, then those of cycle 2.
            return FisherSnedecor_.IsDifferenceObvious(a/100,MeanError1,Freedom1,MeanError2,Freedom2);
        }
    }
}
