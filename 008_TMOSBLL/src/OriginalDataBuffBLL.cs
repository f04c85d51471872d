/*
 * Reads OriginalDataBuff records via the generic database manager. List forwards the filter to the
 * base and, only when that succeeds, turns null text fields into empty strings, so the loaded
 * records can be read without null checks.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class OriginalDataBuffBLL : TMOSDbManager<OriginalDataBuff>
    {

        public OriginalDataBuffBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public OriginalDataBuffBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<OriginalDataBuff> list)
        {
            // Five string fields are checked; a null POINT_HAR becomes "" and a stored value is
            // kept.
            foreach (var item in list)
            {
                item.EncrypCode = item.EncrypCode ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.POINT_HAR = item.POINT_HAR ?? string.Empty;
                item.POINT_VAR = item.POINT_VAR ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<OriginalDataBuff, bool>> wherelumbda, out List<OriginalDataBuff> list)
        {
            // A false base result is passed straight back.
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
