/*
 * Data access for PointSection records through the shared base class. After a successful List,
 * each record's POINT_NAME and SectionName are set to an empty string if they were null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointSectionBLL : TMOSDbManager<PointSection>
    {
        public PointSectionBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointSectionBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<PointSection> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.SectionName = item.SectionName ?? string.Empty;
            }
        }
        /// <summary>
        /// On a failed base query, false is passed through and the list stays as the base left it.
        /// </summary>
        public override bool List(Expression<Func<PointSection, bool>> wherelumbda, out List<PointSection> list)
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
