/*
 * Encrypts and decrypts data of any length with RSA by splitting it into fixed-size blocks. Each
 * block goes through RSACryptoServiceProvider with PKCS#1 v1.5 padding, and the results are
 * concatenated. Keys arrive as base64 strings and are turned into XML by RSAKeyConverter before
 * FromXmlString. The string overload uses UTF-8 and base64 for the ciphertext. RSASecretKey holds
 * a key pair and can generate a new one in XML form.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// RSA辅助类
    /// </summary>
    public class RSAHelper
    {
        #region - RSA 加密 -

        /// <summary>
        /// RSA 加密
        /// </summary>
        /// <param name="base64PublicKey">base64 字符串公钥(url 不安全)</param>
        /// <param name="content">原始字符串内容</param>
        /// <returns>base64 字符串密文(url 不安全)</returns>
        public static string RSAEncrypt(string base64PublicKey, string content)
        {
            // Text is encoded as UTF-8, so it is not interchangeable with RSAConverter, which uses
            // gb2312.
            return System.Convert.ToBase64String(RSAEncrypt(base64PublicKey, Encoding.UTF8.GetBytes(content)));
        }

        /// <summary>
        /// RSA 加密
        /// </summary>
        /// <param name="base64PublicKey">base64 字符串公钥(url 不安全)</param>
        /// <param name="input">原始明文字节数组</param>
        /// <returns>密文字节数组</returns>
        public static byte[] RSAEncrypt(string base64PublicKey, byte[] input)
        {
            // This is only an initial capacity: 250 input bytes give 250 / 117 * 128 = 256, while
            // the real output is 384 bytes.
            List<byte> output = new List<byte>(input.Length / 117 * 128);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                string xmlPublicKey = ToXmlPublicKey(base64PublicKey);
                rsa.FromXmlString(xmlPublicKey);

                // Blocks of 117 plaintext bytes each give 128 bytes of ciphertext; these sizes fit
                // a 1024-bit key, since PKCS#1 v1.5 padding takes 11 of its 128 bytes. Example
                // with 250 bytes: blocks at offsets 0 and 117, then, since 234 + 117 is not below
                // 250, a final block of 16 bytes, giving 384 bytes in all.
                int offset = 0;
                while (true)
                {
                    if (offset + 117 < input.Length)
                    {
                        byte[] chunk = new byte[117];
                        System.Array.Copy(input, offset, chunk, 0, chunk.Length);
                        output.AddRange(rsa.Encrypt(chunk, false));
                        offset += 117;
                    }
                    else
                    {
                        // Exactly 117 bytes is one final block, because the test is strict. Empty
                        // input still runs this branch once, with a zero-length chunk.
                        byte[] chunk = new byte[input.Length - offset];
                        System.Array.Copy(input, offset, chunk, 0, chunk.Length);
                        output.AddRange(rsa.Encrypt(chunk, false));
                        break;
                    }
                }
            }

            return output.ToArray();
        }

        #endregion

        #region - RSA 解密 -

        public static byte[] RSADecrypt(string base64PrivateKey, byte[] input)
        {
            // The input must be made of whole 128-byte blocks as RSAEncrypt produces them. Example
            // with 384 bytes: offsets 0 and 128 take full blocks, and at 256 the test 256 + 128 <
            // 384 fails, so the last 128 bytes form the final block.
            List<byte> output = new List<byte>(input.Length / 128 * 117);
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                string xmlPrivateKey = RSAKeyConverter.ToXmlPrivateKey(base64PrivateKey);
                rsa.FromXmlString(xmlPrivateKey);

                int offset = 0;
                while (true)
                {
                    if (offset + 128 < input.Length)
                    {
                        byte[] chunk = new byte[128];
                        System.Array.Copy(input, offset, chunk, 0, chunk.Length);
                        output.AddRange(rsa.Decrypt(chunk, false));
                        offset += 128;
                    }
                    else
                    {
                        byte[] chunk = new byte[input.Length - offset];
                        System.Array.Copy(input, offset, chunk, 0, chunk.Length);
                        output.AddRange(rsa.Decrypt(chunk, false));
                        break;
                    }
                }
            }
            return output.ToArray();
        }

        #endregion

        /// <summary>
        /// Delegates the base64-to-XML key conversion to RSAKeyConverter.
        /// </summary>
        static string ToXmlPublicKey(string base64PublicKey)
        {
            return RSAKeyConverter.ToXmlPublicKey(base64PublicKey);
        }

        /// <summary>
        /// Encrypts a fixed string, decrypts it with the paired private key and asserts the round
        /// trip. Debug.Assert checks only in builds where DEBUG is defined.
        /// </summary>
        public static void Test()
        {
            string base64PublicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDCKTVpUT7CNJ6GOaFeNR41Zm4pbwkavZDZC0Ov7el2mZc2yPEtNK2jpZF3xTYm2BGlUtbaMvomAe1tPtxHiT2cAcWn6E53a2L2K55BHBrl5Z53SahR7yF4ZbADH5TeEXZP/Ny3HCJwxleeIIp4zkANj1sjN0RBLxz3aZDB5FaknwIDAQAB";
            string base64PrivateKey = "YOUR_BASE64_PRIVATE_KEY";
            // Line breaks are removed before the key is converted.
            base64PrivateKey = base64PrivateKey.Replace("\r\n", string.Empty);
            const string content = "QUAA4GNADCBiQKBgQDCKTV";
            byte[] cryptograph = RSAEncrypt(base64PublicKey, Encoding.UTF8.GetBytes(content));
            string plainText = Encoding.UTF8.GetString(RSADecrypt(base64PrivateKey, cryptograph));

            Debug.Assert(plainText == content);
        }
    }

    /// <summary>
    /// RSA 密钥结构体
    /// </summary>
    public struct RSASecretKey
    {
        public RSASecretKey(string privateKey, string publicKey)
        {
            this.PrivateKey = privateKey;
            this.PublicKey = publicKey;
        }

        /// <summary>
        /// 基于 base64 不安全的 url 的公钥
        /// </summary>
        public string PublicKey { get; set; }

        /// <summary>
        /// 基于 base64 字符串(url 不安全)的私钥
        /// </summary>
        public string PrivateKey { get; set; }
        public override string ToString()
        {
            // The text includes the private key as well as the public one.
            return string.Format("PrivateKey: {0}\r\nPublicKey: {1}", this.PrivateKey, this.PublicKey);
        }

        /// <summary>
        /// 生成 RSA 密钥
        /// </summary>
        /// <param name="keySize">密钥长度</param>
        /// <returns>XML 字符串密钥</returns>
        public static RSASecretKey GenerateRSASecretKey(int keySize)
        {
            // ToXmlString(true) includes the private parameters, while false gives only the
            // modulus and exponent. RSAHelper's fixed 117/128-byte blocks match keySize 1024;
            // other key sizes give blocks of a different length.
            RSASecretKey result = default(RSASecretKey);
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
            {
                result.PrivateKey = rsa.ToXmlString(true);
                result.PublicKey = rsa.ToXmlString(false);
            }
            return result;
        }
    }
}
