/*
 * Data contracts and hand-written JSON for whiteboard traffic. StartOrStopData opens a whiteboard
 * (a non-null url) or stops it (a null url), and its prop can carry a size such as "1280x720".
 * DrawLineRequestData turns a list of screen points into a draw message in which the first point
 * can carry color and width and a final width of 0 marks a finished stroke. DrawLineResponseData
 * reads the same conventions back from the server. WhiteboardPoint is shared by both directions,
 * and its nullable width controls which JSON fields are written.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class StartOrStopData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public Object url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public string prop { get; set; }

        /// <summary>
        /// Start or stop is read only from url: any non-null value means start.
        /// </summary>
        public bool IsStart()
        {
            bool isStart = false;
            if (url != null)
            {
                isStart = true;
            }
            return isStart;
        }

        /// <summary>
        /// Both start variants set type to 0. This overload leaves prop empty, so GetSize returns
        /// the defaults.
        /// </summary>
        public void InitializeAsStartData(string targetUrl, int mediaType)
        {
            type = 0;
            url = targetUrl;
            media = mediaType;
            prop = "";
        }
        public void InitializeAsStartData(string targetUrl, int mediaType,string detailProp)
        {
            type = 0;
            url = targetUrl;
            media = mediaType;
            prop = detailProp;
        }
        
        /// <summary>
        /// Only type and url are reset. media and prop keep their earlier values, but IsStart sees
        /// a stop because url is null.
        /// </summary>
        public void InitializeAsStopData()
        {
            type = 0;
            url = null;
        }

        /// <summary>
        /// Returns true only when both parts of prop parse. For example, "1920x1080" gives 1920 and
        /// 1080 and returns true. An empty or malformed prop leaves 1280x720 and returns false.
        /// </summary>
        public bool GetSize(out int width, out int height)
        {
            bool isParsed = false;
            width = 1280;
            height = 720;
            if (!string.IsNullOrEmpty(prop))
            {
                string[] sizeArray = prop.Split('x');
                if (sizeArray.Length >= 2)
                {
                    int parsedWidth;
                    int parsedHeight;
                    if (int.TryParse(sizeArray[0], out parsedWidth) && int.TryParse(sizeArray[1], out parsedHeight))
                    {
                        width = parsedWidth;
                        height = parsedHeight;
                        isParsed = true;
                    }
                }
            }
            return isParsed;
        }
    }
    /// <summary>
    /// C->S
    /// draw|color|width|x|y|width?|x                     production      {"type":1,"p":[{"x":6,"y":160},{"x":6,"y":160,"c":"#00FF00","w":2},{"x":3,"y":2,"w":3}]}
    /// clear                                             production      {"type":3}
    /// undo                                              production      {"type":4}
    /// attention                                         production      {"type":5,"p":[{"x":6,"y":160,"w":2},{"x":3,"y":2}]}
    /// S->C
    /// "p":[{"x":666},{"y":444},{"c":"#00FF00"},{"w":3}] plus draw like{"type":1,"p":[{x},{y},{c},{w}], test
    /// "p":[{"x":666},{"y":444},{"c":"#00FF00"},{"w":3}] plus draw,    {"type":1,"p":[{"x":11,"y":22,"c":"#00FF00","w":2}]}      normal
    /// "p":[{"x":666},{"y":444},{"c":"#00FF00"},{"w":3}] line begin,   {"type":1,"p":[{"x":6,"y":22,"c":"#00FF00","w":1},{"x":7,"y":23},{"x":12,"y":24},{"x":14,"y":25},{"x":15,"y":26},{"x":18,"y":27}],"c":1}
    /// "p":[{"x":110022},{"x":444, "w":0}],                            production{"type":1,"p":[{"x":18,"y":27},{"x":18,"y":27,"w":0}],"c":1}  normal
    /// </summary>
    [DataContract]
    public class DrawLineRequestData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }
        [DataMember(IsRequired = false)]
        public string cid { get; set; }
        /// <summary>
        /// Coordinates are cast to int, which drops the fraction: 6.9 becomes 6. An empty pointList
        /// leaves p null, and ToJsonString then writes an empty array.
        /// </summary>
        public DrawLineRequestData(List<Point> pointList, bool isComplete, string color="", int width=0, string cid="")
        {
            type = 1;
            this.cid = cid;
            List<WhiteboardPoint> whiteboardPointList = new List<WhiteboardPoint>();
            if (pointList.Count > 0)
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    // Only the first point carries color and width, and only when a color is
                    // given. Later points carry x and y only.
                    if (i == 0 && color != "")
                    {
                        WhiteboardPoint firstPoint = new WhiteboardPoint((int)pointList[i].X, (int)pointList[i].Y, color, width);
                        whiteboardPointList.Add(firstPoint);
                    }
                    else
                    {
                        whiteboardPointList.Add(new WhiteboardPoint((int)pointList[i].X, (int)pointList[i].Y));
                    }
                }
                // A width of 0 on the last point marks the stroke as finished. IsLineEnd checks
                // for this on responses. With a single colored point, the completion mark
                // overwrites its width. For example, points (6,160) and (7,161) with "#00FF00",
                // width 2 and complete give
                // {"x":6,"y":160,"c":"#00FF00","w":2},{"x":7,"y":161,"w":0}.
                if (isComplete)
                {
                    whiteboardPointList[whiteboardPointList.Count - 1].w = 0;
                }
                p = whiteboardPointList.ToArray();
            }
        }

        /// <summary>
        /// Built by string formatting, not through the serializer, so each point's shape comes from
        /// WhiteboardPoint.ToJsonString. cid is written between quotes as it stands.
        /// </summary>
        public string ToJsonString()
        {
            string jsonString = string.Format("{{\"type\":{0},\"cid\":\"{1}\",\"p\":[", type, cid);
            if (p != null)
            {
                foreach (WhiteboardPoint point in p)
                {
                    jsonString += point.ToJsonString();
                    jsonString += ",";
                }
                // Removes the comma left after the last point.
                jsonString = jsonString.TrimEnd(',');
            }

            jsonString += @"]}";
            return jsonString;
        }
    }
    /// <summary>
    /// S->C
    /// "p":[{"x":666},{"y":444},{"c":"#00FF00"},{"w":3}] plus draw,    {"type":1,"p":[{"x":11,"y":22,"c":"#00FF00","w":2}]}      normal
    /// "p":[{"x":666},{"y":444},{"c":"#00FF00"},{"w":3}] plus line,    {"type":1,"p":[{"x":19,"y":27,"w":0}],"c":1}              normal
    /// </summary>
    [DataContract]
    public class DrawLineResponseData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public string id { get; set; }
        [DataMember(IsRequired = false)]
        public int seq { get; set; }
        [DataMember(IsRequired = false)]
        public int c { get; set; }
        [DataMember(IsRequired = false)]
        public string cid { get; set; }
        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }

        /// <summary>
        /// Returns the color and width of the first point that has a color and a width above 0. A
        /// point whose width is 0 (a finished stroke) is never chosen.
        /// </summary>
        public bool IsColorAndWidthDefined(out string definedColor, out int definedWidth)
        {
            bool isDefined = false;
            definedColor = string.Empty;
            definedWidth = 0;
            if (p != null)
            {
                foreach (WhiteboardPoint item in p)
                {
                    if (item.c != null && item.w != null && item.w > 0)
                    {
                        definedColor = item.c;
                        definedWidth = (int)item.w;
                        isDefined = true;
                        break;
                    }
                }
            }
            return isDefined;
        }

        /// <summary>
        /// A line has ended when the last point's width is exactly 0. A null width, which means the
        /// point has no width field, does not count.
        /// </summary>
        public bool IsLineEnd()
        {
            bool isEnd = false;
            if (p.Length != 0)
            {
                if (p[p.Length - 1].w == 0)
                {
                    isEnd = true;
                }
            }
            return isEnd;
        }
    }

    /// <summary>
    /// One whiteboard coordinate. w is nullable so that a missing width can be told apart from the
    /// end marker 0.
    /// </summary>
    [DataContract]
    public class WhiteboardPoint
    {
        [DataMember(IsRequired = false)]
        public int x { set; get; }
        [DataMember(IsRequired = false)]
        public int y { set; get; }
        [DataMember(IsRequired = false)]
        public string c { set; get; }
        [DataMember(IsRequired = false)]
        public int? w { set; get; }

        public WhiteboardPoint() { }
        public WhiteboardPoint(int pointX, int pointY) 
        {
            x = pointX;
            y = pointY;
            c = null;
            w = null;
        }
        public WhiteboardPoint(int pointX, int pointY, int width)
        {
            x = pointX;
            y = pointY;
            c = null;
            w = width;
        }
        public WhiteboardPoint(int pointX, int pointY, string color, int width)
        {
            x = pointX;
            y = pointY;
            c = color;
            w = width;
        }

        /// <summary>
        /// Picks one of three JSON shapes: x,y,w when there is only a width, x,y,c,w when both are
        /// set, and x,y otherwise. A color without a width is therefore not written.
        /// </summary>
        public string ToJsonString()
        {
            string jsonString;
            if (c == null && w != null)
            {
                jsonString = string.Format(@"{{""x"":{0},""y"":{1},""w"":{2}}}", x, y, w);
            }
            else if (c != null && w != null)
            {
                jsonString = string.Format(@"{{""x"":{0},""y"":{1},""c"":""{2}"",""w"":{3}}}", x, y, c, w);
            }
            else
            {
                jsonString = string.Format(@"{{""x"":{0},""y"":{1}}}", x, y);
            }
            return jsonString;
        }
    }
}
