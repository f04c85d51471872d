/*
 * Data access for ResectionRecord records through the shared base class. After a successful List,
 * a null POINT_NAME or ResectionRecordId on any record becomes an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ResectionRecordBLL : TMOSDbManager<ResectionRecord>
    {
        public ResectionRecordBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public ResectionRecordBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<ResectionRecord> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.ResectionRecordId = item.ResectionRecordId ?? string.Empty;
            }
        }
        /// <summary>
        /// False from the base is returned unchanged, and the list is not touched here.
        /// </summary>
        public override bool List(Expression<Func<ResectionRecord, bool>> wherelumbda, out List<ResectionRecord> list)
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
