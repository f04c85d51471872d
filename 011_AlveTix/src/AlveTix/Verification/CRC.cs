/*
 * Computes the CRC-16/MODBUS check value over a byte range and returns it as two bytes. The array
 * overload pins the array and hands a pointer to the pointer overload, which does the arithmetic.
 * BitConverter.GetBytes lays the 16-bit value out in the machine's byte order, so on little-endian
 * machines element 0 is the low byte.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace AlveTix.Verification
{
    /// <summary>
    /// CRC校验
    /// </summary>
    public class CRC
    {

        /// <summary>
        /// 计算校验位信息
        /// </summary>
        /// <param name="bytes">传入如[0x50,0x03,0x00,0x0A,0x00,0x08]校验位还没有的字节</param>
        /// <returns>返回的数组第一位是高位,第二位是低位，需要进行颠倒，即第一位是低位，第二位是高位[0x50,0x03,0x00,0x0A,0x00,0x08,0x24,0xD9]</returns>
        public static unsafe byte[] CRC_16_MODBUS(byte[] bytes, int lenght)
        {

            // Pinning keeps the array from moving while the pointer is in use; lenght must not
            // exceed the array length, because the pointer overload reads without bounds checks.
            fixed (byte* p = bytes)
            {
                return CRC_16_MODBUS(p, lenght);
            }

        }

        /// <summary>
        /// 计算校验位信息
        /// </summary>
        /// <param name="bytes">传入如[0x50,0x03,0x00,0x0A,0x00,0x08]校验位还没有的字节</param>
        /// <returns>返回的数组第一位是高位,第二位是低位，需要进行颠倒，即第一位是低位，第二位是高位[0x50,0x03,0x00,0x0A,0x00,0x08,0x24,0xD9]</returns>
        public static unsafe byte[] CRC_16_MODBUS(byte* bytes, int lenght)
        {

            ushort temp;
            byte* outBytes = bytes;
            // Starts at 0xFFFF and, for each byte, shifts right eight times, XORing in the
            // reflected polynomial 0xA001 whenever a 1 bit drops out.
            ushort crcValue = 0xFFFF;
            for (ushort i = 0; i < lenght; i++)
            {
                crcValue ^= outBytes[i];
                for (ushort j = 0; j < 8; j++)
                {
                    temp = (ushort)(crcValue & 0x0001);
                    crcValue = (ushort)(crcValue >> 1);
                    if (temp == 0x0001)
                    {
                        crcValue ^= 0xA001;
                    }
                }
            }
            //返回的数组第一位是高位,第二位是低位，需要进行颠倒，即第一位是低位，第二位是高位
            return BitConverter.GetBytes(crcValue);
        }

        /// <summary>
        /// Checks one known frame against its expected two check bytes; Debug.Assert runs only in
        /// builds that define DEBUG.
        /// </summary>
        public static void Test_CRC_16_MODBUS()
        {
            byte[] bytes = new byte[] { 0x50, 0x03, 0x06, 0x80, 0x00, 0x40, 0x00, 0x15, 0x55 };
            byte[] bs = CRC_16_MODBUS(bytes, bytes.Length);
            Debug.Assert(bs[0] == 0x14);
            Debug.Assert(bs[1] == 0x49);
        }

    }
}
