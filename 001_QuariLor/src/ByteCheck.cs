/*
 * Validates byte messages whose last bytes hold a check value. Crc16 takes the final two bytes as
 * the expected CRC, low byte first. It recomputes the CRC over the rest with crc16 and compares
 * the bytes pairwise. SimpleSun adds every byte except the last, takes the sum modulo 256 and
 * compares it with the final byte.
 */
namespace QuariLor
{
    /// <summary>
    /// 字节校验类
    /// </summary>
    public static class ByteCheck
    {
        /// <summary>
        /// CRC16校验
        /// </summary>
        /// <param name="Bytes">待校验的数组</param>
        /// <returns>校验结果</returns>
        public static bool Crc16(byte[] Bytes)
        {
            // The stored check value is low byte then high byte, the same order as result[0] and
            // result[1] from crc16, so the two can be compared directly.
            byte data0 = Bytes[Bytes.Length - 2];  //从通信消息中获取低位校验值  
            byte data1 = Bytes[Bytes.Length - 1];  //获取通信消息中获取高位校验值  
            byte[] data = new byte[Bytes.Length - 2];
            for (int i = 0, k = 0; i < Bytes.Length - 2; i++)//组合成新byte[]  
            {
                data[k++] = Bytes[i];
            }
            int[] i2 = crc16(data);      //自己计算出的CRC校验高低位  
            if (i2[0] == data0 && i2[1] == data1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// CRC16校验      
        /// </summary>
        /// <param name="data">待校验的数据</param>
        /// <returns>校验结果</returns>
        public static int[] crc16(byte[] data)
        {
            //CRC寄存器全为1   
            int[] result = new int[2];
            // Starts from 0xFFFF and shifts right with the reflected polynomial 0xA001, the Modbus
            // form of CRC-16; each bit shifted out as 1 folds the polynomial back in.
            int crc = 0xFFFF;
            //多项式校验值
            int polynomial = 0xA001;
            int c, dataLen = data.Length;
            for (int i = 0; i < dataLen; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    c = (crc & 1);
                    crc >>= 1;
                    if (c == 1)
                        crc ^= polynomial;
                }
            }
            // Splits the 16-bit register into its low byte and its high byte, e.g. crc 0x1234
            // gives result[0] = 0x34 and result[1] = 0x12.
            result[0] = (crc & 0xFF);
            result[1] = (crc >> 8);
            return result;
        }

        /// <summary>
        /// 简单求和校验
        /// </summary>
        public static bool SimpleSun(byte[] data)
        {
            // The sum covers every byte but the last, and only its low 8 bits count: for {200,
            // 100, 44}, 200 + 100 = 300, 300 % 256 = 44, which equals the last byte, so the result
            // is true.
            int sum = 0;
            for (int i = 0; i < data.Length - 1; i++)
            {
                sum += data[i];
            }
            return sum % (256) == data[data.Length - 1];
        }
    }
}
