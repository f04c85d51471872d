/*
 * Data access for ErrorPoint records through the shared base class. The only added behavior is
 * that a successful List replaces null POINT_NAME and StationName values with empty strings before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ErrorPointBLL : TMOSDbManager<ErrorPoint>
    {
        public ErrorPointBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public ErrorPointBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<ErrorPoint> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }
        /// <summary>
        /// Normalization runs only when the base query succeeds; a false result is passed back
        /// without touching the list.
        /// </summary>
        public override bool List(Expression<Func<ErrorPoint, bool>> wherelumbda, out List<ErrorPoint> list)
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
