/*
 * Turns strings into Base64 AES ciphertext and back. Both directions get their cipher from
 * CreateAes, which derives the same key and IV from the fixed passphrase and salt on every call,
 * so text encrypted in one call or process decrypts in any other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
    public static class Encryption
    {
        private const string Passphrase = "Security.Licensing.ActivationLicense";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Security.Encryption");

        public static string Encrypt(string plain)
        {
            using (Aes aes = CreateAes())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(Transform(aes.CreateEncryptor(), data));
            }
        }

        public static string Decrypt(string encoded)
        {
            using (Aes aes = CreateAes())
            {
                byte[] data = Convert.FromBase64String(encoded);
                return Encoding.UTF8.GetString(Transform(aes.CreateDecryptor(), data));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
            {
                // Successive GetBytes calls continue one PBKDF2 output stream: the first 32 bytes
                // become an AES-256 key and the next 16 the IV, so swapping these lines changes
                // both values.
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
            }
            return aes;
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (transform)
            using (var stream = new MemoryStream())
            {
                using (var crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                }
                // Read only after the CryptoStream block has closed, because its disposal writes
                // the final padded block, which reading earlier would lose.
                return stream.ToArray();
            }
        }
    }
}
