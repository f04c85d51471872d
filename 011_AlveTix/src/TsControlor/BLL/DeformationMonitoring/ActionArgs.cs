/*
 * Holds a cancel flag and its reason, which default to not cancelled and an empty string.
 */
using QuariLor;
using AlveTix.OtherModel;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    public class ActionArgs
    {
        public bool IsCancelAction { get; set; } = false;
        public string CancelReason { get; set; } = string.Empty;
    }
}
