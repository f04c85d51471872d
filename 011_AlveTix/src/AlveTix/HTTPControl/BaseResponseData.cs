/*
 * Response envelope for the HTTP layer. BaseResponseData carries the API name, payload, server
 * time, success flag, error text, message id and product tag, and only subclasses can change
 * Content, IsSuccess and ErrorMsg. CommonHttpResponseData is the object-payload form, whose fluent
 * setters keep the success flag in step with the payload.
 */
namespace AlveTix.HTTPControl
{
    public class BaseResponseData<T>
    {

        public string API { get; set; }

        public virtual T Content { get; protected set; }

        public string SysTime { get; set; }
        public bool IsSuccess { get; protected set; } = false;
        public string ErrorMsg { get; protected set; } = string.Empty;
        public string MsgId { get; set; } = string.Empty;
        public string Product { get; set; } = "other";
 
    }
    public class CommonHttpResponseData : BaseResponseData<object>
    {
        public CommonHttpResponseData()
        {

        }
        public CommonHttpResponseData(string msgId)
        {
            MsgId = msgId;
        }
        public CommonHttpResponseData(object content)
        {
            Content = content;
            IsSuccess = true;
        }

        /// <summary>
        /// Setting content always marks success and leaves any earlier ErrorMsg in place.
        /// </summary>
        public CommonHttpResponseData SetContent(object content)
        {
            Content = content;
            IsSuccess = true;
            return this;
        }
        /// <summary>
        /// Records a message without touching IsSuccess or Content, unlike SetErrorMsg.
        /// </summary>
        public CommonHttpResponseData SetWarnMsg(string errorMsg)
        {
            ErrorMsg = errorMsg;
            return this;
        }
        /// <summary>
        /// Marks failure and clears Content, so an error response never carries a payload.
        /// </summary>
        public CommonHttpResponseData SetErrorMsg(string errorMsg)
        {
            ErrorMsg = errorMsg;
            IsSuccess = false;
            Content = null;
            return this;
        }
    }
}
