/*
 * Encrypts a string with an RSA public key given as XML and decrypts it with the private key,
 * using PKCS#1 v1.5 padding. Ciphertext is carried as base64 and text as gb2312 bytes. Each call
 * handles a single block.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AlveTix.OtherModel
{


    public class RSAConverter
    {
        #region -- 加/解密 --
        public static string RSAEncrypt(string xmlPublicKey, string content)
        {
            string CipherText = string.Empty;

            using (var RSA = new RSACryptoServiceProvider())
            {
                RSA.FromXmlString(xmlPublicKey);
                // A single Encrypt call with no chunking, so content longer than the key allows
                // throws CryptographicException. Text is encoded as gb2312, matching RSADecrypt.
                byte[] resultBytes = RSA.Encrypt(Encoding.GetEncoding("gb2312").GetBytes(content), false);
                CipherText = Convert.ToBase64String(resultBytes);
            }

            return CipherText;

        }

        public static string RSADecrypt(string xmlPrivateKey, string content)
        {
            string plainText = string.Empty;

            using (var RSA = new RSACryptoServiceProvider())
            {
                RSA.FromXmlString(xmlPrivateKey);
                // The base64 text must decode to exactly one block made by RSAEncrypt. The bytes
                // are read back as gb2312, the same encoding used to encrypt them.
                byte[] resultBytes = RSA.Decrypt(Convert.FromBase64String(content), false);
                plainText = Encoding.GetEncoding("gb2312").GetString(resultBytes);
            }

            return plainText;
        }

        #endregion
    }
}
