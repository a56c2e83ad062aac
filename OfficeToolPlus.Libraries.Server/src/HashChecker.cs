/*
 * Computes a file's SHA-2 digest once in the constructor and keeps it as a lowercase hex string,
 * which later calls compare against or return unchanged.
 */
using OfficeToolPlus.Libraries.Server.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeToolPlus.Libraries.Server
{
    internal class HashChecker
    {
        private readonly string? hashValue;

        public HashChecker(string resFile, HashKind type)
        {
            // Stays empty if the kind matches no case, so it compares unequal to any nonempty
            // expected value.
            hashValue = string.Empty;

            byte[]? hash = null;
            // FileShare.ReadWrite lets the file be hashed while another process still has it open
            // for writing.
            FileStream fileStream = new(resFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            {
                switch (type)
                {
                    case HashKind.SHA256:
                        SHA256CryptoServiceProvider _SHA256 = new();
                        hash = _SHA256.ComputeHash(fileStream);
                        _SHA256.Dispose();
                        break;
                    case HashKind.SHA384:
                        SHA384CryptoServiceProvider _SHA384 = new();
                        hash = _SHA384.ComputeHash(fileStream);
                        _SHA384.Dispose();
                        break;
                    case HashKind.SHA512:
                        SHA512CryptoServiceProvider _SHA512 = new();
                        hash = _SHA512.ComputeHash(fileStream);
                        _SHA512.Dispose();
                        break;
                }
            }
            fileStream.Close();

            if (hash is not null)
            {
                StringBuilder sb = new();

                for (int i = 0; i < hash.Length; ++i)
                {
                    // Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a", so a
                    // SHA256 digest is 64 characters.
                    _ = sb.Append(hash[i].ToString("x2"));
                }

                hashValue = sb.ToString();
            }
        }

        public bool CheckVaule(string resValue)
        {
            // Ordinal, case-sensitive match: an uppercase expected digest will not equal the
            // stored lowercase one.
            return hashValue == resValue;
        }

        public string? GetHashValue()
        {
            return hashValue;
        }
    }
}
