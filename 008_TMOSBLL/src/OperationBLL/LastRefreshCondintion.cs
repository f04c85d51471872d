/*
 * Records the cycle range and task of the last table refresh, along with the getters already
 * updated under that condition.
 */
using AlveTix;
using System.Collections.Generic;
using TMOS_BLL.OperationBLL.DataBrowse;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 这是高速制表控件更新条件，为了其它区域刷新区分开来
    /// </summary>
    class LastRefreshCondintion
    {
        public int SelectedMinCyc { get;  set; }
        public int SelectedMaxCyc { get;  set; }
        public long TaskId { get;  set; }
        /// <summary>
        /// Get-only and created with the object, so callers add or clear entries but cannot swap
        /// the list.
        /// </summary>
        public List<BaseTableGetter> HaveUpdateRefreshers { get  ;    }= new List<BaseTableGetter>();
    }
}
