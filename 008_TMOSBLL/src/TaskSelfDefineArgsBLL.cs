/*
 * Wraps TMOSDbManager for TaskSelfDefineArgs rows. The filtered List query is overridden so that
 * each row of a successful result has a null UserData replaced by an empty string.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskSelfDefineArgsBLL : TMOSDbManager<TaskSelfDefineArgs>
    {
		public TaskSelfDefineArgsBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TaskSelfDefineArgsBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TaskSelfDefineArgs> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var taskSelfDefineArgs in list)
            {
                // Only a null UserData is replaced; any other value stays as loaded, and nothing
                // is written back.
                taskSelfDefineArgs.UserData = taskSelfDefineArgs.UserData?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TaskSelfDefineArgs, bool>> wherelumbda, out List<TaskSelfDefineArgs> list)
        {
            // The pass runs only after the base query reports success.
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
