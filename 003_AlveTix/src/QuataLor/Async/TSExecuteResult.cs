/*
 * Result types for cancelable operations. The base type adds a cancel reason and flag to
 * CommonExecuteResult. The generic form adds typed content and shared ready-made results for
 * cancel, timeout, disconnection and success.
 */
using System.Diagnostics.CodeAnalysis;


namespace QuataLor.Async;
using QuariLor;
using System;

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

    /// <summary>
    /// Both derived checks need this flag and the matching reason, so setting only the reason is
    /// not enough.
    /// </summary>
    protected bool IsCancel { get; set; }

    public bool IsOutterCancel
    {
        get { return IsCancel && this.CancelReson == CancelReson.DisposeCancel; }
    }

    public bool IsTimeOutCancel
    {
        get { return IsCancel && this.CancelReson == CancelReson.InnerTimeOut; }
    }
}

public class TSExecuteResult<T> : TSExecuteResult, ICancelableOperationResult
{
    public TSExecuteResult(Exception ex) : base(ex)
    {
    }

    public TSExecuteResult(CommonExecuteResult ex) : base(ex)
    {
    }

    /// <summary>
    /// After the base constructor runs, copies the content, success flag and inner exception
    /// explicitly.
    /// </summary>
    public TSExecuteResult( CommonExecuteResult<T> ex):base(ex)
    {
        Content = ex.Content;
        IsSuccess = ex.IsSuccess;
        InnerException = ex.InnerException;
    }

    /// <summary>
    /// A content result always counts as success, even when the content is null.
    /// </summary>
    public TSExecuteResult(T content)
    {
        Content = content;
        IsSuccess = true;
    }

    public T Content { get; set; }

    public TSExecuteResult<T> SetContent(T content)
    {
        Content = content;
        IsSuccess = true;
        return this;
    }

    /// <summary>
    /// Shared instances returned by ToTsExecuteResult. Their messages come from localized words
    /// looked up when the type is first used for a given T.
    /// </summary>
    public static readonly TSExecuteResult<T> OPERATION_CANCEL_RESULT = new TSExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionCancel")))
    {
        CancelReson = CancelReson.DisposeCancel, IsCancel = true,
    };

    public static readonly TSExecuteResult<T> CONNECT_BREAK_RESULT = new TSExecuteResult<T>(new Exception("设备未连接"))
    {
       IsCancel = false,
    };

    public static readonly TSExecuteResult<T> Success = new TSExecuteResult<T>(default(T))
    {
        IsSuccess = true, 
        
    };
    public static readonly TSExecuteResult<T> OPERATION_TIMEOUT_RESULT = new TSExecuteResult<T>(new Exception(FormatHelper.GetWord("ExecutionTimeOut")))
    {
        CancelReson = CancelReson.InnerTimeOut, IsCancel = true
    };
}
