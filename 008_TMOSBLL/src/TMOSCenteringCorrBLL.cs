/*
 * Queries TMOSCenteringCorr records through the generic database manager and, after a successful
 * List call, sets ToTarget, StationName and POINT_NAME to empty strings wherever they are null.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class TMOSCenteringCorrBLL : TMOSDbManager<TMOSCenteringCorr>
    {

        public TMOSCenteringCorrBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSCenteringCorrBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<TMOSCenteringCorr> list)
        {
            // Edits the records in place; a null ToTarget becomes "" and text already present
            // stays, so running it twice changes nothing.
            foreach (var item in list)
            {
                item.ToTarget = item.ToTarget ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<TMOSCenteringCorr, bool>> wherelumbda, out List<TMOSCenteringCorr> list)
        {
            // Post-processing only follows a successful base query.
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
