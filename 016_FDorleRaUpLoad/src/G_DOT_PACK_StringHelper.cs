/*
 * Encodes strings as UTF-8 for the packers; each non-ASCII character takes several bytes.
 */
using System.Text;

namespace FDorleRaUpLoad
{
    public static class G_DOT_PACK_StringHelper
    {
        public static byte[] getBytes(this string Input)
        {
            return Encoding.UTF8.GetBytes(Input);
        }
    }
}
