using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeToolPlus.Libraries.Hash
{
    /// <summary>
    /// Hashes a whole file once in the constructor and keeps the result as a hex string, so later
    /// checks and reads never reopen the file.
    /// </summary>
    public class HashChecker
    {
        /// <summary>
        /// Lowercase hex digest, or empty when no algorithm matched the requested kind.
        /// </summary>
        private readonly string hashValue;

        public HashChecker(string resFile, HashKind type)
        {
            hashValue = string.Empty;
            // Stays null unless one of the switch cases computes a digest.
            byte[]? buffer = null;

            using FileStream fileStream = new FileStream(resFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // ComputeHash reads the freshly opened stream to its end, so the digest covers the
            // entire file.
            switch (type)
            {
                case HashKind.SHA256:
                    {
                        SHA256CryptoServiceProvider sha256;
                        sha256 = new SHA256CryptoServiceProvider();
                        buffer = sha256.ComputeHash(fileStream);
                        sha256.Dispose();
                    }
                    break;
                case HashKind.SHA384:
                    {
                        SHA384CryptoServiceProvider sha384;
                        sha384 = new SHA384CryptoServiceProvider();
                        buffer = sha384.ComputeHash(fileStream);
                        sha384.Dispose();
                    }
                    break;
                case HashKind.SHA512:
                    {
                        SHA512CryptoServiceProvider sha512;
                        sha512 = new SHA512CryptoServiceProvider();
                        buffer = sha512.ComputeHash(fileStream);
                        sha512.Dispose();
                    }
                    break;
                // Reached only by a value cast outside the three named kinds; the digest then
                // stays empty.
                default:
                    break;
            }
            fileStream.Close();

            if (buffer != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < buffer.Length; i++)
                {
                    // Format "x2" gives two lowercase hex digits per byte, e.g. byte 10 becomes
                    // "0a", so the 32 bytes of SHA256 give 64 characters.
                    sb.Append(buffer[i].ToString("x2"));
                }

                hashValue = sb.ToString();
            }
        }

        /// <summary>
        /// Ignores case, so an uppercase expected digest still matches the stored lowercase string.
        /// </summary>
        public bool CheckVaule(string resValue)
        {
            if (hashValue.Equals(resValue, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public string GetHashValue()
        {
            return hashValue;
        }
    }

    public enum HashKind { SHA256, SHA384, SHA512 }
}
