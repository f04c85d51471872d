/*
 * Wraps TMOSDbManager for TaskTeam rows. The filtered List query is overridden so that each
 * successful result is passed through SetPropertiesNotNull before it is returned.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskTeamBLL : TMOSDbManager<TaskTeam>
    {
		public TaskTeamBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public TaskTeamBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<TaskTeam> list)
        {
            foreach (var taskTeam in list)
            {
                
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<TaskTeam, bool>> wherelumbda, out List<TaskTeam> list)
        {
            // When the base query fails, false is returned at once and list is passed on as the
            // base query left it.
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
