/*
 * Parses DER-encoded RSA keys byte by byte. ReadTag checks each ASN.1 tag and returns its length
 * via ReadLength, and ReadInteger pulls INTEGER values without sign padding. The fields are loaded
 * into RSAParameters, padded where needed, and exported with RSACryptoServiceProvider.ToXmlString.
 * A wrong tag anywhere throws FormatException.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// base64密钥（DER：公钥为SubjectPublicKeyInfo，私钥为PKCS#8或PKCS#1）转为.NET的XML密钥
    /// </summary>
    public static class RSAKeyConverter
    {
        public static string ToXmlPublicKey(string base64PublicKey)
        {
            var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64PublicKey)));
            // This is the outer SEQUENCE; its length is not needed because the fields are read in
            // order.
            ReadTag(reader, 0x30);
            // 跳过算法标识 SEQUENCE { OID, NULL }
            int algLen = ReadTag(reader, 0x30);
            reader.ReadBytes(algLen);
            ReadTag(reader, 0x03);
            reader.ReadByte(); // BIT STRING 未用位数
            ReadTag(reader, 0x30);
            var p = new RSAParameters
            {
                Modulus = ReadInteger(reader),
                Exponent = ReadInteger(reader)
            };
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(p);
                return rsa.ToXmlString(false);
            }
        }

        public static string ToXmlPrivateKey(string base64PrivateKey)
        {
            var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64PrivateKey)));
            ReadTag(reader, 0x30);
            ReadInteger(reader); // version
            // After the version, PKCS#8 continues with the algorithm SEQUENCE (0x30), while PKCS#1
            // continues with the modulus INTEGER (0x02); this byte tells the two formats apart.
            if (reader.PeekChar() == 0x30)
            {
                // PKCS#8：算法标识后是装有PKCS#1私钥的OCTET STRING
                int algLen = ReadTag(reader, 0x30);
                reader.ReadBytes(algLen);
                ReadTag(reader, 0x04);
                ReadTag(reader, 0x30);
                // Reads the version of the inner PKCS#1 key, so both paths reach the modulus next.
                ReadInteger(reader);
            }
            var p = new RSAParameters
            {
                Modulus = ReadInteger(reader),
                Exponent = ReadInteger(reader),
                D = ReadInteger(reader),
                P = ReadInteger(reader),
                Q = ReadInteger(reader),
                DP = ReadInteger(reader),
                DQ = ReadInteger(reader),
                InverseQ = ReadInteger(reader)
            };
            // RSAParameters要求D与模长相同，P、Q、DP、DQ、InverseQ为其一半
            int size = p.Modulus.Length;
            // For example, a 256-byte modulus whose D came out at 255 bytes after leading-zero
            // removal gets one zero byte in front.
            p.D = PadLeft(p.D, size);
            p.P = PadLeft(p.P, size / 2);
            p.Q = PadLeft(p.Q, size / 2);
            p.DP = PadLeft(p.DP, size / 2);
            p.DQ = PadLeft(p.DQ, size / 2);
            p.InverseQ = PadLeft(p.InverseQ, size / 2);
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(p);
                return rsa.ToXmlString(true);
            }
        }

        private static int ReadTag(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
            {
                throw new FormatException("RSA密钥格式错误");
            }
            return ReadLength(reader);
        }

        /// <summary>
        /// A first byte below 0x80 is the length itself. Otherwise its low 7 bits count the length
        /// bytes that follow, big-endian, e.g. 82 01 0A gives 266.
        /// </summary>
        private static int ReadLength(BinaryReader reader)
        {
            int len = reader.ReadByte();
            if (len < 0x80)
            {
                return len;
            }
            int count = len & 0x7F;
            len = 0;
            for (int i = 0; i < count; i++)
            {
                len = (len << 8) | reader.ReadByte();
            }
            return len;
        }

        private static byte[] ReadInteger(BinaryReader reader)
        {
            int len = ReadTag(reader, 0x02);
            byte[] value = reader.ReadBytes(len);
            // 去掉表示正数的前导0
            int start = 0;
            // Leading zeros are removed but one byte is always kept. For example, the 257-byte
            // encoding 00 C3 ... of a modulus becomes 256 bytes, and a lone 00 stays.
            while (start < value.Length - 1 && value[start] == 0)
            {
                start++;
            }
            byte[] res = new byte[value.Length - start];
            Array.Copy(value, start, res, 0, res.Length);
            return res;
        }

        private static byte[] PadLeft(byte[] value, int size)
        {
            // Values that are already long enough are returned as they are.
            if (value.Length >= size)
            {
                return value;
            }
            byte[] res = new byte[size];
            Array.Copy(value, 0, res, size - value.Length, value.Length);
            return res;
        }
    }
}
