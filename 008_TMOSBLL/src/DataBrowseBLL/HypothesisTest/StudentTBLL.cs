/*
 * Holds the inputs for a Student t test that compares one cycle's mean slant distance for a point
 * with the mean and error of a range of earlier cycles. Setting Task reads the task's highest
 * cycle, which presets the cycle range, and appends the project's point list.
 * GetDataAndSetProperties queries SD values for SelectedPoint and fills AvgValue, Freedom,
 * MeanError and HypValue, and IsDiffObv runs the test on them. StudentUBLL keeps the sample mean
 * and freedom but replaces MeanError with an instrument error model.
 */
using AlveTix.OtherModel;
using QuariLor.HypothesisTest;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.HypothesisTest
{
    /// <summary>
    /// 相邻周期数据进行t检验
    /// </summary>
    public class StudentTBLL : MsgBroadcaster
    {
        private PointNameID selectedPoint;
        private OriginalDataBLL mbll;
        private TMOSTask task;

        private double meanError = 1;
        private int freedom = 2;
        /// <summary>
        /// Held as a percentage; the default 5 becomes 0.05 in IsDiffObv.
        /// </summary>
        private double a_ = 5;
        private int maxCyc = 1;

        private List<PointNameID> points = new List<PointNameID>();

        private double hypValue = 1;
        private double avgValue = 1;

        private int selectedMinCyc = 1;
        private int selectedMaxCyc = 1;
        private int selectedCyc = 1;

        public StudentTBLL(TMOSProject proj, TMOSTask task)
        {
            this.SelectProj = proj;
            // SelectProj is assigned first because the Task setter reads it to open the database;
            // without a project, mbll is never created.
            this.Task = task;
        }

        public double MeanError
        {
            get { return meanError; }
            set { meanError = value; risPropertyChanged("MeanError"); }
        }

        public int Freedom
        {
            get { return freedom; }
            set { freedom = value; risPropertyChanged("Freedom"); }
        }

        /// <summary>
        /// 显著性水平 百分数
        /// </summary>
        public double a
        {
            get { return a_; }
            set { a_ = value; }
        }

        public int MaxCyc
        {
            get { return maxCyc; }
            set
            {
                // For example, 25 gives SelectedCyc 25 and a base range of 15 to 24, and 5 gives 1
                // to 4; a value of 1 leaves the range 1 to 0, which matches no cycle.
                maxCyc = value; SelectedCyc = value;
                if (value > 10) { SelectedMinCyc = value - 10; }
                else { SelectedMinCyc = 1; }
                SelectedMaxCyc = value - 1;
            }
        }

        public List<PointNameID> Points
        {
            get { return points; }
            set { points = value; }
        }

        public PointNameID SelectedPoint
        {
            get { return selectedPoint; }
            set { selectedPoint = value; }
        }

        public TMOSTask Task
        {
            get { return task; }
            set
            {
                if (value == null) { return; }
                task = value;
                risPropertyChanged("Task");
                // Without a project the data loading is skipped, and GetDataAndSetProperties needs
                // the mbll created below.
                if (SelectProj == null) { return; }

                string dbname = SelectProj.DBName;
                mbll = new OriginalDataBLL(dbname) { MsgBroadCast = risMsgBroadCast };

                int maxcyc;
                // If the query fails, MaxCyc and the cycle range keep their previous values.
                if (mbll.Max<int>(c => c.CYC, c => c.TaskId == value.ID, out maxcyc))
                { MaxCyc = maxcyc; }

                PointNameIDBLL mpbll = new PointNameIDBLL(dbname) { MsgBroadCast = risMsgBroadCast };
                List<PointNameID> points;
                if (mpbll.ListAll(out points))
                {
                    // Loaded points are appended to the existing list.
                    Points.AddRange(points);
                }
            }
        }

        public double HypValue
        {
            get { return hypValue; }
            set { hypValue = value; risPropertyChanged("HypValue"); }
        }

        public double AvgValue
        {
            get { return avgValue; }
            set { avgValue = value; risPropertyChanged("AvgValue"); }
        }

        public int SelectedMinCyc
        {
            get { return selectedMinCyc; }
            set { selectedMinCyc = value; }
        }

        public int SelectedMaxCyc
        {
            get { return selectedMaxCyc; }
            set { selectedMaxCyc = value; }
        }

        public int SelectedCyc
        {
            get { return selectedCyc; }
            set { selectedCyc = value; }
        }

        public TMOSProject SelectProj { get; set; }

        /// <summary>
        /// 计算两期差异的显著性
        /// </summary>
        public bool IsDiffObv()
        {
            // The percentage is turned into a fraction; HypValue is the value tested against the
            // sample mean AvgValue with standard error MeanError.
            return StudentT_.IsDifferenceObvious(a / 100, HypValue, Freedom, AvgValue, MeanError);
        }

        public virtual void GetDataAndSetProperties()
        {
            double meanerror = 0;

            // SelectedPoint must be set before this call.
            long id = SelectedPoint.ID;

            //查询
            List<double> sds;
            // The base range is inclusive at both ends and covers only the current task and point.
            if (mbll.Select<double>(c => c.SD
                , c => c.TaskId == Task.ID
                && c.CYC >= SelectedMinCyc && c.CYC <= SelectedMaxCyc
                && c.PointId == id, out sds))
            {
                // With fewer than two base records there is no sample error, so the check-period
                // mean is not read either, and the earlier values stay.
                if (sds.Count < 2) { return; }

                //均值
                AvgValue = sds.Average();
                Freedom = sds.Count - 1;

                //中误差
                sds.ForEach(c => meanerror += (c - AvgValue) * (c - AvgValue));
                // This is the sample variance with n-1; for example, 10.001, 10.003 and 10.002
                // give mean 10.002, squared deviations summing to 2e-6, and 2e-6/2 = 1e-6, so
                // MeanError is 0.001.
                meanerror /= Freedom;

                MeanError = Math.Sqrt(meanerror);
            }

            sds.Clear();
            // The check period is the single cycle SelectedCyc; if it has no records, HypValue
            // keeps its earlier value.
            if (mbll.Select<double>(c => c.SD
               , c => c.TaskId == Task.ID
               && c.CYC == SelectedCyc
               && c.PointId == id, out sds)
               && sds.Count > 0)
            {
                HypValue = sds.Average();
            }
        }
    }

    /// <summary>
    /// Keeps the base query but takes its standard error from fixed and proportional instrument
    /// distance errors instead of from the sample.
    /// </summary>
    public class StudentUBLL : StudentTBLL
    {
        private double instruFixSdError = 1;//仪器固定测距误差
        private double instruProSdError = 1;//仪器比例测距误差

        public StudentUBLL(TMOSProject proj, TMOSTask task) : base(proj, task)
        {

        }

        /// <summary>
        /// 仪器固定测距误差，mm
        /// </summary>
        public double InstruFixSdError { get => instruFixSdError; set => instruFixSdError = value; }
        /// <summary>
        /// 仪器比例测距误差，mm
        /// </summary>
        public double InstruProSdError { get => instruProSdError; set => instruProSdError = value; }

        public override void GetDataAndSetProperties()
        {
            //调用父类方法 获取两期均值
            base.GetDataAndSetProperties();

            // For example, fixed 2, proportional 2 and AvgValue 500 give (2 + 2·500/1000)/1000 =
            // 0.003; this overrides MeanError even when the base query returned early.
            MeanError = (InstruFixSdError + InstruProSdError * AvgValue / 1000) / 1000;
        }
    }
}
