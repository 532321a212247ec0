/*
 * Returns the SHA-1 hash of a string's UTF-8 bytes as lowercase hex.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace LORNEREX.Runtime.Utils
{
    public static class HashUtils
    {
        private const int Sha1HashBytesCount = 20;
        
        /// <summary>
        /// One shared buffer sized for 20 bytes at two hex digits each, which is 40 characters, and
        /// each call clears it first.
        /// </summary>
        private static readonly StringBuilder Sb = new StringBuilder(Sha1HashBytesCount * 2);

        public static string Sha1(string input) {
            using (var hash = new SHA1Managed())
            {
                var bytes = hash.ComputeHash(Encoding.UTF8.GetBytes((input)));
                Sb.Clear();
                foreach (var b in bytes)
                {
                    // x2 writes two lowercase, zero-padded digits, so byte 10 becomes 0a.
                    Sb.Append(b.ToString("x2"));
                }
            
                return Sb.ToString();
            }
        }
    }
}
