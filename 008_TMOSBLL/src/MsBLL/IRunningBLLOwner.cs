namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// The window that owns RunningBLL: it answers the questions the task starters ask before a
    /// task starts (how to resume, which instruments, how to set a flowing network, which cycle to re-measure).
    /// </summary>
    public interface IRunningBLLOwner : IResumeTaskProcesser, IMulStFixTaskOwner, IMutStFlowTaskOwner, ISigleStBcOwner
    {
    }
}
