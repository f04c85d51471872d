/*
 * Holds the editable calculation settings of one task for a bound view, raising PropertyChanged
 * when most of them are set. The constructor fills the list of calculation methods, stores the
 * project and then assigns Task. The Task setter copies every stored setting into these properties
 * through SetBLL and then queries the largest cycle number for that task. Update copies the
 * properties back onto the task and saves it through TMOSTaskBLL. TMOSProject must be set before
 * Task, because the Task setter opens the project's database by TMOSProject.DBName. The static
 * description dictionary keeps SelectQsPointMode and SelectQsPointModeName in step.
 */
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class BaseTaskCalSetBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        #region 在设计中改变值
        /// <summary>
        /// Static, so every instance shares this one list; it is filled in the static constructor
        /// and exposed through the instance property SelectQsPointModes.
        /// </summary>
        private static List<string> selectQsPointModes = new List<string>();     //下拉框的标识符
        /// <summary>
        /// 下拉框的描述
        /// </summary>
        public static Dictionary<SelectQsPointMode, string> SelectQsPointModeDescriptions { get; } = new Dictionary<SelectQsPointMode, string>();
        /// <summary>
        /// 下拉框的标识符
        /// </summary>
        public List<string> SelectQsPointModes { get { return selectQsPointModes; } }
        /// <summary>
        /// Runs once, before first use of the class. The instance constructor and the
        /// SelectQsPointMode setter index SelectQsPointModeDescriptions by enum value, so they rely
        /// on this call having put an entry for each mode in it.
        /// </summary>
        static BaseTaskCalSetBLL()
        {
            DescriptionHelper.GetDescription<SelectQsPointMode, DescriptionAttribute>(SelectQsPointModeDescriptions, selectQsPointModes);
        }
        private string selectQsPointModeName;
        /// <summary>
        /// The name and enum properties set each other, and the equality checks stop the loop.
        /// Example: setting name D, the description of mode M, stores D, notifies, finds M and sets
        /// SelectQsPointMode to M; that stores M, notifies and sets the name to D again, which
        /// returns at once.
        /// </summary>
        public string SelectQsPointModeName
        {
            get { return selectQsPointModeName; }
            set
            {
                // Equals is called on the incoming value, so assigning null throws a
                // NullReferenceException here.
                if (value.Equals(selectQsPointModeName))
                    return;
                selectQsPointModeName = value;
                risPropertyChanged();
                // When no description equals the value, SelectQsPointMode keeps its previous
                // value.
                foreach (var item in SelectQsPointModeDescriptions)
                {
                    if (item.Value == value)
                    {
                        SelectQsPointMode = item.Key;
                        break;
                    }
                }
            }
        }
        private SelectQsPointMode selectQsPointMode;
        public SelectQsPointMode SelectQsPointMode
        {
            get { return selectQsPointMode; }
            set
            {
                // This guard ends the mutual calls with the name setter; it also means setting the
                // current mode again leaves the name untouched.
                if (value.Equals(selectQsPointMode))
                    return;
                selectQsPointMode = value;
                risPropertyChanged();
                // The dictionary indexer throws KeyNotFoundException if the mode has no
                // description entry.
                SelectQsPointModeName = SelectQsPointModeDescriptions[value];
            }
        }
        #region 其他设置
        /// <summary>
        /// Defaults that stay in force only until SetBLL copies the task's stored values over them.
        /// </summary>
        private bool isOnlyCalEnoughStCyc = true;
        private bool isAutoUpdateSp = false;
        private SetWeightMethod setWeightMethod = SetWeightMethod.Covariance;
        private double qsAdjdNEThreshold = 3;
        private int assessStblePointMethod = 0;
        private int maxIterationTimes = 15;
        private double dVPV = 0.0001;
        private double acceptDisToSp = 1.5;
        #endregion
        #endregion
        /// <summary>
        /// Filled once in the constructor; SetBLL picks SelectedCalMethod from this list by
        /// AdjustorClassName, so it must be filled before Task is assigned.
        /// </summary>
        public ObservableRangeCollection<CalMethodDescriptionAttribute> CalculationMethodDescriptions { get; } = new ObservableRangeCollection<CalMethodDescriptionAttribute>();
        #region 属性
        #region 是否显示方案
        /// <summary>
        /// 是否显示变形观测设置
        /// </summary>
        private bool variationSetSection;
        /// <summary>
        /// 是否显示坐标计算设置
        /// </summary>
        private bool coordinateSetSection;
        #endregion
        #region 平差参数
        /// <summary>
        /// 赋权是否采用net到net的坐标参算
        /// </summary>
        private bool nezCombAdj;
        /// <summary>
        /// 是否使用0方向(过程中不考虑定向角)
        /// </summary>
        private bool useZeroAngle;
        private CalMethodDescriptionAttribute selectedCalMethod;
        /// <summary>
        /// 是否迭代计算
        /// </summary>
        private bool useIteration;
        /// <summary>
        /// 重新计算已知点
        /// </summary>
        private bool reCalStudyPoint;
        private bool isUseCoordinateBase = false;
        private bool calAdjustAcc = false;
        private bool useTaylorSecOrder = false;
        private bool isUseSpareCpWhileCpNoEnough = false;
        private bool isUseAppendConstrain = false;
        private bool isAdjObsdataAppCorrValue = false;
        private bool isUseCentralCorrection = false;
        private bool isUserOrglDReplacement = false;
        private bool isAlwaysUseOrglDReplacement = true;
        #region 其他设置
        /// <summary>
        /// Unlike the field-backed properties, these auto-properties raise no PropertyChanged, so a
        /// bound view is not told when SetBLL changes them.
        /// </summary>
        public bool IsDVdToAvgdVdLimitUseFixValue { get; set; } = false;
        public bool IsAutoUpdateCp { get; set; } = false;
        public bool IsAutoSetBaseCyc { get; set; } = false;
        public bool IsAcceptDisToSpFix { get; set; } = false;
        #endregion
        #endregion
        /// <summary>
        /// 原始Δv计算值的平均值的倍数的限值，当这个偏差过大时，将会采用原始值替代该次迭代的改正数
        /// </summary>
        public double DVdToAvgdVdLimit { get; set; }
        /// <summary>
        /// 当前项目
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject TMOSProject { get; private set; }
        /// <summary>
        /// 当前任务需要计算的最大周期数
        /// </summary>
        private int theMaxCyc = 10000;
        /// <summary>
        /// The order here matters: the method list is needed by SetBLL, and TMOSProject is needed
        /// by the Task setter's database query.
        /// </summary>
        public BaseTaskCalSetBLL(TMOSProject fmosProject, TMOS_DAL.MODEL.TMOSTask task)
        {
            CalculationMethodDescriptions.AddRange(TaskExtend.GetCalDescripitons());

            TMOSProject = fmosProject;
            Task = task;
            // SetBLL has already set SelectQsPointMode, but if the task's mode equals the field's
            // current value the enum setter returns before setting the name. Example: on a new
            // instance with the task's mode equal to the default enum value, the name is still
            // null; this line then sets the name, and the lookup finds the same mode.
            SelectQsPointModeName = SelectQsPointModeDescriptions[Task.SelectQsPointMode];
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills Prop with the calling property's name, so setters call this
        /// without arguments.
        /// </summary>
        private void risPropertyChanged([CallerMemberName] string Prop = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Prop));
        }
        public bool VariationSetSection
        {
            get { return variationSetSection; }
            set
            {
                variationSetSection = value;
                this.risPropertyChanged();
            }
        }
        public bool CoordinateSetSection
        {
            get { return coordinateSetSection; }
            set
            {
                coordinateSetSection = value;
                this.risPropertyChanged();
            }
        }
        public bool IsOnlyCalEnoughStCyc
        {
            get { return isOnlyCalEnoughStCyc; }
            set
            {
                isOnlyCalEnoughStCyc = value;
                this.risPropertyChanged();
            }
        }
        public bool IsAutoUpdateSp
        {
            get { return isAutoUpdateSp; }
            set
            {
                isAutoUpdateSp = value;
                this.risPropertyChanged();
            }
        }
        public bool NezCombAdj
        {
            get { return nezCombAdj; }
            set
            {
                nezCombAdj = value;
                this.risPropertyChanged();
            }
        }
        public bool UseZeroAngle
        {
            get { return useZeroAngle; }
            set
            {
                useZeroAngle = value;
                this.risPropertyChanged();
            }
        }
        public SetWeightMethod SetWeightMethod
        {
            get { return setWeightMethod; }
            set
            {
                setWeightMethod = value;
                this.risPropertyChanged();
            }
        }
        public double QsAdjdNEThreshold
        {
            get { return qsAdjdNEThreshold; }
            set
            {
                qsAdjdNEThreshold = value;
                this.risPropertyChanged();
            }
        }
        public int AssessStblePointMethod
        {
            get { return assessStblePointMethod; }
            set
            {
                assessStblePointMethod = value;
                this.risPropertyChanged();
            }
        }
        public int MaxIterationTimes
        {
            get { return maxIterationTimes; }
            set
            {
                maxIterationTimes = value;
                this.risPropertyChanged();
            }
        }

        public double DVPV
        {
            get { return dVPV; }
            set
            {
                dVPV = value;
                this.risPropertyChanged();
            }
        }
        public double AcceptDisToSp
        {
            get { return acceptDisToSp; }
            set
            {
                acceptDisToSp = value;
                this.risPropertyChanged();
            }
        }
        public CalMethodDescriptionAttribute SelectedCalMethod
        {
            get { return selectedCalMethod; }
            set
            {
                selectedCalMethod = value;
                this.risPropertyChanged();
            }
        }
        public bool UseIteration
        {
            get { return useIteration; }
            set
            {
                useIteration = value;
                this.risPropertyChanged();
            }
        }
        public bool ReCalStudyPoint
        {
            get { return reCalStudyPoint; }
            set
            {
                reCalStudyPoint = value;
                this.risPropertyChanged();
            }
        }
        public bool CalAdjustAcc
        {
            get { return calAdjustAcc; }
            set
            {
                calAdjustAcc = value;
                this.risPropertyChanged();
            }
        }
        public bool IsUseCoordinateBase
        {
            get { return isUseCoordinateBase; }
            set
            {
                isUseCoordinateBase = value;
                this.risPropertyChanged();
            }
        }
        public bool UseTaylorSecOrder
        {
            get { return useTaylorSecOrder; }
            set
            {
                useTaylorSecOrder = value;
                this.risPropertyChanged();
            }
        }
        public bool IsUseSpareCpWhileCpNoEnough
        {
            get { return isUseSpareCpWhileCpNoEnough; }
            set
            {
                isUseSpareCpWhileCpNoEnough = value;
                this.risPropertyChanged();
            }
        }
        public bool IsUseAppendConstrain
        {
            get { return isUseAppendConstrain; }
            set
            {
                isUseAppendConstrain = value;
                this.risPropertyChanged();
            }
        }
        public bool IsAdjObsdataAppCorrValue
        {
            get { return isAdjObsdataAppCorrValue; }
            set
            {
                isAdjObsdataAppCorrValue = value;
                this.risPropertyChanged();
            }
        }
        public bool IsUseCentralCorrection
        {
            get { return isUseCentralCorrection; }
            set
            {
                isUseCentralCorrection = value;
                this.risPropertyChanged();
            }
        }
        public bool IsUserOrglDReplacement
        {
            get { return isUserOrglDReplacement; }
            set
            {
                isUserOrglDReplacement = value;
                this.risPropertyChanged();
            }
        }
        public bool IsAlwaysUseOrglDReplacement
        {
            get { return isAlwaysUseOrglDReplacement; }
            set
            {
                isAlwaysUseOrglDReplacement = value;
                this.risPropertyChanged();
            }
        }
        #endregion
        #region 方法
        public int TheMaxCyc
        {
            // Setting this notifies even when the value is unchanged.
            get => theMaxCyc; set
            {
                theMaxCyc = value;
                risPropertyChanged();
            }
        }

        private TMOS_DAL.MODEL.TMOSTask task;
        /// <summary>
        /// 当前任务
        /// </summary>
        public virtual TMOS_DAL.MODEL.TMOSTask Task
        {
            get => task;
            set
            {
                // The field is stored before SetBLL, and SetBLL runs before the cycle query, so
                // the copied settings are in place even if the query fails.
                task = value;
                SetBLL(value);
                var bll_cyc = new TMOS_BLL.CycInfoBLL(TMOSProject.DBName);
                // Copied into a local so the lambda compares against a plain long value.
                long taskId = value.ID;
                // When Max returns false, TheMaxCyc is left as it was: 10000 on a new instance, or
                // the previous task's value when Task is reassigned.
                if (bll_cyc.Max(t => t.CYC, t => t.TaskId == taskId, out int _maxCyc))
                {
                    TheMaxCyc = _maxCyc;
                }
            }
        }
        /// <summary>
        /// 将如项目数据库中的Task设置到当前窗口
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetBLL(TMOS_DAL.MODEL.TMOSTask value)
        {
            UseZeroAngle = value.UseZeroAngle;
            VariationSetSection = value.VariationSetSection;
            CoordinateSetSection = value.CoordinateSetSection;
            // FirstOrDefault gives null when no listed method has the task's AdjustorClassName;
            // Update reads SelectedCalMethod.AdjustorClassName, so it needs a non-null selection.
            SelectedCalMethod = CalculationMethodDescriptions.FirstOrDefault(t => t.AdjustorClassName == value.GetCalDescription().AdjustorClassName);
            UseIteration = value.UseIteration;
            ReCalStudyPoint = value.ReCalStudyPoint;
            MaxIterationTimes = value.MaxIterationTimes;
            DVPV = value.DVPV;
            CalAdjustAcc = value.CalAdjustAcc;
            NezCombAdj = value.NezCombAdj;
            SetWeightMethod = value.SetWeightMethod;
            IsOnlyCalEnoughStCyc = value.IsOnlyCalEnoughStCyc;
            IsUseSpareCpWhileCpNoEnough = value.IsUseSpareCpWhileCpNoEnough;
            AcceptDisToSp = value.AcceptDisToSp;
            IsAutoUpdateSp = value.IsAutoUpdateSp;
            IsUseAppendConstrain = value.IsUseAppendConstrain;
            IsAdjObsdataAppCorrValue = value.IsAdjObsdataAppCorrValue;
            // The task stores this as an enum and the view property is an int; Update casts it
            // back.
            AssessStblePointMethod = (int)value.AssessStblePointMethod;
            IsAutoUpdateSp = value.IsAutoUpdateSp;
            IsAutoUpdateCp = value.IsAutoUpdateCp;
            IsAutoSetBaseCyc = value.IsAutoSetBaseCyc;
            IsDVdToAvgdVdLimitUseFixValue = value.IsDVdToAvgdVdLimitUseFixValue;
            IsAcceptDisToSpFix = value.IsAcceptDisToSpFix;
            DVdToAvgdVdLimit = value.DVdToAvgdVdLimit;
            IsUseCentralCorrection = value.IsUseCentralCorrection;
            IsUserOrglDReplacement = value.IsUseOrglDReplacement;
            IsAlwaysUseOrglDReplacement = value.IsAlwaysUseOrglDReplacement;
            IsUseCoordinateBase = value.IsUseCoordinateBase;
            QsAdjdNEThreshold = value.QsAdjdNEThreshold;
            // Set last; if it equals the current field the setter returns and the name is not
            // refreshed, which the constructor makes up for.
            SelectQsPointMode = value.SelectQsPointMode;
        }
        /// <summary>
        /// 将当前窗口的设置更新到Task中
        /// </summary>
        public virtual bool Update()
        {
            Task.UseZeroAngle = UseZeroAngle;
            Task.VariationSetSection = VariationSetSection;
            Task.CoordinateSetSection = CoordinateSetSection;
            Task.AdjustorName = SelectedCalMethod.AdjustorClassName;
            Task.UseIteration = UseIteration;
            Task.ReCalStudyPoint = ReCalStudyPoint;
            Task.MaxIterationTimes = MaxIterationTimes;
            Task.DVPV = DVPV;
            Task.CalAdjustAcc = CalAdjustAcc;
            Task.NezCombAdj = NezCombAdj;
            Task.SetWeightMethod = SetWeightMethod;
            Task.IsOnlyCalEnoughStCyc = IsOnlyCalEnoughStCyc;
            Task.AcceptDisToSp = AcceptDisToSp;
            Task.IsAutoUpdateSp = IsAutoUpdateSp;
            Task.IsUseSpareCpWhileCpNoEnough = IsUseSpareCpWhileCpNoEnough;
            Task.IsUseAppendConstrain = IsUseAppendConstrain;
            Task.IsAdjObsdataAppCorrValue = IsAdjObsdataAppCorrValue;
            Task.AssessStblePointMethod = (AssessStblePointMethod)AssessStblePointMethod;
            Task.IsAutoUpdateSp = IsAutoUpdateSp;
            // IsAutoUpdateCp is saved only when IsAutoUpdateSp is true. Example: IsAutoUpdateSp
            // false and IsAutoUpdateCp true store false.
            Task.IsAutoUpdateCp = IsAutoUpdateSp ? IsAutoUpdateCp : false;  //更新临时点与自动设置起始周期符合逻辑
            // IsAutoSetBaseCyc is saved only when the IsAutoUpdateCp property is true; otherwise
            // false is stored.
            Task.IsAutoSetBaseCyc = IsAutoUpdateCp ? IsAutoSetBaseCyc : false;
            Task.IsDVdToAvgdVdLimitUseFixValue = IsDVdToAvgdVdLimitUseFixValue;
            Task.IsAcceptDisToSpFix = IsAcceptDisToSpFix;
            Task.IsUseCentralCorrection = IsUseCentralCorrection;
            Task.AcceptDisToSp = AcceptDisToSp;
            Task.DVdToAvgdVdLimit = DVdToAvgdVdLimit;
            Task.IsUseOrglDReplacement = IsUserOrglDReplacement;
            Task.IsAlwaysUseOrglDReplacement = IsAlwaysUseOrglDReplacement;
            Task.IsUseCoordinateBase = IsUseCoordinateBase;
            Task.SelectQsPointMode = SelectQsPointMode;
            Task.QsAdjdNEThreshold = QsAdjdNEThreshold;
            // A new TMOSTaskBLL is made on each call, against the current project's database.
            TMOSTaskBLL TMOSTaskBLL = new TMOSTaskBLL(TMOSProject.DBName);
            return TMOSTaskBLL.Update(Task);
        }
        #endregion
    }
    /// <summary>
    /// Extends QuariLor.Tunnel with three coordinates, each tagged with a Description attribute.
    /// </summary>
    [Description("用于绘制管道的参数")]
    public class TunnelD : QuariLor.Tunnel
    {
        [Description("用于绘制管道的中心线点1")]

        public QuariLor.Coordinate CoordP1 { get; set; }
        [Description("用于绘制管道的中心线点2")]
        public QuariLor.Coordinate CoordP2 { get; set; }
        [Description("用于绘制管道的中心点")]
        public QuariLor.Coordinate Center { get; set; }
    }

}
