/*
 * A view model that loads, labels, restores and deletes a task's control-point coordinate update
 * records, plus a small holder for one point's mean errors. The constructor opens three data
 * objects on the project's database, seeds the cycle range from the task's highest observed CYC
 * and caches the project's control points once. Refresh fetches the task's records, labels them
 * through SetRemark using that cache and replaces the bound collection in cycle order. ReCover and
 * Delete then work on that collection, and every method that reads Task.ID needs Task to be
 * non-null.
 */
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using System.Data;
using QuariLor.TraverseNet;
using System.Collections;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    /// <summary>
    /// 导线布设图控制点坐标更新记录视图模型
    /// </summary>
    public class UpDateRecordBLL : MsgBroadcaster
    {
        /// <summary>
        /// 绑定的任务（需要确保不为空）
        /// </summary>
        public TMOSTask Task { get; set; }

        /// <summary>
        /// 更新记录表
        /// </summary>
        public ObservableRangeCollection<StudyPointUpDateRecord> StudyPointUpDateRecords { get; } = new ObservableRangeCollection<StudyPointUpDateRecord>();

        /// <summary>
        /// 选中的更新记录
        /// </summary>
        public StudyPointUpDateRecord SelectedStudyPointUpDateRecord { get; set; }

        /// <summary>
        /// 导线布设图控制点坐标更新记录业务处理对象
        /// </summary>
        StudyPointUpDateRecordBLL spRecordBLL;

        /// <summary>
        /// 控制点业务处理对象
        /// </summary>
        StudyPointBLL spbll;

        /// <summary>
        /// 选中的项目
        /// </summary>
        public TMOSProject SelectProj { get; set; }

        /// <summary>
        /// Stays 0 when the constructor's Max query over the task's original data does not succeed.
        /// </summary>
        private int theMaxCYC = 0;

        /// <summary>
        /// 当前任务的最大周期，获取之前需要确保业务对象正确
        /// </summary>
        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            set
            {
                theMaxCYC = value;
                // The name passed must match the property name exactly, or bound views will not
                // pick up the change.
                risPropertyChanged("TheMaxCYC");
            }
        }

        int minCyc = 0;
        /// <summary>
        /// 选中的最小cyc
        /// </summary>
        public int SelectMinCyc
        {
            get { return minCyc; }
            set
            {
                minCyc = value;
                risPropertyChanged("SelectMinCyc");
            }
        }

        int maxCyc = 0;
        /// <summary>
        /// 选中的最大周期
        /// </summary>
        public int SelectMaxCyc
        {
            get { return maxCyc; }
            set
            {
                maxCyc = value;
                risPropertyChanged("SelectMaxCyc");
            }
        }

        /// <summary>
        /// 项目的所有的控制点
        /// </summary>
        List<StudyPoint> studyPoints { get; } = new List<StudyPoint>();

        /// <summary>
        /// 构造函数创建一个新的项目更新记录视图模型
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="task"></param>
        public UpDateRecordBLL(TMOSProject TMOSProject, TMOSTask task)
        {
            SelectProj = TMOSProject;
            Task = task;

            // Each data object gets this broadcaster's message callback, so its messages reach the
            // same listeners as this view model's.
            spRecordBLL = new StudyPointUpDateRecordBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };

            spbll = new StudyPointBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            OriginalDataBLL bLL = new OriginalDataBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };

            // On success the highest and both selected cycles take the same value, so the selected
            // range starts as one cycle; with CYC values 1 to 5 all three become 5.
            if (bLL.Max<int>(t => t.CYC, s => s.TaskId == task.ID, out int maxCyc))
            {
                this.TheMaxCYC = maxCyc;
                this.SelectMaxCyc = maxCyc;
                this.SelectMinCyc = maxCyc;
            }
            // Points are loaded only once, here; points added later get no name in SetRemark until
            // a new instance is built.
            if (spbll.ListAll(out List<StudyPoint> list))
            {
                studyPoints.AddRange(list);
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            var id = Task.ID;
            {
                // If the query fails, the method returns early and the displayed records stay as
                // they were.
                if (!spRecordBLL.List(id, out List<StudyPointUpDateRecord> list)) return;
                SetRemark(list, studyPoints);
                // The collection is cleared before the records are added, so calling this again
                // replaces the previous contents.
                StudyPointUpDateRecords.Clear();
                StudyPointUpDateRecords.AddRange(list.OrderBy(t => t.UpdateAtCyc));
            }
        }

        /// <summary>
        /// 设置备注
        /// </summary>
        /// <param name="records"></param>
        /// <param name="studyPoints"> </param>
        public static void SetRemark(IEnumerable<StudyPointUpDateRecord> records, List<StudyPoint> studyPoints)
        {
            // Max throws on an empty sequence, so an empty input must return before it.
            if (!records.Any()) return;
            var maxCyc = records.Max(t => t.UpdateAtCyc);
            foreach (var record in records)
            {
                // When no point has a matching ID, Find returns null and the record's POINT_NAME
                // is left unchanged.
                var point = studyPoints.Find(p => p.ID == record.PointId);
                if (point != null) record.POINT_NAME = point.POINT_NAME;
                // The newest-cycle check comes first, so a lone cycle-0 record gets this text
                // rather than the original-coordinate text. With records at cycles 0, 3 and 7: 7
                // gets this text with 7, 0 gets the original-coordinate text, and 3 gets the range
                // text for 3 to 6.
                if (record.UpdateAtCyc == maxCyc)
                {
                    record.Remark = QuariLor.FormatHelper.GetWord("LargerThanPeriodControlPoint", maxCyc);
                }
                else if (record.UpdateAtCyc == 0)
                {
                    record.Remark = QuariLor.FormatHelper.GetWord("ControlPointOriginalCoordinate");
                }
                else
                {
                    record.Remark = QuariLor.FormatHelper.GetWord("ControlPointCoordinateRecordRangeFormat", record.UpdateAtCyc, maxCyc - 1);
                }
            }
        }

        /// <summary>
        /// Re Cover
        /// </summary>
        public void ReCover()
        {
            if (SelectedStudyPointUpDateRecord == null) return;
            var cyc = SelectedStudyPointUpDateRecord.UpdateAtCyc;

            // When the store call succeeds and cyc is above 0, records at that cycle or later
            // leave the list. Selecting 3 from records 0, 3 and 7 leaves only 0. Selecting cycle 0
            // removes nothing locally.
            if (spRecordBLL.ReCover(Task.ID, cyc))
            {

                if (cyc > 0)
                    StudyPointUpDateRecords.RemoveAll((t) => t.UpdateAtCyc >= cyc);
            }
            // Remarks are rebuilt even when ReCover fails, so the highest remaining cycle becomes
            // the latest-cycle entry.
            SetRemark(StudyPointUpDateRecords, studyPoints);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="upDateRecords"></param>
        public void Delete(IEnumerable<StudyPointUpDateRecord> upDateRecords)
        {
            // Delete's result is not checked, so each item leaves the displayed collection even if
            // the store call fails.
            foreach (var item in upDateRecords)
            {
                spRecordBLL.Delete(item);
                StudyPointUpDateRecords.Remove(item);
            }
        }
    }

    /// <summary>
    /// 点位平均点位中误差
    /// </summary>
    public class PointMeanError
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="selectablePoint"></param>
        public PointMeanError(SelectablePointNameID selectablePoint)
        {
            SelectablePoint = selectablePoint;
        }
        /// <summary>
        /// 控制点名
        /// </summary>
        public SelectablePointNameID SelectablePoint { get; set; }

        /// <summary>
        /// 点位平均点位中误差
        /// </summary>
        public double NMeanError { get; set; }

        /// <summary>
        /// 点位平均点位中误差
        /// </summary>
        public double EMeanError { get; set; }

        /// <summary>
        /// 点位平均点位中误差
        /// </summary>
        public double ZMeanError { get; set; }

        /// <summary>
        /// 点位平均点位中误差
        /// </summary>
        public double AvgMeanError { get; set; }
    }


}
