/*
 * Chart types offered for Excel export; each member takes the EPPlus eChartType value of the same
 * name, so a cast converts it directly.
 */
using OfficeOpenXml.Drawing.Chart;

namespace AlveTix.Excel
{
    /// <summary>
    /// Excel图表类型；数值与EPPlus的eChartType一致（EPPlusHelper.ToChartType直接转换）
    /// </summary>
    public enum ChartType
    {
        ColumnClustered = eChartType.ColumnClustered,
        Line = eChartType.Line,
        LineMarkers = eChartType.LineMarkers,
        XYScatterSmooth = eChartType.XYScatterSmooth,
    }
}
