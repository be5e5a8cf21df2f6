/*
 * Encrypts and decrypts byte arrays with AES, deriving the key and the IV from one fixed phrase.
 * The key is its SHA-256 hash (32 bytes, so AES-256), and the IV is its MD5 hash (16 bytes, one
 * AES block). Both are recomputed identically on every call, so output of EncryptToBytes_Aes
 * decrypts with DecryptFromBytes_Aes in any later run. Aes.Create's defaults apply, CBC with PKCS7
 * padding.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvodor.XQuestRogueBase.Common
{
    /// <summary>
    /// AES encryption of the local files that must not be edited by hand (achievements, unlocked products).
    /// </summary>
    public class EncryptionHelper
    {
        private const string KEY_PHRASE = "Zenvodor.XQuestRogue.aqa";

        private static byte[] GetKey()
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
            }
        }

        private static byte[] GetIV()
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
            }
        }

        public static byte[] EncryptToBytes_Aes(byte[] plainData)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey();
                aes.IV = GetIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                using (MemoryStream ms = new MemoryStream())
                {
                    // The CryptoStream must be disposed before ms.ToArray, because disposing it
                    // writes the final padded block; reading ms earlier would lose the last bytes.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(plainData, 0, plainData.Length);
                    }
                    return ms.ToArray();
                }
            }
        }

        public static byte[] DecryptFromBytes_Aes(byte[] cipherData)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey();
                aes.IV = GetIV();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (MemoryStream input = new MemoryStream(cipherData))
                using (CryptoStream cs = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                using (MemoryStream output = new MemoryStream())
                {
                    // Data not produced by EncryptToBytes_Aes, or cut short, usually fails the
                    // padding check and throws a CryptographicException while copying.
                    cs.CopyTo(output);
                    return output.ToArray();
                }
            }
        }
    }
}
