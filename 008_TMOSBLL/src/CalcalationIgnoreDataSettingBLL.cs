/*
 * Wraps the generic database manager for CalcalationIgnoreDataSetting records. List forwards the
 * filter to the base and, when the query succeeds, hands the loaded list to SetPropertiesNotNull
 * before returning true.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class CalcalationIgnoreDataSettingBLL : TMOSDbManager<CalcalationIgnoreDataSetting>
    {

        public CalcalationIgnoreDataSettingBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CalcalationIgnoreDataSettingBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Replaces no property for this type, so items are returned exactly as loaded.
        /// </summary>
        private void SetPropertiesNotNull(List<CalcalationIgnoreDataSetting> list)
        {
            foreach (var item in list)
            {
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<CalcalationIgnoreDataSetting, bool>> wherelumbda, out List<CalcalationIgnoreDataSetting> list)
        {
            // A false result skips post-processing and passes the list on as the base left it.
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
