/*
 * Runs a total-station resection workflow: targets are gathered into SearchDates, observed one by
 * one, and finally used to compute the instrument station by least-squares adjustment.
 * MeasureResectionTarget measures the selected target and hands the averaged reading to
 * SetMeasurePointValueAndCulNextTargetPosition. That method stores the reading and then calls
 * GetNextTargetIfCulAppStSuccess to predict where the next unmeasured target lies. Prediction uses
 * each target's history data until two targets are measured; from then on it uses an approximate
 * station from CulStation. AdjustCulStation runs HouJiao over the chosen, measured targets, writes
 * the result into ResultStation and builds a text report. The final region turns the telescope
 * toward a target, matched either by a fresh distance or by the smallest adjustment residual.
 */
using static QuariLor.FormatHelper;
using System.Collections.ObjectModel;
using TsControlor.BLL.Resection;
using TMOS_TsControl.BLL.Resection;
using System.Collections.Generic;
using TsControlor.Model;
using TsControlor.Manager;
using QuataLor.Async;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet;
using QuataLor;
using TsControl.Model;
using System.ComponentModel;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Text;
namespace TsControlor.BLL
{
    /// <summary>
    /// 后交公共业务逻辑
    /// </summary>
    /// <remarks>
    /// 使用流程：
    ///     1.1 提供目标列表，调用AddResectionTarget 从列表添加目标
    ///         (1.1)目标可以是已知点，比如控制点，可以通过测站等级判断目标是否是控制点
    ///         (1.2)也可以根据任务判断是控制点 或者 水准控制点 比如：后交选取的点就是控制点
    ///     1.2 提供观测功能，循环调用MeasureResectionTarget.
    ///     
    /// 业务流程：
    ///     处理1.0 
    ///         设置人工后交
    ///     处理1.1 
    ///         后交的时候，必须要先选择控制的目标，    
    ///         1.1.1 否则通过任务设置筛选好合适的目标控制点
    ///         1.1.2 获取控制点历史记录
    ///     处理1.2 
    ///         指向指定的后交控制目标
    ///         [要求:目标都应该没有测量过，除第一个目标，所以目标航向散布空间应该不同，雪崩瞄准）]
    ///     处理1.3 
    ///         精确测量当前所选控制点
    ///     处理1.4 
    ///         判断转到下一个点
    ///     处理1.5 
    ///         计算测站
    ///         （1.5.1 实时计算）
    ///         （1.5.2 平差）
    ///         （1.5.2.1 缺陷，因为30秒 控制点SD1000.153，SD1000.153.SIM,SD1000.153.CON,SD1000.153.SIM.CON）
    ///             这个点会被统计2遍，现在去掉同名的SIM.CON这类目标，为了计算测站使用
    ///     处理1.6问题
    ///         无法识别瞄到的是SIM.CON
    /// </remarks>
    public abstract class BaseResectionBLL<T> : BaseMeasureOnePointBLL<T>
        where T : BaseCsPoint
    {
        /// <summary>
        /// Links EnableOpera and the measure-button state to the base class's IsMeasuring flag, so
        /// the view follows the instrument state without extra calls.
        /// </summary>
        public BaseResectionBLL()
        {
            base.PropertyChanged += BaseResectionBLL_PropertyChanged;
        }
        private void BaseResectionBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMeasuring")
            {
                // Editing is blocked while a measurement runs. IsEnableMeasureResectionTarget is
                // recomputed from IsMeasuring, so its change has to be announced here as well.
                EnableOpera = !IsMeasuring;
                risPropertyChanged("IsEnableMeasureResectionTarget");
            }
        }
        protected SetAzimuthSummy resectionSetAzimuthSummy { get; set; }
        #region 搜索列表加载与目标管理--默认控制点（1.0设置测量定向）
        /// <summary>
        /// 数据，用于表单
        /// </summary>
        public ObservableCollection<ResectionTarget> SearchDates { get; } = new ObservableCollection<ResectionTarget>();
        /// <summary>
        /// 后交用来匹配的目标列表
        /// </summary>
        /// <remarks>
        ///     这个列表不一定从接口调用，也可以人工添加
        /// </remarks>
        protected List<ResectionTarget> MeasurePoints { get; } = new List<ResectionTarget>();
        /// <summary>
        /// Backing field for the user's current selection. The setter also raises
        /// IsEnableMeasureResectionTarget, because that flag depends on whether a selection exists.
        /// </summary>
        ResectionTarget selectHjTargetPoint;
        /// <summary>
        /// 选择当前测量到的目标
        /// </summary>
        public ResectionTarget SelectHjTargetPoint 
        {
            set
            {
                selectHjTargetPoint = value;
                risPropertyChanged("SelectHjTargetPoint");
                risPropertyChanged("IsEnableMeasureResectionTarget");
            }
            get
            {
                return selectHjTargetPoint;
            }
        }
        public bool IsEnableMeasureResectionTarget
        {
            get
            {
                // True only when a target is selected and no measurement is running.
                return SelectHjTargetPoint != null && IsMeasuring == false;
            }
        }
        
        /// <summary>
        /// 添加目标（默认控制点） 1.1【设置目标】
        /// </summary>
        /// <remarks>
        /// （1.1）在目标搜索列表中添加一个新的后交目标
        /// （1.2）提供已知点做后交
        /// （1.3）默认：所选已知点为控制点
        /// </remarks>
        public CommonExecuteResult<ResectionTarget> AddResectionTarget(BaseCsPoint selectedTarget, ReflectorDefine reflector)
        {
            // A null target returns a failed result rather than throwing.
            if (selectedTarget == null)
                return new CommonExecuteResult<ResectionTarget>(new Exception("必须选择一个后视目标"));

            // Targets are unique by POINT_NAME, so adding the same point twice fails and leaves
            // the list unchanged.
            if (SearchDates.FirstOrDefault(p => p.POINT_NAME == selectedTarget.POINT_NAME) != null)
                return new CommonExecuteResult<ResectionTarget>(new Exception("目标已添加"));
            var add = new ResectionTarget(selectedTarget, reflector);
            SearchDates.Add(add); 
            return new CommonExecuteResult<ResectionTarget>(add);
        }
        /// <summary>
        /// 移除选择的后视目标
        /// </summary>
        public void RemoveSearchData()
        {
            // Clearing the selection after removal stops IsEnableMeasureResectionTarget from
            // pointing at a target that has left the list.
            if (SelectHjTargetPoint != null)
            {
                SearchDates.Remove(SelectHjTargetPoint);
                SelectHjTargetPoint = null;
            }
        }
        /// <summary>
        /// 移除指定后视目标
        /// </summary>
        public void RemoveSearchData(ResectionTarget target)
        {
            // Does nothing to the selection, so a caller who removes the selected target this way
            // must clear SelectHjTargetPoint itself.
            SearchDates.Remove(target);
        }
        /// <summary>
        /// Tolerance in centimetres between a target's historical slope distance and the one just
        /// measured. GetNextTargetIfCulAppStSuccess uses it when only one target has been measured.
        /// With the default of 10, a 0.05 m difference (5 cm) passes and a 0.12 m difference (12
        /// cm) does not.
        /// </summary>
        [Description("是否自动旋转到下一个目标，当仅仅测量到一个目标的时候，当斜距在匹配范围内旋转到指定的点，单位cm")]
        public double SdMatchRange { set; get; } = 10;
        bool enableOpera = true;
        /// <summary>
        /// Raises change notification through Set. It is cleared during MeasureResectionTarget and
        /// restored on each of that method's return paths after measuring starts.
        /// </summary>
        public bool EnableOpera
        {
            set
            {
                Set(ref enableOpera, value);
            }
            get
            {
                
                return enableOpera;
            
            }
        }

        /// <summary>
        /// 测量后交目标的结果摘要
        /// </summary>
        protected ResectionTarget MeasuringPoint { get; set; }
        #region 已弃用的属性
        [Obsolete()]
        public Action<ResectionTarget> OnMeasurePointSuccess { get; set; }
        #endregion

        /// <summary>
        /// 观测所选的后交点
        /// </summary>
        [Description("观测所选的后交点")]
        public virtual async Task<CommonExecuteResult<ResectionTarget>> MeasureResectionTarget(TSComunicationManager ts,ResectionTarget resectionTarget, ReflectorDefine reflector = null)
        {
            // The first two checks return a failed result before any state changes, so
            // MeasuringPoint and EnableOpera stay untouched on bad input.
            var res = new CommonExecuteResult<ResectionTarget>();
            if (resectionTarget == null)
            {
                res.InnerException = new Exception("必须从列表中选择一个后视目标");
                return res;
            }
            if (SelectCss == null)
            {
                res.InnerException = new Exception("没有选择已连接的仪器");
                return res;
            }
            // MeasuringPoint is recorded before measuring. GetNextTargetIfCulAppStSuccess may
            // later replace it with the next target to observe.
            MeasuringPoint = resectionTarget; //添加观察测量点
            SelectCss.MaskSignal();
            EnableOpera = false;
            // An explicit reflector argument wins; otherwise the reflector stored with the target
            // when it was added is used.
            reflector = reflector == null ? resectionTarget.Reflector : reflector;


            // Known control points, vertical control points and two-face mode take this branch.
            // Here the readings returned by MeasureAsync with an extra argument of 1 are averaged
            // by SdResultTool.GetAvg. The other branch uses the averaged data that MeasureAsync
            // returns directly.
            if (resectionTarget.Target.IsControlPoint || resectionTarget.Target.IsVerControlPoint || this.IsMeasureTwoFace)
            {
                //历史控制点
                var measureRes = await this.MeasureAsync(reflector,1);
                // A failed measurement re-enables editing before returning, so the form is not
                // left locked.
                if (!measureRes.IsSuccess)
                {
                    this.EnableOpera = true;
                    return new CommonExecuteResult<ResectionTarget>(measureRes);
                }

                var chs = measureRes.Content;
                //2.2更新展示数据列表和图像、根据测量结果重新设置下一步目标（读数测量的是单测回的结果，后面的精密测量看else里面）
                var buildRes = SetMeasurePointValueAndCulNextTargetPosition(resectionTarget, ts, SdResultTool.GetAvg(chs));
                this.EnableOpera = true;
                return buildRes;
            }
            else
            {
                var measureRes = await this.MeasureAsync(reflector);
                if (!measureRes.IsSuccess)
                {
                    this.EnableOpera = true;
                    return new CommonExecuteResult<ResectionTarget>(measureRes);
                }
                var faceResult = measureRes.Content;
                // Repeat-reading differences mean something only when the target was read more
                // than once, so they are broadcast only in that case.
                if (faceResult.AvgSdData.GetSdTimes > 1 )
                {
                    this.risMsgBroadCast(string.Join(" ",
                 FormatHelper.GetFormatString("HarRepeatReadingDifferenceFormat", faceResult.AvgSdData.MaxHarDiff),
                 FormatHelper.GetFormatString("VarRepeatReadingDifferenceFormat", faceResult.AvgSdData.MaxVarDiff),
                 FormatHelper.GetFormatString("SdRepeatReadingDifferenceFormat", faceResult.AvgSdData.MaxSdDiff)
                 ));
                }
                //将精密光电测量值，存储到Search对象中，然后自动旋转到下一个控制点上，并且获得初步下一个点坐标数据
                var buildRes = this.SetMeasurePointValueAndCulNextTargetPosition(resectionTarget, ts, faceResult.AvgSdData);
                // EnableOpera is restored whether or not building the next target succeeded; the
                // outcome is passed back in buildRes.
                this.EnableOpera = true;
                return buildRes;
            }

        }
        /// <summary>
        /// 测量的次数
        /// </summary>
        public int GetSdRepeatTime
        {
            // Maps a UI-bound name onto the base class's GetSdTimes. Notification fires only when
            // the value really changes.
            get
            {
                return base.GetSdTimes;
            }
            set
            {
                if (value != base.GetSdTimes)
                {
                    GetSdTimes = value;
                    risPropertyChanged("GetSdRepeatTime");
                }
            }
        }
        /// <summary>
        /// One value drives both the horizontal and the vertical reading tolerance. The getter
        /// reports only the horizontal one, which matches the vertical one as long as both are set
        /// through here.
        /// </summary>
        public int HVarReadingDiff
        {
            get { return this.HarReadingDiff; }
            set
            {
                if (value != this.HarReadingDiff)
                {
                    this.HarReadingDiff = this.VarReadingDiff = value;
                    this.risPropertyChanged(nameof(this.HVarReadingDiff));

                }
            }
        }
        /// <summary>
        /// 存储所选后交点的值，并旋转到下一个没测的点
        /// </summary>
        /// <param name="msp"></param>
        /// <returns></returns>
        [Description("存储所选后交点的值，并旋转到下一个没测的点")]
        public CommonExecuteResult<ResectionTarget> SetMeasurePointValueAndCulNextTargetPosition(ResectionTarget msp, TSComunicationManager css, AvgSdData avgSdData)
        {
            // The repeat-reading differences are broadcast in seconds of arc for Har and Var and
            // in millimetres for Sd.
            base.risMsgBroadCast(String.Format("Har重合读数差:{0:F1}″ Var重合读数差:{1:F1}″ Sd重合读数差:{2:F1}mm", avgSdData.MaxHarDiff, avgSdData.MaxVarDiff, avgSdData.MaxSdDiff));
            // Har and Var are converted to left-face values before storing, so readings taken on
            // either face are comparable.
            var leftHar = AngCoordCaculater.GetLeftHar(avgSdData.Har, avgSdData.Var);
            var leftVar = AngCoordCaculater.GetLeftVar(avgSdData.Var);
            var sd = avgSdData.SD;

            // Angles are stored as formatted strings. SetPointOrglValue and reSetAdjustAngle parse
            // these strings back, so later calculations work from the formatted values.
            SetPointOrglValue(msp, FormatHelper.DegreeAngToStringAng(leftHar, 1, default(AngleStrFormat)), FormatHelper.DegreeAngToStringAng(leftVar, 1, default(AngleStrFormat)), sd);
            this.ShowMeasureMsg(string.Empty);
            // The third argument is true exactly when two targets have a distance, so the
            // approximate station is recalculated only as the second target is completed.
            return GetNextTargetIfCulAppStSuccess(css, msp, this.SearchDates.Count(c => c.dAvgSD > 0) == 2);
        }

        /// <summary>
        /// 当前测量的目标
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="finalTarget"></param>
        /// <returns></returns>
        public CommonExecuteResult<ResectionTarget> GetNextTargetIfCulAppStSuccess(TSComunicationManager ts, ResectionTarget finalTarget)
        {
            // Same rule as the three-argument call: the station approximation is rebuilt only when
            // exactly two targets carry a measured distance.
            return this.GetNextTargetIfCulAppStSuccess(ts, finalTarget, this.SearchDates.Count(c => c.dAvgSD > 0) == 2);
        }
        #region 已弃用的属性和方法
        /// <summary>
        /// 完成所有目标的测量后回调这个事件
        /// </summary>
        [Obsolete]
        public Action OnFinishAutoMeasure { get; set; }

        #endregion


        /// <summary>
        /// 由于第一次量测的时候后视目标应该允许雪崩式搜索，所以第一次的时候，允许通过生成目标近似值 寻找目标， 第二次开始自动转到下一个预估好的点
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="finalTarget"></param>
        /// <param name="calStAppro"></param>
        /// <returns></returns>
        public CommonExecuteResult<ResectionTarget> GetNextTargetIfCulAppStSuccess(TSComunicationManager ts, ResectionTarget finalTarget, bool calStAppro)
        {
            // har and sd come from the reading just stored on finalTarget. x and y receive the
            // predicted horizontal and vertical positions in the two-target branch.
            double x = 0, y = 0;
            var har = finalTarget.dAvgHar;
            var sd = finalTarget.dAvgSD;
            //有2个目标的且测量到2个目标的时候，计算测站，计算其他点近似坐标
            var isFewMeasureTarget = SearchDates.Count(c => c.dAvgSD > 0) < 2;

            if (isFewMeasureTarget)  //说明是只有一个点的时候
            {
                this.IsMeasuring = false;
                // With one measured target there is no station to work from yet. The target's
                // historical reading is used instead, and an SD of zero or less counts as having
                // no history.
                var sd_hist = this.GetTargetHistoryData(finalTarget.Target);
                if (!sd_hist.IsSuccess || sd_hist.Content.SD <= 0)
                {
                    return new CommonExecuteResult<ResectionTarget>(new Exception("没有历史数据做参考，测量点不足2个，不能自动旋转到下一个点"));
                }
                // The residual is computed in metres while SdMatchRange is in centimetres, so a
                // 0.05 m difference becomes 5 before the comparison.
                var sdDiff = Math.Abs(sd_hist.Content.SD - sd) * 100;    //m转换成cm
                // If the new distance strays from the historical one by more than SdMatchRange,
                // the station is assumed to have moved, and history-based prediction stops.
                if (sdDiff > this.SdMatchRange)
                {
                    return new CommonExecuteResult<ResectionTarget>(new Exception("测站位置有变化，且测量点不足2个，不能自动旋转到下一个点"));
                }
                ResectionTarget waitMeasurePoint = null;
                SDdata wp_sd_hist = null;
                // Takes the first other target in SearchDates that has history. Unlike
                // finalTarget, its history SD is not checked for being positive.
                foreach (var wp in SearchDates)
                {
                    var sd_hist_c = this.GetTargetHistoryData(wp.Target);
                    if (sd_hist_c.IsSuccess && wp != finalTarget)
                    {
                        wp_sd_hist = sd_hist_c.Content;
                        waitMeasurePoint = wp;
                        break;
                    }
                }
                if (waitMeasurePoint == null)
                {
                    return new CommonExecuteResult<ResectionTarget>(new Exception("没有历史数据做参考，测量点不足2个，不能自动旋转到下一个点"));
                }
                //先减去历史的角值，再加上当前的角值
                var harDiff = har - sd_hist.Content.Har;
                // Shifts the other target's historical direction by how far the first target's
                // reading has rotated. Example: current har 50°, history har 40°, other target's
                // history har 120°; the difference is 10°, so the prediction is 130°.
                var wpHar = AngCoordCaculater.CastAzimuth(wp_sd_hist.Har + harDiff);
                waitMeasurePoint.ApproHarPosition = wpHar;
                // The vertical angle is taken straight from history, assuming the station height
                // has not changed much.
                waitMeasurePoint.ApproVarPosition = wp_sd_hist.Var;
                return new CommonExecuteResult<ResectionTarget>(waitMeasurePoint);
            }
            #region 计算近似测站的处理


            // Every approximation is reset first. Targets for which CulTargetAnglePosition still
            // produces a zero vertical position then stay out of the next-target search below.
            if (calStAppro)
            {
                SearchDates.ToList().ForEach(v =>
                {
                    v.ApproHarPosition = 0;
                    v.ApproVarPosition = 0;
                });
                // CulStation fails when the measured targets do not fit a station, for example
                // when the wrong point was sighted, so measuring stops and the user is warned.
                if (!this.CulStation())
                {
                    this.IsMeasuring = false;
                    return new CommonExecuteResult<ResectionTarget>(new Exception("计算测站近似坐标失败，需要检查是否瞄错点"));
                }
                // Orientation correction: the measured circle reading of finalTarget minus its
                // grid azimuth from the approximate station. Adding it converts any grid azimuth
                // into an expected circle reading.
                var refHar = har - AngCoordCaculater.GetAzimuth(ResultStation.N, ResultStation.E, finalTarget.N, finalTarget.E);
                foreach (ResectionTarget wp in SearchDates)
                {
                    AngCoordCaculater.CulTargetAnglePosition(ResultStation, wp, out x, out y, refHar, wp.TargetHeight);
                    wp.ApproHarPosition = x;
                    wp.ApproVarPosition = y;

                }
            }

            #endregion

            // The next target is the first one without a measured vertical angle that has a
            // nonzero predicted position. When none is left, every reachable target is done and
            // the user is sent on to the station calculation.
            MeasuringPoint = SearchDates.FirstOrDefault(s => s.dAvgVar <= 0 && s.ApproVarPosition != 0);   //选择map列表中没有赋值角度数据的点

            if (MeasuringPoint == null)
            {
                this.ShowMeasureMsg("点击【下一步】进行测站计算");
                return new CommonExecuteResult<ResectionTarget> (new Exception("点击【下一步】进行测站计算"));
            }

            return new CommonExecuteResult<ResectionTarget>(MeasuringPoint);

        }
        /// <summary>
        /// 读样本
        /// 手动编辑
        /// </summary>
        /// <param name="msp"></param>
        public void SetPointOrglValue(ResectionTarget msp, string har, string var, double sd)
        {
            // Entry point for instrument readings and manual edits. The string values are the
            // source of truth, and reSetAdjustAngle recomputes the numeric fields from them.
            msp.AvgHar = har;
            msp.AvgVar = var;
            msp.dAvgSD = sd;
            // The horizontal distance is derived from slope distance and zenith angle before the
            // numeric angle fields are overwritten.
            var v = FormatHelper.ParseAngleToDegree(var);
            msp.AvgHD = AngCoordCaculater.GetHD(sd, v);
            msp.dAvgHar = FormatHelper.ParseAngleToDegree(har);
            msp.dAvgVar = v;
            reSetAdjustAngle(msp);
        }
        [Description("处理接收的数据")]
        protected void reSetAdjustAngle(ResectionTarget searchData)
        {
            // ReSetOrglValue runs first; the numeric angles, HD and VD are then rebuilt from the
            // stored strings, so calling this method again gives the same result.
            searchData.ReSetOrglValue();
            double har = FormatHelper.ParseAngleToDegree(searchData.AvgHar);
            double var = FormatHelper.ParseAngleToDegree(searchData.AvgVar);
            // Har and Var are converted to the left face again from the raw parsed strings. This
            // keeps dAvgHar consistent even when the strings hold face-two readings entered by
            // hand.
            searchData.dAvgHar = AngCoordCaculater.GetLeftHar(har, var); ;
            searchData.dAvgVar = AngCoordCaculater.GetLeftVar(var);
            searchData.AvgHD = AngCoordCaculater.GetHD(searchData.dAvgSD, searchData.dAvgVar);
            searchData.AvgVD = AngCoordCaculater.GetVD(searchData.dAvgSD, searchData.dAvgVar);
            QuariLor.CommonExecuteResult<SDdata> target = this.GetTargetHistoryData(searchData.Target);
            // dVdToSp is updated only when the target has history with a positive distance;
            // otherwise it keeps its previous value.
            if (searchData.Target != null && target.IsSuccess && target.Content.SD > 0)
            {
                // 如果有历史控制点的数据约束上，则应该按怎样的权进行约束，这里做个记录
                double t_dvd = AngCoordCaculater.GetVD(target.Content.SD, target.Content.Var);
                // Difference between the current and historical height differences, multiplied by
                // 1000; for metre inputs this gives millimetres.
                searchData.dVdToSp = (searchData.AvgVD - t_dvd) * 1000;
            }

            // The false flag is the same one HouJiao passes as true when zero-angle reduction is
            // used; here the plain left-face direction is set.
            searchData.ReSetAdjustAngle(searchData.dAvgHar, false);
            searchData.RisHarVarSdChanged();
        }
        [Description("获取目标历史数据")]
        protected abstract CommonExecuteResult<SDdata> GetTargetHistoryData(BaseCsPoint target);

        #endregion
        #region 测量摘要 报表打印
        /// <summary>
        /// 后交测站
        /// </summary>
        protected TMOS_TsControl.BLL.Resection.ResectionStation resultStation = new ResectionStation { STATION_NAME = "后交测站" };

        /// <summary>
        /// Shared with HouJiao, CulStation and the aiming methods, which all read or write the
        /// station coordinates in place.
        /// </summary>
        public ResectionStation ResultStation
        {
            set
            {
                Set(ref resultStation ,value);
            }
            get { return resultStation;}
        }
        /// <summary>
        /// 测量结果
        /// </summary>
        [Description("用户选择要用于后交，要被观测的点")]
        public List<ResectionTarget> ResultDates { get; } = new List<ResectionTarget>();
        /// <summary>
        /// 添加日志广播事件
        /// </summary>
        public event Action<string, Object> LogMsgBroadCastEvent;
        /// <summary>
        /// The event is always raised with this class as sender; the sender argument is ignored.
        /// </summary>
        protected void risLogMsgBroadCastEvent(string msg, Object sender = null)
        {
            if (LogMsgBroadCastEvent != null)
            {
                LogMsgBroadCastEvent(msg, this);
            }
        }
        #region 正式后交计算
        #region 参考测站
        /// <summary>
        /// 计算测站近似置
        /// </summary>
        protected bool CulStation()
        {
            // Builds a list pairing each measured target's known coordinates, as a full control
            // point, with the target itself as observation data. BaseAdjustor.CountST uses that
            // list to solve an approximate station.
            List<KeyValuePair<BaseApproximateValue, IAdjData>> rl = new List<KeyValuePair<BaseApproximateValue, IAdjData>>();
            foreach (var s in this.SearchDates.Where(s => s.dAvgSD > 0).ToList())
            {
                rl.Add(new KeyValuePair<BaseApproximateValue, IAdjData>(new BaseApproximateValue { N = s.N, E = s.E, Z = s.Z, POINT_NAME = s.POINT_NAME, IsControlPoint = true, IsVerControlPoint = true }, s));
            }
            // The reference station comes from the first target in SearchDates, whether or not it
            // was measured, so SearchDates must hold at least one entry. When no reference is
            // found, null is passed.
            var referStRes = this.GetReferSt(this.SearchDates[0].Target);
            ICoordinate referSt = referStRes.IsSuccess? referStRes.Content : null;
            CommonExecuteResult<Coordinate> r = BaseAdjustor.CountST(rl, referSt);

            // Success writes the coordinates into ResultStation and logs them. Failure clears
            // MeasurePoints and returns false, so the caller stops prediction.
            if (r.IsSuccess)
            {
                this.ResultStation.N = r.Content.N;
                this.ResultStation.E = r.Content.E;
                this.ResultStation.Z = r.Content.Z;
                risLogMsgBroadCastEvent(String.Format("测站近似坐标：N:{0:F4}  E:{1:F4}  Z:{2:F4}{3}", this.ResultStation.N, this.ResultStation.E, this.ResultStation.Z, Environment.NewLine), null);
                return true;
            }
            else
            {
                this.ShowMeasureMsg("近似测站计算错误，检查瞄准的目标和点号是否符合");
                this.MeasurePoints.Clear();
                return false;
            }

        }
        #endregion
        #region 后方交会
        /// <summary>
        /// Full resection: refreshes the angles of every target, optionally reduces directions to
        /// zero, solves an approximate station and runs BaseAdjustor.Resection. Results are copied
        /// into the ResultStation argument and into each target's inverse residuals. Any failure is
        /// returned as-is, with no further fields written.
        /// </summary>
        protected CommonExecuteResult HouJiao(List<ResectionTarget> reverseList, ResectionStation ResultStation, BaseCalParam calParam, Action<string, Object> LogMsgBroadCastEvent)
        {
            // Recomputes left-face angles from the stored strings so the adjustment sees
            // consistent values, even after manual edits.
            foreach (var wp in reverseList)
            {
                this.reSetAdjustAngle(wp);
            }
            if (calParam.UseZeroAngle)
            {
                // Zero-angle reduction subtracts the smallest direction from all of them. Example:
                // directions 30°, 120° and 300° become 0°, 90° and 270°.
                var h = reverseList.OrderBy(s => s.dAvgHar);
                var first = h.First();
                foreach (var wp in h)
                {
                    var sub = wp.dAvgHar - first.dAvgHar;
                    wp.ReSetAdjustAngle(AngCoordCaculater.CastAzimuth(sub), true);
                }
            }
            //测量的点是历史点 也是约束点
            var controlTargets = reverseList.Select(t => t.Target.Clone()).ToList();
            controlTargets.ForEach(c => c.IsControlPoint = true);
            // Each known point is matched back to its target by POINT_NAME. A duplicate name would
            // pair with the first target that has it.
            var approximateValues = GetBaseApproximateValues(reverseList);
            List<KeyValuePair<BaseApproximateValue, IAdjData>> rl = new List<KeyValuePair<BaseApproximateValue, IAdjData>>();
            foreach (var s in approximateValues)
            {
                rl.Add(new KeyValuePair<BaseApproximateValue, IAdjData>(s, reverseList.FirstOrDefault(t => t.POINT_NAME == s.POINT_NAME)));
            }
            // The reference station may be null, which happens when history lookup is switched off
            // or no target qualifies.
            var st = GetReferStCoord(reverseList);
            CommonExecuteResult<Coordinate> r = BaseAdjustor.CountST(rl, st);
            if (!r.IsSuccess)
            {
                return r;
            }

            BaseApproximateValue staV = GetBaseApproximateValues(r.Content);
            // The station is added to the unknowns with an instrument height of zero.
            staV.StationHeight = 0.0;
            approximateValues.Add(staV);
            var ba = new BaseAdjustor(calParam);
            ba.IsLogDetail = true;
            //添加日志响应
            ba.AdjustLogMsgEvent += (string msg, Object sender) => { LogMsgBroadCastEvent(msg, sender); };
            // Instrument precision from the station's InstrumentType weights the observations;
            // AdjustCulStation sets that type from the connected instrument first.
            var jtres = ba.Resection(reverseList.ToList<IAdjData>(), approximateValues, new StInstrPrecision { StationName = ResultStation.STATION_NAME, Precision = ResultStation.InstrumentType.GetInstrumentPrecision() });
            if (!jtres.IsSuccess)
            {
                return jtres;
            }
            reverseList.ForEach(d => d.HarPar = jtres.HarPar);
            ResultStation.HarPar = jtres.HarPar;
            ResultStation.N = jtres.St.N;
            ResultStation.E = jtres.St.E;
            ResultStation.Z = jtres.St.Z;
            ResultStation.AccN = jtres.St.AccX;
            ResultStation.AccE = jtres.St.AccY;
            ResultStation.AccZ = jtres.St.AccZ;
            ResultStation.AccNE = jtres.St.AccXy;
            ResultStation.Dxyz = jtres.Dxyz;
            foreach (var c in reverseList)
            {
                // Every name is found, because approximateValues was built from this same list
                // plus the station, which has its own name.
                BaseApproximateValue approx = approximateValues.Find(p => p.POINT_NAME == c.POINT_NAME);
                c.InversedN = approx.InversedN;
                c.InversedE = approx.InversedE;
                c.InversedZ = approx.InversedZ;
            }
            return jtres;
        }
        #endregion
        #region 从基本测站信息中获取 [自由导线计算]输入信息
        /// <summary>
        ///基本测站信息 近似值数组
        /// </summary>
        /// <param name="targets"></param>
        /// <returns></returns>
        protected List<BaseApproximateValue> GetBaseApproximateValues(IEnumerable<ResectionTarget> targets)
        {
            // Each target becomes a fully fixed control point in both position and height, which
            // is what lets the resection solve only for the station.
            var lv = new List<BaseApproximateValue>();
            foreach (var target in targets)
            {
                lv.Add(new BaseApproximateValue(target.Target) { POINT_NAME = target.POINT_NAME, IsControlPoint = true, IsVerControlPoint = true, IsStation = false });
            }
            return lv;
        }

        /// <summary>
        /// Marks the coordinate as the unknown station, not a control point.
        /// </summary>
        protected BaseApproximateValue GetBaseApproximateValues(ICoordinate station)
        {
            return new BaseApproximateValue(station) { POINT_NAME = "后交测站", IsStation = true, IsControlPoint = false, IsVerControlPoint = false };
        }
        /// <summary>
        /// 获取后交测站参考值
        /// </summary>
        /// <param name="reverseList"></param>
        /// <returns></returns>
        [Description("查找参考测站")]
        protected ICoordinate GetReferStCoord(List<ResectionTarget> reverseList)
        {
            // Returns null when history lookup is off. Otherwise it returns the historical station
            // of the target whose measured distance is closest to its historical one.
            if (!IsReferenceHistoryStation)
            {
                return null;
            }
            //与当前测量的某个斜距，参考的历史
            ICoordinate minSt = null;
            double minSdDiff = double.MaxValue;
            foreach (var c in reverseList)
            {
                if (c.Target == null) //必须要有历史点
                {
                    continue;
                }
                // Targets with no history, or with a history SD of zero or less, are skipped.
                var sd_hist = this.GetTargetHistoryData(c.Target);
                if (!sd_hist.IsSuccess || sd_hist.Content.SD <= 0)
                {
                    continue;
                }
                var sdDiff = Math.Abs(sd_hist.Content.SD - c.dAvgSD);
                // Targets whose distance differs from history by more than 2 (metres, going by the
                // m-to-cm conversion used elsewhere) are treated as proof that the station moved.
                if (sdDiff > 2)
                {
                    continue;
                }
                // A tie is not replaced, so among equal differences the earlier target in the list
                // wins. A target without a reference station is passed over.
                if (sdDiff > minSdDiff)
                {
                    continue;
                }
                var referSt = this.GetReferSt(c.Target);
                if (referSt.IsSuccess)
                {
                    if (sdDiff < minSdDiff)
                    {
                        minSdDiff = sdDiff;
                        minSt = referSt.Content;
                    }
                }
            }
            return minSt;
        }
        [Description("获取目标被哪个测站所观测过")]
        protected abstract CommonExecuteResult<ICoordinate> GetReferSt(BaseCsPoint target);

        /// <summary>
        /// Defaults to true, so the resection is seeded from a historical station whenever one
        /// matches.
        /// </summary>
        public bool IsReferenceHistoryStation { set; get; } = true;
        #endregion
        #region 计算参数设置
        /// <summary>
        /// Holds the adjustment options that the following properties expose to the UI. Of those
        /// wrappers, only SetWeightMethod raises change notification.
        /// </summary>
        BaseCalParam calP = new BaseCalParam { ReCalStudyPoint = false, CalAdjustAcc = true };

        public bool NezCombAdj
        {
            set
            {
                calP.NezCombAdj = value;
            }
            get
            {
                return calP.NezCombAdj;
            }
        }
        public SetWeightMethod SetWeightMethod
        {
            set
            {
                calP.SetWeightMethod = value;
                risPropertyChanged("SetWeightMethod");
            }
            get
            {
                return calP.SetWeightMethod;
            }
        }
        public bool UseIteration
        {
            set
            {
                calP.UseIteration = value;
            }
            get
            {
                return calP.UseIteration;
            }
        }
        public bool UseZeroAngle
        {
            set
            {
                calP.UseZeroAngle = value;
            }
            get
            {
                return calP.UseZeroAngle;
            }
        }
        #endregion 

        #region 停止观测

        /// <summary>
        /// Resets the measuring flags, clears MeasurePoints and, when an instrument is selected,
        /// masks its signal and halts measurement and motors.
        /// </summary>
        public void StopEverything()
        {
            EnableOpera = true;
            IsMeasuring = false;
            this.MeasurePoints.Clear();
            if (this.SelectCss != null)
            {
                SelectCss.MaskSignal();
                SelectCss.StopMeasureAndMotor();
            }
        }
        #endregion
        #endregion
        #endregion
        #region 后交精度评估
        /// <summary>
        /// 观测完成后，点击进行后交计算
        /// </summary>
        /// <returns></returns>
        [Description("观测完成后，点击进行后交计算")]
        public CommonExecuteResult<string> AdjustCulStation()
        {
            // Only chosen targets with a measured distance take part, and at least two are needed.
            CommonExecuteResult<string> r = new CommonExecuteResult<string>();
            List<ResectionTarget> reverseList = this.SearchDates.Where(c=>c.IsChoosed && c.dAvgSD>0).ToList();
            if (reverseList.Count < 2)
            {
                r.InnerException = new Exception("列表中选择且有测量数据的点不能少于2个");
                return r;
            }
            // The instrument type is copied before HouJiao so the adjustment weights match the
            // connected instrument. Without a connection, the previous type is kept.
            if (this.SelectCss != null)
            {
                this.ResultStation.InstrumentType = SelectCss.Instrument.InstrumentType;
            }
            CommonExecuteResult resectionRes = HouJiao(reverseList, ResultStation, calP, this.risLogMsgBroadCastEvent);
            // ResultDates and the notifications are updated before the result is checked, so they
            // reflect this attempt even when it fails.
            this.ResultDates.Clear();
            this.ResultDates.AddRange(reverseList);
            this.ResultStation.RisPropertyChanged();
            if (!resectionRes.IsSuccess)
            {
                return new CommonExecuteResult<string>(new Exception("后方交会失败：" + resectionRes.ErrorMessage));
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(SetString("测站E", 18));
            sb.Append(SetString("测站N", 18));
            sb.Append(SetString("测站Z", 18));
            sb.AppendLine();
            sb.Append(SetString(ResultStation.E.ToString("F4"), 18));
            sb.Append(SetString(ResultStation.N.ToString("F4"), 18));
            sb.Append(SetString(ResultStation.Z.ToString("F4"), 18));
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(SetString("点名", 18));
            sb.Append(SetString("δE", 18));
            sb.Append(SetString("δN", 18));
            sb.Append(SetString("δZ", 18));
            sb.AppendLine();
            // The residual table lists every target in SearchDates, including any that were left
            // out of this adjustment.
            foreach (ResectionTarget p in this.SearchDates)
            {
                sb.Append(SetString(p.POINT_NAME ?? "", 18));

                sb.Append(SetString(String.Format("{0:F2}", p.InversedE), 18));
                sb.Append(SetString(String.Format("{0:F2}", p.InversedN), 18));
                sb.Append(SetString(String.Format("{0:F2}", p.InversedZ), 18));
                sb.AppendLine();
            }
            sb.AppendLine();
            sb.Append(SetString("点1", 18));
            sb.Append(SetString("点2", 18));
            sb.Append(SetString("平距较差", 18));
            sb.AppendLine();
            // Remembers each pair in either order, so every unordered pair is reported once. For
            // A, B and C the rows are A–B, A–C and B–C.
            var keys = new List<KeyValuePair<string, string>>(6);
            foreach (var p1 in this.SearchDates)
            {
                foreach (var p2 in this.SearchDates)
                {
                    if (p1 == p2) continue;
                    bool hasCulted = false;
                    foreach (var k in keys)
                    {
                        if (k.Key == p1.POINT_NAME && k.Value == p2.POINT_NAME)
                        {
                            hasCulted = true;
                            break;
                        }
                        else if (k.Key == p2.POINT_NAME && k.Value == p1.POINT_NAME)
                        {
                            hasCulted = true;
                            break;
                        }
                    }
                    if (hasCulted) continue;
                    keys.Add(new KeyValuePair<string, string>(p1.POINT_NAME, p2.POINT_NAME));
                    //已知点间的平距
                    var msSd = AngCoordCaculater.GetHD(p1.Target, p2.Target);
                    var coordP1 = new Coordinate();
                    AngCoordCaculater.CulCoordinate(coordP1, p1.TargetHeight, p1.dAvgSD, p1.dAvgHar, p1.dAvgVar);
                    var coordP2 = new Coordinate();
                    AngCoordCaculater.CulCoordinate(coordP2, p2.TargetHeight, p2.dAvgSD, p2.dAvgHar, p2.dAvgVar);
                    var culHD = AngCoordCaculater.GetHD(coordP1, coordP2);
                    sb.Append(SetString(p1.POINT_NAME ?? "", 18));
                    sb.Append(SetString(p2.POINT_NAME ?? "", 18));
                    sb.Append(SetString(String.Format("{0:F2}", (culHD - msSd) * 1000), 18));
                    sb.AppendLine();
                }
            }
            return new CommonExecuteResult<string>(sb.ToString());
        }
        #endregion
        #region 后交自动瞄准目标
        #region 已弃用的属性和方法
        [Obsolete]
        public Action<SetAzimuthSummy> OnSetAzimuthSuccess { get; set; }
        [Obsolete]
        public Action<string> OnSetAzimuthFail { get; set; }
        [Obsolete]
        protected Action<TSComunicationManager, ResectionTarget> OnSetAngleSuccess { get; set; }
        #endregion
        /// <summary>
        /// 从当前列表中选择一个到测站距离与本次测量斜距最接近的点，进行瞄准
        /// </summary>
        public async Task<CommonExecuteResult<ResectionTarget>> SetAngleAftetGetSd(TSComunicationManager ts)
        {
            //第一个设置角度前的操作部分
            CommonExecuteResult<SigleFaceSdResult> sdRes = await ts.GetSingleFaceSdDatasAsync(ReflectorDefine.L_MINI_PRISM,
               this.getSdParmeter().Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = 1));
            // Takes one quick single-face distance with the mini prism and picks the target whose
            // distance from ResultStation is closest to it. For example, a reading of 52.3 against
            // targets at 40, 55 and 80 picks 55. The telescope is then turned reflectorless to
            // that target's azimuth, without a prism search. SearchDates must be non-empty, and
            // ResultStation must already hold usable coordinates.
            if (!sdRes.IsSuccess)
            {
                return new CommonExecuteResult<ResectionTarget>(sdRes);
            }
            //此时测站坐标有可能是整改后的坐标
            var sd = sdRes.Content.AvgSdData.SD;

            // First throws when SearchDates is empty.
            var ws = SearchDates.OrderBy(it => Math.Abs(sd - ResultStation.Dis(it))).First();
            var wsa = ResultStation.GetAzimuthTo(ws);
            SetAngleParmeter setAngleParmeter = new SetAngleParmeter
            {
                TargetAzimuth = wsa,
                IsSearchPrismAgain = false,
                IsCheckAngleByMsSd = false,
                Reflector = ReflectorDefine.REFLECTOR_LESS
            };
            CommonExecuteResult<(double x, AvgSdData y)> a = await ts.SetAngleAsync(setAngleParmeter);
            if (!a.IsSuccess)
            {
                return new CommonExecuteResult<ResectionTarget>(a);
            }
            return new CommonExecuteResult<ResectionTarget>(ws);
        }

        /// <summary>
        /// 在测量角度后视角的基础上，来自动瞄准最近的点
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<ResectionTarget>> SetAngleAftetGetAngle(TSComunicationManager ts)
        {
            AngleData msaResult;
            // The angle operation is disposed once the reading is taken, before the telescope is
            // turned.
            using (var opt = ts.GetAngleAsync(10000))
            {
                var res = await opt.Start();
                if (!res.IsSuccess)
                {
                    return new CommonExecuteResult<ResectionTarget>(res);
                }

                msaResult = res.Content;
            }
            return await setAngle(ts, msaResult);
        }
        /// <summary>
        /// Aims at the target with the smallest horizontal inverse residual, meaning the best fit
        /// in the last resection. SearchDates[0] is the starting choice, so the list must not be
        /// empty.
        /// </summary>
        async Task<CommonExecuteResult<ResectionTarget>> setAngle(TSComunicationManager ts, AngleData msaResult)
        {
            var minInv = double.MaxValue;
            var target = SearchDates[0];
            foreach (var t in SearchDates)
            {
                // Only the north and east residuals count; the height residual is ignored when
                // choosing.
                var invNE = Math.Sqrt(t.InversedN * t.InversedN + t.InversedE * t.InversedE);
                if (invNE < minInv)
                {
                    minInv = invNE;
                    target = t;
                }
            }
            //1 计算后交瞄准的总和坐标方位角
            var targetAzi = AngCoordCaculater.GetAzimuth(this.ResultStation.N, this.ResultStation.E, target.N, target.E);
            //(1)和参考方位角比较（方位角有2个点大概计算出来的近似参考的方向值） 哪个最短
            //由于每个测点存储了近似坐标，计算近似坐标所投影的近似方位角 deltaAngel Target[i].ApproAngle
            // 将近似方位角和设计方位角相减后再加近似方位角（即相当于使用设计方位角 减去 原合差方向平均差值 即腾挪好方位角）作为初始值
            // 从得到 tsAzimuth 光电马达初始化搜索的方位角（该方位角读取瞄准头水平度盘读数）
            //（2）所有点坐标计算来的方位角，平均是所有点方位角的平均。合差最短则为某个目标的合差即最短方位角
            var telescopeHar = AngCoordCaculater.GetLeftHar(msaResult.Har, msaResult.Var);  //把仪器转到左角度盘，来求瞄准后任然所存在的差值
            // Combines the target's stored direction, its grid azimuth from the current station
            // and the left-face reading just taken. The result is the circle position to turn to.
            var telescopeAzimuth = AngCoordCaculater.GetTelescopeAzimuth(target.dAvgHar, targetAzi, telescopeHar);
            // A prism search after turning is requested only when the instrument reports itself as
            // automatic.
            var pp = new SetAngleParmeter
            {
                TargetAzimuth = telescopeAzimuth,
                IsSearchPrismAgain = ts.IsAutoTS,
                IsCheckAngleByMsSd = false,
                Reflector = ReflectorDefine.REFLECTOR_LESS
            };
            CommonExecuteResult<(double x, AvgSdData y)> setAngleRes = await ts.SetAngleAsync(pp);
            if (!setAngleRes.IsSuccess)
            {
                return new CommonExecuteResult<ResectionTarget>(setAngleRes);
            }
            return new CommonExecuteResult<ResectionTarget>(target);
        }
        #endregion
    }
}
