/*
 * Data access for ReferCoord records through the shared base class. After a successful List, null
 * ReferName and POINT_NAME values are replaced with empty strings on each record.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ReferCoordBLL : TMOSDbManager<ReferCoord>
    {
        public ReferCoordBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public ReferCoordBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<ReferCoord> list)
        {
            foreach (var item in list)
            {
                item.ReferName = item.ReferName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }
        /// <summary>
        /// A failed base query returns false, and this class leaves the list untouched.
        /// </summary>
        public override bool List(Expression<Func<ReferCoord, bool>> wherelumbda, out List<ReferCoord> list)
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
