/*
 * Loads ApiSmsPowerCtrlParmeter rows through the generic database manager. After each successful
 * List query, it replaces null string properties with empty strings so callers can use them
 * without null checks. The two constructors just forward the database name and optional account to
 * the base.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System;
using AlveTix;

namespace TMOS_BLL
{
    public class ApiSmsPowerCtrlParmeterBLL : TMOSDbManager<ApiSmsPowerCtrlParmeter>
    {

        public ApiSmsPowerCtrlParmeterBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public ApiSmsPowerCtrlParmeterBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// The ?? operator replaces only null: a null Tel becomes "", while " " or any other
        /// non-null text is kept as is. The items are changed in place, so the caller's list holds
        /// the normalised values.
        /// </summary>
        private void SetPropertiesNotNull(List<ApiSmsPowerCtrlParmeter> list)
        {
            foreach (var item in list)
            {
                item.InstrumentName = item.InstrumentName ?? string.Empty;
                item.CMD_PowerOn = item.CMD_PowerOn ?? string.Empty;
                item.CMD_PowerOff = item.CMD_PowerOff ?? string.Empty;
                item.Uid = item.Uid ?? string.Empty;
                item.PassWord = item.PassWord ?? string.Empty;
                item.Parmeters = item.Parmeters ?? string.Empty;
                item.Tel = item.Tel ?? string.Empty;
                item.SmsPlatformName = item.SmsPlatformName ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<ApiSmsPowerCtrlParmeter, bool>> wherelumbda, out List<ApiSmsPowerCtrlParmeter> list)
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
