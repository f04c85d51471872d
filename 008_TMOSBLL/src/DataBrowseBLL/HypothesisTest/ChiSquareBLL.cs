/*
 * Finds the degrees of freedom and plane mean error of one chosen observation cycle of a task,
 * then passes them to ChiSquare_.IsDifferenceObvious. The constructor sets SelectProj before Task
 * because the Task setter needs the project's database to look up the highest cycle number.
 * AdjustCycDataAndSetProperties reads the cycle's data, runs the cycle adjuster and writes the
 * result into Freedom and MeanError. IsDiffObv should run after it, since until then both hold
 * their defaults of 1.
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
    /// 卡方
    /// </summary>
    public class ChiSquareBLL : MsgBroadcaster
    {
        private TMOSTask task = null;

        /// <summary>
        /// Raises a change notification so that a bound view updates when the adjustment writes a
        /// new value.
        /// </summary>
        public double MeanError { get => meanError; set {
                meanError = value;
                risPropertyChanged(nameof(MeanError));
            } }

        /// <summary>
        /// Unlike MeanError, setting this raises no change notification.
        /// </summary>
        public double KnowMeanError { get => knowMeanError; set => knowMeanError = value; }

        public int Freedom { get => freedom;
            set
            {
                freedom = value;
                risPropertyChanged(nameof(Freedom));
            }
        }

        /// <summary>
        /// Set only by the Task setter from the largest CYC value in the original data; it raises
        /// no change notification.
        /// </summary>
        public int MaxCyc { get => maxCyc; set => maxCyc = value; }
        public int SelectedCyc { get => selectedCyc; set => selectedCyc = value; }
        /// <summary>
        /// A percentage, not a fraction: the default 5 reaches IsDiffObv as 0.05.
        /// </summary>
        public double a
        {
            get => a_; set => a_ = value;
        }

        public TMOSProject SelectProj { get; set; }

        
        public TMOSTask Task
        {
            // A null value is ignored and the previous task is kept. MaxCyc is refreshed only when
            // a project is present and the Max query succeeds; otherwise it keeps its last value,
            // which is 1 by default.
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
        private double meanError = 1;
        private double knowMeanError = 1;
        private int freedom = 1;
        private int maxCyc = 1;
        private int selectedCyc = 1;
        private double a_ = 5;

        /// <summary>
        /// The order matters: SelectProj must be set before Task, or the Task setter skips the
        /// MaxCyc lookup.
        /// </summary>
        public ChiSquareBLL(TMOSProject proj, TMOSTask task)
        {
            SelectProj = proj;
            Task = task;
        }

        #region 访问接口

        public bool IsDiffObv()
        {
            // The level is a/100, so a = 5 gives 0.05. The other arguments are Freedom, the known
            // mean error and the mean error computed from the cycle.
            return ChiSquare_.IsDifferenceObvious(Freedom, a / 100, KnowMeanError, MeanError);
        }


        #endregion

        /// <summary>
        /// Either query failing ends the method early and leaves Freedom and MeanError unchanged.
        /// </summary>
        public void AdjustCycDataAndSetProperties()
        {
            AdjustCycDataBLL adjuster = new AdjustCycDataBLL(SelectProj, Task);
            var spbll = new StudyPointUpDateRecordBLL(SelectProj.DBName);

            //获取当前周期之前的最新重点值
            if (!spbll.ListAllSpPrevious(task.ID, SelectedCyc, out List<IAdjIniPoint> Csps))
            {
                return;
            }
            var chBLL = new ChBLL(SelectProj.DBName);
            if (!chBLL.List(t => t.CYC == SelectedCyc && t.TaskId == Task.ID, out List<Ch> _ch))
            {
                return;
            }
            //准备数据
            var stInfos = AdjustCycDataBLL.GetStInfo(_ch.Select(c => c.StationId).Distinct().ToList(), SelectedCyc, Task.ID, SelectProj.DBName);

            // The input carries the stations that appear in this cycle's Ch rows, the study
            // points, and the cycle data averaged per station group, all for SelectedCyc.
            var adjIn = new AdjustInput(Task) 
            { ExtralArgs= Task.GetAdjustorArgs(SelectProj.DBName) };
            adjIn.StInfos.AddRange(stInfos);
            adjIn.Csps.AddRange(Csps);
            adjIn.UnAdjustCycData.AddRange(CycStatistics.GetAvgCYCbyStGroup(_ch, Csps));
            var re = adjuster.CalCycData(adjIn);
            // Writing through the properties raises change notifications for both values.
            if (re.IsSuccess)
            {
                Freedom =  re.F;
                MeanError = re.PlaneMeanError;
            }
            else
            {
                // A failed result with no inner exception broadcasts nothing and leaves the old
                // values in place.
                if (re.InnerException != null)
                {
                    risMsgBroadCast(re.InnerException.Message);
                }
            }
        }
    }
}
