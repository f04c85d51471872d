using AlveTix.GalrerenComunication;
using TsControlor.Model;
using TsControlor.Manager;
using QuariLor;

namespace TsControlor
{
    /// <summary>
    /// .net仪器默认参数，都是瞎编乱造的，用来向后兼容。
    /// </summary>
    public interface IPowerSetting
    {
        /// <summary>
        /// PowerType = NonPowerful;
        /// </summary>
        int PONTimesEach { get; set;}
        /// <summary>
      ///PowerType = NonPowerful;
        /// </summary>
        int PONInterval { get; set;}
        /// <summary>
      ///PowerType = NonPowerful;
        /// </summary>
        int PONTimes { get; set;}
        /// <summary>
      ///PowerType = NonPowerful;
        /// </summary>
        bool PowerControl { get; set;}
    }


    /// <summary>
    /// 特指与全站仪连接，是为了使特定的部分在单连接的情况下代码具有向后兼容性
    /// </summary>
    public interface ITsPowerSetting:IPowerSetting
    {
        /// <summary>
        /// ITsPowerSetting adds these to IPowerSetting, so code holding only IPowerSetting sees
        /// neither the two ranges nor ReceiveTimeOut.
        /// </summary>
        double HarSRange { get; set; }
        double VarSRange { get; set; }
        int ReceiveTimeOut { get; set;}
    }

}
