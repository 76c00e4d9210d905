/*
 * Encrypts and decrypts UTF-8 text with DES, producing and accepting Base64. Both directions build
 * the cipher from the key string through one shared helper.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonUtility
{
    public static class DESUtility
    {
        /// <summary>
        /// Takes the first 8 UTF-8 bytes of the key, zero-padding shorter keys, and uses the same
        /// bytes as both key and IV. For "abc" the array is 'a', 'b', 'c' followed by five zero
        /// bytes.
        /// </summary>
        private static DES Create(string key)
        {
            var des = DES.Create();
            var bytes = new byte[8];
            Array.Copy(Encoding.UTF8.GetBytes(key), bytes, Math.Min(8, Encoding.UTF8.GetByteCount(key)));
            des.Key = bytes;
            des.IV = bytes;
            return des;
        }

        public static string Encrypt(string text, string key)
        {
            using (var des = Create(key))
            {
                var data = Encoding.UTF8.GetBytes(text);
                // Output is padded to whole 8-byte blocks, so 5 bytes of text encrypt to 8 bytes,
                // which is 12 Base64 characters.
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (var des = Create(key))
            {
                var data = Convert.FromBase64String(text);
                // Needs the same key string as Encrypt, because both derive key and IV the same
                // way.
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
