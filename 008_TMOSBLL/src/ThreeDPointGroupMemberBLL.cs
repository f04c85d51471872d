/*
 * Wraps TMOSDbManager for ThreeDPointGroupMember rows, the member table used by
 * ThreeDPointGroupBLL. Only the filtered List query is overridden: every row of a successful query
 * has a null POINT_NAME replaced by an empty string.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ThreeDPointGroupMemberBLL : TMOSDbManager<ThreeDPointGroupMember>
    {
		public ThreeDPointGroupMemberBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public ThreeDPointGroupMemberBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<ThreeDPointGroupMember> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var threeDPointGroupMember in list)
            {
                // Only null names are replaced, and only on the objects returned; nothing is
                // saved.
                threeDPointGroupMember.POINT_NAME = threeDPointGroupMember.POINT_NAME?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<ThreeDPointGroupMember, bool>> wherelumbda, out List<ThreeDPointGroupMember> list)
        {
            // The pass is skipped and false returned when the base query fails.
            var ret = base.List(wherelumbda, out list);
            if (ret)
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
