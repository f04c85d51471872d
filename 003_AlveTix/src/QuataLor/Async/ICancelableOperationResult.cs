/*
 * Result types implementing this let callers read and reassign their cancel reason.
 */
namespace QuataLor.Async
{
    /// <summary>
    /// 可取消操作的结果：取消时不抛异常，通过CancelReson向后传达
    /// </summary>
    public interface ICancelableOperationResult
    {
        CancelReson CancelReson { get; set; }
    }
}
