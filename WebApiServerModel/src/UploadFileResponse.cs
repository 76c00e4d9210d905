namespace WebApiServer.Model
{
    public class UploadFileResponse
    {
        /// <summary>
        /// 云端文件标识
        /// </summary>
        public string Identifying { get; set; }

        /// <summary>
        /// 集群名称
        /// </summary>
        public string Bucket { get; set; }

        /// <summary>
        /// 单个节点上访问地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 集群对外地址
        /// </summary>
        public string CloudUrl { get; set; }
    }
}
