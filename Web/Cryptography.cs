/*
 * Encrypts and decrypts connection strings with AES under the fixed key and IV held in this class,
 * carrying the text as UTF-8 bytes inside Base64. Decrypt reverses only Encrypt's output, and both
 * web.config and the tests depend on that pairing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Protects the connection strings kept in web.config: symmetric AES with the key held here, Base64 text.
/// </summary>
public class Cryptography
{
    /// <summary>
    /// 32 ASCII bytes, so AES-256; changing it makes every stored connection string unreadable.
    /// </summary>
    private static readonly byte[] Key = Encoding.ASCII.GetBytes("iERP#WebConfig#Key#2008#Protect!");
    /// <summary>
    /// 16 bytes, one AES block; the same IV is used for every value.
    /// </summary>
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("iERP#ConnString!");

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            // The key and IV passed here are used instead of the Aes object's own random ones; the
            // mode is the default CBC with PKCS7 padding.
            return Convert.ToBase64String(aes.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static string Decrypt(string cipherText)
    {
        using (Aes aes = Aes.Create())
        {
            byte[] data = Convert.FromBase64String(cipherText);
            // Text that isn't Base64 throws FormatException; bytes made under another key usually
            // fail the padding check and throw CryptographicException.
            return Encoding.UTF8.GetString(aes.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
        }
    }
}
