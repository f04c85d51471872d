/*
 * Data access for PointDvd records through the shared base class. After a successful List, null
 * BaseDirName, StationName and POINT_NAME values on each record are replaced with empty strings; a
 * failed List is passed back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointDvdBLL : TMOSDbManager<PointDvd>
    {
        public PointDvdBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointDvdBLL(string db) : base(db) { }
        /// <summary>
        /// Assignments happen in place on the objects the base returned, and non-null values are
        /// kept.
        /// </summary>
        private void SetPropertiesNotNull(List<PointDvd> list)
        {
            foreach (var item in list)
            {
                item.BaseDirName = item.BaseDirName ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<PointDvd, bool>> wherelumbda, out List<PointDvd> list)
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
