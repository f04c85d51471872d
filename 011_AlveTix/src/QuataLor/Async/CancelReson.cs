/*
 * Reason an async operation was cancelled: an inner timeout, disposal, or none, valued 0 to 2.
 */
namespace QuataLor.Async
{
    public enum CancelReson
    {
        InnerTimeOut, DisposeCancel, None
    }
}
