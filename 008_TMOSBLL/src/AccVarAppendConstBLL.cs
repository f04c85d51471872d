/*
 * Wraps the generic database manager for AccVarAppendConst so that a successful List query runs
 * its results through SetPropertiesNotNull before returning them.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class AccVarAppendConstBLL : TMOSDbManager<AccVarAppendConst>
    {

        public AccVarAppendConstBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public AccVarAppendConstBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// No property of this type is replaced, so items leave as loaded.
        /// </summary>
        private void SetPropertiesNotNull(List<AccVarAppendConst> list)
        {
            foreach (var item in list)
            {
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<AccVarAppendConst, bool>> wherelumbda, out List<AccVarAppendConst> list)
        {
            // The list is touched only on success, and it must then be non-null.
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
