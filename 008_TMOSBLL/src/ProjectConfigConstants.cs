/*
 * Integer codes for prism types and for measurement timing types; within each group the values run
 * from 0 to 2.
 */
using QuariLor;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuataLor;

namespace TMOS_BLL
{
    public static class ProjectConfigConstants
    {
        public const int PRISM_TYPE_PRISM = 0;
        public const int PRISM_TYPE_TAP = 1;

        /// <summary>
        /// 无反
        /// </summary>
        public const int PRISM_TYPE_NONE = 2;

        /// <summary>
        /// The timing codes are independent of the prism codes, so 0 means something different in
        /// each group.
        /// </summary>
        public const int TIME_TYPE_IMMEDIATE = 0;

        public const int TIME_TYPE_TIMING = 1;

        public const int TIME_TYPE_INTERVAL = 2;

    }
}
