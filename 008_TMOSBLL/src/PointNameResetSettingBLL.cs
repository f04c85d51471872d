/*
 * Data access for PointNameResetSetting records, each holding a SourcePointName and a
 * TargetPointName. A successful List replaces either name with an empty string wherever it came
 * back null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointNameResetSettingBLL : TMOSDbManager<PointNameResetSetting>
    {
        public PointNameResetSettingBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointNameResetSettingBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<PointNameResetSetting> list)
        {
            foreach (var item in list)
            {
                item.SourcePointName = item.SourcePointName ?? string.Empty;
                item.TargetPointName = item.TargetPointName ?? string.Empty;
            }
        }
        /// <summary>
        /// Normalization runs only after the base query succeeds; otherwise false is returned at
        /// once.
        /// </summary>
        public override bool List(Expression<Func<PointNameResetSetting, bool>> wherelumbda, out List<PointNameResetSetting> list)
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
