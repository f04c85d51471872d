namespace TsControlor.Model
{
    /// <summary>
    /// Error causes reported by measurement calls.
    /// </summary>
    public enum ErrorReason
    {
        NotTargetFound,//测量目标未找到
        ReadingDiffOverFlow,//差值读数超限        
        Warning,//注意        
        GetSdTimeOut,//测距超时
        InstrumentError,//仪器系统错误        
        SdOverFlow,//超范围        
        HardWareError,//铅垂线或悬高测量超出补偿区域
        未知,//ErrorPoint's default (T-MOS.BLL)
    }
}
