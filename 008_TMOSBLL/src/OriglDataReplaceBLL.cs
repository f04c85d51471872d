/*
 * Data access for OriglDataReplace records via the shared base. A successful List replaces each
 * record's null POINT_NAME and StationName with empty strings, while a failed List is returned as
 * is.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class OriglDataReplaceBLL : TMOSDbManager<OriglDataReplace>
    {
        public OriglDataReplaceBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public OriglDataReplaceBLL(string db) : base(db) { }
        /// <summary>
        /// Changes records in place, so the caller receives the same objects the base returned,
        /// with only null names replaced.
        /// </summary>
        private void SetPropertiesNotNull(List<OriglDataReplace> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<OriglDataReplace, bool>> wherelumbda, out List<OriglDataReplace> list)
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
