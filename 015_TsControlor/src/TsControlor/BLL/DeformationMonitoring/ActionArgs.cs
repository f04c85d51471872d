namespace TsControlor.BLL.DeformationMonitoring
{
    public class ActionArgs
    {
        public bool IsCancelAction { get; set; } = false;
        public string CancelReason { get; set; } = string.Empty;
    }
}
