/*
 * Encoding used only to show bytes as text. GetString writes each byte as two uppercase hex digits
 * and puts a space between them, so {0x0A, 0xFF} gives "0A FF". Every other conversion and size
 * query is overridden to return 0.
 */
using System.Linq;
using System.Text;
using QuariLor;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;

namespace AlveTix.OtherModel
{
    public class SixTeenEncoding : Encoding
    {
        /// <summary>
        /// 编码的名称。
        /// </summary>
        public override string EncodingName
        {
            get
            {
                return "16进制显示";
            }
        }

        /// <summary>
        /// 从字节解码为字符串。
        /// </summary>
        /// <param name="bytes">字节数组。</param>
        /// <returns>字符串。</returns>
        public override string GetString(byte[] bytes)
        {
            // An empty array gives an empty string.
            string[] result = new string[bytes.Length];
            for (int i = 0; i < result.Length; i++)
            {

                result[i] = (bytes[i]).ToString("X2");
            }
            return string.Join(" ", result);
        }


        public override int GetMaxByteCount(int charCount)
        {
            return 0;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return 0;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            return 0;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return 0;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            return 0;
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            return 0;
        }
    }
}
