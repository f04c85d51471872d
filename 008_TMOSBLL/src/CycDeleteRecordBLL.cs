/*
 * Reads CycDeleteRecord rows through the generic database manager and, after a successful List
 * query, makes sure each record's Remark is a string rather than null.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using AlveTix;
using System;

namespace TMOS_BLL
{
    public class CycDeleteRecordBLL : TMOSDbManager<CycDeleteRecord>
    {

        public CycDeleteRecordBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CycDeleteRecordBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<CycDeleteRecord> list)
        {
            // A null Remark becomes "" in place; an existing remark is left alone.
            foreach (var item in list)
            {
                item.Remark = item.Remark ?? string.Empty;
            }
        }



        public override bool List(System.Linq.Expressions.Expression<System.Func<CycDeleteRecord, bool>> wherelumbda, out List<CycDeleteRecord> list)
        {
            // The base result decides the return value; this override does not turn success into
            // failure.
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
