/*
 * Result objects for operations: a success flag plus an optional exception, whose message is
 * exposed as ErrorMessage. Generic subclasses add one or two typed payloads. Constructors taking
 * an exception mark failure, and those taking content mark success. The fluent Set... methods
 * change the same instance and return it so calls can be chained, and the generic subclasses
 * redeclare them with new so that a chain keeps its derived type. Static instances give ready-made
 * results for a lost connection, a cancellation, a timeout and success.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuariLor
{
    public class CommonErrorResult : CommonExecuteResult
    {
        /// <summary>
        /// Wraps the message in a plain Exception, so ErrorMessage returns exactly errorMsg.
        /// </summary>
        public CommonErrorResult(string errorMsg) : base(new Exception(errorMsg))
        {
            this.IsSuccess = false;
        }
    }



    public class CommonExecuteResult
    {
        public bool IsSuccess { get; set; } = false;

        /// <summary>
        /// These are single shared instances with public setters, so calling a Set... method on one
        /// changes it for every holder.
        /// </summary>
        public static readonly CommonExecuteResult CONNECT_BREAK_RESULT = new CommonExecuteResult(new Exception("连接已断开"));
        /// <summary>
        /// The message texts come from FormatHelper.GetWord once, when the class is initialized,
        /// not on each use.
        /// </summary>
        public static readonly CommonExecuteResult OPERATION_CANCEL_RESULT = new CommonExecuteResult(new Exception(FormatHelper.GetWord("ExecutionCancel")));
        public static readonly CommonExecuteResult OPERATION_TIMEOUT_RESULT = new CommonExecuteResult(new Exception(FormatHelper.GetWord("ExecutionTimeOut")));
        public static readonly CommonExecuteResult Success = new CommonExecuteResult() { IsSuccess = true };

        public CommonExecuteResult()
        {
        }

        public CommonExecuteResult(Exception exception)
        {
            this.InnerException = exception;
            IsSuccess = false;
        }

        /// <summary>
        /// Copies only the flag and the exception; Data is not carried over.
        /// </summary>
        public CommonExecuteResult(CommonExecuteResult res)
        {
            IsSuccess = res.IsSuccess;

            InnerException = res.InnerException;
        }

        public Exception InnerException { get; set; }

        /// <summary>
        /// What a failed run could still read (MsDataBLL: the task's cycles and point names).
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Copies both flag and exception from res, so it can just as well turn this result into a
        /// failure.
        /// </summary>
        public CommonExecuteResult SetSuccess(CommonExecuteResult res)
        {
            IsSuccess = res.IsSuccess;

            InnerException = res.InnerException;
            return this;
        }

        public CommonExecuteResult SetInnerExecption(Exception ex)
        {
            this.InnerException = ex;
            IsSuccess = false;
            return this;
        }

        /// <summary>
        /// Takes only the other result's InnerException; if that is null, this result fails with an
        /// empty ErrorMessage.
        /// </summary>
        public CommonExecuteResult SetInnerExecption(CommonExecuteResult ex)
        {
            this.InnerException = ex.InnerException;
            IsSuccess = false;
            return this;
        }

        public CommonExecuteResult SetInnerExecption(string ex)
        {
            this.InnerException = new Exception(ex);
            IsSuccess = false;
            return this;
        }

        /// <summary>
        /// 不会返回为null，至少返回Empty
        /// </summary>
        [Description("不会返回为null，至少返回Empty")]
        public string ErrorMessage
        {
            get
            {
                // A result without an exception, including a failed one, yields string.Empty,
                // never null.
                return InnerException != null ? InnerException.Message : string.Empty;
            }
        }
    }

    public class CommonExecuteResult<T1, T2> : CommonExecuteResult<T1>
    {
        public CommonExecuteResult()
        {
        }

        /// <summary>
        /// Supplying both payloads marks the result successful.
        /// </summary>
        public CommonExecuteResult(T1 content, T2 content2)
        {
            Content = content;
            Content2 = content2;
            IsSuccess = true;
        }

        public T2 Content2 { get; set; }

        /// <summary>
        /// The base call already stores the exception and clears the flag; this overload only
        /// returns the two-payload type for chaining.
        /// </summary>
        public new CommonExecuteResult<T1, T2> SetInnerExecption(Exception ex)
        {
            base.SetInnerExecption(ex);

            return this;
        }

        public new CommonExecuteResult<T1, T2> SetInnerExecption(string ex)
        {
            this.InnerException = new Exception(ex);
            IsSuccess = false;
            return this;
        }
    }

    public class CommonExecuteResult<T> : CommonExecuteResult
    {
        /// <summary>
        /// Each closed type such as CommonExecuteResult&lt;int&gt; gets its own set of these static
        /// instances.
        /// </summary>
        public static readonly CommonExecuteResult<T> CONNECT_BREAK_RESULT = new CommonExecuteResult<T>(new Exception("连接已断开"));
        public static readonly CommonExecuteResult<T> OPERATION_CANCEL_RESULT = new CommonExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionCancel")));
        public static readonly CommonExecuteResult<T> OPERATION_TIMEOUT_RESULT = new CommonExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionTimeOut")));
        public static CommonExecuteResult<T> Success { get; } = new CommonExecuteResult<T>() { IsSuccess = true };

        public CommonExecuteResult(Exception exception)
        {
            this.InnerException = exception;
            IsSuccess = false;
        }

        /// <summary>
        /// Converts a non-generic result, keeping its flag and exception while Content stays at
        /// default(T).
        /// </summary>
        public CommonExecuteResult(CommonExecuteResult res)
        {
            InnerException = res.InnerException;
            IsSuccess = res.IsSuccess;
        }

        public CommonExecuteResult()
        {
        }

        /// <summary>
        /// Always produces a failure that carries the same exception, even if this result
        /// succeeded, because the exception constructor clears IsSuccess; Content is dropped.
        /// </summary>
        public CommonExecuteResult<R> ToErrorRes<R>()
        {
            return new CommonExecuteResult<R>(InnerException);
        }

        public CommonExecuteResult(T content)
        {
            Content = content;
            IsSuccess = true;
        }

        public new CommonExecuteResult<T> SetInnerExecption(Exception ex)
        {
            base.SetInnerExecption(ex);

            return this;
        }

        public new CommonExecuteResult<T> SetInnerExecption(string ex)
        {
            this.InnerException = new Exception(ex);
            IsSuccess = false;
            return this;
        }

        /// <summary>
        /// Setting content also marks success, but any earlier InnerException remains in place.
        /// </summary>
        public CommonExecuteResult<T> SetContent(T content)
        {
            Content = content;
            IsSuccess = true;
            return this;
        }

        public new CommonExecuteResult<T> SetInnerExecption(CommonExecuteResult ex)
        {
            this.InnerException = ex.InnerException;
            IsSuccess = false;
            return this;
        }

        /// <summary>
        /// Changes only the flag; InnerException and Content are left as they are.
        /// </summary>
        public CommonExecuteResult<T> SetSuccess(bool isSuccess)
        {
            IsSuccess = isSuccess;
            return this;
        }

        public new CommonExecuteResult<T> SetSuccess(CommonExecuteResult res)
        {
            IsSuccess = res.IsSuccess;
            InnerException = res.InnerException;
            return this;
        }

        public T Content { get; set; }
    }
}
