/*
 * Wraps the data-access base for AlarmValue records and changes only how lists come back: after
 * the base List reports success, each record's ALarmValueName is set to an empty string if it was
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class AlarmValueBLL : TMOSDbManager<AlarmValue>
    {
        public AlarmValueBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public AlarmValueBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<AlarmValue> list)
        {
            foreach (var item in list)
            {
                item.ALarmValueName = item.ALarmValueName ?? string.Empty;
            }
        }
        /// <summary>
        /// On failure the base result is returned as is, and no record is normalized.
        /// </summary>
        public override bool List(Expression<Func<AlarmValue, bool>> wherelumbda, out List<AlarmValue> list)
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
