/*
 * Queries the items that match an expression predicate, returning success as a bool and the
 * matches through an out list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TMOS_BLL
{
    /// <summary>
    /// 按条件查询数据
    /// </summary>
    public interface IListData<T>
    {
        bool List(Expression<Func<T, bool>> where, out List<T> list);
    }
}
