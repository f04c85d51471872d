/*
 * One-method contract that applies space convergence settings; it takes no arguments and returns
 * nothing.
 */
namespace TMOS_BLL.ExcelReport
{
    public interface ISpaceConvergenceSetter
    {
        void SetSpaceConvergencMate();
    }
}
