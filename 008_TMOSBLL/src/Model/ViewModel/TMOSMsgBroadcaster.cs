/*
 * Base for view models whose property-change notifications go out only while
 * Config.IsAutoRefreshView is on.
 */
using System.Diagnostics.Contracts;
using AlveTix.OtherModel;

namespace TMOS_BLL.Model.ViewModel
{
    public abstract class TMOSMsgBroadcaster : MsgBroadcaster
    {
        public abstract void RisAllPropertiesChanged();

        /// <summary>
        /// 发出一组属性的PropertyChanged
        /// </summary>
        /// <param name="pro"></param>
        public void risPropertiesChanged(params string[] pro)
        {
            // Calls the base method directly, so these notifications skip the IsAutoRefreshView
            // check in the override below.
            foreach (var item in pro)
                base.risPropertyChanged(item);
        }
        /// <summary>
        /// 通知程序一个属性发生变化
        /// </summary>
        /// <param name="Prop">改变的属性名称</param>
        protected override void risPropertyChanged(string Prop)
        {
            // When IsAutoRefreshView is false, the notification is dropped, not queued.
            if (Config.IsAutoRefreshView)
            {
                base.risPropertyChanged(Prop);
            }
        }

    }
}
