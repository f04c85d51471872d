/*
 * Data access for PointMember records through the shared base class; a successful List sets any
 * null TEAM_NAME or POINT_NAME to an empty string on each returned record.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointMemberBLL : TMOSDbManager<PointMember>
    {
        public PointMemberBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointMemberBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<PointMember> list)
        {
            foreach (var item in list)
            {
                item.TEAM_NAME = item.TEAM_NAME ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
            }
        }
        /// <summary>
        /// A false result from the base is returned without normalizing, leaving the list as the
        /// base set it.
        /// </summary>
        public override bool List(Expression<Func<PointMember, bool>> wherelumbda, out List<PointMember> list)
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
