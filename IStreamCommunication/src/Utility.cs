/*
 * Static helpers move data between unmanaged memory, byte arrays and marshalled structures, and
 * reorder planar YU12 frames into NV12 in place. GetIntPtrFromBytes hands back unmanaged memory
 * that the caller must release with Marshal.FreeHGlobal, while BytesToStruct frees its own
 * temporary buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace IStreamCommunication
{
    /// <summary>
    /// 工具方法类
    /// </summary>
    public class Utility
    {
        #region 指针数据转换相关

        /// <summary>
        /// 从指针转换为对应的结构体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="intPtr"></param>
        /// <returns></returns>
        public static T GetStructureFromIntPtr<T>(IntPtr intPtr)
        {
            return Marshal.PtrToStructure<T>(intPtr);
        }
        /// <summary>
        /// 获取结构体的长度
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int GetStructureLength<T>()
        {
            return Marshal.SizeOf<T>();
        }
        /// <summary>
        /// 从指针中解析出指定长度的 byte[]
        /// </summary>
        /// <param name="intPtr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] GetByteArrorFromIntPtr(IntPtr intPtr, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(intPtr, bytes, 0, length);
            return bytes;
        }
        /// <summary>
        /// byte[] 转换为结构体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static T BytesToStruct<T>(byte[] bytes)
        {
            var length = Marshal.SizeOf<T>();
            var structPointer = Marshal.AllocHGlobal(length);
            try
            {
                // Copies exactly SizeOf<T> bytes, so a shorter array makes Marshal.Copy throw and
                // any extra bytes are ignored.
                Marshal.Copy(bytes, 0, structPointer, length);
                return Marshal.PtrToStructure<T>(structPointer);
            }
            finally
            {
                Marshal.FreeHGlobal(structPointer);
            }
        }
        /// <summary>
        /// 从 byte[] 转换为 IntPtr
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static IntPtr GetIntPtrFromBytes(byte[] bytes)
        {
            var length = bytes.Length;
            var intPtr = Marshal.AllocHGlobal(length);
            try
            {
                Marshal.Copy(bytes, 0, intPtr, length);
                return intPtr;
            }
            catch
            {
                // Frees the buffer only on failure; on success ownership passes to the caller.
                Marshal.FreeHGlobal(intPtr);
                throw;
            }
        }
        /// <summary>
        /// YU12 转化为 NV12
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] YU12ToNV12(byte[] bytes)
        {
            // Only lengths divisible by three proceed; other inputs return null and leave the
            // array untouched.
            if (bytes.Length % 3 != 0)
            {
                return null;
            }

            // number is the size of the last third, which is treated as U then V; e.g. 12 bytes
            // give number 4, halfLength 2 and uvOffset 8, leaving bytes 0-7 untouched.
            var number = bytes.Length / 3;
            var halfLength = number / 2;
            var uvOffset = number * 2;
            // The last third is copied aside first because the interleave below overwrites that
            // same region.
            var tempArray = new byte[number];
            for (long i = 0; i < number; i++)
            {
                tempArray[i] = bytes[i + number * 2];
            }

            for (long j = 0; j < number; j++)
            {
                // Even positions take bytes from the first half and odd positions from the second,
                // so in the example bytes 8-11 become U0, V0, U1, V1.
                bytes[uvOffset + j] = j % 2 == 0 ? tempArray[j / 2] : tempArray[j / 2 + halfLength];
            }

            // Returns the input array itself, modified in place.
            return bytes;
        }
        #endregion
    }
}
