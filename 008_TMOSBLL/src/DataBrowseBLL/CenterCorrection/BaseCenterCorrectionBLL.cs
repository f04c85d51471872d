/*
 * Abstract base for editing centering corrections: each record holds a station, a from point and a
 * to point, plus horizontal distance, height and direction offsets. Once all three points are set,
 * changing any of them recomputes the offsets through the virtual SetCorrection. Selecting a
 * record loads it into the edit fields. Add, Delete, Update and ReCal change the observable record
 * list, while the subclass does the storage through SaveToDB, Delete and Update. A record changes
 * the list only after storage reports success.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.DataBrowseBLL.CenterCorrection
{
    /// <summary>
    /// 归心改正类
    /// 在UI进行CRUD
    /// </summary>
    public abstract class BaseCenterCorrectionBLL<T> : MsgBroadcaster where T : BaseCenteringCorr, new()
    {
        /// <summary>
        /// 测站点集合
        /// </summary>
        public ObservableRangeCollection<StudyPoint> Stations { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// 选中的控制点
        /// </summary>
        public ObservableRangeCollection<StudyPoint> StudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// 归心改正记录
        /// </summary>
        public ObservableRangeCollection<T> CenteringCorrections { get; } = new ObservableRangeCollection<T>();

        /// <summary>
        /// 测站点
        /// </summary>
        private StudyPoint station;

        /// <summary>
        /// 测站点
        /// </summary>
        public StudyPoint Station
        {
            get { return station; }
            // Setting the station recomputes the offsets only when both target points are set too.
            // A null value clears it without recomputing.
            set
            {
                station = value;
                risPropertyChanged("Station");
                if (ToPoint == null || FromPoint == null || value == null)
                {
                    return;
                }

                SetCorrection();
            }
        }

        /// <summary>
        /// 起始点
        /// </summary>
        public virtual StudyPoint FromPoint
        {
            get { return fromPoint; }
            // Like Station, this triggers SetCorrection only when all three points are non-null.
            set
            {
                fromPoint = value;
                risPropertyChanged("FromPoint");
                if (value == null || ToPoint == null || Station == null)
                {
                    return;
                }

                SetCorrection();
            }
        }

        /// <summary>
        /// 目标点
        /// </summary>
        public virtual StudyPoint ToPoint
        {
            get { return toPoint; }
            set
            {
                toPoint = value;
                risPropertyChanged("ToPoint");
                if (value == null || FromPoint == null || Station == null)
                {
                    return;
                }

                SetCorrection();
            }
        }

        /// <summary>
        /// 边长改正值mm
        /// </summary>
        private double hdAppend;

        /// <summary>
        /// 边长改正值mm
        /// </summary>
        public double HdAppend
        {
            get => hdAppend;
            set
            {
                hdAppend = value;
                risPropertyChanged("HdAppend");
            }
        }

        /// <summary>
        /// 高差改正值mm
        /// </summary>
        private double vDAppend;

        /// <summary>
        /// 高差改正值mm
        /// </summary>
        public double VDAppend
        {
            get => vDAppend;
            set
            {
                vDAppend = value;
                risPropertyChanged("VDAppend");
            }
        }

        /// <summary>
        /// 方位角改正值角秒
        /// </summary>
        private double harAppend { get; set; }

        /// <summary>
        /// 方位角改正值角秒
        /// </summary>
        public double HarAppend
        {
            get => harAppend;
            set
            {
                harAppend = value;
                risPropertyChanged("HarAppend");
            }
        }

        /// <summary>
        /// 使用当前站点的方位角来计算
        /// 仅用于从点到标点的两项赋值
        /// </summary>
        public bool UseStudyPoint { get; set; }

        /// <summary>
        /// 当前最大周期
        /// </summary>
        private int maxCyc;

        /// <summary>
        /// 当前最大周期
        /// </summary>
        public int MaxCyc
        {
            get => maxCyc;
            set
            {
                maxCyc = value;
                risPropertyChanged("MaxCyc");
            }
        }

        /// <summary>
        /// 横向改正值
        /// </summary>
        private bool isHorCorrect = true;

        /// <summary>
        /// 横向改正值
        /// </summary>
        public bool IsHorCorrect
        {
            get => isHorCorrect;
            set
            {
                isHorCorrect = value;
                risPropertyChanged("IsHorCorrect");
            }
        }

        /// <summary>
        /// 竖向改正值
        /// </summary>
        private bool isVerCorrect = true;

        /// <summary>
        /// 竖向改正值
        /// </summary>
        public bool IsVerCorrect
        {
            get => isVerCorrect;
            set
            {
                isVerCorrect = value;
                risPropertyChanged("IsVerCorrect");
            }
        }

        /// <summary>
        /// 当前选中的归心改正值
        /// </summary>
        private T selectCenteringCorr;

        /// <summary>
        /// 当前选中的归心改正值
        /// </summary>
        public T SelectCenteringCorr
        {
            get => selectCenteringCorr;
            // Assigning the three points can trigger SetCorrection. The stored offsets are
            // assigned afterwards so they replace those computed values, and the edit fields show
            // the saved record.
            set
            {
                selectCenteringCorr = value;
                risPropertyChanged("SelectCenteringCorr");
                if (value == null)
                {
                    return;
                }

                Station = StudyPoints.Find(t => t.POINT_NAME == value.StationName);
                FromPoint = StudyPoints.Find(t => t.POINT_NAME == value.POINT_NAME);
                ToPoint = StudyPoints.Find(t => t.POINT_NAME == value.ToTarget);
                IsHorCorrect = value.IsHorCorr;
                IsVerCorrect = value.IsVerCorr;
                HdAppend = value.HdAppend;
                HarAppend = value.HarAppend;
                VDAppend = value.VDAppend;
            }
        }

        /// <summary>
        /// 是否是相同记录
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="toPoint"></param>
        /// <param name="station"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool IsSame(StudyPoint fromPoint, StudyPoint toPoint, StudyPoint station, T model)
        {
            //如果是同一个记录 包含变形 或者外部接入基线
            if (model.POINT_NAME == FromPoint.POINT_NAME && model.ToTarget == toPoint.POINT_NAME &&
                model.StationName == station.POINT_NAME)
            {
                return true;
            }
            //如果反过来了 两个要素也一致，那么也是同一个
            if (model.ToTarget == FromPoint.POINT_NAME && model.POINT_NAME == toPoint.POINT_NAME &&
                model.StationName == station.POINT_NAME)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取改正基础类
        /// </summary>
        protected virtual T getModel()
        {
            T addModel = new T()
            {
                HarAppend = HarAppend,
                HdAppend = HdAppend,
                VDAppend = VDAppend,
                IsHorCorr = IsHorCorrect,
                IsVerCorr = IsVerCorrect,
                POINT_NAME = FromPoint.POINT_NAME,
                StationName = Station.POINT_NAME,
                ToTarget = ToPoint.POINT_NAME,
            };
            return addModel;
        }

        /// <summary>
        /// 起始点
        /// </summary>
        private StudyPoint fromPoint;

        /// <summary>
        /// 目标点
        /// </summary>
        private StudyPoint toPoint;

        /// <summary>
        /// 设置改正值
        /// </summary>
        protected virtual void SetCorrection()
        {
            // Offsets come from coordinates, seen from the station: the direction difference in
            // arc seconds, and the distance and height differences in mm.
            var toAzi = AngCoordCaculater.GetAzimuth(Station, ToPoint, OutPutFormat.Degree);
            var toHD = AngCoordCaculater.GetHD(Station, ToPoint);
            var toZ = ToPoint.Z - Station.Z;

            var fromAzi = AngCoordCaculater.GetAzimuth(Station, FromPoint, OutPutFormat.Degree);
            var fromHD = AngCoordCaculater.GetHD(Station, FromPoint);
            var fromZ = FromPoint.Z - Station.Z;

            // The azimuth difference is wrapped into ±180°, so targets on either side of north
            // give a small angle.
            HarAppend = AngCoordCaculater.GetdAzimuth(toAzi, fromAzi) * 3600;
            // For example, toHD 100.012 m and fromHD 100.000 m give HdAppend = 12 mm.
            HdAppend = (toHD - fromHD) * 1000;
            // Station.Z cancels out, so this is ToPoint.Z minus FromPoint.Z. For example, 10.005
            // and 10.000 give 5 mm.
            VDAppend = (toZ - fromZ) * 1000;
        }

        #region 基础功能

        /// <summary>
        /// 添加归心改正
        /// </summary>
        public void Add()
        {
            if (FromPoint == null || ToPoint == null || Station == null)
            {
                return;
            }
            // A record already present for the same station and pair, in either direction, blocks
            // the add without a message.
            if (CenteringCorrections.FirstOrDefault(t => IsSame(FromPoint, ToPoint, Station, t)) != null)
            {
                return;
            }
            var addModel = getModel();
            if (SaveToDB(addModel))
            {
                CenteringCorrections.Add(addModel);
            }
        }

        /// <summary>
        /// 删除当前选中归心改正
        /// </summary>
        public void Delete()
        {
            if (SelectCenteringCorr == null)
            {
                return;
            }
            if (Delete(SelectCenteringCorr))
            {
                CenteringCorrections.Remove(SelectCenteringCorr);
            }
        }

        /// <summary>
        /// 更新当前选中归心改正
        /// </summary>
        public void Update()
        {
            if (SelectCenteringCorr == null)
            {
                return;
            }
            // The changed values are written onto the selected object itself, which is the same
            // instance held in the list, and are then stored.
            SelectCenteringCorr.IsHorCorr = IsHorCorrect;
            SelectCenteringCorr.IsVerCorr = IsVerCorrect;
            SelectCenteringCorr.HdAppend = hdAppend;
            SelectCenteringCorr.VDAppend = VDAppend;
            SelectCenteringCorr.HarAppend = HarAppend;

            Update(SelectCenteringCorr);
        }

        /// <summary>
        /// 重新计算当前选中归心改正
        /// </summary>
        public void ReCal()
        {
            if (SelectCenteringCorr == null)
            {
                return;
            }
            if (FromPoint == null || ToPoint == null || Station == null)
            {
                return;
            }
            // Only the three offsets are recomputed from the current points and overwritten. The
            // horizontal and vertical flags keep their values.
            SetCorrection();
            SelectCenteringCorr.HarAppend = HarAppend;
            SelectCenteringCorr.HdAppend = HdAppend;
            SelectCenteringCorr.VDAppend = VDAppend;

            Update(SelectCenteringCorr);
        }
        #endregion

        #region 抽象方法

        /// <summary>
        /// 存储归心改正
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        protected abstract bool SaveToDB(T model);

        /// <summary>
        /// 删除归心改正
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        protected abstract bool Delete(T model);

        /// <summary>
        /// 更新归心改正
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        protected abstract bool Update(T model);

        #endregion

        protected BaseCenterCorrectionBLL()
        {

        }
    }
}
