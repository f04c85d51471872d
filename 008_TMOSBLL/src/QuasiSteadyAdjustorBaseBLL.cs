/*
 * Data access for QuasiSteadyAdjustorBase records, one per task and cycle, each naming a reference
 * in ReferCoord. List turns a null ReferCoord into an empty string. GetModel fetches the record
 * for a task and cycle, and creates it with a default reference when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class QuasiSteadyAdjustorBaseBLL : TMOSDbManager<QuasiSteadyAdjustorBase>
    {
        public QuasiSteadyAdjustorBaseBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public QuasiSteadyAdjustorBaseBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<QuasiSteadyAdjustorBase> list)
        {
            foreach (var item in list)
            {
                item.ReferCoord = item.ReferCoord ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<QuasiSteadyAdjustorBase, bool>> wherelumbda, out List<QuasiSteadyAdjustorBase> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When a record is created, the returned bool is the insert's result, and baseRecord holds
        /// the new object even if that insert fails.
        /// </summary>
        public bool GetModel(long taskId, int cyc, string defaultBase, out QuasiSteadyAdjustorBase baseRecord)
        {
            if (GetModel(p => p.CYC == cyc && p.TaskId == taskId, out baseRecord))
            {
                return true;
            }
            else
            {
                baseRecord = new QuasiSteadyAdjustorBase() { TaskId = taskId, CYC = cyc, ReferCoord = defaultBase };
                return Add(baseRecord);
            }
        }
    }
}
