/*
 * Data access for SendDataFailRecord records through the shared base class, adding no queries of
 * its own. The constructors forward the database name, and optionally an account, to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SendDataFailRecordBLL : TMOSDbManager<SendDataFailRecord>
    {
        public SendDataFailRecordBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public SendDataFailRecordBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<SendDataFailRecord> list)
        {
            foreach (var item in list)
            {
            }
        }
        /// <summary>
        /// The returned flag and the list are those produced by the base query.
        /// </summary>
        public override bool List(Expression<Func<SendDataFailRecord, bool>> wherelumbda, out List<SendDataFailRecord> list)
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
