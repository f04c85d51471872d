/*
 * Wraps the generic database manager for wind-speed and rainfall provider records so that listing
 * them turns null ProviderName and UserData values into empty strings. Each class queries through
 * the base List, then cleans the returned rows only when that call reports success. Both classes
 * follow the same pattern.
 */
using AlveTix;
using System.Collections.Generic;
using System.Data.SqlClient;
using TMOS_DAL;
using TMOS_DAL.MODEL;


namespace TMOS_BLL
{
    public class WindSpeedProviderInfoBLL : TMOSDbManager<WindSpeedProviderInfo>
    {
        public WindSpeedProviderInfoBLL(string db, IDBAccount dBAccount): base(db, dBAccount)
        {
        }

        public WindSpeedProviderInfoBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// Changes the records in place rather than building new ones, so the caller's list holds
        /// the cleaned objects.
        /// </summary>
        void SetPropertiesNotNull(List<WindSpeedProviderInfo> list)
        {
            foreach (var vm in list)
            {
                vm.ProviderName = vm.ProviderName ?? string.Empty;
                vm.UserData = vm.UserData ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<WindSpeedProviderInfo, bool>> wherelumbda, out List<WindSpeedProviderInfo> list)
        {
            // When the base query fails, whatever list it produced is passed back untouched and
            // false is returned.
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else return false;
        }
    }

    public class RainFallProviderInfoBLL : TMOSDbManager<RainFallProviderInfo>
    {
        public RainFallProviderInfoBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public RainFallProviderInfoBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// Same cleaning as the wind-speed class, applied to rainfall records.
        /// </summary>
        void SetPropertiesNotNull(List<RainFallProviderInfo> list)
        {
            foreach (var vm in list)
            {
                vm.ProviderName = vm.ProviderName ?? string.Empty;
                vm.UserData = vm.UserData ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<RainFallProviderInfo, bool>> wherelumbda, out List<RainFallProviderInfo> list)
        {
            // Cleaning runs only after a successful base query, as above.
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else return false;
        }
    }

}
