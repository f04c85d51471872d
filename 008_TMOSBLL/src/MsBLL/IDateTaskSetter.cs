/*
 * Initializes the date task from the running parameters and reports failure through
 * CommonExecuteResult.
 */
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IDateTaskSetter
    {
        CommonExecuteResult InitialDateTask(RuningParameter runingParameter);
    }
}
