/*
 * Converts between 32-bit numbers and 4-byte arrays, least significant byte first, which is the
 * order the packet builders write. IntToByte and ByteToInt are inverses. FloatToByte yields the
 * IEEE-754 bit pattern of a float in the same order, whatever the host's byte order.
 */
using System;

namespace FDorleRaUpLoad
{
    
    public class G_PUBLIC_FUN
    {
        static public byte[] FloatToByte(float f)
        {
            int r;
            byte[] bR = new byte[4];
            byte[] b;
            // GetBytes followed by ToInt32 on the same host recovers the float's raw bits as an
            // int, so the shifts below act on those bits and not on the numeric value.
            r = BitConverter.ToInt32(BitConverter.GetBytes(f), 0);
            for (int i = 0; i < 4; i++)
            {
                // bR is built most significant byte first, and the loop below reverses it; for
                // example, 1.0f (bits 0x3F800000) comes out as 00 00 80 3F.
                bR[i] = (byte)(r >> 24 - i * 8);
            }
            int ilength = bR.Length;
            b = new byte[ilength];
            Array.Copy(bR, 0, b, 0, ilength);
            for (int i = 0; i < ilength / 2; i++)
            {
                byte tmp = b[i];
                b[i] = b[ilength - i - 1];
                b[ilength - i - 1] = tmp;
            }
            return b;
        }

        static public byte[] IntToByte(Int32 value)
        {
            byte[] src = new byte[4];
            src[0] = (byte)value;
            src[1] = (byte)(value >> 8);
            src[2] = (byte)(value >> 16);
            src[3] = (byte)(value >> 24);

            return src;
        }


        /// <summary>
        /// Reads value[0] as the lowest byte and value[3] as the highest, so IntToByte's output
        /// decodes back to the same int. Only the first four bytes are read.
        /// </summary>
        static public int ByteToInt(byte[] value)
        {
            int rsInt = 0;
            for (int i = 0; i < 4; i++)
            {
                //偏移
                int offset = ((4 - 1 - i) * 8);
                //对应对应位置的字节数相加
                rsInt += ((value[4 - 1 - i] & 0x000000FF) << offset);
            }
            return rsInt;
        }

    }
}
