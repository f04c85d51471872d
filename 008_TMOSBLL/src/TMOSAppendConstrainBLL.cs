/*
 * Wraps the generic database manager for TMOSAppendConstrain. A successful List query passes its
 * results through SetPropertiesNotNull before returning true, and a failed one returns false at
 * once.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class TMOSAppendConstrainBLL : TMOSDbManager<TMOSAppendConstrain>
    {

        public TMOSAppendConstrainBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSAppendConstrainBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Replaces no property for this type, so items come back as loaded.
        /// </summary>
        private void SetPropertiesNotNull(List<TMOSAppendConstrain> list)
        {
            foreach (var item in list)
            {
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<TMOSAppendConstrain, bool>> wherelumbda, out List<TMOSAppendConstrain> list)
        {
            // The list must be non-null whenever the base reports success.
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
