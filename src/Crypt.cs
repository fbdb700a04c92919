/*
 * Encrypts UTF-8 text with AES (128-bit key and block, CBC mode, PKCS7 padding) under a fixed key
 * and IV and returns it as Base64. Decrypt undoes those steps in reverse order, so its cipher
 * settings must stay identical to EnCrypt's for a round trip to work.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Crypt
{
    /// <summary>
    /// Each constant must encode to exactly 16 UTF-8 bytes to match the 128-bit key and block size;
    /// any other length makes the Key or IV setter throw.
    /// </summary>
    private const string AesIV = "AES_IV_16_BYTES_";
    private const string AesKey = "AES_KEY_16_BYTES";

    public static String EnCrypt(string text)
    {
        RijndaelManaged rijn = new RijndaelManaged();
        rijn.BlockSize = 128;
        rijn.KeySize = 128;
        rijn.Padding = PaddingMode.PKCS7;
        rijn.Mode = CipherMode.CBC;
        rijn.Key = Encoding.UTF8.GetBytes(AesKey);
        rijn.IV = Encoding.UTF8.GetBytes(AesIV);

        ICryptoTransform encrypter = rijn.CreateEncryptor();
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, encrypter, CryptoStreamMode.Write);
        byte[] src = Encoding.UTF8.GetBytes(text);
        cryptoStream.Write(src, 0, src.Length);
        // FlushFinalBlock writes the padded last block; if the memory stream were read before it,
        // the output would lack its tail and would not decrypt.
        cryptoStream.FlushFinalBlock();
        byte[] encrypted = memoryStream.ToArray();
        return Convert.ToBase64String(encrypted);
    }

    public static String Decrypt(string cryptText)
    {
        //Warning!! This method is only for debugging.
        RijndaelManaged rijn = new RijndaelManaged();
        rijn.BlockSize = 128;
        rijn.KeySize = 128;
        rijn.Padding = PaddingMode.PKCS7;
        rijn.Mode = CipherMode.CBC;
        rijn.Key = Encoding.UTF8.GetBytes(AesKey);
        rijn.IV = Encoding.UTF8.GetBytes(AesIV);

        ICryptoTransform decrypter = rijn.CreateDecryptor();

        byte[] src = Convert.FromBase64String(cryptText);

        MemoryStream memoryStream = new MemoryStream(src);
        CryptoStream cryptoStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read);
        return new StreamReader(cryptoStream, Encoding.UTF8).ReadToEnd();
    }
}
