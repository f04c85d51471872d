/*
 * Manager for Instrument rows. Its List override runs the base query and, when that succeeds,
 * replaces null with an empty string in nine text fields: Remark, CmnModuleType, PowerControlName,
 * Name, COM, LocalIP, RemoteIP, BluetoothDeviceName and BluetoothAddress. Callers can then read
 * these fields without null checks.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class InstrumentBLL : TMOSDbManager<Instrument>
    {
        public InstrumentBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public InstrumentBLL(string db) : base(db)
        {
        }

        private void SetPropertiesNotNull(List<Instrument> list)
        {
            foreach (Instrument item in list)
            {
                item.Remark = item.Remark ?? String.Empty;
                item.CmnModuleType = item.CmnModuleType ?? String.Empty;
                item.PowerControlName = item.PowerControlName ?? String.Empty;
                item.Name = item.Name ?? String.Empty;
                item.COM = item.COM ?? String.Empty;
                item.LocalIP = item.LocalIP ?? String.Empty;
                item.RemoteIP = item.RemoteIP ?? String.Empty;
                item.BluetoothDeviceName = item.BluetoothDeviceName ?? String.Empty;
                item.BluetoothAddress = item.BluetoothAddress ?? String.Empty;
            }
        }

        /// <summary>
        /// When the query fails, the out list is passed through as the base left it and no cleanup
        /// runs. Only a true result gets the empty-string pass.
        /// </summary>
        public override bool List(Expression<Func<Instrument, bool>> wherelumbda, out List<Instrument> list)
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
