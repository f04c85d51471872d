/*
 * Wraps TMOSDbManager for TaskEmailSetting rows. The filtered List query is overridden so that a
 * successful result has null UltimateCustomerEmails and WarningPersonEmails replaced by empty
 * strings on every row.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskEmailSettingBLL : TMOSDbManager<TaskEmailSetting>
    {
		public TaskEmailSettingBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TaskEmailSettingBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TaskEmailSetting> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var taskEmailSetting in list)
            {
                // Non-null values, empty or not, are kept as they are. The replacement applies
                // only to the rows in memory; nothing is saved.
                taskEmailSetting.UltimateCustomerEmails = taskEmailSetting.UltimateCustomerEmails?? String.Empty;
                taskEmailSetting.WarningPersonEmails = taskEmailSetting.WarningPersonEmails?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TaskEmailSetting, bool>> wherelumbda, out List<TaskEmailSetting> list)
        {
            // A failed base query returns false without touching the rows.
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
