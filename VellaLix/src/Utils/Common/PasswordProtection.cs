/*
 * Handles password storage and checks. Reversible protection passes bytes through native library
 * functions and Base64. Format rules use a regex or character-class scan. Transmission form is the
 * RSA encryption of the password's SHA-512 hex digest. RestStringSign produces the 32-byte SHA-256
 * signatures that HttpConnector attaches to requests, over a URL path, an optional key and up to
 * 100 data bytes.
 */
using log4net;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.IO;

namespace VellaLix.Utils.Common
{
    public class PasswordProtection
    {
        // logger
        private static readonly ILog Log = LogManager.GetLogger(typeof(PasswordProtection).Name);

        /// <summary>
        /// The output buffer is twice the UTF-8 length. The native call returns how many bytes it
        /// used, and only that prefix is Base64-encoded. A null or empty password gives an empty
        /// string.
        /// </summary>
        public static string protect(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }
            var bytes = System.Text.Encoding.UTF8.GetBytes(password);
            var outLen = bytes.Length * 2;
            byte[] outed = new byte[outLen];
            int resultLen = protectPassword(bytes, bytes.Length, outed);

            return Convert.ToBase64String(outed, 0, resultLen);
        }

        /// <summary>
        /// No empty check is made here; invalid Base64 makes FromBase64String throw FormatException
        /// before the native call runs.
        /// </summary>
        public static string unprotect(string encrypted)
        {
            var bytes = Convert.FromBase64String(encrypted);
            var outLen = bytes.Length * 2;
            byte[] outed = new byte[outLen];
            int resultLen = unprotectPassword(bytes, bytes.Length, outed);

            return Encoding.UTF8.GetString(outed, 0, resultLen);
        }

        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int protectPassword(byte[] plain, int len, byte[] output);

        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unprotectPassword(byte[] encrypted, int len, byte[] output);

        /// <summary>
        /// Requires at least one uppercase letter, one lowercase letter, one digit and one listed
        /// symbol (including space and some full-width punctuation), with 8 to 64 characters in
        /// total, none of them a newline.
        /// </summary>
        private const string StrongPwdPattern = "^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9])(?=.*?[-()。*&@?'#,/\"+!$%~ ` ^=_\\{\\}|\\[\\];:‘、. \\\\]).{8,64}$";
        public const int MaxPwdLength = 64;
        public const int MinPwdLength = 8;

        public static bool IsEnhancePassword(string pwd)
        {
            if (!string.IsNullOrEmpty(pwd)
                && Regex.IsMatch(pwd, StrongPwdPattern))//check format
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// RSA-encrypts the 128-character hex SHA-512 digest of the password, not the password
        /// itself.
        /// </summary>
        public static string GetEncryptPwd(string pwd, string publicKey)
        {
            if (string.IsNullOrEmpty(pwd))
            {
                return string.Empty;
            }


            string pwdWithSha512 = Sha512Data(pwd);
            string pwdWithRsaEncrypt = EncryptHelper.RsaEncrypt(pwdWithSha512, publicKey);

            return pwdWithRsaEncrypt;
        }

        /// <summary>
        /// Each of the 64 hash bytes becomes two lowercase hex digits, giving 128 characters.
        /// </summary>
        public static string Sha512Data(string data)
        {
            //将字符编码为UTF8的二进制数组
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (SHA512 sha512 = new SHA512Managed())
            {
                //计算二进制数组的哈希值(sha512结果是512bit --》 64字节)
                byte[] hash = sha512.ComputeHash(bytes);

                //创建字符串构造器，构造散列算法计算得到的二进制字符串
                StringBuilder strBuilder = new StringBuilder();
                foreach (byte b in hash)
                {
                    //拼接每个字符
                    strBuilder.AppendFormat("{0:x2}", b);
                }
                //返回最后加密后的字符串
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Length is checked first (8 to 64). Strong mode applies the regex. Otherwise only an
        /// ASCII digit, a lowercase letter and an uppercase letter are required, and other
        /// characters are allowed. For example, "Abcdefg1" passes and "abcdefg1" fails.
        /// </summary>
        public static bool IsLegalPwd(string password, bool IsStrongPasswordMode)
        {
            if (string.IsNullOrEmpty(password) || password.Length < MinPwdLength || password.Length > MaxPwdLength)
            {
                return false;
            }
            if (IsStrongPasswordMode)
            {
                return Regex.IsMatch(password, StrongPwdPattern);
            }
            bool upper = false, lower = false, digit = false, other = false;
            bool IsPwdContinued = true;
            for (int i = 0; i < password.Length; i++)
            {
                if (password[i] >= '0' && password[i] <= '9')
                {
                    digit = true;
                }
                else if (password[i] >= 'a' && password[i] <= 'z')
                {
                    lower = true;
                }
                else if (password[i] >= 'A' && password[i] <= 'Z')
                {
                    upper = true;
                }
                else
                {
                    other = true;

                }
                //密码连续检测
                if (i > 0 && (password[i] - password[i - 1]) != 1)
                {
                    IsPwdContinued = false;
                }
            }
            return digit && lower && upper;
        }
    }
    class RestStringSign
    {
        [DllImport("WinXYSDK.dll", EntryPoint = "getSHA256Signature", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetSHA256Signature(byte[] uri, int uriLen, byte[] data,int dataLen, [Out] byte[] sig);

        /// <summary>
        /// Hashes the UTF-8 path, the UTF-8 key and at most 100 data bytes, joined with no
        /// separator. For example, a 250-byte body contributes only its first 100 bytes. Any
        /// exception makes the method return null.
        /// </summary>
        public static byte[] sign(string urlPath, byte[] dataBytes, string key)
        {
            byte[] pathBytes = Encoding.UTF8.GetBytes(urlPath);
            byte[] keyData = Encoding.UTF8.GetBytes(key);

            using (MemoryStream dataStream = new MemoryStream())
            {
                try
                {
                    dataStream.Write(pathBytes, 0, pathBytes.Length);
                    dataStream.Write(keyData, 0, keyData.Length);
                    if (dataBytes != null)
                    {
                        //以下内容放到后端，各端Client不要改变
                        int signDataLen = Math.Min(dataBytes.Length, 100);
                        dataStream.Write(dataBytes, 0, signDataLen);
                    }
                    dataStream.Position = 0;
                    using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
                    {
                        return sha256.ComputeHash(dataStream);
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;

        }

        /// <summary>
        /// The keyless signer fills a 32-byte buffer through the native function. A null dataBytes
        /// is passed with length 0.
        /// </summary>
        public static byte[] sign(string urlPath, byte[] dataBytes)
        {
            byte[] pathBytes = Encoding.UTF8.GetBytes(urlPath);
            byte[] ret = new byte[32];
            int dataLen = Math.Min(100, dataBytes == null ? 0 : dataBytes.Length);
            GetSHA256Signature(pathBytes, pathBytes.Length, dataBytes, dataLen, ret);
            return ret;
        }
    }
}
