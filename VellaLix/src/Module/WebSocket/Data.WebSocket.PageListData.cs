/*
 * Models a page-list message read through DataContract, for example
 * {"type":2,"p":[{"url":"wb/1","media":0,"prop":""},{"url":"doc/0","media":1,"prop":""}],"c":1}.
 * It holds a type code, an array of pages (each with url, media kind and a prop string) and c, the
 * index of the current page. GetSize gets a display size from the page props.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// {"type":2,"p":[{"url":"wb/1","media":0,"prop":""},{"url":"doc/0","media":1,"prop":""},{"url":"doc/1","media":1,"prop":""}],"c":1}
    /// c: current url index
    /// </summary>
    [DataContract]
    public class PageListData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public Page[] p { get; set; }
        [DataMember(IsRequired = false)]
        public int c { get; set; }
        /// <summary>
        /// Width and height start at 1280x720. Only the first page whose prop splits on 'x' into at
        /// least two parts is used, because the loop breaks there even when parsing fails. So if
        /// the first sized prop is "abcx720", the result stays 1280x720 even if a later page says
        /// "1920x1080".
        /// </summary>
        public void GetSize(out int width, out int height)
        {
            width = 1280;
            height = 720;

            if (p != null)
            {
                foreach (Page item in p)
                {
                    if (!string.IsNullOrEmpty(item.prop))
                    {
                        string[] sizeArray = item.prop.Split('x');
                        if (sizeArray.Length >= 2)
                        {
                            int parsedWidth, parsedHeight;
                            // Both parts must parse as integers. "1920x1080" gives 1920 and 1080.
                            // "1920x" splits into "1920" and an empty string, so the defaults
                            // stay.
                            if (int.TryParse(sizeArray[0], out parsedWidth) && int.TryParse(sizeArray[1], out parsedHeight))
                            {
                                width = parsedWidth;
                                height = parsedHeight;
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
    [DataContract]
    public class Page
    {
        [DataMember(IsRequired = false)]
        public string url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public string prop { get; set; }
    }
}
