/*
 * Extension helpers that wrap values into successful results or completed tasks, and run a
 * continuation only when a result succeeded. On failure the value-returning DoIfSuccess overloads
 * build a new failed result carrying the same exception, so a chain of calls passes the first
 * error through unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace QuariLor
{
    public static class CommonExecuteResultEx
    {
        /// <summary>
        /// Always a success result, even when content is null.
        /// </summary>
        public static CommonExecuteResult<T> ToExecuteResult<T>(this T content)
        {
            return new CommonExecuteResult<T>(content);
        }

        /// <summary>
        /// Task.FromResult returns a task that is already complete, with no thread involved.
        /// </summary>
        public static Task<T> ToResult<T>(this T obj)
        {
            return Task.FromResult(obj);
        }

        /// <summary>
        /// 指定Action
        /// </summary>
        public static void DoIfSuccess(this CommonExecuteResult res, Action action)
        {
            if (res.IsSuccess)
            {
                action?.Invoke();
            }
        }

        /// <summary>
        /// 根据当前的值，返回一个新值
        /// </summary>
        public static CommonExecuteResult<P> DoIfSuccess<T, P>(this CommonExecuteResult<T> res, Func<T, CommonExecuteResult<P>> action)
        {
            if (res.IsSuccess)
            {
                // If action is null, the null-conditional call makes this overload return null
                // rather than a result object.
                return action?.Invoke(res.Content);
            }
            else
            {
                // Only the exception is carried into the new type; if res failed without one, the
                // new result still fails, with an empty ErrorMessage.
                return new CommonExecuteResult<P>(res.InnerException);
            }
        }

        /// <summary>
        /// 指定Action
        /// </summary>
        public static void DoIfSuccess<T>(this CommonExecuteResult<T> res, Action<T> action)
        {
            if (res.IsSuccess)
            {
                action?.Invoke(res.Content);
            }
        }

        /// <summary>
        /// 指定Action
        /// </summary>
        public static CommonExecuteResult DoIfSuccess<T>(this CommonExecuteResult<T> res, Func<T, CommonExecuteResult> action)
        {
            if (res.IsSuccess)
            {
                return action?.Invoke(res.Content);
            }
            else
            {
                return new CommonExecuteResult(res.InnerException);
            }
        }

        /// <summary>
        /// Null-safe message access that returns string.Empty for a null exception.
        /// </summary>
        public static string GetMessage(this Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }
            else
            {
                return ex.Message;
            }
        }
    }
}
