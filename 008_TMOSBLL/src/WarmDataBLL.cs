/*
 * Wraps TMOSDbManager for WarmData rows and overrides only the filtered List query. After a
 * successful base query, every returned row has a null POINT_NAME or StationName replaced by an
 * empty string.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class WarmDataBLL : TMOSDbManager<WarmData>
    {
		public WarmDataBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public WarmDataBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<WarmData> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var warmData in list)
            {
                // Only null fields change, and only on the returned objects; nothing is stored.
                warmData.POINT_NAME = warmData.POINT_NAME?? String.Empty;
                warmData.StationName = warmData.StationName?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<WarmData, bool>> wherelumbda, out List<WarmData> list)
        {
            // The pass runs only when the base query reports success.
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
