/*
 * Data access for PointSectionThreeD records through the shared base class. The only added
 * behavior is that a successful List replaces a null POINT_NAME on each record with an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointSectionThreeDBLL : TMOSDbManager<PointSectionThreeD>
    {
        public PointSectionThreeDBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointSectionThreeDBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<PointSectionThreeD> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;

            }
        }
        /// <summary>
        /// The base result decides the return value, and normalization is skipped on failure.
        /// </summary>
        public override bool List(Expression<Func<PointSectionThreeD, bool>> wherelumbda, out List<PointSectionThreeD> list)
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
