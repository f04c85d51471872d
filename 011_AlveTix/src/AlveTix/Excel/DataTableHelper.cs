/*
 * Deletes, in place, every row of the DataTable that holds DBNull in any column. The row index
 * advances only past rows that were kept, because RemoveAt shifts the next row into the current
 * index.
 */
using System.Data;

namespace AlveTix.Excel
{
    public static class DataTableHelper
    {
        /// <summary>
        /// 去除DataTable中含有空值的行
        /// </summary>
        /// <param name="dt"></param>
        static public void RemoveNullRow(this DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count;)
            {
                var needRemove = false;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Rows[i][j] == System.DBNull.Value)
                    {
                        dt.Rows.RemoveAt(i);
                        needRemove = true;
                        break;
                    }
                }
                if (!needRemove) i++;
            }
        }
    }
}
