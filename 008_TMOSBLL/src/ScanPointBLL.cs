/*
 * Data access for ScanPoint records through the shared base class, adding no queries of its own.
 * The constructors forward the database name, and optionally an account, to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ScanPointBLL : TMOSDbManager<ScanPoint>
    {
        public ScanPointBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public ScanPointBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<ScanPoint> list)
        {
            foreach (var item in list)
            {
            }
        }
        /// <summary>
        /// Success and the list both come from the base query.
        /// </summary>
        public override bool List(Expression<Func<ScanPoint, bool>> wherelumbda, out List<ScanPoint> list)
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
