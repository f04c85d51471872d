/*
 * Measures a cross-section around a total-station setup whose coordinates and instrument height
 * are StN, StE, StZ and StH. Target points come from one of two routes: two waistline points
 * measured with MeasureLeft and MeasureRight, from which GetCirclePointsByTwoPoint sweeps vertical
 * angles; or three or more feature points from MeasureSectionFeaturePoint, fitted to a 3D circle
 * by GetCirclePointsByThreePoint and optionally shifted by MovePointAlongVector. Both routes end
 * in startMeasureSectionPoints, which hands the targets to a private MeasureSectionManager and
 * turns each returned slope distance into actual coordinates. Each measuring method overwrites
 * callbacks on the shared TS object, so the most recently configured operation decides what the
 * instrument does next.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.Sensor;

namespace TsControlor.BLL.MeasureSection
{
    /// <summary>
    /// 测量断面基类
    /// </summary>
    public abstract class MeasureSectionBLL<T> : MsgBroadcaster where T : ICoordinate, new()
    {
       
        double stN = 0;
        double stE = 0;
        double stZ = 0;
        double stH = 0;

        public double StN { get => stN; set { stN = value; risPropertyChanged(nameof(StN)); } }
        public double StE { get => stE; set { stE = value; risPropertyChanged(nameof(StE)); } }
        public double StZ { get => stZ; set { stZ = value; risPropertyChanged(nameof(StZ)); } }
        public double StH { get => stH; set { stH = value; risPropertyChanged(nameof(StH)); } }
        public TSComunicationManager TS { get; set; } = null;
        #region 测量腰做点

        public event Action OnMessureLeftPointSuccess;
        public event Action OnMessureRightPointSuccess;

        /// <summary>
        /// 断面名称
        /// </summary>
        public string SectionName { get; set; }
        /// <summary>
        /// 左边的点
        /// </summary>
        public T LeftPoint { get; set; } = default(T);
        /// <summary>
        ///右边的点
        /// </summary>
        public T RightPoint { get; set; } = default(T);

        /// <summary>
        /// appendText is added to each abnormal-state message; every callback here only broadcasts
        /// text and does not stop the measurement chain.
        /// </summary>
        private void setCssAbNormalCallBack(TSComunicationManager CSS, string appendText = "")
        {
            CSS.DoAfterGetSDAbnormal = (css, er) => risMsgBroadCast("测角异常 " + appendText);
            CSS.DoAfterDip_Angle_Gauge = (css, er) => risMsgBroadCast("倾角超限" + appendText);
            CSS.DoAfterGetAngleAbnormal = (css, er) => risMsgBroadCast("测角异常：" + er.ToFullExplainString() + " " + appendText);
            CSS.DoAfterGetSDTimeOut = (css) => risMsgBroadCast("测距超时 " + appendText);
            CSS.DoAfterTurningTimeOut = (css) => risMsgBroadCast("旋转超时 " + appendText);
            CSS.DoAfterTurnPositionAbnormal = (css, er) => risMsgBroadCast("旋转错误：" + er.ToFullExplainString() + " " + appendText);
        }
        /// <summary>
        /// Sets up the chain that SetRefletorless starts: once reflectorless mode is set the face
        /// is read; on face 2 the instrument changes face, otherwise the distance is taken at once,
        /// and after any turn finishes DoAfterFinishTurning takes the distance.
        /// </summary>
        private void SetGetLRPointTSCallBack(TSComunicationManager CSS)
        {
            setCssAbNormalCallBack(CSS);
            //旋转，开始测距
            CSS.DoAfterFinishTurning = (css) => CSS.GetRichSD(false, true);
            CSS.DoAfterGetFace = (css, face) => { if (face == TMC_FACE.TMC_FACE_2) { css.ChangeFace(true); } else { CSS.GetRichSD(false, true); } };
            CSS.DoAfterSetReflectorSuccess = (css) => { css.GetFace(true); };
        }
        /// <summary>
        /// 沿着测站方向移动断面点
        /// </summary>
        /// <param name="fitCircle"></param>
        /// <param name="sps"></param>
        /// <returns></returns>
        [Description("沿着测站方向移动断面点")]
        public List<PointPositionEx> MovePointAlongVector(Circle3D fitCircle, List<PointPositionEx> sps)
        {
            // A zero shift returns the same list instance unchanged, not a copy.
            if (MovePointAlongStLenght == 0) return sps;
            var nv = fitCircle.SurfaceParmeties.GetNormal();
            var stp = new Coordinate(StN, StE, StZ);
            //向量stp->圆心
            var centerToStation = stp - fitCircle.Center;
            // Dot product of the fitted plane's normal and the centre-to-station vector; a
            // negative value means the normal points away from the station, so it is flipped to
            // face the station.
            var v = nv * centerToStation;
            if (v < 0) nv = -1 * nv;
            // A negative setting flips the direction again, so the points move away from the
            // station instead of toward it.
            if (MovePointAlongStLenght < 0) nv = -1 * nv;

            var list = new List<PointPositionEx>(sps.Count);
            foreach (var item in sps)
            {
                var p = item.Clone();
                // The centimetre setting is divided by 100, so 5 moves each point 0.05 coordinate
                // units; the sign has already been folded into nv, so only the size is passed.
                var movedPoint = VectorTool.MovePointAlongVector(nv, p, Math.Abs(MovePointAlongStLenght / 100));
                p.N = movedPoint.N;
                p.E = movedPoint.E;
                p.Z = movedPoint.Z;
                list.Add(p);
            }
            return list;
        }
        /// <summary>
        /// 使用三点法获得断面点，向测站方向移动距离，单位cm
        /// </summary>
        [Description("使用三点法获得断面点，向测站方向移动距离，单位cm")]
        public double MovePointAlongStLenght { get; set; } = 0;
        /// <summary>
        /// 测量左边腰线上的点
        /// </summary>
        public void MeasureLeft()
        {
            if (TS == null) { risMsgBroadCast("仪器没有连接"); return; }
            // The result handler is assigned before SetRefletorless starts the chain, so the
            // distance that comes back is stored as LeftPoint, computed from the station
            // coordinates and height.
            TS.DoAfterGetSD = (css, sd) =>
            {
                var sp = new BaseStData()
                {
                    E = StE,
                    N = StN,
                    Z = StZ,
                    STATION_HIGHT = StH
                };
                var p = new T();
                AngCoordCaculater.CulCoordinate(p, 0, sd.SD, sd.Har, sd.Var, sp);
                LeftPoint = p;
                risPropertyChanged(nameof(LeftPoint));
                OnMessureLeftPointSuccess?.Invoke();
            };
            SetGetLRPointTSCallBack(TS);
            TS.SetRefletorless(true);
        }
        /// <summary>
        /// 测量右边腰线上的点
        /// </summary>
        public void MeasureRight()
        {
            if (TS == null) { risMsgBroadCast("仪器没有连接"); return; }
            TS.DoAfterGetSD = (css, sd) =>
            {
                var sp = new BaseStData()
                {
                    E = StE,
                    N = StN,
                    Z = StZ,
                    STATION_HIGHT = StH
                };
                var p = new T();
                AngCoordCaculater.CulCoordinate(p, 0, sd.SD, sd.Har, sd.Var, sp);
                RightPoint = p;
                risPropertyChanged(nameof(RightPoint));
                OnMessureRightPointSuccess?.Invoke();
            };
            SetGetLRPointTSCallBack(TS);
            TS.SetRefletorless(true);
        }
        /// <summary>
        /// 根据左右两点
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult StartByWaistline()
        {
            // Requires both waistline points; a failure from the point generation is returned as
            // is, without starting a measurement.
            var res = GetCirclePointsByTwoPoint();
            if (!res.IsSuccess) return res;
            return startMeasureSectionPoints(res.Content);
        }
        #endregion
        #region 测量盲区
        /// <summary>
        /// 腰线遮挡恶范围,单位°
        /// </summary>
        double blindAreaAngle = 80;
        /// <summary>
        /// 腰线遮挡范围,单位°
        /// </summary>
        public double BlindAreaAngle
        {
            get
            {
                return blindAreaAngle;
            }
            set
            {
                blindAreaAngle = value;
                risPropertyChanged(nameof(BlindAreaAngle));
            }
        }
        /// <summary>
        /// 断面点角度
        /// </summary>
        double sectionPointVardAngle = 5;
        /// <summary>
        /// 断面点角度
        /// </summary>
        public double SectionPointVardAngle
        {
            get
            {
                return sectionPointVardAngle;
            }
            set
            {
                sectionPointVardAngle = value;
                risPropertyChanged(nameof(SectionPointVardAngle));
            }
        }
        /// <summary>
        /// 通过腰线两点，顶部1点，得到圆的坐标
        /// </summary>
        /// <returns></returns>
        [Description("通过腰线两点，顶部1点，得到圆的坐标")]
        public CommonExecuteResult<Circle3D, List<PointPositionEx>> GetCirclePointsByThreePoint()
        {
            if (SectionFeaturePoints.Count < 3)
            {
                return new CommonExecuteResult<Circle3D, List<PointPositionEx>>()
                    .SetInnerExecption("拟合点不能少于3个");
            }
            // SectionPointVardAngle is passed as the step used to spread points around the fitted
            // circle; the circle comes back in Content and the points in Content2.
            var res = EllipseTool.GetCircle3D(SectionFeaturePoints.ToArray(), SectionPointVardAngle);
            if (!res.IsSuccess)
                return new CommonExecuteResult<Circle3D, List<PointPositionEx>>
                {
                    InnerException = res.InnerException
                };


            //代入断面站方位角
            var sp = new BaseStData()
            {
                N = StN,E = StE,Z = StZ,STATION_HIGHT = StH
            };
            // With BlindAreaAngle 80 these limits are 140 and 220, so points with expected
            // vertical angles strictly between 140 and 180 or between 180 and 220 are dropped;
            // 140, 180 and 220 themselves are kept.
            var blindAreaAngle = 180 - BlindAreaAngle / 2;
            var blindAreaAngle2= 180 + BlindAreaAngle / 2;
            var points = new List<PointPositionEx>(res.Content2.Count);
            foreach (var item in res.Content2)
            {
                var p = new PointPositionEx
                {
                    N = item.N,
                    E = item.E,
                    Z = item.Z
                };

                //求衡量
                AngCoordCaculater.SetPointsAngleSD(p, sp);
                if ((p.ExpectedLVar < 180 && p.ExpectedLVar > blindAreaAngle) ||
                    (p.ExpectedLVar > 180 && p.ExpectedLVar < blindAreaAngle2)
                   )
                {
                    continue;
                }


                points.Add(p);
            }
            return new CommonExecuteResult<Circle3D, List<PointPositionEx>>(res.Content, points);
        }
        /// <summary>
        /// 返回360度坐标，包含被遮挡的点
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult<List<PointPositionEx>> GetCirclePointsByTwoPoint()
        {
            // Fails unless both waistline points have been measured.
            if (LeftPoint == null || RightPoint == null) return new CommonExecuteResult<List<PointPositionEx>>(new Exception("必须测量完两个腰线点"));
            var points = new List<PointPositionEx>(360);
            //左右两点高度一致时,腰线点所在的平面是平行于N-E的平面法向量为（0,0,1）
            //左右腰线点
            double height = (LeftPoint.Z + RightPoint.Z) / 2;
            var left = new Coordinate(LeftPoint.N, LeftPoint.E, height);
            var right = new Coordinate(RightPoint.N, RightPoint.E, height);
            var stp = new Coordinate(StN, StE, StZ);
            var sp = new BaseStData(stp);

            //求断面站到腰线的垂足
            var spp = VectorTool.GetCoordPerpendToVector(stp, left, right);
            if (double.IsNaN(spp.N) || double.IsNaN(spp.E) || double.IsNaN(spp.Z))
            {
                risMsgBroadCast("请重新测量左右点");
                return new CommonExecuteResult<List<PointPositionEx>>().SetInnerExecption("请重新测量左右点");
            }
            //求垂足的方位角
            var azimuth = AngCoordCaculater.GetAzimuth(StN, StE, spp.N, spp.E);

            //求垂足到测站的距离
            var sd = MathTool.GetDistanceBetweenTwoPoint(spp, stp);
            //半阴空区域的角度
            var blindAreaAngle = BlindAreaAngle / 2;
            // Every point shares the foot's azimuth and the station-to-foot distance, and only the
            // vertical angle changes. SectionPointVardAngle must be positive or neither loop ends.
            // With the defaults 80 and 5, this loop yields 0, 5, ..., 140 (29 points) and the next
            // yields 220, 225, ..., 355 (28 points), 57 in all, with the span around 180 left out.
            for (double i = 0; i <= 180 - blindAreaAngle; i += SectionPointVardAngle)
            {
                var p = new PointPositionEx
                {
                    ExpectedLHar = azimuth,
                    ExpectedLVar = i,
                    ReflectorDefine = ReflectorDefine.REFLECTOR_LESS
                };
                AngCoordCaculater.CulCoordinate(p, 0, sd, p.ExpectedLHar, p.ExpectedLVar, sp);
                points.Add(p);
            }
            for (double i = 180 + blindAreaAngle; i < 360; i += SectionPointVardAngle)
            {
                var p = new PointPositionEx
                {
                    ExpectedLHar = azimuth,
                    ExpectedLVar = i,
                    ReflectorDefine = ReflectorDefine.REFLECTOR_LESS
                };
                AngCoordCaculater.CulCoordinate(p, 0, sd, p.ExpectedLHar, p.ExpectedLVar, sp);
                points.Add(p);
            }

            return new CommonExecuteResult<List<PointPositionEx>>(points);
        }

        /// <summary>
        /// 断面特征点
        /// </summary>
        public ObservableCollection<ICoordinate> SectionFeaturePoints { get; } = new ObservableCollection<ICoordinate>();


        ICoordinate selectSectionFeaturePoint;
        public ICoordinate SelectSectionFeaturePoint
        {
            get => selectSectionFeaturePoint; set
            {
                selectSectionFeaturePoint = value; risPropertyChanged(nameof(SelectSectionFeaturePoint));
            }
        }

        public void DeleteSectionFeaturePoint()
        {
            if (SelectSectionFeaturePoint == null) return;
            SectionFeaturePoints.Remove(SelectSectionFeaturePoint);
            SelectSectionFeaturePoint = null;
        }


        public Action<ICoordinate> OnMeasureSectionFeaturePoint { get; set; }
        /// <summary>
        /// 只做了距离测量
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult MeasureSectionFeaturePoint()
        {
            // Returns an error without touching callbacks if no instrument is set; otherwise the
            // returned result is that of SetRefletorless, which starts the measurement.
            if (TS == null) { return new CommonExecuteResult(new Exception("仪器未连接")); }
            var CSS = TS;
            setCssAbNormalCallBack(CSS);
            CSS.DoAfterFinishTurning = (css) => CSS.GetRichSD(false, true);
            // Unlike the waistline chain there is no face check: the distance is taken as soon as
            // reflectorless mode is set.
            CSS.DoAfterSetReflectorSuccess = (css) => css.GetRichSD(false, true);
            CSS.DoAfterGetSD = (css, sd) =>
            {
                //收集断面点信息
                //记录断面点信息
                var sectionSpBasePoint = new BaseStData()
                {
                    E = StE,
                    N = StN,
                    Z = StZ,
                    STATION_HIGHT = StH
                };
                var leftSp = new PointPositionEx()
                {
                    TargetName = $"断面特征点{SectionFeaturePoints.Count + 1}",
                    ReflectorDefine = ReflectorDefine.REFLECTOR_LESS
                };
                AngCoordCaculater.CulCoordinate(leftSp, 0, sd.SD, sd.Har, sd.Var, sectionSpBasePoint);

                // The collection is changed through AppDispatcher rather than directly on the
                // instrument callback's thread.
                AppDispatcher(() =>
                {
                    SectionFeaturePoints.Add(leftSp);
                });
                OnMeasureSectionFeaturePoint?.Invoke(leftSp);
                risMsgBroadCast("测量成功");

            };
            return CSS.SetRefletorless(true);
        }
        /// <summary>
        /// 通过特征点求点
        /// </summary>
        /// <returns></returns>
        [Description("通过测量特征点，拟合断面点")]
        public CommonExecuteResult StartByFeaturePoint()
        {
            var res = GetCirclePointsByThreePoint();
            if (!res.IsSuccess) return res;
            // The fitted points are shifted by MovePointAlongStLenght before measuring; the
            // waistline route applies no shift.
            return startMeasureSectionPoints(MovePointAlongVector(res.Content, res.Content2));
        }
        #endregion
        bool isCanContinue = false;

        public bool IsCanContinue { get => isCanContinue; set { isCanContinue = value; risPropertyChanged(nameof(IsCanContinue)); } }
        MeasureSectionManager manager = null;
        /// <summary>
        /// Drops the manager after stopping it, so Pause and Goon do nothing until a new
        /// measurement starts.
        /// </summary>
        public void Stop()
        {
            if (manager != null)
            {
                manager.Stop();
                manager = null;
                IsCanContinue = false;

            }
        }
        public void Pause()
        {
            if (manager != null)
            {
                manager.Pause();
                IsCanContinue = true;
            }
        }
        /// <summary>
        /// IsCanContinue follows the manager's result, so it stays true only if resuming succeeded;
        /// with no manager an error is returned.
        /// </summary>
        public CommonExecuteResult Goon()
        {
            if (manager != null)
            {
                var res = manager.Goon();
                IsCanContinue = res.IsSuccess;
                return res;
            }
            return new CommonExecuteResult(new Exception("测量已结束"));
        }
        public Action<PointPositionEx> OnGetSdData { get; set; }
        public Action OnFinishMeasure { get; set; }
        private BaseStData st = null;
        /// <summary>
        /// 测量断面点
        /// </summary>
        /// <param name="sectionPoints"></param>
        /// <returns></returns>
        private CommonExecuteResult startMeasureSectionPoints(IEnumerable<PointPositionEx> sectionPoints)
        {
            // A running measurement is stopped before a new one replaces it, so only one manager
            // drives TS at a time.
            if (manager != null)
            {
                manager.Stop();
            }

            // Takes a copy of the station values so that editing StN, StE, StZ or StH during the
            // run does not change the coordinates computed for its points.
            st = new BaseStData()
            {
                N = StN,
                E = StE,
                Z = StZ,
                STATION_HIGHT = StH
            };

            IsCanContinue = false;
            manager = new MeasureSectionManager();
            manager.Ts = TS;
            manager.ReflectorDefine = ReflectorDefine.REFLECTOR_LESS; 
            manager.TargetPositions.AddRange(sectionPoints);
            manager.OnErrorMsgBroadCast = risMsgBroadCast;
            manager.OnMsgBroadCast = risMsgBroadCast;
            // An abnormal target does not stop the run: the manager is told to continue and move
            // on to the next point.
            manager.OnTargetMsAbormal = (args) =>
            {
                args.IsContinueMs = true;
                args.IsMeasureNext = true;
            };
            manager.OnWarningMsgBroadCast = risMsgBroadCast;
            manager.OnFinishTotalMeasure = () =>
            {
                risDisProcess(1, 1, "测量完成");
                IsCanContinue = false;
                OnFinishMeasure?.Invoke();
            };
            // Copied once at start; later changes to MaxHdAllowDifference reach only the next run.
            manager.MaxHdAllowDifference = MaxHdAllowDifference;
            manager.OnGetSdData = position =>
            {
                var sd = position.LSDdata;
                var p = new Coordinate();
                AngCoordCaculater.CulCoordinate(p, 0, sd.SD, sd.Har, sd.Var, st);
                position.ActualN = p.N;
                position.ActualE = p.E;
                position.ActualZ = p.Z;
                OnGetSdData?.Invoke(position);
                // Progress uses the point's zero-based Index plus one over the total count, so the
                // third of 57 points reports 3 of 57.
                risDisProcess(manager.TargetPositions.Count, position.Index + 1, "正在测量断面...");
            };
            return manager.Start();
        }
        public double MaxHdAllowDifference { get; set; } = 0.5;


        #region 内置类
        /// <summary>
        /// 断面测量管理器
        /// </summary>
        private class MeasureSectionManager : BaseMeasureTargetsManager<PointPositionEx>
        {
            //不控制重复性
            protected override bool IsSDRepeat(SDdata sd)
            {
                // Always reports no repeat, so the base manager's repeat check on distances never
                // triggers for section points.
                return false;
            }
        }
        #endregion
    }
}
