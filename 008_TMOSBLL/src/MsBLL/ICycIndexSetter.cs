/*
 * Sets the cycle index on the running parameters before a cycle starts.
 */
using QuariLor;
using TMOS_BLL.MsBLL;

namespace TMOS_BLL.MsBLL
{
    public interface ICycIndexSetter
    {
        void SetCycIndexBeforeCycStart(RuningParameter runingParameter);
    }
}
