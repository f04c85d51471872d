/*
 * Wraps the AutoReportRegist table manager so that rows returned by a successful List call have
 * SettingName, ReportName and UserData set to non-null values. All other operations come unchanged
 * from TMOSDbManager.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class AutoReportRegistBLL : TMOSDbManager<AutoReportRegist>
    {
        public AutoReportRegistBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public AutoReportRegistBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Replaces null text fields with empty strings on the loaded objects in place. An empty
        /// list leaves nothing to do.
        /// </summary>
        private void SetPropertiesNotNull(List<AutoReportRegist> list)
        {
            foreach (var item in list)
            {
                item.SettingName = item.SettingName ?? String.Empty;
                item.ReportName = item.ReportName ?? String.Empty;
                item.UserData = item.UserData ?? String.Empty;

            }
        }
        /// <summary>
        /// The cleanup runs only when the base query reports success. On false, the out list is
        /// returned as the base set it.
        /// </summary>
        public override bool List(Expression<Func<AutoReportRegist, bool>> wherelumbda, out List<AutoReportRegist> list)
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
