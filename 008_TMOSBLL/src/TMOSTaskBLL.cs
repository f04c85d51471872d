/*
 * Manager for TMOSTask rows. Its List override, on a successful query, replaces null with an empty
 * string in nine text fields, among them TaskName, BaseDir, DefaultTeam, ReportTeam, SettingName,
 * AdjustorName and ReportDir. All other operations come from TMOSDbManager.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public partial class TMOSTaskBLL : TMOSDbManager<TMOSTask>
    {
        public TMOSTaskBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSTaskBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<TMOSTask> list)
        {
            foreach (var item in list)
            {
                item.TaskName = item.TaskName ?? String.Empty;
                item.BaseDir = item.BaseDir ?? String.Empty;
                item.DateTaskName = item.DateTaskName ?? String.Empty;
                item.DefaultTeam = item.DefaultTeam ?? String.Empty;
                item.ReportTeam = item.ReportTeam ?? String.Empty;
                item.REMARK = item.REMARK ?? String.Empty;
                item.SettingName = item.SettingName ?? String.Empty;
                item.AdjustorName = item.AdjustorName ?? String.Empty;
                item.ReportDir = item.ReportDir ?? String.Empty;
            }
        }
        /// <summary>
        /// A false result from the base query is passed straight back with no cleanup, and the out
        /// list is whatever the base produced.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<Func<TMOSTask, bool>> wherelumbda, out List<TMOSTask> list)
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
