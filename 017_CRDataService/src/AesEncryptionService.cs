/*
 * Encrypts and decrypts strings with AES in CBC mode using one 32-byte key, derived once in the
 * constructor by PBKDF2 from the settings' key and salt. Encrypt makes a fresh IV when none is
 * given and returns it Base64-encoded beside the ciphertext, and Decrypt needs that same IV back.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CR.DataService
{
    /// <summary>
    /// AES-256-CBC with a key derived from EncryptionSettings; texts and IVs are Base64.
    /// </summary>
    public sealed class AesEncryptionService : IEncryptionService
    {
        private const int KeyDerivationIterations = 10000;

        private readonly byte[] _key;

        public AesEncryptionService(EncryptionSettings settings)
        {
            // A length of 32 bytes selects AES-256, and a null key or salt is treated as an empty
            // string.
            _key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(settings.Key ?? string.Empty),
                Encoding.UTF8.GetBytes(settings.Salt ?? string.Empty), KeyDerivationIterations,
                HashAlgorithmName.SHA256, 32);
        }

        public (string encrypted, string iv) Encrypt(string plainText, string iv)
        {
            using Aes aes = Aes.Create();
            aes.Key = _key;
            if (string.IsNullOrEmpty(iv))
            {
                aes.GenerateIV();
            }
            else
            {
                aes.IV = Convert.FromBase64String(iv);
            }

            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            // EncryptCbc pads with PKCS7 by default, so a 5-byte UTF-8 text becomes one 16-byte
            // block.
            byte[] encrypted = aes.EncryptCbc(plain, aes.IV);
            return (Convert.ToBase64String(encrypted), Convert.ToBase64String(aes.IV));
        }

        public string Decrypt(string encrypted, string iv)
        {
            using Aes aes = Aes.Create();
            aes.Key = _key;
            byte[] plain = aes.DecryptCbc(Convert.FromBase64String(encrypted), Convert.FromBase64String(iv));
            return Encoding.UTF8.GetString(plain);
        }
    }
}
