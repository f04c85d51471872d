/*
 * Holds surface-fitting settings with defaults and parses them from a Base64-encoded UTF-8 JSON
 * string. Every failure is returned inside a CommonExecuteResult instead of being thrown, so
 * callers must check the result for an error.
 */
using System;
using System.Text;
using System.Web.Script.Serialization;
using QuariLor;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 曲面拟合输入参数
    /// </summary>
    public class SurfaceFittingArgs: LQFitArgs
    {
        /// <summary>
        /// 有效半径
        /// </summary>
        public double EffectiveRadius { get; set; } = 3;

        /// <summary>
        /// 最小近点点数
        /// </summary>
        public int MinNearSamplePointCount { get; set; } = 9;

        /// <summary>
        /// 滤除噪点
        /// </summary>
        public bool IsRmoveNoise { get; set; } = true;

        /// <summary>
        /// 噪点纵向剔除阈值
        /// </summary>
        public double DZGrossErrorThreshold { get; set; } = 10;

        /// <summary>
        /// 解析传入的拟合参数
        /// </summary>
        /// <param name="base64Str">base64编码的字符串</param>
        /// <returns></returns>
        public static CommonExecuteResult<SurfaceFittingArgs> GetArgs(string base64Str)
        {
            byte[] rawByte;//base64解码
            JavaScriptSerializer seralizer;

            #region base64解码
            // Invalid or null Base64 input makes FromBase64String throw. That exception is caught
            // here and returned as the result's error.
            try
            {
                rawByte = Convert.FromBase64String(base64Str);
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<SurfaceFittingArgs>(ex);
            }

            #endregion

            seralizer = new JavaScriptSerializer();

            #region 反序列化
            try
            {
                // JavaScriptSerializer creates the object with its default constructor, so fields
                // absent from the JSON keep their initialised defaults, such as EffectiveRadius 3
                // and MinNearSamplePointCount 9.
                SurfaceFittingArgs fittingArgs
                    = seralizer.Deserialize<SurfaceFittingArgs>(Encoding.UTF8.GetString(rawByte));
                if (fittingArgs != null)
                {
                    return new CommonExecuteResult<SurfaceFittingArgs>(fittingArgs);
                }
                else
                {
                    // A null deserialization result, for example from JSON text "null", is turned
                    // into an error result rather than a successful result holding null.
                    return new CommonExecuteResult<SurfaceFittingArgs>(new Exception("反序列化失败"));
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON or type mismatches thrown during deserialization are wrapped in
                // the same way.
                return new CommonExecuteResult<SurfaceFittingArgs>(ex);
            }

            #endregion
        }
    }
}
