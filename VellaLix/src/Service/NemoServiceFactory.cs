/*
 * Creates the service implementation and keeps the last created instance in a static field, so
 * later code can fetch it without holding a reference.
 */
using VellaLix.Utils;
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    public class NemoServiceFactory
    {
        private static INemoService gNemoService = null;

        /// <summary>
        /// 创建NemoService实例
        /// </summary>
        /// <param name="nemoObServer">NemoService回调通知接口</param>
        /// <param name="appDataPath">程序数据目录，用于保存日志等目录</param>
        /// <param name="bDevEnv">是否为开发环境</param>
        /// <param name="deviceType">产品类型</param>
        /// <param name="maxRecvVideoStreams">最大视频接收路数, 会议进行中时不生效, Sdk会进一步进行裁剪</param>
        /// <param name="useHwCodec">是否启用硬件编解码器</param>
        /// <param name="forceBaseRender">不支持GPU渲染的电脑，是否强制使用Base渲染</param>
        /// <returns></returns>
        public static INemoService createNemoService(INemoServiceObserver nemoObServer, string appDataPath, bool bDevEnv, WinDeviceType deviceType, int maxRecvVideoStreams=0, bool useHwCodec = true, bool forceBaseRender = false)
        {
            NemoServiceImpl impl = new NemoServiceImpl(nemoObServer, appDataPath, bDevEnv, deviceType, maxRecvVideoStreams, useHwCodec, forceBaseRender);
            // Each call overwrites the stored instance; nothing here shuts the previous one down.
            gNemoService = impl;
            return impl;
        }

        /// <summary>
        /// 获取NemoService实例
        /// </summary>
        /// <returns></returns>
        public static INemoService getNemoService()
        {
            // Returns null once a stored NemoServiceImpl reports IsShutdown. When none was
            // created, the as-cast and ?? false fall through and the stored null is returned.
            if ((gNemoService as NemoServiceImpl)?.IsShutdown ?? false) return null;
            return gNemoService;
        }
    }
}
