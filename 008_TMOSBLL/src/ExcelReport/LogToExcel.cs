/*
 * Extension that writes a text block into a worksheet starting at the caller's row and moves that
 * row past what it wrote. One-line text becomes a single merged, styled cell spanning columns 0–2.
 * Multi-line text is split into whitespace-separated tokens, one token per column, one row per
 * line.
 */
using AlveTix.Excel;
using System;

namespace TMOS_BLL.ExcelReport
{
    public static class LogToExcel
    {
        public static void Log(this EPPlusHelper excel, int sheet, ref int row, string content)
        {
            // Locking on the helper keeps writers that share one workbook from interleaving their
            // rows.
            lock (excel)
            {
                var rowss = content.Split('\n');
                if (rowss.Length == 1)
                {
                    if (!string.IsNullOrEmpty(rowss[0].Trim()))
                    {
                        excel.MergedRegion(row, row, 0, 2, sheet);
                        excel.SetRangeCellStyle(row, row, 0, 2, sheet, 0);
                        excel.SetCellValue(row, 0, rowss[0], sheet);
                    }
                    row++;
                }
                else
                {
                    foreach (var rows in rowss)
                    {
                        var cols = rows.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < cols.Length; i++)
                        {
                            excel.SetCellValue(row, i, cols[i], sheet);
                        }
                        row++;
                    }
                }
            }

        }
    }
}
