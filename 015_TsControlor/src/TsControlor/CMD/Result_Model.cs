/*
 * Plain result holders that pair an ExecuteResult status, always named SR, with the value or
 * values an instrument call produced. Constructors only copy their arguments into fields or
 * properties; nothing is checked or converted, so callers must pass values in the order each
 * constructor lists. Two types also offer a parameterless constructor, which leaves SR at the
 * enum's default value.
 */
namespace TsControlor.CMD
{
    /// <summary>
    /// Uses public fields rather than properties, and the angles are doubles, so angle text
    /// returned by the CMD_SokiaNet parsers must be converted before one of these is built.
    /// </summary>
    public class GetAngleResult
    {
        public ExecuteResult SR;
        public double Har;
        public double Var;
        public GetAngleResult(ExecuteResult SR, double Har, double Var)
        {
            this.SR = SR;
            this.Var = Var;
            this.Har = Har;
        }
    }
    public class GetStationResult
    {
        /// <summary>
        /// The parameter order is E, N, Z, Hi, while the body fills dN0 first. Passing north where
        /// east is expected swaps dE0 and dN0 without any error, and Z lands in dH0.
        /// </summary>
        public GetStationResult(ExecuteResult SR, double E, double N, double Z, double Hi)
        {
            this.SR = SR;
            this.dN0 = N;
            this.dE0 = E;
            this.dH0 = Z;
            this.dHi = Hi;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 东
        /// </summary>
        public double dE0 { get; set; }
        /// <summary>
        /// 北
        /// </summary>
        public double dN0 { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public double dH0 { get; set; }
        /// <summary>
        /// 仪器高
        /// </summary>
        public double dHi { get; set; }
    }
    public class GetInclineSwitchResult
    {
        /// <summary>
        /// Leaves SR and ON_OFF_TYPE at their enum defaults, so both properties must be set
        /// afterwards to carry real values.
        /// </summary>
        public GetInclineSwitchResult() { }
        public GetInclineSwitchResult(ExecuteResult SR, ON_OFF_TYPE ON_OFF_TYPE)
        {
            this.SR = SR;
            // this.ON_OFF_TYPE is the property; the bare name is the constructor parameter, which
            // shadows both the property and the enum type inside this body.
            this.ON_OFF_TYPE = ON_OFF_TYPE;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 开关状态
        /// </summary>
        public ON_OFF_TYPE ON_OFF_TYPE { set; get; }
    }
    public class GetSlopeDistCorrResult
    {
        /// <summary>
        /// Keeps the ppm correction and the prism correction beside the status, both copied
        /// unchanged.
        /// </summary>
        public GetSlopeDistCorrResult(ExecuteResult SR, double dPpmCorr, double dPrismCorr)
        {
            this.SR = SR;
            this.dPpmCorr = dPpmCorr;
            this.dPrismCorr = dPrismCorr;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// Ppm值
        /// </summary>
        public double dPpmCorr { get; set; }
        /// <summary>
        /// 棱镜常数
        /// </summary>
        public double dPrismCorr { get; set; }
    }
    public class GetAtmPpmResult
    {
        /// <summary>
        /// Holds one atmospheric ppm value with its status; no range is enforced.
        /// </summary>
        public GetAtmPpmResult(ExecuteResult SR, double AtmPpm)
        {
            this.SR = SR;
            this.AtmPpm = AtmPpm;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// PPM值
        /// </summary>
        public double AtmPpm { get; set; }
    }
    public class GetPrismCorrResult
    {
        /// <summary>
        /// Holds one prism correction value with its status; no range is enforced.
        /// </summary>
        public GetPrismCorrResult(ExecuteResult SR, double PrismCorr)
        {
            this.SR = SR;
            this.PrismCorr = PrismCorr;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 棱镜常数
        /// </summary>
        public double PrismCorr { get; set; }
    }
    public class GetTargetHeightResult
    {
        /// <summary>
        /// Target height is stored exactly as given, with no rounding or sign check.
        /// </summary>
        public GetTargetHeightResult(ExecuteResult SR, double TargetHeight)
        {
            this.SR = SR;
            this.TargetHeight = TargetHeight;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 目标高
        /// </summary>
        public double TargetHeight { get; set; }
    }
    public class GetEdmModeResult
    {
        /// <summary>
        /// Carries the EDM_MODE value as passed, whatever member it is.
        /// </summary>
        public GetEdmModeResult(ExecuteResult SR, EDM_MODE Mode)
        {
            this.SR = SR;
            this.Mode = Mode;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 测距模式
        /// </summary>
        public EDM_MODE Mode { get; set; }
    }
    public class GetAtmCorrResult
    {
        /// <summary>
        /// Wet temperature comes before dry temperature in the constructor while the properties
        /// declare dry first; only the argument order matters when building one.
        /// </summary>
        public GetAtmCorrResult(ExecuteResult SR, double dLambda, double dPressure, double dWetTemperature, double dDryTemperature)
        {
            this.SR = SR;
            this.dLambda = dLambda;
            this.dPressure = dPressure;
            this.dWetTemperature = dWetTemperature;
            this.dDryTemperature = dDryTemperature;
        }
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
        /// <summary>
        /// 波长
        /// </summary>
        public double dLambda { get; set; }
        /// <summary>
        /// 气压
        /// </summary>
        public double dPressure { get; set; }
        /// <summary>
        /// 干温
        /// </summary>
        public double dDryTemperature { get; set; }
        /// <summary>
        /// 湿温
        /// </summary>
        public double dWetTemperature { get; set; }
    }
    public class GetAngSwitchResult
    {
        public GetAngSwitchResult() { }
        /// <summary>
        /// Arguments arrive as incline, stand axis, collimation and tilt axis, and each lands in
        /// the matching property regardless of the assignment order below. The parameterless
        /// constructor keeps all four switches at OFF from their initialisers.
        /// </summary>
        public GetAngSwitchResult(ExecuteResult SR, ON_OFF_TYPE eInclineCorr, ON_OFF_TYPE eStandAxisCorr, ON_OFF_TYPE eCollimationCorr, ON_OFF_TYPE eTiltAxisCorr)
        {
            this.SR = SR;
            this.CollimationCorr = eCollimationCorr;
            this.InclineCorr = eInclineCorr;
            this.StandAxisCorr = eStandAxisCorr;
            this.TiltAxisCorr = eTiltAxisCorr;
        }
        /// <summary>
        /// 开关
        /// </summary>
        public ON_OFF_TYPE InclineCorr { get; set; } = ON_OFF_TYPE.OFF;
        /// <summary>
        /// 开关
        /// </summary>
        public ON_OFF_TYPE StandAxisCorr { get; set; } = ON_OFF_TYPE.OFF;
        /// <summary>
        /// 开关
        /// </summary>
        public ON_OFF_TYPE CollimationCorr { get; set; } = ON_OFF_TYPE.OFF;
        /// <summary>
        /// 开关
        /// </summary>
        public ON_OFF_TYPE TiltAxisCorr { get; set; } = ON_OFF_TYPE.OFF;
        /// <summary>
        /// 结果
        /// </summary>
        public ExecuteResult SR { get; set; }
    }
    public class GetReadLockStatusResult
    {
        /// <summary>
        /// Pairs the status with a motor lock state copied unchanged.
        /// </summary>
        public GetReadLockStatusResult(ExecuteResult SR, MOT_LOCK_STATUS MOT_LOCK_STATUS)
        {
            this.SR = SR;
            this.MOT_LOCK_STATUS = MOT_LOCK_STATUS;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 马达锁状态
        /// </summary>
        public MOT_LOCK_STATUS MOT_LOCK_STATUS
        {
            set;
            get;
        }
    }
    public class GetEglIntensityResult
    {
        /// <summary>
        /// Pairs the status with an EDM signal-intensity value copied unchanged.
        /// </summary>
        public GetEglIntensityResult(ExecuteResult SR, EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE)
        {
            this.SR = SR;
            this.EDM_EGLINTENSITY_TYPE = EDM_EGLINTENSITY_TYPE;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// EDM信号强度
        /// </summary>
        public EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE { set; get; }
    }
    public class GetIntTempResult
    {
        /// <summary>
        /// Internal temperature is stored as given, with no unit conversion.
        /// </summary>
        public GetIntTempResult(ExecuteResult SR, double Temp)
        {
            this.SR = SR;
            this.Temp = Temp;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 内部温度
        /// </summary>
        public double Temp { set; get; }
    }
    public class GetTargetTypeResult
    {
        /// <summary>
        /// Pairs the status with a target type copied unchanged.
        /// </summary>
        public GetTargetTypeResult(ExecuteResult SR, BAP_TARGET_TYPE BAP_TARGET_TYPE)
        {
            this.SR = SR;
            this.BAP_TARGET_TYPE = BAP_TARGET_TYPE;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 目标类型
        /// </summary>
        public BAP_TARGET_TYPE BAP_TARGET_TYPE { set; get; }
    }
    public class GetUserPrismDefResult
    {
        /// <summary>
        /// The parameter named BAP_PRISMTYPE is stored in the BAP_REFLTYPE property; its type is
        /// BAP_REFLTYPE, not the BAP_PRISMTYPE enum that GetPrismTypeResult uses.
        /// </summary>
        public GetUserPrismDefResult(ExecuteResult SR, BAP_REFLTYPE BAP_PRISMTYPE, double Prism_correction, string Creator)
        {
            this.SR = SR;
            this.BAP_REFLTYPE = BAP_PRISMTYPE;
            this.Prism_correction = Prism_correction;
            this.Creator = Creator;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 棱镜类型
        /// </summary>
        public BAP_REFLTYPE BAP_REFLTYPE { set; get; }
        /// <summary>
        /// 制作者
        /// </summary>
        public string Creator { set; get; }
        /// <summary>
        /// 棱镜常数
        /// </summary>
        public double Prism_correction { set; get; }
    }
    public class GetPrismTypeResult
    {
        /// <summary>
        /// A public field set only by the three-argument constructor; after the two-argument one it
        /// stays null.
        /// </summary>
        public string szPrismName; 
        /// <summary>
        /// Use this overload when no prism name is available; szPrismName is then left null.
        /// </summary>
        public GetPrismTypeResult(ExecuteResult SR, BAP_PRISMTYPE BAP_PRISMTYPE)
        {
            this.SR = SR;
            this.BAP_PRISMTYPE = BAP_PRISMTYPE;
        }
        public GetPrismTypeResult(ExecuteResult SR, BAP_PRISMTYPE BAP_PRISMTYPE,string szPrismName)
        {
            this.SR = SR;
            this.BAP_PRISMTYPE = BAP_PRISMTYPE;
            this.szPrismName = szPrismName;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 棱镜类型
        /// </summary>
        public BAP_PRISMTYPE BAP_PRISMTYPE { get; set; }
    }
    public class GetUserAtrStateResult
    {
        /// <summary>
        /// Pairs the status with an on/off state copied unchanged.
        /// </summary>
        public GetUserAtrStateResult(ExecuteResult SR, ON_OFF_TYPE ON_OFF_TYPE)
        {
            this.SR = SR;
            this.ON_OFF_TYPE = ON_OFF_TYPE;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public ExecuteResult SR { set; get; }
        /// <summary>
        /// 开关
        /// </summary>
        public ON_OFF_TYPE ON_OFF_TYPE { get; set; }
    }
}
