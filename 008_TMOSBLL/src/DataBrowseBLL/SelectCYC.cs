/*
 * Pairs a cycle number with a flag marking whether it is selected.
 */
namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 选择的周期
    /// </summary>
    public class SelectCYC
    {
        public bool Select { get; set; }
        public int CYC { get; set; }
    }
}
