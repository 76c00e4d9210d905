/*
 * Response models for the web API, shaped for JSON binding. BaseData and LearnBaseData convert
 * each timestamp to local time as it is set, so callers read local values whatever the wire
 * carried. BaseResponse, Response<T> and FileResponse<T> wrap a code and a message around a
 * payload, under different property names for the two services. PageData<T> holds one page of
 * records with its counts.
 */
using System;
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class BaseData
    {
        private DateTime? gmtCreate;
        private DateTime? gmtModify;

        /// <summary>
        /// ToLocalTime treats a UTC or unspecified value as UTC and leaves a local one as it is. At
        /// UTC+8, 08:00 UTC is stored as 16:00 local, and null stays null.
        /// </summary>
        public DateTime? gmt_create
        {
            get
            {
                return gmtCreate;
            }
            set
            {
                if (value.HasValue)
                {
                    gmtCreate = value.Value.ToLocalTime();
                }
                else
                {
                    gmtCreate = null;
                }
            }
        }

        public DateTime? gmt_modify
        {
            get
            {
                return gmtModify;
            }
            set
            {
                if (value.HasValue)
                {
                    gmtModify = value.Value.ToLocalTime();
                }
                else
                {
                    gmtModify = null;
                }
            }
        }
    }

    public class BaseDataWithId : BaseData
    {
        public long id { get; set; }
    }

    public class LearnBaseData
    {
        private DateTime? create_time;
        private DateTime? update_time;
        public long id { get; set; }
        public string createMan { get; set; }
        /// <summary>
        /// Same local-time conversion as in BaseData, here under camelCase names.
        /// </summary>
        public DateTime? createTime
        {
            get
            {
                return create_time;
            }
            set
            {
                if (value.HasValue)
                {
                    create_time = value.Value.ToLocalTime();
                }
                else
                {
                    create_time = null;
                }
            }
        }

        public DateTime? updateTime
        {
            get
            {
                return update_time;
            }
            set
            {
                if (value.HasValue)
                {
                    update_time = value.Value.ToLocalTime();
                }
                else
                {
                    update_time = null;
                }
            }
        }
    }

    public class BaseResponse
    {
        public string msg { get; set; }
        public int code { get; set; }
    }

    public class Response<T> : BaseResponse
    {
        public T data { get; set; }
    }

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

    /// <summary>
    /// The file service answers with message and result instead of msg and data, so it needs its
    /// own wrapper.
    /// </summary>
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
