/*
 * An ApplicationException that marks a user-cancelled operation; both constructors supply a
 * default message and accept an inner exception.
 */
using System;

namespace System
{
    /// <summary>
    /// 用于标记用户取消异常的类.
    /// </summary>
    public class CanceledException : ApplicationException
    {
        /// <summary>
        /// 初始化一个用户取消异常类的新实例.
        /// </summary>
        /// <param name="message">错误消息.</param>
        public CanceledException(string message = "用户取消了当前操作！", Exception ex = null) : base(message, ex)
        {

        }
        public CanceledException(Exception ex) : base("用户取消了当前操作！", ex)
        {
        }
    }
}
