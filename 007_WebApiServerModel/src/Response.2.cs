using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class PageData<T>
    {
        public long current { get; set; }
        public bool hit_count { get; set; }
        public long pages { get; set; }
        public List<T> records { get; set; }
        public bool search_count { get; set; }
        public long size { get; set; }
        public long total { get; set; }
    }

    public class FileBaseResponse
    {
        public int code { get; set; }
        public string message { get; set; }
    }

    public class FileResponse<T> : FileBaseResponse
    {
        public T result { get; set; }
    }
}
