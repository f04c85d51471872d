/*
 * Data access for ReportPointNameReplace records, each with a SourcePointName and a
 * TargetPointName. A successful List replaces either name with an empty string where it came back
 * null, so the returned records hold no null in those two fields.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ReportPointNameReplaceBLL : TMOSDbManager<ReportPointNameReplace>
    {
        public ReportPointNameReplaceBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public ReportPointNameReplaceBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<ReportPointNameReplace> list)
        {
            foreach (var item in list)
            {
                item.SourcePointName = item.SourcePointName ?? string.Empty;
                item.TargetPointName = item.TargetPointName ?? string.Empty;
            }
        }
        /// <summary>
        /// The base result is passed through, and normalization runs only on success.
        /// </summary>
        public override bool List(Expression<Func<ReportPointNameReplace, bool>> wherelumbda, out List<ReportPointNameReplace> list)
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
