/*
 * Plain data for one playable online media item; MediaPlayView plays its Url and ignores items
 * whose Url is empty.
 */
using System;

namespace LanleNex.Controls
{
    /// <summary>
    /// 在线媒体文件（回放视频、预习音视频）
    /// </summary>
    public class MediaOnLineFile
    {
        public string Name { get; set; }
        public TimeSpan Duration { get; set; }
        public string Url { get; set; }
        public string Definition { get; set; }
    }
}
