/*
 * Wraps TMOSDbManager for StationTaskState rows. The filtered List query is overridden so that
 * each successful result goes through SetPropertiesNotNull before it is handed back to the caller.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class StationTaskStateBLL : TMOSDbManager<StationTaskState>
    {
		public StationTaskStateBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public StationTaskStateBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<StationTaskState> list)
        {
            foreach (var stationTaskState in list)
            {
                
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<StationTaskState, bool>> wherelumbda, out List<StationTaskState> list)
        {
            // On a failed base query, false is returned at once and the list is passed on exactly
            // as the base query left it.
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
