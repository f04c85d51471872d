/*
 * Manager for TaskInstrument rows. Its List override, on success, replaces a null StationName,
 * TeamName or BaseDir with an empty string on each returned object in place.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TaskInstrumentBLL : TMOSDbManager<TaskInstrument>
    {
        public TaskInstrumentBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TaskInstrumentBLL(string db) : base(db)
        {
        }

        private void SetPropertiesNotNull(List<TaskInstrument> list)
        {
            foreach (TaskInstrument item in list)
            {
                item.StationName = item.StationName ?? String.Empty;
                item.TeamName = item.TeamName ?? String.Empty;
                item.BaseDir = item.BaseDir ?? String.Empty;
            }
        }

        /// <summary>
        /// The cleanup runs only when the base query reports success. Otherwise the method returns
        /// false and the list stays as the base set it.
        /// </summary>
        public override bool List(Expression<Func<TaskInstrument, bool>> wherelumbda, out List<TaskInstrument> list)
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
