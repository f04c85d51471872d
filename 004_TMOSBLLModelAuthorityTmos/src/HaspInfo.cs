/*
 * Decodes a key buffer as UTF-8 JSON into any type with a parameterless constructor. If that parse
 * fails, it retries on text cut after the last needed closing brace.
 */
using System;
using System.Linq;
using System.Text;

namespace TMOS_BLL.Model.AuthorityTmos
{
    public class HaspInfo
    {


        /// <summary>
        /// 供授权工具类使用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Authority"></param>
        /// <param name="totolBuffer"></param>
        /// <returns></returns>
        public bool ReadAuthority<T>(out T Authority, in byte[] totolBuffer) where T : new()
        {
            bool result;
            var js = new System.Web.Script.Serialization.JavaScriptSerializer();
            string json = System.Text.Encoding.UTF8.GetString(totolBuffer);//获取UTF-8格式解码后的字节数组
            try
            {
                Authority = (T)js.Deserialize(json, typeof(T));//解析json
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                // The message keeps the raw JSON for diagnosis, and Authority gets a default value
                // in case the retry is skipped.
                this.LastException = ex.Message + "   " + json;
                Authority = new T();
            }

            // The retry runs only when closing braces are at least as many as opening ones.
            int leftBracket = json.Count(j => j == '{');
            int rightBrans = json.Count(j => j == '}');
            if (leftBracket <= rightBrans)
            {
                int brans = 0;
                int i = 0;
                foreach (var item in json)
                {
                    if (item == '}')
                    {
                        brans++;
                    }
                    // The loop stops at the '}' whose running count equals the number of '{'. For
                    // '{"a":{}}}x' there are 2 openers, so it stops at index 7 and keeps 8
                    // characters. With no '{', it stops at index 0.
                    if (brans == leftBracket)
                    {
                        break;
                    }
                    i++;
                }
                try
                {
                    json = json.Substring(0, i + 1);
                    Authority = (T)js.Deserialize(json, typeof(T));//解析json
                    result = true;
                }
                catch (Exception)
                {
                    // When both parses fail, the method returns false with a default-constructed
                    // object.
                    Authority = new T();
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        public string LastException { get; set; } = "";
    }
}
