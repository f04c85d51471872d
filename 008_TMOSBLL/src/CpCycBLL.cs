/*
 * Loads CpCyc records through the generic database manager. List adds a pass that turns null text
 * fields into empty strings, but only when the base query reports success, so a failed query
 * leaves the out list untouched by this class.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class CpCycBLL : TMOSDbManager<CpCyc>
    {

        public CpCycBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CpCycBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<CpCyc> list)
        {
            // Requires a non-null list. Seven string fields are normalised in place, and values
            // already set, even empty ones, are kept.
            foreach (var item in list)
            {
                item.CulByPoints = item.CulByPoints ?? string.Empty;
                item.AvgHar = item.AvgHar ?? string.Empty;
                item.CorrectAzimuth = item.CorrectAzimuth ?? string.Empty;
                item.AvgVar = item.AvgVar ?? string.Empty;
                item.EncrypCode = item.EncrypCode ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<CpCyc, bool>> wherelumbda, out List<CpCyc> list)
        {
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
