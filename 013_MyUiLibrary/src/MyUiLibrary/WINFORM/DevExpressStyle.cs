/*
 * Applies display settings to DevExpress grid views: one method optionally groups by a column,
 * makes the grid read-only, centers cells and formats date columns, and the other subscribes a
 * handler that tints alternate rows.
 */
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Linq;

namespace MyUiLibrary.WINFORM
{
    public class DevExpressStyle
    {
        public static void SetGroupColumnsAndDateTypeColumnDisplay(GridView dgv, string groupColum)
        {
            // An unbound or empty grid is left unstyled, so call after data is loaded.
            if (dgv.DataSource == null)
            {
                return;
            }
            if(dgv.RowCount < 1)
            {
                return;
            }
            if (!string.IsNullOrEmpty(groupColum))
            {
                // Columns are matched by Name; when none matches, no grouping happens.
                if (dgv.Columns.ToList().Exists(s => s.Name == groupColum))//如果存在这个列则分組
                {
                    dgv.Columns.ToList().Find(s => s.Name == groupColum).GroupIndex = 0;//分組
                }
            }
           
            dgv.OptionsBehavior.Editable = false;
            dgv.GroupRowHeight = 30;
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                dgv.Columns[i].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;//居中
                //寻找列有没有日期
                if (dgv.Columns[i].ColumnType == typeof(DateTime))
                {
                    dgv.Columns[i].DisplayFormat.FormatString = "yyyy/MM/dd HH:mm";//日期格式
                }
            }
        }
        /// <summary>
        /// Each call adds another subscription, so call it once per view.
        /// </summary>
        public static void GvDefaultStyle_(GridView dgv)
        {
            dgv.RowCellStyle += Dgv_RowCellStyle;
        }

        private static void Dgv_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Example: rows 0, 2 and 4 get the light tint, rows 1 and 3 keep the default.
            if (e.RowHandle % 2 == 0)
            {
                e.Appearance.BackColor = System.Drawing.Color.FromArgb(232, 246, 245);
            }
        }
    }
}
