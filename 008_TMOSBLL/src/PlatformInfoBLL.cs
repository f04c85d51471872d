/*
 * Manager for PlatformInfo rows. Its List override queries through the base manager and then, only
 * on success, sets each null among nine text fields to an empty string. These include UserName,
 * PassWord, Url, CycDataUrl, OrglDFormat and ResultDFormat.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PlatformInfoBLL : TMOSDbManager<PlatformInfo>
    {
        public PlatformInfoBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public PlatformInfoBLL(string db) : base(db)
        {
        }
        /// <summary>
        /// Mutates the listed objects in place and writes nothing back to the database. A new
        /// string field on PlatformInfo needs its own line here to get the same treatment.
        /// </summary>
        private void SetPropertiesNotNull(List<PlatformInfo> list)
        {
            foreach (var item in list)
            {
                item.PlatformName = item.PlatformName ?? String.Empty;
                item.Ip = item.Ip ?? String.Empty;
                item.UserName = item.UserName ?? String.Empty;
                item.PassWord = item.PassWord ?? String.Empty;
                item.UserData = item.UserData ?? String.Empty;
                item.Url = item.Url ?? String.Empty;
                item.CycDataUrl = item.CycDataUrl ?? String.Empty;
                item.OrglDFormat = item.OrglDFormat ?? String.Empty;
                item.ResultDFormat = item.ResultDFormat ?? String.Empty;
            }
        }
        public override bool List(Expression<Func<PlatformInfo, bool>> wherelumbda, out List<PlatformInfo> list)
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
