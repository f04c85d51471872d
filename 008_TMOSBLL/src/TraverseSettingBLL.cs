/*
 * Wraps TMOSDbManager for TraverseSetting rows. The filtered List query is overridden so that each
 * successful result goes through SetPropertiesNotNull before the caller receives it.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TraverseSettingBLL : TMOSDbManager<TraverseSetting>
    {
		public TraverseSettingBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TraverseSettingBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TraverseSetting> list)
        {
            foreach (var traverseSetting in list)
            {
                
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TraverseSetting, bool>> wherelumbda, out List<TraverseSetting> list)
        {
            // When the base query fails, false is returned at once and list is passed on exactly
            // as the base query set it.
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
