/*
 * Encrypts and decrypts byte arrays with AES under a fixed key derived from a constant string.
 * EncryptToBytes_Aes writes a fresh random IV followed by the ciphertext. DecryptFromBytes_Aes
 * reads that IV back from the first block-size bytes, so the two methods only work as a pair with
 * this layout.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvodor.XQuest2Base.Common
{
    /// <summary>
    /// Encrypts the stored data (achievements, unlocked items) with AES and the application key
    /// </summary>
    public class EncryptionHelper
    {
        private const string APP_KEY = "Zenvodor.XQuest2.StoredData.Key";

        private static byte[] GetKey()
        {
            using (var sha = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so the Aes instance runs with a 256-bit key, and the
                // same string always gives the same key.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(APP_KEY));
            }
        }

        /// <summary>
        /// Encrypts the data; the result starts with the random IV
        /// </summary>
        public static byte[] EncryptToBytes_Aes(byte[] plainData)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = GetKey();
                aes.GenerateIV();

                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plainData, 0, plainData.Length);
                    }
                    // ToArray is called only after the CryptoStream is disposed, because disposing
                    // it writes the final padded block; reading the stream earlier would drop that
                    // block.
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypts the data written by EncryptToBytes_Aes
        /// </summary>
        public static byte[] DecryptFromBytes_Aes(byte[] cipherData)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = GetKey();
                byte[] iv = new byte[aes.BlockSize / 8];
                // The IV is the first 16 bytes (BlockSize 128 / 8); input shorter than that makes
                // Array.Copy throw.
                System.Array.Copy(cipherData, iv, iv.Length);
                aes.IV = iv;

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherData, iv.Length, cipherData.Length - iv.Length);
                    }
                    return ms.ToArray();
                }
            }
        }
    }
}
