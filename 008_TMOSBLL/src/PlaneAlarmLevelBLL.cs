/*
 * Data access for PlaneAlarmLevel records through the shared base class, adding no queries of its
 * own. The two constructors forward the database name, and optionally an account, to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PlaneAlarmLevelBLL : TMOSDbManager<PlaneAlarmLevel>
    {
        public PlaneAlarmLevelBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PlaneAlarmLevelBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<PlaneAlarmLevel> list)
        {
            foreach (var item in list)
            {
            }
        }
        /// <summary>
        /// Both the outcome and the list are those of the base query.
        /// </summary>
        public override bool List(Expression<Func<PlaneAlarmLevel, bool>> wherelumbda, out List<PlaneAlarmLevel> list)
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
