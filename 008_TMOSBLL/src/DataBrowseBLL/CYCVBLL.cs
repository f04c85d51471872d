/*
 * Compares each over-limit point of a cycle with its own earlier cycles to judge whether its mean
 * slope distance, horizontal angle and vertical angle moved. Setting AlarmLeval calls
 * ListAlarmRange, which asks the base class's cycbll for the over-limit rows of CycData and stores
 * them in OverFlowPoints. StudentU then reads each row's PointId and CYC, loads matching
 * observations through OriginalDataBLL, and groups them by station. For each group it builds a
 * CycOverflowPointTest holding that cycle's means, the base-cycle means and their spread, and the
 * test flags. So OverFlowPoints, Task and SelectProj must be set before StudentU runs, and results
 * reach OverflowPointTests through AppDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using System.Collections.ObjectModel;
using QuariLor;
using QuariLor.HypothesisTest;
using System.Windows.Threading;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// One result row per point, station and cycle: means for the tested cycle, means and
    /// squared-deviation sums over Freedom for the base cycles, and one Student t flag each for SD,
    /// Har and Var.
    /// </summary>
    public class CycOverflowPointTest
    {
        public string POINT_NAME { get; set; }
        public double ThisCycAvgSd { get; set; }
        public double ThisCycAvgHar { get; set; }
        public double ThisCycAvgVar { get; set; }
        public string ThisCycAvgHarStr { get; set; }
        public string ThisCycAvgVarStr { get; set; }
        public double BaseCycsAvgSd { get; set; }
        public double BaseCycsAvgHar { get; set; }
        public double BaseCycsAvgVar { get; set; }
        public string BaseCycsAvgHarStr { get; set; }
        public string BaseCycsAvgVarStr { get; set; }
        public double BaseCycsSdMeanError { get; set; }
        public double BaseCycsHarMeanError { get; set; }
        public double BaseCycsVarMeanError { get; set; }
        public int Freedom { get; set; }
        public int CYC { get; set; }
        public bool IsSdMoveObv { get; set; }
        public bool IsHarMoveObv { get; set; }
        public bool IsVarMoveObv { get; set; }
        public string StationName { get; set; }
       
        public CycOverflowPointTest() { }
    }
    public class CYCVBLL : CYCViewBLL
    {
        private DataTable stData = null;

        private DataTable overFlowPoints = null;

        /// <summary>
        /// The setter, not this initial value, starts ListAlarmRange, so OverFlowPoints stays null
        /// until AlarmLeval is set or ListAlarmRange is called.
        /// </summary>
        private AlarmLeval alarmLeval = AlarmLeval.Thrid;
        #region 属性

        /// <summary>
        /// Divided by 100 before it reaches StudentT_.IsDifferenceObvious, so the default 5 is
        /// passed as 0.05.
        /// </summary>
        public double a { get; set; } = 5;

        int selectedRecordedCycCount = 10;
        /// <summary>
        /// Width of the base window before the tested cycle; with 10 and cycle 15, cycles 5 through
        /// 14 form the base.
        /// </summary>
        public int SelectedRecordedCycCount { get; set; } = 10;

        /// <summary>
        /// Refilled by StudentU; it is cleared and added to only through AppDispatcher.
        /// </summary>
        public ObservableCollection<CycOverflowPointTest> OverflowPointTests { get; } = new ObservableCollection<CycOverflowPointTest>();
        public AlarmLeval AlarmLeval
        {
            get
            {
                return alarmLeval;
            }
            set
            {
                // The field is stored before ListAlarmRange runs, because that method passes
                // this.AlarmLeval to the query.
                alarmLeval = value;
                ListAlarmRange();
            }
        }


        public DataTable StData
        {
            get
            {
                return stData;
            }
            set
            {
                // A null value is stored but raises no change notification.
                stData = value;
                if (value != null)
                {
                    risPropertyChanged("StData");
                }
            }

        }


        public DataTable OverFlowPoints
        {
            get
            {
                return overFlowPoints;
            }
            set
            {
                // A null value is ignored, so a failed query leaves the previous table and its
                // bindings in place.
                if (value != null)
                {
                    overFlowPoints = value;
                    risPropertyChanged("OverFlowPoints");
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns false without touching OverFlowPoints when CycData is null or the query fails;
        /// on success the table comes back through the out parameter and goes through the property
        /// setter.
        /// </summary>
        public bool ListAlarmRange()
        {

            if (CycData == null)
            {
                return false;
            }
            else
            {
                DataTable dt;
                if (this.cycbll.ListAlarmPoint(this.CycData, this.AlarmLeval,this.Task.ID, out dt))
                {
                    this.OverFlowPoints = dt;
                    return true;
                }
                else
                    return false;

            }



        }

        /// <summary>
        /// Fixed column names shared by all instances; list order sets column order.
        /// </summary>
        public  static List<string> CycVerTableColumns
        {
            get;
        }=new List<string>()
            {
                        "CYC","StationName", "POINT_NAME", "N","E","Z","This_dN", "This_dE",  "This_dZ", "Ac_dNE", "Ac_dN", "Ac_dE", "Ac_dZ", "Ac_dNE","This_dNspd",  "This_dEspd","This_dZspd","Ac_dNspd", "Ac_dEspd", "Ac_dZspd","This_dAvgHar" ,"This_dAvgVar","This_dAvgSd","Ac_dAvgHar","Ac_dAvgVar","Ac_dAvgSd", "Time"
            };

        /// <summary>
        /// For every overflow row and station, compares that cycle's means with the base window's
        /// means; stations with no base observations give no result.
        /// </summary>
        public void StudentU()
        {
            // Old results are cleared before the null checks, so an early return leaves the list
            // empty.
            this.AppDispatcher(()=> {
                this.OverflowPointTests.Clear();
            });
            if (Task == null || SelectProj == null)
            {
                return;
            }
            else
            {
                if (OverFlowPoints == null)
                {
                    return;
                }
                {
                    // Observations are read from the project database named by SelectProj.DBName.
                    OriginalDataBLL ori = new OriginalDataBLL(this.SelectProj.DBName);
                    for (int i = 0; i < OverFlowPoints.Rows.Count; i++)
                    {
                        int pId = Convert.ToInt32(OverFlowPoints.Rows[i]["PointId"]);
                        int cyc = Convert.ToInt32(OverFlowPoints.Rows[i]["CYC"]);
                        List<TMOS_DAL.MODEL.OriginalData> thisCycObservations;
                        if (ori.List(m => m.TaskId == this.Task.ID && m.CYC == cyc && m.PointId == pId, out thisCycObservations))
                        {
                            // Each station's observations of the point are tested on their own,
                            // since one point can be seen from several stations.
                            var byStation = from m in thisCycObservations group m by m.StationId into M select M;
                            foreach (var meaureElments in byStation)
                            {
                                long stationId = meaureElments.Key;
                                CycOverflowPointTest op = new CycOverflowPointTest
                                {
                                    CYC = cyc,
                                    ThisCycAvgSd = meaureElments.Average(c => c.SD),
                                    POINT_NAME = meaureElments.ElementAt(0).POINT_NAME,
                                    ThisCycAvgHar = AngCoordCaculater.AvgHar(meaureElments.Select(c => c.Har).ToArray(), meaureElments.Select(c => c.Var).ToArray()),
                                    ThisCycAvgVar = AngCoordCaculater.AvgVar(meaureElments.Select(c => c.Var).ToArray()),
                                    StationName = meaureElments.ElementAt(0).StationName
                                };
                                // Formatted with one decimal place for display; the numeric values
                                // are what the tests use.
                                op.ThisCycAvgHarStr = FormatHelper.DegreeAngToStringAng(op.ThisCycAvgHar, 1);
                                op.ThisCycAvgVarStr = FormatHelper.DegreeAngToStringAng(op.ThisCycAvgVar, 1);
                                // Both bounds come from the overflow row's own cycle, and the base
                                // query is also limited to the current station.
                                int SelectedBaseMinCyc = cyc - SelectedRecordedCycCount;
                                int SelectedBaseMaxCyc = cyc - 1;
                                List<TMOS_DAL.MODEL.OriginalData> baseObservations;
                                if (ori.List(m => m.TaskId == this.Task.ID && m.CYC >= SelectedBaseMinCyc && m.CYC <= SelectedBaseMaxCyc && m.PointId == pId && m.StationId == stationId, out baseObservations))
                                {
                                    List<double> sds = baseObservations.Select(c => c.SD).ToList();
                                    int baseCount = sds.Count();
                                    double[] vars = baseObservations.Select(c =>AngCoordCaculater.GetLeftVar( c.Var)).ToArray();//测角控制的左限作为该实验控制
                                    double[] hars = new double[baseCount];
                                    for (int j = 0; j < baseObservations.Count; j++)
                                    {
                                        // Each base Har is paired with the Var of the same
                                        // observation, so hars keeps the same index order as sds
                                        // and vars.
                                        hars[j] = AngCoordCaculater.GetLeftHar(baseObservations[j].Har, baseObservations[j].Var);
                                    }
                                    // The check comes after the arrays are built; an empty base
                                    // skips this station, and nothing is added for it.
                                    if (baseCount == 0)
                                    {
                                        continue;
                                    }
                                    op.BaseCycsAvgSd = sds.Average();
                                    op.BaseCycsAvgVar = vars.Average();
                                    op.BaseCycsAvgHar = AngCoordCaculater.AvgHar(hars);
                                    op.BaseCycsAvgVarStr = FormatHelper.DegreeAngToStringAng(op.BaseCycsAvgVar, 1);
                                    op.BaseCycsAvgHarStr = FormatHelper.DegreeAngToStringAng(op.BaseCycsAvgHar, 1);
                                    // One degree of freedom is lost to the mean; a single base
                                    // observation gives Freedom 0, so the divisions below are by
                                    // zero.
                                    op.Freedom = baseCount - 1;
                                    //计算均方差
                                    op.BaseCycsSdMeanError = 0;
                                    op.BaseCycsVarMeanError = 0;
                                    op.BaseCycsHarMeanError = 0;
                                    for (int j = 0; j < baseObservations.Count; j++)
                                    {
                                        op.BaseCycsSdMeanError = op.BaseCycsSdMeanError + (sds[j] - op.BaseCycsAvgSd) * (sds[j] - op.BaseCycsAvgSd);
                                        op.BaseCycsVarMeanError = op.BaseCycsVarMeanError + (vars[j] - op.BaseCycsAvgVar) * (vars[j] - op.BaseCycsAvgVar);
                                        // Horizontal angles wrap at 360, so the shorter way round
                                        // is used: 359 against a mean of 1 gives 358, then 2.
                                        double diff = Math.Abs(hars[j] - op.BaseCycsAvgHar);
                                        if (diff > 180)
                                        {
                                            diff = 360 - diff;
                                        }
                                        op.BaseCycsHarMeanError = op.BaseCycsHarMeanError + diff * diff;
                                    }
                                    // Each sum of squared deviations is divided by n−1, giving a
                                    // sample variance, not its square root.
                                    op.BaseCycsSdMeanError = op.BaseCycsSdMeanError / op.Freedom;
                                    op.BaseCycsVarMeanError = op.BaseCycsVarMeanError / op.Freedom;
                                    op.BaseCycsHarMeanError = op.BaseCycsHarMeanError / op.Freedom;
                                    //周期超限的点也记录起来
                                    this.AppDispatcher(() =>
                                    {
                                        OverflowPointTests.Add(op);
                                    });
                                    // SD uses a threshold of 0.001, while both angle tests use
                                    // 1/3600; the flags are set after the item has been queued for
                                    // the collection.
                                    op.IsSdMoveObv = StudentT_.IsDifferenceObvious(a / 100, op.ThisCycAvgSd, op.Freedom, op.BaseCycsAvgSd, .001);
                                    op.IsVarMoveObv = StudentT_.IsDifferenceObvious(a / 100, op.ThisCycAvgVar, op.Freedom, op.BaseCycsAvgVar, 1d / 3600);
                                    op.IsHarMoveObv = StudentT_.IsDifferenceObvious(a / 100, op.ThisCycAvgHar, op.Freedom, op.BaseCycsAvgHar, 1d / 3600);
                                }


                            }


                        }
                        else
                        {
                            continue;
                        }
                    }

                }

            }


        }

    }

    /// <summary>
    /// Holds a cycle range, a task id and the refreshers already updated for that range.
    /// </summary>
    internal class LastRefreshCondintion
    {
        public int SelectedMinCyc { get; set; }
        public int SelectedMaxCyc { get; set; }
        public long TaskId { get; set; }
        public List<IRefresh>  HaveUpdateRefreshers { get; } = new List<IRefresh>();

    }
}
