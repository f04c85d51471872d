/*
 * Wraps TMOSDbManager for TaskControlPlatformInfo rows and overrides only the filtered List query.
 * Every row from a successful query comes back with PlatformName, Url, Ip and UserData set to an
 * empty string wherever they were null.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskControlPlatformInfoBLL : TMOSDbManager<TaskControlPlatformInfo>
    {
		public TaskControlPlatformInfoBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TaskControlPlatformInfoBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TaskControlPlatformInfo> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var taskControlPlatformInfo in list)
            {
                // Only null fields are replaced; existing values, including empty strings, are
                // left untouched. The change is made on the returned objects and is not written
                // back to the store.
                taskControlPlatformInfo.PlatformName = taskControlPlatformInfo.PlatformName?? String.Empty;
                taskControlPlatformInfo.Url = taskControlPlatformInfo.Url?? String.Empty;
                taskControlPlatformInfo.Ip = taskControlPlatformInfo.Ip?? String.Empty;
                taskControlPlatformInfo.UserData = taskControlPlatformInfo.UserData?? String.Empty;


            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TaskControlPlatformInfo, bool>> wherelumbda, out List<TaskControlPlatformInfo> list)
        {
            // The null pass runs only after a successful base query.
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
