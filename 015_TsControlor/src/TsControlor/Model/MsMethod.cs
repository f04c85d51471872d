namespace TsControlor.Model
{
    /// <summary>
    /// Observation scheme for one measuring round.
    /// </summary>
    public enum MsMethod
    {
        FullCircle, //全圆测回法
        CH, //交会测量
        OnlyLeftFace,//只测盘左
    }
}
