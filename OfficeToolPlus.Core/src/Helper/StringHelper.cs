/*
 * Turns a Base64 AES ciphertext back into text. data1 is decoded and decrypted with the UTF-8
 * bytes of data2 as the key and a zero-filled 16-byte IV, using Aes's default CBC mode and PKCS7
 * padding. The result is read as text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeToolPlus.Core.Helper
{
    internal class StringHelper
    {
        public static string Get(string data1, string data2)
        {
            byte[] iv = new byte[16];
            byte[] buffer = Convert.FromBase64String(data1);
            using var aes = Aes.Create();
            // Aes accepts only 16-, 24- or 32-byte keys, so data2 must encode to one of those
            // lengths or this assignment throws.
            aes.Key = Encoding.UTF8.GetBytes(data2);
            aes.IV = iv;
            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            using var memoryStream = new MemoryStream(buffer);
            using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            using var streamReader = new StreamReader(cryptoStream);
            return streamReader.ReadToEnd();
        }
    }
}
