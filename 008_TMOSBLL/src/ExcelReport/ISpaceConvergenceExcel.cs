/*
 * Lets an Excel report receive a space convergence setter that is injected into it.
 */
namespace TMOS_BLL.ExcelReport
{
    public interface ISpaceConvergenceExcel
    {
        ISpaceConvergenceSetter SpaceConvergenceSetter { set; get; }
    }
}
