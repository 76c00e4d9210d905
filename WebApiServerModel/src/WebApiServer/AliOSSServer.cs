/*
 * Wraps Aliyun OSS for the app through one shared instance: it uploads local files under a key
 * prefix, reads a stored object's MD5, hashes local files, and downloads an object to disk. Each
 * remote method builds a fresh OssClient from the OSSAccess endpoint and credentials and runs its
 * blocking SDK calls inside Task.Run. Upload and MD5 lookup log failures and return null, while
 * download logs and rethrows.
 */
using Aliyun.OSS;
using Aliyun.OSS.Util;
using CommonUtility;
using System;
using System.IO;
using System.Threading.Tasks;
using WebApiServer.Model;

namespace WebApiServer
{
    /// <summary>
    /// 阿里OSS服务器
    /// </summary>
    public class AliOSSServer
    {
        /// <summary>
        /// The class has no fields, so this single instance holds no state between calls.
        /// </summary>
        public static AliOSSServer Server { get; } = new AliOSSServer();

        /// <summary>
        /// 上传文件到OSS
        /// </summary>
        public async Task<string[]> UploadFiles(OSSAccess access, params string[] files)
        {
            return await Task.Run(() =>
            {
                var client = new OssClient(access.endpoint, access.accessKeyId, access.accessKeySecret, access.stsToken);
                try
                {
                    //文件的路径列表
                    var filePath = new string[files.Length];
                    // One metadata object is reused for every file, so all uploads in a call get
                    // the same ACL header taken from access.aclType.
                    var mtData = new ObjectMetadata();
                    mtData.AddHeader("x-oss-object-acl", access.aclType);
                    for (int i = 0; i < files.Length; i++)
                    {
                        var file = files[i];
                        // The object key is the prefix plus the file's index plus its extension,
                        // so prefix "img/" with second file "a.png" gives "img/1.png"; the
                        // original file name is dropped.
                        var ossFile = access.prefix + i + Path.GetExtension(file);
                        System.Diagnostics.Trace.WriteLine(ossFile);
                        client.PutObject(access.bucket, ossFile, file, mtData);
                        filePath[i] = ossFile;
                    }
                    return filePath;
                }
                catch (Exception ex)
                {
                    LogUtility.Error("上传OSS文件失败", ex);
                    // A failure on any file discards the whole key list; objects already put
                    // earlier in the loop are not removed here.
                    return null;
                }
            });

        }

        /// <summary>
        /// 获取OSS文件MD5
        /// </summary>
        public async Task<string> GetFileMD5(OSSAccess access, string file)
        {
            return await Task.Run(() =>
            {
                var client = new OssClient(access.endpoint, access.accessKeyId, access.accessKeySecret, access.stsToken);
                try
                {
                    var res = client.GetObjectMetadata(access.bucket, file);
                    // A null metadata result is passed back as null, the same as a failure.
                    if (res == null)
                    {
                        return null;
                    }
                    return res.ContentMd5;
                }
                catch (Exception ex)
                {
                    LogUtility.Error("获取OSS文件MD5失败", ex);
                    return null;
                }
            });
        }

        public string GetLocalFileMD5(string filePath)
        {
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Hashes the whole file, from its current position for file.Length bytes, using
                // the SDK's MD5 helper.
                return OssUtils.ComputeContentMd5(file, file.Length);
            }
        }

        public string GetLocalFileCRC(string filePath)
        {
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Same pattern as the MD5 helper, but producing the SDK's CRC64 value.
                return OssUtils.ComputeContentCrc64(file, file.Length);
            }
        }

        public Task DownloadFile(OSSAccess access, string file, string target)
        {
            return Task.Run(() =>
            {
                var client = new OssClient(access.endpoint, access.accessKeyId, access.accessKeySecret, access.stsToken);
                try
                {
                    using (var requestStream = client.GetObject(access.bucket, file).Content)
                    {
                        var buffer = new byte[1024];

                        // FileMode.Create overwrites any existing target, then the loop copies
                        // 1024-byte chunks until Read returns 0.
                        using (var fileStream = File.Open(target, FileMode.Create))
                        {
                            int bytesRead;
                            while ((bytesRead = requestStream.Read(buffer, 0, 1024)) != 0)
                            {
                                fileStream.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.Error("下载OSS文件失败", ex);
                    // Rethrowing faults the returned task, so callers awaiting the download see
                    // the error.
                    throw;
                }
            });
        }
    }

}
