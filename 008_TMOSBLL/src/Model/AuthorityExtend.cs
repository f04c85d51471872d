/*
 * Extension that reports whether an authority limits which instruments may connect, either by
 * instrument IDs or by a single allowed instrument type.
 */
using WupiConmuniation;

namespace TMOS_BLL.Model
{
    public static class AuthorityExtend
    {
        /// <summary>
        /// 务限制仪器型号及编号
        /// </summary>
        /// <param name="authority"></param>
        /// <returns></returns>
        public static bool RestrictIntrumentTypeOrId(this Authority authority)
        {
            if (authority == null)
            {
                return false;
            }

            // Only exactly one allowed type counts as a limit. Two or more allowed types are
            // treated as no limit.
            return (authority.AllowInstrumentIDs.Count != 0) || (authority.AllowInstrumentTypes.Count != 0 && authority.AllowInstrumentTypes.Count < 2);
        }
    }
}
