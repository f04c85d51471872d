/*
 * Wraps TMOSDbManager for TempPressureProviderInfo rows and overrides only the filtered List
 * query. Every row of a successful query comes back with ProviderName, UserData and SeverIp set to
 * an empty string wherever they were null.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TempPressureProviderInfoBLL : TMOSDbManager<TempPressureProviderInfo>
    {
		public TempPressureProviderInfoBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TempPressureProviderInfoBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TempPressureProviderInfo> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var tempPressureProviderInfo in list)
            {
                // Each field is replaced only when it is null, so stored values, empty strings
                // included, are kept. The objects are changed in memory and not saved back.
                tempPressureProviderInfo.ProviderName = tempPressureProviderInfo.ProviderName?? String.Empty;
                tempPressureProviderInfo.UserData = tempPressureProviderInfo.UserData?? String.Empty;
                tempPressureProviderInfo.SeverIp = tempPressureProviderInfo.SeverIp?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TempPressureProviderInfo, bool>> wherelumbda, out List<TempPressureProviderInfo> list)
        {
            // A failed base query skips the pass and returns false.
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
