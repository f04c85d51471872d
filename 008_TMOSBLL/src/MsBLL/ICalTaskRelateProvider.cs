/*
 * Exposes the united single-station managers and the united receive-data task managers, each
 * paired with an event raised when a new one starts. Listeners can read the list once and then
 * follow the event.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TMOS_BLL.MsBLL;

namespace TMOS_BLL.MsBLL
{
    public interface ICalTaskRelateProvider
    {
        List<SingleStStateManager> ProvideUniteSingleStMsManagers();

        /// <summary>
        /// 通知有新的任务测量开启
        /// </summary>
        [Description("通知有新的任务测量开启")]
        event Action<SingleStStateManager> OnUniteSingleStTaskStart;

        List<UniteReceiveDataTaskManager> ProvideUniteReceiceDataTaskManagers();

        /// <summary>
        /// 通知有新的任务测量开启
        /// </summary>
        [Description("通知有新的任务测量开启")]
        event Action<UniteReceiveDataTaskManager> OnUniteReceiceDataTaskStart;
    }
}
