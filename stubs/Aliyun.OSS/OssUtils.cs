// Stands in for Aliyun.OSS.Util.OssUtils of the Aliyun OSS SDK (not served): the two checksums AliOSSServer calls.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        private static byte[] Read(Stream input, long partSize)
        {
            var data = new byte[partSize];
            int read, total = 0;
            while (total < partSize && (read = input.Read(data, total, (int)(partSize - total))) > 0) total += read;
            Array.Resize(ref data, total);
            return data;
        }

        /// <summary>Base64 of the MD5 of the first partSize bytes.</summary>
        public static string ComputeContentMd5(Stream input, long partSize) => Convert.ToBase64String(MD5.HashData(Read(input, partSize)));

        /// <summary>CRC-64/XZ (ECMA-182, reflected) of the first partSize bytes, as a decimal string.</summary>
        public static string ComputeContentCrc64(Stream input, long partSize)
        {
            ulong crc = ulong.MaxValue;
            foreach (var b in Read(input, partSize))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xC96C5795D7870F42UL : crc >> 1;
            }
            return (~crc).ToString();
        }
    }
}
