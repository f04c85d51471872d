/*
 * Byte-array helpers: parsing hex text, converting between integers and big-endian bytes, copying
 * a sub-range, and linear search for a byte pattern or a single byte. The two Test methods chain
 * the search helpers on a sample text. IndexOf locates the "END OF HEADER" marker and FirstIndexOf
 * finds the next newline byte (10) after it. GetRange then cuts out either the bytes before the
 * marker or those after that newline, and the result is printed.
 */
using System;
using System.Text;

namespace QuariLor
{
    public static class ByteHelper
    {
        /// <summary>
        /// Hex字符串转换为字符数组
        /// </summary>
        public static byte[] HexStringToBytes(string hexString)
        {
            // Two hex digits make one byte, and integer division drops an odd trailing character:
            // "0A1" gives numberChars 1 and the result {0x0A}. Convert.ToByte with base 16 throws
            // FormatException on a non-hex pair.
            int numberChars = hexString.Length / 2;
            byte[] Results = new byte[numberChars];
            for (int i = 0; i < numberChars; i++)
            {
                Results[i] = System.Convert.ToByte(hexString.Substring(i * 2, 2), 16);

            }
            return Results;
        }

        /// <summary> 
        /// 二进制转long
        /// </summary> 
        /// <param name="bytes">byte数组</param> 
        public static long BytesToLong(this byte[] bytes)
        {
            // Bytes are read big-endian: each later byte shifts the running value left 8 bits and
            // is added, so {0x01, 0x02, 0x03} gives 0x010203 = 66051. Beyond eight bytes, the
            // earliest bytes are shifted out of the 64-bit value.
            if (bytes.Length == 0)
            {
                return 0;
            }
            if (bytes.Length == 1)
            {
                return bytes[0];
            }
            // The first byte is shifted as an int before widening to long, which is enough because
            // a byte shifted by 8 fits easily.
            short firstByte = bytes[0];
            long value = (firstByte << 8) + bytes[1];
            for (var i = 2; i < bytes.Length; i++)
            {
                value = (value << 8) + bytes[i];
            }
            return value;
        }

        public static byte[] IntToBytes(int value)
        {
            // Most significant byte first: 0x01020304 becomes {1, 2, 3, 4}, and negative values
            // keep their two's-complement bytes, so -1 becomes {255, 255, 255, 255}.
            var bytes = new byte[4];
            bytes[0] = (byte)((value >> 24) & 0xff);
            bytes[1] = (byte)((value >> 16) & 0xff);
            bytes[2] = (byte)((value >> 8) & 0xff);
            bytes[3] = (byte)(value & 0xff);
            return bytes;
        }

        /// <summary>
        /// Copies Length bytes starting at begin into a new array. A Length of 0 returns an empty
        /// array. A range reaching past the end of bytes throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] GetRange(this byte[] bytes, int begin, int Length)
        {
            byte[] res = new byte[Length];
            int key = 0;
            for (int i = begin; i < begin + Length; i++)
            {
                res[key++] = bytes[i];
            }
            return res;
        }

        /// <summary>
        /// Naive search returning the start of the first full match, or -1. The outer loop stops as
        /// soon as fewer bytes remain than the pattern length. An empty pattern matches at 0 on a
        /// non-empty array, but returns -1 on an empty one because the loop never runs.
        /// </summary>
        public static int IndexOf(this byte[] bytes, byte[] value)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i + value.Length > bytes.Length)
                {
                    return -1;
                }
                bool result = true;
                for (int j = 0; j < value.Length; j++)
                {
                    if (bytes[j + i] != value[j])
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 返回第一个匹配的索引
        /// </summary>
        public static int FirstIndexOf(this byte[] bytes, int index, byte value)
        {
            // Scans from index inclusive to the end. The index must be zero or more, because a
            // negative value such as -1 from a failed IndexOf throws on the first access.
            for (int i = index; i < bytes.Length; i++)
            {
                if (bytes[i] == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public static void TestFirstIndexOf()
        {
            byte[] seg = Encoding.UTF8.GetBytes("END OF HEADER");
            byte[] bytes = Encoding.UTF8.GetBytes(sampleRinexText);

            // IndexOf returns the position of the marker's first letter, and FirstIndexOf then
            // finds the LF that ends that header line. Starting the slice one byte after it prints
            // the text from the first data line on.
            var index = bytes.IndexOf(seg);
            index = bytes.FirstIndexOf(index, 10);
            var head = Encoding.UTF8.GetString(bytes.GetRange(index + 1, bytes.Length - (index + 1)));
            System.Console.WriteLine(head);
        }


        public static void TestIndexOf()
        {
            byte[] seg = Encoding.UTF8.GetBytes("END OF HEADER");
            byte[] bytes = Encoding.UTF8.GetBytes(sampleRinexText);

            var index = bytes.IndexOf(seg);
            // GetRange(0, index) returns everything before the marker: all the header lines plus
            // the leading spaces on the marker's own line.
            var head = Encoding.UTF8.GetString(bytes.GetRange(0, index));
            System.Console.WriteLine(head);
        }

        /// <summary>
        /// Sample header lines are joined by CRLF; the last, a data line, has no line ending.
        /// </summary>
        static string sampleRinexText = "     2.10           OBSERVATION DATA    M (MIXED)           RINEX VERSION / TYPE\r\n" +
                         "                                        20210225 010000 UTC PGM / RUN BY / DATE \r\n" +
                         "                                                            MARKER NAME         \r\n" +
                         "                                                            MARKER NUMBER       \r\n" +
                         "                                                            OBSERVER / AGENCY   \r\n" +
                         "                                                            REC # / TYPE / VERS \r\n" +
                         "                                                            ANT # / TYPE        \r\n" +
                         "        0.0000        0.0000        0.0000                  APPROX POSITION XYZ \r\n" +
                         "        0.0000        0.0000        0.0000                  ANTENNA: DELTA H/E/N\r\n" +
                         "     1     1                                                WAVELENGTH FACT L1/2\r\n" +
                         "     9    C1    L1    D1    S1    P2    L2    D2    S2    C2# / TYPES OF OBSERV \r\n" +
                         "  2021     2    23     2    32   24.0000000     GPS         TIME OF FIRST OBS   \r\n" +
                         "  2021     2    25     1     0   17.0000000     GPS         TIME OF LAST OBS    \r\n" +
                         "                                                            END OF HEADER       \r\n" +
                         " 21  2 25  0  0 15.0000000  0 12G10G32G25G18G20G31G23G12S28S40S30S37";
    }
}
