/*
 * Turns objects into base64-wrapped JSON and back, and reads JSON replies into a
 * CommonExecuteResult, all through one shared JavaScriptSerializer. GetUserArgs never returns
 * null: empty input, invalid base64, JSON that fails to parse and JSON that parses to null all
 * give a new T(). SetResult decides success or failure from a caller-supplied test on the parsed
 * value.
 */
using QuariLor;

using System;
using System.Text;
using System.Web.Script.Serialization;

namespace AlveTix.OtherModel
{
    public static class PlatFormTool
    {
        /// <summary>
        /// 将实体解析成base64字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string GetBase64String<T>(T model)
        {
            // Example: an object with A = 1 becomes the JSON {"A":1}, whose UTF-8 bytes encode to
            // eyJBIjoxfQ==.
            string json = js.Serialize(model);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }
        /// <summary>
        /// 将字符串解析成实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="userDataBase64String"></param>
        /// <returns></returns>
        public static T GetUserArgs<T>(string userDataBase64String) where T : class, new()
        {
            if (string.IsNullOrEmpty(userDataBase64String))
            {
                return new T();
            }
            T res = default;
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(userDataBase64String);
            }
            catch
            {
                return new T();
            }
            string str = Encoding.UTF8.GetString(bytes);
            try
            {
                res = js.Deserialize<T>(str);
            }
            catch
            {

            }
            if (res == null)
            {
                res = new T();
            }
            return res;
        }

        /// <summary>
        /// One serializer instance used by all three methods.
        /// </summary>
        static JavaScriptSerializer js = new JavaScriptSerializer();


        /// <summary>
        /// 设置返回值
        /// </summary>
        /// <typeparam name="T">返回值类型 json序列化后的类型</typeparam>
        /// <param name="result">正在解析的结果</param>
        /// <param name="json">json</param>
        /// <param name="isSuccess">设置是否成功的代码</param>
        public static void SetResult<T>(CommonExecuteResult<string> result, string json, Func<T, bool> isSuccess)
        {

            try
            {
                var value = js.Deserialize<T>(json);
                if (value != null)
                {
                    // When the test returns false, the raw reply is recorded as the error text,
                    // and IsSuccess is not set in this branch.
                    if (isSuccess(value))
                    {
                        result.IsSuccess = true;
                    }
                    else
                    {
                        result.SetInnerExecption("获取返回结果失败，原始报文：" + json);
                    }
                }
                else
                {
                    result.IsSuccess = false;
                    result.SetInnerExecption("获取返回结果失败，原始报文：" + json);
                }

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.SetInnerExecption("获取返回结果失败,原因：" + ex.Message + "，原始报文：" + json);
            }
        }

    }
}
