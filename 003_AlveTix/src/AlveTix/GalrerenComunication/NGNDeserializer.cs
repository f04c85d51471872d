/*
 * Extracts objects from a byte stream of frames. A frame opens at a 0xFF byte, carries a payload
 * followed by a CRC-16 (low byte, then high byte), and closes with the marker FF FF 00 3E. crc16
 * checks each frame, GetRange drops the opening byte, and a caller-supplied converter turns the
 * payload into an object.
 */
using System;
using System.Collections.Generic;

namespace AlveTix.GalrerenComunication
{
    public static class NGNDeSerializer
    {
        /// <summary>
        /// 对数组计算CRC冗余校验码
        /// </summary>
        /// <param name="data">待计算数据</param>
        /// <returns>二位数组。crc[0]为低位字节，crc[1]为高位字节</returns>
        public static int[] crc16(byte[] data)
        {
            int[] crc = new int[2];
            // This is the reflected CRC-16 with polynomial 0xA001 and start value 0xFFFF, the
            // variant Modbus uses. Each byte is XORed into the low end and shifted out bit by bit;
            // an empty array leaves 0xFFFF, giving crc[0]=0xFF and crc[1]=0xFF.
            int wCRCin = 0xFFFF;//16位，等于十进制的65535
            int wCPoly = 0xA001;//16位，等于40961
            byte wChar = 0X00;
            for (int i = 0; i < data.Length; i++)
            {
                wChar = data[i];
                wCRCin ^= wChar;
                for (int j = 0; j < 8; j++)
                {
                    int lowBit = wCRCin & 1;
                    wCRCin >>= 1;
                    if (lowBit == 1)
                        wCRCin ^= wCPoly;
                }
            }
            // Right shifts keep the value within 16 bits, so the mask gives the low byte and the
            // shift alone gives the high byte.
            crc[0] = wCRCin & 0xFF;//这两步是有点难理解
            crc[1] = (wCRCin >> 8);
            return crc;//这种表示方式类型转换是多余的,自动转换
        }

        /// <summary>
        /// 截取从begin开始到末尾的Byte数组
        /// </summary> 
        public static byte[] GetRange(this byte[] bytes, int begin)
        {
            // When begin equals Length the result is empty; a begin beyond Length makes the size
            // negative and the allocation throws.
            byte[] resultByte = new byte[bytes.Length - begin];
            int index = 0;
            for (int i = begin; i < bytes.Length; i++)
            {
                resultByte[index++] = bytes[i];
            }
            return resultByte;
        }

        /// <summary>
        /// Returns every frame whose CRC matches. ExplainIndex is the index of the last byte of the
        /// last consumed marker, or -1 when nothing was consumed. A frame whose CRC fails is
        /// dropped without moving ExplainIndex.
        /// </summary>
        public static List<object> GetObjects(byte[] Bytes, out int ExplainIndex, Func<byte[], object> Method)
        {
            List<object> objs = new List<object>();
            int BeginIndex = ExplainIndex = -1;
            int explain = -1;//转义点
            for (int i = 0; i < Bytes.Length; i++)
            {
                if (Bytes[i] == 0xFF)
                {
                    // Only the first 0xFF after a reset opens a frame; later 0xFF bytes inside the
                    // payload leave BeginIndex unchanged.
                    if (BeginIndex < 0)
                        BeginIndex = i;

                    if (i + 3 < Bytes.Length &&
                        Bytes[i + 1] == 0xFF &&
                        Bytes[i + 2] == 0x00 &&
                        Bytes[i + 3] == 0x3E)
                    {
                        // After a marker at explain, i is advanced to explain+3 and the loop makes
                        // it explain+4. A second marker starting exactly there is treated as an
                        // escaped marker: it is skipped, consumed through ExplainIndex, and no
                        // frame is emitted.
                        if (i - explain == 4)//判断是否是转义
                        {
                            i += 3;
                            BeginIndex = -1;
                            ExplainIndex = i;
                        }
                        else
                        {
                            explain = i;
                            if (BeginIndex == i)
                            {
                                BeginIndex = -1;
                            }
                            else
                            {
                                // Example: FF 01 02 cl ch FF FF 00 3E gives BeginIndex 0 and a
                                // marker at 5. The CRC covers the 3 bytes FF 01 02 and is compared
                                // with cl and ch, and Method receives 01 02. ExplainIndex then
                                // becomes 8.
                                byte crc16Low = Bytes[i - 2];
                                byte crc16High = Bytes[i - 1];
                                var objBytes = QuariLor.ByteHelper.GetRange(Bytes, BeginIndex, i - 2 - BeginIndex);
                                var crcRes = crc16(objBytes);

                                if (crcRes[0] == crc16Low && crcRes[1] == crc16High)
                                {
                                    objs.Add(Method.Invoke(objBytes.GetRange(1)));
                                    ExplainIndex = i + 3;//移除解析成功的
                                    BeginIndex = -1;
                                }
                                BeginIndex = -1;
                            }
                            i += 3;
                        }
                    }
                }
            }
            return objs;
        }

    }
}
