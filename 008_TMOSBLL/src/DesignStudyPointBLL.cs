/*
 * Queries DesignStudyPoint records via the generic database manager and, after a successful List
 * call, swaps a null POINT_NAME for an empty string on each record.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class DesignStudyPointBLL : TMOSDbManager<DesignStudyPoint>
    {

        public DesignStudyPointBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public DesignStudyPointBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<DesignStudyPoint> list)
        {
            // Changes the items in place; a point already named keeps its name, and an empty list
            // is a no-op.
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<DesignStudyPoint, bool>> wherelumbda, out List<DesignStudyPoint> list)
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
