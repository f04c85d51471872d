/*
 * Queries ConvergenceMate rows via the generic database manager and normalises their name fields
 * after a successful List call, so the record name and both point names are not null for the
 * caller.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class ConvergenceMateBLL : TMOSDbManager<ConvergenceMate>
    {

        public ConvergenceMateBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public ConvergenceMateBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Each null among Name, Point1Name and Point2Name becomes an empty string; a record with
        /// Point2Name null and Point1Name "P1" leaves with "" and "P1".
        /// </summary>
        private void SetPropertiesNotNull(List<ConvergenceMate> list)
        {
            foreach (var item in list)
            {
                item.Name = item.Name ?? string.Empty;
                item.Point1Name = item.Point1Name ?? string.Empty;
                item.Point2Name = item.Point2Name ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<ConvergenceMate, bool>> wherelumbda, out List<ConvergenceMate> list)
        {
            if (base.List(wherelumbda, out list))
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
