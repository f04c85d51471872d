/*
 * Manager for TimeTask rows. Its List override, only on a successful query, replaces a null
 * DateTaskName with an empty string on each returned object. Everything else comes from
 * TMOSDbManager.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TimeTaskBLL : TMOSDbManager<TimeTask>
    {
        public TimeTaskBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TimeTaskBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<TimeTask> list)
        {
            foreach (var item in list)
            {
                item.DateTaskName = item.DateTaskName ?? String.Empty;
            }
        }
        /// <summary>
        /// A false base result is returned without cleanup.
        /// </summary>
        public override bool List(Expression<Func<TimeTask, bool>> wherelumbda, out List<TimeTask> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }
    }
}
