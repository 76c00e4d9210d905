/*
 * Makes random strings and request signatures. getSignV2 joins with newlines the method, five
 * fixed headers as lowercased name:value lines in a set order, the path and query, and the Base64
 * SHA-256 of the body. It then returns the Base64 HMAC-SHA256 of that text, keyed with the UTF-8
 * secret.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using VellaLix.Utils.http;

namespace VellaLix.Utils
{
    /// <summary>
    /// V2请求签名: HMAC-SHA256(secret) 覆盖 方法、签名相关请求头、路径与查询、请求体摘要, 结果Base64
    /// </summary>
    public static class SignatureUtilsV2
    {
        private const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static string GenerateRandomString(int length)
        {
            StringBuilder sb = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                // Each character is drawn uniformly from the 62 in CHARS by a cryptographic random
                // number generator.
                sb.Append(CHARS[RandomNumberGenerator.GetInt32(CHARS.Length)]);
            }
            return sb.ToString();
        }

        public static string getSignV2(string method, IDictionary<string, string> headers, string pathAndQuery, byte[] data, string secret)
        {
            StringBuilder toSign = new StringBuilder();
            toSign.Append(method).Append('\n');
            foreach (string name in new[] { HttpRequest.HEADER_CLIENTID, HttpRequest.HEADER_NONCE, HttpRequest.HEADER_TIMESTAMP,
                HttpRequest.HEADER_SIGNATURE_VERSION, HttpRequest.HEADER_SIGNTYPE })
            {
                // A missing header leaves value null, which appends nothing, so the line reads
                // e.g. "x-nonce:" with an empty value. The lookup uses the dictionary's own key
                // comparer.
                headers.TryGetValue(name, out string value);
                toSign.Append(name.ToLowerInvariant()).Append(':').Append(value).Append('\n');
            }
            toSign.Append(pathAndQuery).Append('\n');
            // A null body is hashed as an empty array, so it signs the same as a zero-length body.
            toSign.Append(Convert.ToBase64String(SHA256.HashData(data ?? new byte[0])));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign.ToString())));
            }
        }
    }
}
