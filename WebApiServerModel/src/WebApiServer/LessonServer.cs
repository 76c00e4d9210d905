/*
 * Calls the lesson service's REST endpoints: lesson and classroom state, moving a participant on
 * or off stage, muting, a student's lesson lists, MQTT credentials, and starting or ending a live
 * lesson. Each method builds a relative url and parameters, calls BaseServer's GetJson, PostJson
 * or PutJson, and returns the parsed reply. A WebException that carries an HTTP response becomes a
 * reply whose code is the HTTP status. Any other failure returns null, so callers must check for
 * null. The lesson lists read LoginServer.Sessions, so a login must succeed first.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebApiServer.Model;

namespace WebApiServer
{
    public class LessonServer : BaseServer
    {
        /// <summary>
        /// Shared instance that callers reach through LessonServer.Server.
        /// </summary>
        public static LessonServer Server { get; } = new LessonServer();

        /// <summary>
        /// Every relative url in this class is resolved against this base address.
        /// </summary>
        public LessonServer() : base("https://api.classroom.example/lesson/api/v1/") { }

        //根据课程编号查询课程信息
        public async Task<Response<Lesson>> LessonInfo(long lessonId)
        {
            try
            {
                var url = $"lessons/{lessonId}";
                return await GetJson<Response<Lesson>>(url, null);
            }
            catch (System.Net.WebException e)
            {
                // Only WebExceptions that carry an HttpWebResponse produce a reply; failures
                // without a response, such as timeouts, come back as null from the helper.
                return WebServerHelp.WebExceptionToBaseResponse<Response<Lesson>>(e);
            }
            catch (Exception e)
            {
                // Any other exception is swallowed and reported as null.
                return null;
            }
        }

        //查询课堂状态
        public async Task<Response<ConferenceControlStatus>> ConferenctControl(long lessonId)
        {
            try
            {
                var url = $"conferenceControls/{lessonId}";
                return await GetJson<Response<ConferenceControlStatus>>(url, null);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<ConferenceControlStatus>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //上台
        public async Task<BaseResponse> OnStage(long lessonId, string deviceId)
        {
            try
            {
                // Sends no body; the device id goes in the query string.
                var url = $"conferenceControls/onStage/{lessonId}?device_id={deviceId}";
                return await PostJson<BaseResponse>(url, null);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //下台
        public async Task<BaseResponse> StepStage(long lessonId)
        {
            try
            {
                var url = $"conferenceControls/stepStage/{lessonId}";
                return await PostJson<BaseResponse>(url, null);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //禁言
        public async Task<BaseResponse> MuteUserMicrophone(long lessonId, params MuteRequest[] mutes)
        {
            try
            {
                var url = $"conferenceControls/mute/{lessonId}";
                // The mute entries are sent as an array body. Because of params, a call with no
                // MuteRequest arguments passes an empty array.
                return await PutJson<BaseResponse>(url, mutes);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //解禁
        public async Task<BaseResponse> UnmuteUserMicrophone(long lessonId, string id, int playerDevice)
        {
            try
            {
                var url = $"conferenceControls/unmute/{lessonId}";
                // Wraps a single anonymous object holding id and playerDevice in an array, so
                // unmuting sends the same array form as muting.
                return await PutJson<BaseResponse>(url, new[] { new { id, playerDevice } });
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //老师获取学生课程列表
        public async Task<Response<PageData<Lesson>>> StudentLessons(DateTime date, long institutionId = 0)
        {
            try
            {
                // Truncates to local midnight and converts to UTC, so the query covers one local
                // calendar day. For example, at UTC+8, day D runs from D-1 16:00 UTC to D 16:00
                // UTC.
                date = date.Date.ToUniversalTime();
                // With no login, Sessions is null and the dereference throws, which the general
                // catch turns into a null result.
                var url = $"lessons/app/student/{ LoginServer.Sessions.id }";
                // Asks only for page 1 with a size of 80, so more than 80 lessons in one day are
                // not returned.
                var parameters = new Dictionary<string, string>
                {
                    {"organization_id",LoginServer.Sessions.organization.id.ToString() },
                    {"begin_time",date.ToString(DateTimeFormat) },
                    {"end_time",date.AddDays(1).ToString(DateTimeFormat) },
                    {"current","1" },
                    {"size","80" },
                };
                // An institutionId of 0 means no institution filter, so the parameter is left out.
                if (institutionId != 0)
                {
                    parameters["institution_id"] = institutionId.ToString();
                }
                return await GetJson<Response<PageData<Lesson>>>(url, parameters);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<PageData<Lesson>>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //获取课堂时间表
        public async Task<Response<PageData<Lesson>>> StudentLessons(DateTime startdate, DateTime enddate, long institutionId = 0)
        {
            try
            {
                // Each bound is truncated to local midnight and converted to UTC, and the end gets
                // one more day so enddate is included. With startdate equal to enddate, this
                // covers the same window as the single-date overload. The page size is 8000.
                var url = $"lessons/app/student/{ LoginServer.Sessions.id }";
                var parameters = new Dictionary<string, string>
                {
                    {"organization_id",LoginServer.Sessions.organization.id.ToString() },
                    {"begin_time",startdate.Date.ToUniversalTime().ToString(DateTimeFormat) },
                    {"end_time",enddate.Date.ToUniversalTime().AddDays(1).ToString(DateTimeFormat) },
                    {"current","1" },
                    {"size","8000" },
                };
                if (institutionId != 0)
                {
                    parameters["institution_id"] = institutionId.ToString();
                }
                return await GetJson<Response<PageData<Lesson>>>(url, parameters);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<PageData<Lesson>>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //获取MQTTToken
        public async Task<Response<MQTTInfo>> GetMQTTInfo(string clientId, string topic)
        {
            try
            {
                var url = "public/msg/getMqttTokenByClientId";
                var customerApi1 = "http://192.168.100.222:9000/message/";
                var parameters = new Dictionary<string, string>
                {
                    {"clientId", clientId },
                    {"topic" , topic },
                };

                // Uses the GetJson overload that takes its own base address in place of this
                // server's base.
                return await GetJson<Response<MQTTInfo>>(url, customerApi1, parameters);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<MQTTInfo>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //开启直播
        public async Task<BaseResponse> StartLive(string lessonId)
        {
            try
            {
                var url = $"lessons/live/{lessonId}";
                // PUT with no body; the lesson id in the path selects the lesson.
                return await PutJson<BaseResponse>(url);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //直播结束
        public async Task<BaseResponse> EndLesson(string lessonId)
        {
            try
            {
                var url = $"conferenceControls/end/{lessonId}";
                return await PostJson<BaseResponse>(url);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<BaseResponse>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

    }
}
