/*
 * Groups LackDay entries; each instance stands for one run of consecutive days with no data.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TMOS_BLL.DataBrowseBLL
{
    [Description("每个timeRange代表连续没有数据的几天")]
    public class TimeRange
    {
        public List<LackDay> Days { get; } = new List<LackDay>();
    }
}
