/*
 * Response envelope for HTTP replies. BaseResponseData<T> carries routing fields, a typed payload
 * and success and error state. CommonHttpResponseData fills these for an untyped payload through
 * fluent setters that return the same instance.
 */
namespace AlveTix.GalrerenComunication
{
    public class BaseResponseData<T>
    {
        public string API { get; set; }

        public string MsgId { get; set; } = string.Empty;

        public string Product { get; set; } = "TMOS";

        /// <summary>
        /// 每个子类（实体）报文的有效载荷
        /// </summary>
        public virtual T Content { get; protected set; }

        public string SysTime { get; set; }
        public bool IsSuccess { get; protected set; } = false;


        /// <summary>
        /// 仅当IsSuccess为false时存在
        /// </summary>
        public string ErrorMsg { get; protected set; } = string.Empty;

    }

    public class CommonHttpResponseData : BaseResponseData<object>
    {
        public CommonHttpResponseData() { }
        /// <summary>
        /// A string argument binds to this overload rather than the object one, so new
        /// CommonHttpResponseData("x") sets MsgId and leaves IsSuccess false.
        /// </summary>
        public CommonHttpResponseData(string msgId)
        {
            MsgId = msgId;
        }

        public CommonHttpResponseData(object content)
        {
            Content = content;
            IsSuccess = true;
        }

        public CommonHttpResponseData SetContent(object content)
        {
            Content = content;
            IsSuccess = true;
            return this;
        }

        /// <summary>
        /// Sets ErrorMsg but keeps Content and IsSuccess, unlike SetErrorMsg, which also clears the
        /// payload and marks failure.
        /// </summary>
        public CommonHttpResponseData SetWarnMsg(string errorMsg)
        {
            ErrorMsg = errorMsg;
            return this;
        }

        public CommonHttpResponseData SetErrorMsg(string errorMsg)
        {
            ErrorMsg = errorMsg;
            IsSuccess = false;
            Content = null;
            return this;
        }

    }


}
