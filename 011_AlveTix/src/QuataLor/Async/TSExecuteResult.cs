/*
 * Result types that implement ICancelableOperationResult, so CancelableOperation passes them on
 * after a cancel instead of throwing. They record whether the operation was cancelled and why. The
 * generic form adds Content and shared ready-made results for cancel, timeout, lost connection and
 * success.
 */
using System;
using QuariLor;

namespace QuataLor.Async
{
    public class TSExecuteResult : CommonExecuteResult, ICancelableOperationResult
    {
        public CancelReson CancelReson { get; set; } = CancelReson.None;

        public TSExecuteResult()
        {
        }

        public TSExecuteResult(Exception ex) : base(ex)
        {
        }

        public TSExecuteResult(CommonExecuteResult ex) : base(ex)
        {
        }

        protected bool IsCancel { get; set; }

        /// <summary>
        /// True only when IsCancel is set as well; a result that has just its CancelReson set stays
        /// false.
        /// </summary>
        public bool IsOutterCancel => IsCancel && CancelReson == CancelReson.DisposeCancel;

        public bool IsTimeOutCancel => IsCancel && CancelReson == CancelReson.InnerTimeOut;

        /// <summary>
        /// Static readonly: every use refers to the same instance.
        /// </summary>
        public static readonly TSExecuteResult OPERATION_CANCEL_RESULT =
            new TSExecuteResult(new Exception(FormatHelper.GetWord("ExecutionCancel")))
            {
                CancelReson = CancelReson.DisposeCancel,
                IsCancel = true
            };

        public static readonly CommonExecuteResult OPERATION_TIMEOUT_RESULT =
            new TSExecuteResult(new Exception(FormatHelper.GetWord("ExecutionTimeOut")))
            {
                CancelReson = CancelReson.InnerTimeOut,
                IsCancel = true
            };
    }

    public class TSExecuteResult<T> : TSExecuteResult, ICancelableOperationResult
    {
        public T Content { get; set; }

        public TSExecuteResult(Exception ex) : base(ex)
        {
        }

        public TSExecuteResult(CommonExecuteResult ex) : base(ex)
        {
        }

        /// <summary>
        /// Copies Content, IsSuccess and InnerException over whatever the base constructor set.
        /// </summary>
        public TSExecuteResult(CommonExecuteResult<T> ex) : base((CommonExecuteResult)ex)
        {
            Content = ex.Content;
            IsSuccess = ex.IsSuccess;
            InnerException = ex.InnerException;
        }

        public TSExecuteResult(T content)
        {
            Content = content;
            IsSuccess = true;
        }

        public TSExecuteResult<T> SetContent(T content)
        {
            Content = content;
            IsSuccess = true;
            return this;
        }

        /// <summary>
        /// new hides the base field, so TSExecuteResult&lt;T&gt;.OPERATION_CANCEL_RESULT has the
        /// generic type that ToTsExecuteResult returns.
        /// </summary>
        public new static readonly TSExecuteResult<T> OPERATION_CANCEL_RESULT =
            new TSExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionCancel")))
            {
                CancelReson = CancelReson.DisposeCancel,
                IsCancel = true
            };

        /// <summary>
        /// Not a cancel: IsCancel is false, so IsOutterCancel and IsTimeOutCancel are both false.
        /// </summary>
        public static readonly TSExecuteResult<T> CONNECT_BREAK_RESULT =
            new TSExecuteResult<T>(new Exception("设备未连接"))
            {
                IsCancel = false
            };

        public static readonly TSExecuteResult<T> Success =
            new TSExecuteResult<T>(default(T))
            {
                IsSuccess = true
            };

        public new static readonly TSExecuteResult<T> OPERATION_TIMEOUT_RESULT =
            new TSExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionTimeOut")))
            {
                CancelReson = CancelReson.InnerTimeOut,
                IsCancel = true
            };
    }
}
