/*
 * Data access for TMOSProject records, which carry a project name, database name, owner and
 * remark. A successful List replaces any of those four that came back null with an empty string.
 * The parameterless constructor fixes the database name to "fmos", while the other constructors
 * take it from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TMOSProjectBLL : TMOSDbManager<TMOSProject>
    {
        public TMOSProjectBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public TMOSProjectBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<TMOSProject> list)
        {
            foreach (var item in list)
            {
                item.ProjectName = item.ProjectName ?? string.Empty;
                item.DBName = item.DBName ?? string.Empty;
                item.Owner = item.Owner ?? string.Empty;
                item.ReMark = item.ReMark ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<TMOSProject, bool>> wherelumbda, out List<TMOSProject> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        public TMOSProjectBLL() : base("fmos") { }
    }
}
