/*
 * Concrete centering-correction editor for TMOSCenteringCorr records of one task. Storage goes
 * through a TMOSCenteringCorrBLL created in the constructor. Offsets are computed from the raw
 * observations (orglHar, orglVar, orglSd) of the source points, not from coordinates. Setting
 * FromPoint or ToPoint also sets the matching source, which recomputes the offsets. Refresh
 * reloads the largest cycle, the study points, the stations and this task's records.
 */
using AlveTix;
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.CenterCorrection
{
    /// <summary>
    /// 归心改正类
    /// 在UI进行CRUD
    /// </summary>
    public class CentralCorrectionBLL : BaseCenterCorrectionBLL<TMOSCenteringCorr>
    {

        #region 属性
        /// <summary>
        /// 当前工程
        /// </summary>
        public readonly TMOSProject TMOSProject;
        /// <summary>
        /// 当前任务
        /// </summary>
        public readonly TMOSTask Task;


        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DB { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// 使用起始有效周期
        /// </summary>
        public int StartUseFromCyc { get; set; } = 1;

        /// <summary>
        /// 起始点观测值来源
        /// </summary>
        private StudyPoint fromPointSource;

        /// <summary>
        /// 目标点观测值来源
        /// </summary>
        private StudyPoint toPointSource;



        public override StudyPoint FromPoint
        {
            get => base.FromPoint;
            // The base setter calls the overriding SetCorrection while the source still holds the
            // old point. Setting FromPointSource afterwards recomputes with the new one, so the
            // final offsets come from the new point.
            set
            {
                base.FromPoint = value;
                FromPointSource = value;
            }
        }

        public override StudyPoint ToPoint
        {
            get => base.ToPoint;
            set
            {
                base.ToPoint = value;
                ToPointSource = value;
            }
        }
        public StudyPoint FromPointSource
        {
            get { return fromPointSource; }
            // Recomputes whenever the source changes. SetCorrection does nothing until both
            // sources are set, and a station is not needed here.
            set
            {
                fromPointSource = value;
                SetCorrection();
                risPropertyChanged("FromPointSource");
            }
        }

        /// <summary>
        /// 目标点观测值来源
        /// </summary>
        public StudyPoint ToPointSource
        {
            get { return toPointSource; }
            set
            {
                toPointSource = value;
                SetCorrection();
                risPropertyChanged("ToPointSource");
            }
        }

        /// <summary>
        /// Unlike the base version, this uses the sources' raw observations. The vertical angle and
        /// slope distance give horizontal and vertical distances, and the horizontal directions
        /// give the angle difference.
        /// </summary>
        protected override void SetCorrection()
        {
            if (FromPointSource == null || ToPointSource == null)
            {
                return;
            }
            var baseToPoint = ToPointSource;
            var baseFromPoint = FromPointSource;


            double toAngle = FormatHelper.ParseAngleToDegree(baseToPoint.orglVar);
            var toAzi = FormatHelper.ParseAngleToDegree(baseToPoint.orglHar);
            var toHd = AngCoordCaculater.GetHD(baseToPoint.orglSd, toAngle);
            var toVd = AngCoordCaculater.GetVD(baseToPoint.orglSd, toAngle);

            double fromAngle = FormatHelper.ParseAngleToDegree(baseFromPoint.orglVar);
            var fromAzi = FormatHelper.ParseAngleToDegree(baseFromPoint.orglHar);
            var fromHd = AngCoordCaculater.GetHD(baseFromPoint.orglSd, fromAngle);
            var fromVd = AngCoordCaculater.GetVD(baseFromPoint.orglSd, fromAngle);

            // The direction difference is wrapped into ±180°, as in the base class; degrees become
            // arc seconds and metres become millimetres.
            HarAppend = AngCoordCaculater.GetdAzimuth(toAzi, fromAzi) * 3600;

            // For example, toHd 50.010 m and fromHd 50.000 m give HdAppend = 10 mm.
            HdAppend = (toHd - fromHd) * 1000;
            VDAppend = (toVd - fromVd) * 1000;
        }
        #endregion

        protected override TMOSCenteringCorr getModel()
        {
            // Adds the point, to-point and station IDs, the task and the start cycle to the base
            // record. FromPoint, ToPoint and Station must therefore be non-null.
            var result = base.getModel();
            result.PointId = FromPoint.ID;
            result.ToPointId = ToPoint.ID;
            result.StationId = Station.ID;
            result.TaskId = TaskId;
            result.FromCyc = StartUseFromCyc;
            return result;
        }

        protected override bool Delete(TMOSCenteringCorr model)
        {
            return tmosCenteringCorrBLL.Delete(model);
        }

        protected override bool SaveToDB(TMOSCenteringCorr model)
        {
            return tmosCenteringCorrBLL.Add(model);
        }

        protected override bool Update(TMOSCenteringCorr model)
        {
            return tmosCenteringCorrBLL.Update(model);
        }

        private TMOSCenteringCorrBLL tmosCenteringCorrBLL;
        #region 业务逻辑

        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            CycInfoBLL cycInfoBLL = new CycInfoBLL(DB)
            {
                MsgBroadCast = risMsgBroadCast
            };
            // MaxCyc keeps its earlier value when no largest cycle is found for the task.
            if (cycInfoBLL.Max(t => t.CYC, t => t.TaskId == TaskId, out int max))
            {
                MaxCyc = max;
            }

            StudyPointBLL studyPointBLL = new StudyPointBLL(DB)
            {
                MsgBroadCast = risMsgBroadCast
            };
            // Stations are the subset of study points flagged IsStation. Both lists are replaced
            // only when the point query succeeds.
            if (studyPointBLL.ListAll(out var points))
            {
                StudyPoints.ReplaceRange(points);
                Stations.ReplaceRange(points.Where(t => t.IsStation));
            }

            // Records are filtered to this task and replace the list only when the query succeeds.
            if (tmosCenteringCorrBLL.List(t => t.TaskId == TaskId, out var lst))
            {
                CenteringCorrections.ReplaceRange(lst);
            }
        }


        #endregion
        public CentralCorrectionBLL(TMOSProject project, TMOSTask task)
        {
            TMOSProject = project;
            Task = task;
            DB = project.DBName;
            TaskId = task.ID;
            // The storage object is created here, so Add, Delete and Update work right after
            // construction. Refresh only loads data.
            tmosCenteringCorrBLL = new TMOSCenteringCorrBLL(DB)
            {
                MsgBroadCast = risMsgBroadCast
            };
        }
    }
}
