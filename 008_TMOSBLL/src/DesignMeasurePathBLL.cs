/*
 * Wraps the generic database manager for DesignMeasurePath. List keeps the base result and, on
 * success, sends the loaded list through SetPropertiesNotNull first.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class DesignMeasurePathBLL : TMOSDbManager<DesignMeasurePath>
    {

        public DesignMeasurePathBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public DesignMeasurePathBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// No property of this type is replaced here, so items pass through unchanged.
        /// </summary>
        private void SetPropertiesNotNull(List<DesignMeasurePath> list)
        {
            foreach (var item in list)
            {
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<DesignMeasurePath, bool>> wherelumbda, out List<DesignMeasurePath> list)
        {
            // On failure the list is passed on as the base left it.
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
