/*
 * Encrypts and decrypts byte arrays with Rijndael using its default mode and padding, and hashes
 * strings to lowercase hex MD5. Both cipher methods turn the key string into key bytes with UTF-8
 * and share one static IV, so AESDecrypt reverses AESEncrypt only when it gets the same key
 * string. A failure in either cipher method is rethrown as a CryptographicException whose message
 * starts with the method name.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

public static class CryptHelper
{
    /// <summary>
    /// AES密钥向量
    /// </summary>
    private static byte[] _aes_iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// AES加密算法
    /// </summary>
    /// <param name="inputByteArray">待加密的字节数组</param>
    /// <param name="strKey">密钥字符串</param>
    /// <returns>加密后的数据字节数组</returns>
    public static byte[] AESEncrypt(byte[] inputByteArray, string strKey)
    {
        try
        {
            SymmetricAlgorithm aes = Rijndael.Create();
            // The UTF-8 byte count must be a valid Rijndael key size (16, 24 or 32 bytes). For
            // example, 16 ASCII characters give a 128-bit key; any other length throws here and is
            // wrapped below.
            aes.Key = Encoding.UTF8.GetBytes(strKey);
            aes.IV = _aes_iv;

            byte[] cipherBytes = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the padded last block before ToArray reads the
                    // stream. With padding, 20 input bytes become 32, and 16 also become 32.
                    cs.FlushFinalBlock();
                    cipherBytes = ms.ToArray();//得到加密后的字节数组
                    cs.Close();
                    ms.Close();
                }
            }
            return cipherBytes;
        }
        catch (Exception e)
        {
            throw new CryptographicException("CryptHelper.AESEncrypt:" + e.Message, e);
        }
    }

    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="cipherText">被加密的明文</param>
    /// <param name="strKey">密钥</param>
    /// <returns>明文</returns>
    public static byte[] AESDecrypt(byte[] cipherText, string strKey)
    {
        try
        {
            SymmetricAlgorithm aes = Rijndael.Create();
            aes.Key = System.Text.Encoding.UTF8.GetBytes(strKey);
            aes.IV = _aes_iv;

            // Padding only adds bytes, so the ciphertext length is an upper bound on the
            // plaintext. The loop reads until Read returns 0, and the resize trims the buffer to
            // the bytes actually produced.
            byte[] plainBytes = new byte[cipherText.Length];
            int count = 0;
            using (MemoryStream ms = new MemoryStream(cipherText))
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    int n;
                    while ((n = cs.Read(plainBytes, count, plainBytes.Length - count)) > 0) count += n;
                    cs.Close();
                    ms.Close();
                }
            }
            Array.Resize(ref plainBytes, count);
            return plainBytes;
        }
        catch (Exception e)
        {
            throw new CryptographicException("CryptHelper.AESDecrypt:" + e.Message, e);
        }
    }

    /// <summary>
    /// MD5算法加密
    /// </summary>
    /// <param name="inputString">待加密字符串</param>
    /// <returns>16进制32位数加密后的字符串</returns>
    public static string MD5(string inputString)
    {
        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            // BitConverter gives hyphenated uppercase pairs such as "AB-01"; removing the hyphens
            // and lowering the case leaves 32 hex characters.
            return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(inputString))).Replace("-", "").ToLower();
        }
    }
}
