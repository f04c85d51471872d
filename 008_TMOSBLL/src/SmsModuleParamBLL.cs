/*
 * Manager for SMS module settings that are used as a single record. Get returns the first row with
 * a positive ID or, when none is found, inserts a new default row and returns it. List blanks null
 * text fields after a successful query.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SMSModuleParamBLL : TMOSDbManager<SMSModuleParam>
    {
        public SMSModuleParamBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public SMSModuleParamBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// Covers seven text fields, including COM, Uid, PassWord and Parmeters, replacing null
        /// with an empty string on each object in place.
        /// </summary>
        private void SetPropertiesNotNull(List<SMSModuleParam> list)
        {
            foreach (SMSModuleParam item in list)
            {
                item.ComSmsHardwareType = item.ComSmsHardwareType ?? String.Empty;
                item.COM = item.COM ?? String.Empty;
                item.Platform = item.Platform ?? String.Empty;
                item.Uid = item.Uid ?? String.Empty;
                item.PassWord = item.PassWord ?? String.Empty;
                item.Name = item.Name ?? String.Empty;
                item.Parmeters = item.Parmeters ?? String.Empty;

            }
        }

        public override bool List(System.Linq.Expressions.Expression<Func<SMSModuleParam, bool>> wherelumbda, out List<SMSModuleParam> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The new object is returned whatever Add reports. Null comes back only when GetModel or
        /// Add throws, and that exception is then kept in LastException.
        /// </summary>
        public SMSModuleParam Get()
        {
            try
            {
                if (this.GetModel((s) => s.ID > 0, out SMSModuleParam model))
                {
                    return model;
                }
                SMSModuleParam m = new SMSModuleParam();
                this.Add(m);
                return m;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }

        }
    }
}
