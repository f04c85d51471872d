/*
 * Wraps TMOSDbManager for TaskRunObserverSetting rows and changes only the filtered List query.
 * After a successful base query, every returned row has a null ObserverName or UserData replaced
 * by an empty string.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskRunObserverSettingBLL : TMOSDbManager<TaskRunObserverSetting>
    {
		public TaskRunObserverSettingBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TaskRunObserverSettingBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TaskRunObserverSetting> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var taskRunObserverSetting in list)
            {
                // Values that are already set are left alone. The replacement is made on the
                // returned objects only and is not saved back.
                taskRunObserverSetting.ObserverName = taskRunObserverSetting.ObserverName?? String.Empty;
                taskRunObserverSetting.UserData = taskRunObserverSetting.UserData?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TaskRunObserverSetting, bool>> wherelumbda, out List<TaskRunObserverSetting> list)
        {
            // On failure the base result is returned unchanged and the null pass is skipped.
            var ret = base.List(wherelumbda, out list);
            if (ret)
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }

        
        
    }
}
