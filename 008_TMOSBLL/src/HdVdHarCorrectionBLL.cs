/*
 * Loads HdVdHarCorrection records through the generic database manager and, after a successful
 * List call, replaces null StationName and POINT_NAME values with empty strings before the list is
 * returned.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class HdVdHarCorrectionBLL : TMOSDbManager<HdVdHarCorrection>
    {

        public HdVdHarCorrectionBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public HdVdHarCorrectionBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<HdVdHarCorrection> list)
        {
            // Works in place on the list from base.List, which must be non-null when that call
            // succeeds.
            foreach (var item in list)
            {
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<HdVdHarCorrection, bool>> wherelumbda, out List<HdVdHarCorrection> list)
        {
            if (base.List(wherelumbda, out list))
            {
                // Runs before true is returned, so callers do not see null names.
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
