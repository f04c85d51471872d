/*
 * Wraps the generic database manager for ErrorPointBuff rows; a successful List query returns them
 * with POINT_NAME and StationName not null.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class ErrorPointBuffBLL : TMOSDbManager<ErrorPointBuff>
    {

        public ErrorPointBuffBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public ErrorPointBuffBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<ErrorPointBuff> list)
        {
            // Each null name becomes "" in place, so a row with StationName null and POINT_NAME
            // "A" leaves with "" and "A".
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<ErrorPointBuff, bool>> wherelumbda, out List<ErrorPointBuff> list)
        {
            if (base.List(wherelumbda, out list))
            {
                // Skipped when the base query fails.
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
