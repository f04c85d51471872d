/*
 * Exception type for a missing-data condition, built from a message only.
 */
using System;

namespace TMOS_BLL.DataBrowseBLL
{
    public class NoDataException:Exception
    {
        public NoDataException(string msg) : base(msg) { }
    }
}
