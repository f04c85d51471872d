/*
 * Error-point store whose AddRange discards the given points and reports success, so batch inserts
 * through it write nothing.
 */
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    class BcErrordBLL : errorPoint_BLL
    {
        public BcErrordBLL(string DB) : base(DB)
        {
        }

        public override bool AddRange(IEnumerable<ErrorPoint> list)
        {
            return true;
        }
    }
}
