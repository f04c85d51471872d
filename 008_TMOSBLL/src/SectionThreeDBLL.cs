/*
 * Data access for SectionThreeD records through the shared base class. A successful List replaces
 * each record's null NAME with an empty string before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SectionThreeDBLL : TMOSDbManager<SectionThreeD>
    {
        public SectionThreeDBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public SectionThreeDBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<SectionThreeD> list)
        {
            foreach (var item in list)
            {
                item.NAME = item.NAME ?? string.Empty;
               
            }
        }
        /// <summary>
        /// When the base query reports failure, false is returned and no record is changed.
        /// </summary>
        public override bool List(Expression<Func<SectionThreeD, bool>> wherelumbda, out List<SectionThreeD> list)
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
