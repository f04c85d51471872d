/*
 * Stores one argument string per task and adjustor name, and returns listed rows with null text
 * fields replaced by empty strings, so callers can read them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public partial class AdjustorArgsBLL : TMOS_DAL.TMOSDbManager<AdjustorArgs>
    {
        /// <summary>
        /// Replaces rather than edits: every row for this task and adjustor name is deleted, then
        /// one new row is inserted. The result is that of the insert alone, because the outcome of
        /// the delete is not checked.
        /// </summary>
        public bool Update(long taskId, string adjustorName, string args)
        {
            base.Delete(t => t.TaskId == taskId && t.AdjustorName == adjustorName);

            return base.Add(new AdjustorArgs()
            {
                TaskId = taskId,
                AdjustorName = adjustorName,
                UserData = args
            });
        }

        public AdjustorArgsBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public AdjustorArgsBLL(string db) : base(db)
        {
        }

        private void SetPropertiesNotNull(List<AdjustorArgs> list)
        {
            foreach (var item in list)
            {
                item.AdjustorName = item.AdjustorName ?? string.Empty;
                item.UserData = item.UserData ?? string.Empty;
            }
        }

        public override bool List(Expression<Func<AdjustorArgs, bool>> wherelumbda, out List<AdjustorArgs> list)
        {
            if (base.List(wherelumbda, out list))
            {
                // Runs only after a successful base query; on failure the list is passed back as
                // the base query left it.
                SetPropertiesNotNull(list);
                return true;
            }
            else
                return false;
        }
    }
}
