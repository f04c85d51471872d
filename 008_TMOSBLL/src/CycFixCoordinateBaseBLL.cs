/*
 * Wraps the generic database manager for CycFixCoordinateBase records so that list queries return
 * them with POINT_NAME, StationName and Name set to empty strings instead of null.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class CycFixCoordinateBaseBLL : TMOSDbManager<CycFixCoordinateBase>
    {

        public CycFixCoordinateBaseBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CycFixCoordinateBaseBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Runs in place over the list that base.List filled; any of the three fields already
        /// holding text keeps it.
        /// </summary>
        private void SetPropertiesNotNull(List<CycFixCoordinateBase> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
                item.Name = item.Name ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<CycFixCoordinateBase, bool>> wherelumbda, out List<CycFixCoordinateBase> list)
        {
            if (base.List(wherelumbda, out list))
            {
                // Reached only when the base query succeeded.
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
