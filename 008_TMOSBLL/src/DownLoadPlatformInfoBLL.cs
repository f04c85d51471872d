/*
 * Reads DownLoadPlatformInfo records through the generic database manager and, when a List query
 * succeeds, fills each of ten null connection, credential, URL and format strings with an empty
 * string. Callers of List can then use these values directly. The constructors only pass the
 * database name and optional account to the base.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using AlveTix;
using TsControlor;

namespace TMOS_BLL
{
    public class DownLoadPlatformInfoBLL : TMOSDbManager<DownLoadPlatformInfo>
    {

        public DownLoadPlatformInfoBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public DownLoadPlatformInfoBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<DownLoadPlatformInfo> list)
        {
            // Only null is replaced: a null Url becomes "", while a stored Url is untouched. A
            // null list would throw here.
            foreach (var item in list)
            {
                item.LocalIp = item.LocalIp ?? string.Empty;
                item.PlatformName = item.PlatformName ?? string.Empty;
                item.Ip = item.Ip ?? string.Empty;
                item.UserName = item.UserName ?? string.Empty;
                item.PassWord = item.PassWord ?? string.Empty;
                item.UserData = item.UserData ?? string.Empty;
                item.Url = item.Url ?? string.Empty;
                item.CycDataUrl = item.CycDataUrl ?? string.Empty;
                item.OrglDFormat = item.OrglDFormat ?? string.Empty;
                item.ResultDFormat = item.ResultDFormat ?? string.Empty;
            }
        }

        public override bool List(System.Linq.Expressions.Expression<System.Func<DownLoadPlatformInfo, bool>> wherelumbda, out List<DownLoadPlatformInfo> list)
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
