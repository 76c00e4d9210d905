/*
 * Wraps the learning platform's HTTP endpoints in typed async calls for lessons, course rooms,
 * in-class questions, homework, previews, upload access and lesson resources. Each method builds a
 * relative path plus a query string, a parameter dictionary or an anonymous body. It passes these
 * to the GetJson, PostJson or DeleteJson helpers from BaseServer and returns the decoded response.
 * A WebException becomes a response object through WebExceptionToBaseResponse, and any other
 * exception yields null, so callers must check for both a null result and the response code.
 * Several calls read the signed-in user from LoginServer.Sessions and expect a session to be set.
 * The course-room status call is shared by the question, HTML and stage start and stop methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using WebApiServer.Model;
using CommonUtility;
using WebApiServer;

namespace WebApiServer
{
    /// <summary>
    /// Holds no fields of its own. Each method sends one request, except StartQuestionRecord,
    /// TeacherLessonByDate and TeacherLessonByDays, which send two in sequence.
    /// </summary>
    public class LearnServer : BaseServer
    {
        /// <summary>
        /// Process-wide instance built when the type is first used. The constructor stays public,
        /// so separate instances with the same base address can still be created.
        /// </summary>
        public static LearnServer Server { get; } = new LearnServer();

        /// <summary>
        /// The base address ends with a slash, which is why every relative path below is written
        /// without a leading one.
        /// </summary>
        public LearnServer() : base("https://api.learnplatform.example/learn/api/v1/"){}

        /// <summary>
        /// Returns null without any request when the URL is null or empty. Otherwise the whole URL
        /// is escaped with Uri.EscapeDataString, so its slashes, colons and query characters travel
        /// as one ossPath value; for example, "a/b c" becomes "a%2Fb%20c".
        /// </summary>
        public async Task<Response<string>> GetFileMD5(string url)
        {
            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    return null;
                }
                return await GetJson<Response<string>>($"back/file/getMd5?ossPath={Uri.EscapeDataString(url)}");
            }
            catch (WebException ex)
            {
                // A WebException, such as an HTTP error status, is turned into a response object
                // rather than rethrown. Every method below repeats this pattern, and the generic
                // catch that follows gives null instead.
                return ex.WebExceptionToBaseResponse<Response<string>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Private helper shared by the three access getters below. The type string goes into the
        /// query unescaped, so it must already be URL-safe, as the fixed literals passed to it are.
        /// </summary>
        async Task<Response<OSSAccess>> GetOssAccessInfo(string type)
        {
            try
            {
                return await GetJson<Response<OSSAccess>>($"back/upload/getUploadAccess?type={type}");
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<OSSAccess>>();
            }
            catch(Exception)
            {
                return null;
            }
        }

        public async Task<OSSAccess> GetFeedbackAccess()
        {
            var response = await GetOssAccessInfo("feedback");
            // Only code 1 counts as success. A null result, or any response whose code is not 1
            // (including one built from a WebException), collapses to null, so the caller cannot
            // tell which failure happened.
            if (response != null && response.code == 1)
            {
                return response.data;
            }
            return null;
        }

        public async Task<OSSAccess> GetHomeworkAccess()
        {
            var response = await GetOssAccessInfo("homework");
            // Same code-1 check as GetFeedbackAccess, for the "homework" access type.
            if (response != null && response.code == 1)
            {
                return response.data;
            }
            return null;
        }
        public async Task<OSSAccess> GetCoursewareAccess()
        {
            var response = await GetOssAccessInfo("courseware");
            // Same code-1 check again, for the "courseware" access type.
            if (response != null && response.code == 1)
            {
                return response.data;
            }
            return null;
        }

        /// <summary>
        /// lessonId is placed in the path as it is, so it is expected to be a plain id with no
        /// slashes or query characters.
        /// </summary>
        public async Task<Response<CourseRoomInfo>> GetCourseRoomInfo(string lessonId)
        {
            try
            {
                var url = $"back/courseRoomInfo/select/{lessonId}";
                return await GetJson<Response<CourseRoomInfo>>(url);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<CourseRoomInfo>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same path as the one-argument overload, with userId appended as a raw query value.
        /// </summary>
        public async Task<Response<CourseRoomInfo>> GetCourseRoomInfo(string lessonId, string userId)
        {
            try
            {
                var url = $"back/courseRoomInfo/select/{lessonId}?userId={userId}";
                return await GetJson<Response<CourseRoomInfo>>(url);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<CourseRoomInfo>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<List<RecordCup>>> GetCupRecord(string lessonId)
        {
            try
            {
                var url = $"back/getCupRecord/selectList";
                // lessonId is not in the path; it is handed to GetJson in the parameter
                // dictionary.
                return await GetJson<Response<List<RecordCup>>>(url, new Dictionary<string, string> { { "lessonId", lessonId } });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<List<RecordCup>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the request object as the JSON body and returns the generic response.
        /// InsertRaiseHandRecord and SaveStudentLesson below follow the same one-call shape.
        /// </summary>
        public async Task<BaseResponse> InsertUserQuestionAnswer(UserQuestionAnswerRequest request)
        {
            try
            {
                var url = $"back/uerQuestionAnswer/insert";
                return await PostJson<BaseResponse>(url, request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> InsertRaiseHandRecord(RaiseHandRecordInsterRequest request)
        {
            try
            {
                var url = $"back/raiseHandRecord/insert";
                return await PostJson<BaseResponse>(url, request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> OfflineRaiseHandRecord(string lessonId, string userId)
        {
            try
            {
                var url = $"back/raiseHandRecord/offline";
                // Sends a null body and carries lessonId and userId in PostJson's parameter
                // dictionary instead, the same shape the lesson-by-date methods use.
                return await PostJson<BaseResponse>(url, null, new Dictionary<string, string> { { "lessonId",lessonId }, { "userId", userId } });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> SaveStudentLesson(StudentLessonRequest request)
        {
            try
            {
                var url = $"back/studentStudy/saveStudentLesson";
                return await PostJson<BaseResponse>(url, request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null array makes the foreach throw, which the generic catch turns into null.
        /// </summary>
        public async Task<Response<List<PreviewResources>>> GetPreviewResourcesByLessonIds(params string[] lessonIds)
        {
            try
            {
                // Builds a repeated-key query with one lessonIds entry per id, appended unescaped,
                // then trims the trailing ampersand. For example, ("1", "2") gives
                // "back/courseware/getPreviewResourcesByLessonIds?lessonIds=1&lessonIds=2".
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("back/courseware/getPreviewResourcesByLessonIds?");
                foreach (var id in lessonIds)
                {
                    stringBuilder.Append("lessonIds=");
                    stringBuilder.Append(id);
                    stringBuilder.Append("&");
                }
                // With no ids nothing is trimmed, and the path ends in a bare "?".
                return await GetJson<Response<List<PreviewResources>>>(stringBuilder.ToString().TrimEnd('&'));
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<List<PreviewResources>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        //获取课程预习资源（分页v2版）
        public async Task<Response<PageData<PreviewResources>>> GetPreviewResourcesByLessonIdsV2(params string[] lessonIds)
        {

            try
            {
                // Ids that do not parse as long are dropped silently rather than failing the call.
                // For example, ("12", "x", "7") sends [12, 7].
                var longIds = new List<long>();
                foreach (var id in lessonIds)
                {
                    if (long.TryParse(id, out var longId))
                    {
                        longIds.Add(longId);
                    }
                }
                
                // Asks for page 1 with pageSize equal to the number of parsed ids, so the one page
                // is sized to the lessons requested. If no id parsed, pageSize is 0. The userId
                // comes from the current session.
                return await PostJson<Response<PageData<PreviewResources>>>("back/courseware/getPreviewResourcesByUserIdV2", new
                {
                    lessonIds = longIds,
                    pageNum = 1,
                    pageSize = longIds.Count,
                    userId = LoginServer.Sessions.id
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<PageData<PreviewResources>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<bool>> SaveStudentPreview(long lessonId, long lessonResourceId)
        {
            try
            {
                // The body carries the session's id and name alongside the two ids. An exception
                // while reading the session ends in the generic catch and returns null.
                return await PostJson<Response<bool>>("back/studentStudy/saveStudentPreview", new
                {
                    lessonId = lessonId,
                    lessonResourceId = lessonResourceId,
                    userId = LoginServer.Sessions.id,
                    userName = LoginServer.Sessions.name
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<bool>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<PageData<Work>>> GetStudentWork(ClientWorkQuery request)
        {
            try
            {
                // Posts the query object as the body and decodes one page of work items.
                return await PostJson<Response<PageData<Work>>>("back/work/clientList2", request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<PageData<Work>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<Work>> GetStudentWorkDetail(long workId, long userId)
        {
            try
            {
                // Both ids are longs formatted straight into the query, so no escaping is needed.
                return await GetJson<Response<Work>>($"back/work/clientDetail?workId={workId}&userId={userId}");
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<Work>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<UserAnswer>> UserAnswerInsert(UserAnswerParam param)
        {
            try
            {
                // Insert posts a UserAnswerParam, while UserAnswerUpdate below posts a whole
                // UserAnswer. Both decode a UserAnswer response.
                return await PostJson<Response<UserAnswer>>("back/userAnswer/insert", param);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<UserAnswer>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<UserAnswer>> UserAnswerUpdate(UserAnswer param)
        {
            try
            {
                return await PostJson<Response<UserAnswer>>("back/userAnswer/update", param);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<UserAnswer>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> UpdateUserWorkStatus(UpdateUserWorkStatusParam param)
        {
            try
            {
                return await PostJson<BaseResponse>("back/userWork/updateStatus", param);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> SaveFeedback(FeedbackRequest param)
        {
            try
            {
                return await PostJson<BaseResponse>("back/feedback/saveFeedBack", param);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> SaveLessonObserver(string lessonId, long studentId)
        {
            try
            {
                // Returns null without a request when lessonId is empty or studentId is 0.
                if (string.IsNullOrEmpty(lessonId) || studentId == 0)
                {
                    return null;
                }
                // A lessonId that is not a valid long also returns null without a request. A valid
                // one is sent as a number in the body.
                if(long.TryParse(lessonId, out var lId))
                {
                    return await PostJson<BaseResponse>("back/learningLesson/saveLessonObserver", new
                    {
                        lessonId = lId,
                        studentId = studentId
                    });
                }
                return null;
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Synchronous, unlike the other calls. It opens its own WebClient against BaseAddress and
        /// blocks until the post completes, so the calling thread waits on the network. device
        /// defaults to "WIN".
        /// </summary>
        public BaseResponse SaveHeartBeat(long lessonId, long studentId, string device = "WIN")
        {
            try
            {
                // A zero lesson or student id returns null without a request.
                if (lessonId == 0 || studentId == 0)
                {
                    return null;
                }
                // The client is disposed after each heartbeat, and nothing is reused between
                // calls.
                using (var web = new WebClient())
                {
                    return web.PostJson<BaseResponse>(BaseAddress + "back/studentStudy/saveHeartBeat", new
                    {
                        lessonId = lessonId,
                        studentId = studentId,
                        device = device
                    });
                }              
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<TeacherLesson>> TeacherLessonResourceCheck(long lessonId)
        {
            try
            {
                var url = $"back/learningLesson/getLessonResourceCheck";
                // The long id is converted to a string because GetJson's parameter dictionary
                // holds strings.
                var parameters = new Dictionary<string, string>
                {
                    ["lessonId"] = lessonId.ToString()
                };
                return await GetJson<Response<TeacherLesson>>(url, parameters);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<TeacherLesson>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<List<QmsQuestion>>> QuestionsByIds(params long[] ids)
        {
            // This check sits outside the try, so a null or empty id list returns null before any
            // work.
            if (ids == null || ids.Length == 0)
            {
                return null;
            }
            try
            {
                // Same repeated-key pattern as the preview lookup. For example, (5, 9) gives
                // "back/ot/question/listByIds?ids=5&ids=9".
                var stringBuilder = new StringBuilder();
                foreach (var id in ids)
                {
                    stringBuilder.Append("ids=");
                    stringBuilder.Append(id);
                    stringBuilder.Append("&");
                }
                var url = "back/ot/question/listByIds?" + stringBuilder.ToString().TrimEnd('&');

                return await GetJson<Response<List<QmsQuestion>>>(url);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<List<QmsQuestion>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<List<StartedQuestionRecord>>> StartedQuestionRecordList(long lessonId)
        {
            try
            {
                // The long lessonId is formatted into the query, so it needs no escaping.
                var url = $"back/startQuestionRecord/selectList?lessonId={lessonId}";

                return await GetJson<Response<List<StartedQuestionRecord>>>(url);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<List<StartedQuestionRecord>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<UserQuestionAnswerStatWithCorrectResult>> GetUserQuestionAnswerReport(string lessonId, string questionId)
        {
            try
            {
                // Both string ids go into the query unescaped and must be plain values.
                return await GetJson<Response<UserQuestionAnswerStatWithCorrectResult>>($"back/uerQuestionAnswer/statWithCorrect?lessonId={lessonId}&questionId={questionId}");
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<UserQuestionAnswerStatWithCorrectResult>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StartQuestionRecord(string lessonId, long questionId)
        {
            // Sets the course room status to 1 before inserting the record. That call catches its
            // own exceptions and its result is ignored, so the insert is still attempted when the
            // status update fails.
            await UpdateCourseRoomStatus(lessonId, status: 1);
            try
            {
                // The lessonId stays a string in this body, and the session's id is sent as a
                // string too.
                return await PostJson<BaseResponse>("back/startQuestionRecord/insert", new
                {
                    lessonId = lessonId,
                    questionId = questionId,
                    userId = LoginServer.Sessions.id.ToString()
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StopQuestionRecord(string lessonId)
        {
            try
            {
                // Ends the record through the offline endpoint, with lessonId in the query and no
                // body. Unlike the HTML and stage stop methods, it does not reset the room status.
                return await PostJson<BaseResponse>($"back/startQuestionRecord/offline?lessonId={lessonId}");
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> ClearQuestionRecord(string lessonId, long questionId)
        {
            try
            {
                // lessonId goes into the path, and questionId is passed as DeleteJson's second
                // argument.
                return await DeleteJson<BaseResponse>($"back/uerQuestionAnswer/clear/{lessonId}", questionId);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StartHtmlRecord(string lessonId, string scormPaperId, string htmlUrl)
        {
            try
            {
                // Unlike StartQuestionRecord, this does not change the room status before
                // inserting. The user is taken from the session.
                return await PostJson<BaseResponse>("back/startHtmlRecord/insert", new
                {
                    lessonId = lessonId,
                    scormPaperId = scormPaperId,
                    htmlUrl = htmlUrl,
                    userId = LoginServer.Sessions.id.ToString()
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StopHtmlRecord(string lessonId)
        {
            // Stopping an HTML record only posts status 0 to the course room; nothing is sent to
            // the startHtmlRecord endpoints.
            return await UpdateCourseRoomStatus(lessonId, status: 0);
        }

        public async Task<Response<List<LessonResource>>> HtmlRecordList(string lessonId)
        {
            try
            {
                // lessonId travels in GetJson's parameter dictionary, not in the path.
                return await GetJson<Response<List<LessonResource>>>("back/courseware/listCoursewareH5ResourceByLessonId", new Dictionary<string, string> { { "lessonId", lessonId } });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<List<LessonResource>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StartStageRecord(string lessonId,string userId,string userName)
        {
            try
            {
                // userId and userName come from the caller, not the session, so the caller chooses
                // which user is recorded.
                return await PostJson<BaseResponse>("back/onStageRecord/insert", new
                {
                    lessonId = lessonId,
                    userId = userId,
                    userName = userName
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> StopStageRecord(string lessonId)
        {
            // Like StopHtmlRecord, only the room status is reset to 0.
            return await UpdateCourseRoomStatus(lessonId, status: 0);
        }

        public async Task<BaseResponse> StartCupRecord(string lessonId, string userId, string userName)
        {
            try
            {
                // As with StartStageRecord, the caller supplies the user fields.
                return await PostJson<BaseResponse>("back/getCupRecord/insert", new
                {
                    lessonId = lessonId,
                    userId = userId,
                    userName = userName,
                    od = 1,
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> TakeRestRecord(string lessonId, int restDuration)
        {
            try
            {
                // restDuration is sent as given, and the user is taken from the session.
                return await PostJson<BaseResponse>("back/takeRestRecord/insert", new
                {
                    lessonId = lessonId,
                    restDuration = restDuration,
                    userId = LoginServer.Sessions.id.ToString()
                });
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends only the fields that were supplied, choosing among three body shapes, with
        /// canhandup sent as 1 or 0. For example, status 1 alone posts {lessonId, status = 1}, and
        /// canhandup true alone posts {lessonId, canhandup = 1}.
        /// </summary>
        public async Task<BaseResponse> UpdateCourseRoomStatus(string lessonId, int? status = null, bool? canhandup = null)
        {
            try
            {
                // With neither value given, no request is made and null is returned.
                if(status == null && canhandup == null)
                {
                    return null;
                }
                var url = "back/courseRoomInfo/updateStatus";
                // When both are supplied, one request sets status and canhandup together.
                if (status != null && canhandup != null)
                {
                    return await PostJson<BaseResponse>(url, new
                    {
                        lessonId,
                        status = status.Value,
                        canhandup= canhandup == true ? 1 : 0
                    });
                }
                else if (status != null)
                {
                    return await PostJson<BaseResponse>(url, new
                    {
                        lessonId,
                        status = status.Value,
                    });
                }
                else
                {
                    return await PostJson<BaseResponse>(url, new
                    {
                        lessonId,
                        canhandup = canhandup == true ? 1 : 0
                    });
                }
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }


        //获取某一天课程
        public async Task<Response<Dictionary<string, List<TeacherLesson>>>> TeacherLessonByDate(DateTime date, long institutionId)
        {
            try
            {
                // Takes midnight of the given day and converts it to UTC, treating a Local or
                // Unspecified date as local time. For example, in UTC+8, local midnight becomes
                // 16:00 UTC of the previous day, and endTime below is 24 hours after it.
                date = date.Date.ToUniversalTime();
                var url = $"back/learningLesson/mapLessonByDate";
                var parameters = new Dictionary<string, string>
                {
                    ["state"] = "2",
                    ["teacherId"] = LoginServer.Sessions.id.ToString(),
                    ["startTime"] = date.ToString(DateTimeFormat),
                    ["endTime"] = date.AddDays(1).ToString(DateTimeFormat),
                    ["organizationId"] = LoginServer.Sessions.organization.id.ToString(),
                    ["timeZone"] = "0"
                };
                // Zero means no institution filter, and the key is then left out entirely.
                if (institutionId != 0)
                {
                    parameters["institutionId"] = institutionId.ToString();
                }
                // Fetches with state "2" first. Only if that returns code 1 does it repeat the
                // same request with state "1" and merge the results into the first response.
                var response = await PostJson<Response<Dictionary<string, List<TeacherLesson>>>>(url, null, parameters);
                if(response!=null && response.code == 1)
                {
                    // Changing the one dictionary in place keeps every other parameter identical
                    // across both requests.
                    parameters["state"] = "1";
                    var response1 = await PostJson<Response<Dictionary<string, List<TeacherLesson>>>>(url, null, parameters);

                    if (response1 != null && response1.code == 1)
                    {
                        // The first response may carry no data, so an empty map is created to
                        // receive the second request's lessons.
                        if (response.data == null)
                        {
                            response.data = new Dictionary<string, List<TeacherLesson>>();
                        }
                        // For a key present in both results, the lists are joined with the first
                        // request's lessons first. A new key takes the second list as it is. If
                        // the second request fails, the first response is returned unmerged.
                        foreach (var kv1 in response1.data ?? Enumerable.Empty<KeyValuePair<string, List<TeacherLesson>>>())
                        {
                            if (response.data.ContainsKey(kv1.Key))
                            {
                                response.data[kv1.Key].AddRange(kv1.Value);
                            }
                            else
                            {
                                response.data[kv1.Key] = kv1.Value;
                            }
                        }
                    }

                    // Each key's list is re-sorted by startTime in place; because OrderBy is
                    // stable, equal times keep their merged order, and the same list objects stay
                    // in the map. This runs whenever the first request succeeded, even if the
                    // second did not.
                    foreach (var kv in response.data ?? Enumerable.Empty<KeyValuePair<string, List<TeacherLesson>>>())
                    {
                        var list = kv.Value.OrderBy(p => p.startTime).ToList();
                        kv.Value.Clear();
                        kv.Value.AddRange(list);
                    }
                }
                return response;
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<Dictionary<string, List<TeacherLesson>>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        //获取几天课程
        public async Task<Response<Dictionary<string, List<TeacherLesson>>>> TeacherLessonByDays(DateTime firstDate,DateTime lastDate, long institutionId)
        {
            try
            {
                var url = $"back/learningLesson/mapLessonByDate";
                // The window runs from local midnight of firstDate to local midnight after
                // lastDate, both sent in UTC. For example, firstDate Monday and lastDate Wednesday
                // cover three full days ending at Thursday 00:00 local time. The other parameters
                // and the two-request merge match TeacherLessonByDate.
                var parameters = new Dictionary<string, string>
                {
                    ["state"] = "2",
                    ["teacherId"] = LoginServer.Sessions.id.ToString(),
                    ["startTime"] = firstDate.Date.ToUniversalTime().ToString(DateTimeFormat),
                    ["endTime"] = lastDate.Date.AddDays(1).ToUniversalTime().ToString(DateTimeFormat),
                    ["organizationId"] = LoginServer.Sessions.organization.id.ToString(),
                    ["timeZone"] = "0"
                };
                if (institutionId != 0)
                {
                    parameters["institutionId"] = institutionId.ToString();
                }
                var response = await PostJson<Response<Dictionary<string, List<TeacherLesson>>>>(url, null, parameters);
                if (response != null && response.code == 1)
                {
                    parameters["state"] = "1";
                    var response1 = await PostJson<Response<Dictionary<string, List<TeacherLesson>>>>(url, null, parameters);

                    if (response1 != null && response1.code == 1)
                    {
                        if (response.data == null)
                        {
                            response.data = new Dictionary<string, List<TeacherLesson>>();
                        }
                        foreach (var kv1 in response1.data ?? Enumerable.Empty<KeyValuePair<string, List<TeacherLesson>>>())
                        {
                            if (response.data.ContainsKey(kv1.Key))
                            {
                                response.data[kv1.Key].AddRange(kv1.Value);
                            }
                            else
                            {
                                response.data[kv1.Key] = kv1.Value;
                            }
                        }
                        // Here sorting happens only when the second request also succeeded. If it
                        // failed, the first response is returned in the order the server sent.
                        foreach (var kv in response.data)
                        {
                            var list = kv.Value.OrderBy(p => p.startTime).ToList();
                            kv.Value.Clear();
                            kv.Value.AddRange(list);
                        }
                    }
                }
                return response;
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<Dictionary<string, List<TeacherLesson>>>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<string[]>> StatUserWithOption(long lessonId, long questionId, long optionId)
        {
            try
            {
                // All three ids are sent as GetJson parameters, and the result decodes as an array
                // of strings.
                var parameters = new Dictionary<string, string>
                {
                    ["lessonId"] = lessonId.ToString(),
                    ["questionId"] = questionId.ToString(),
                    ["optionId"] = optionId.ToString()
                };
                return await GetJson<Response<string[]>>("back/uerQuestionAnswer/statUserWithOption", parameters);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<string[]>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<SaveFileResourceResponse>> SaveFileResource(SaveFileResourceRequest request)
        {
            try
            {
                // Posts the request as the body and decodes the saved file resource.
                // SaveLessonResource below does the same for lesson resources.
                return await PostJson<Response<SaveFileResourceResponse>>("back/fileResource/saveFileResource", request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<SaveFileResourceResponse>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Response<SaveLessonResourceResponse>> SaveLessonResource(SaveLessonResourceRequest request)
        {
            try
            {
                return await PostJson<Response<SaveLessonResourceResponse>>("back/learningLesson/saveLessonResource", request);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<Response<SaveLessonResourceResponse>>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<BaseResponse> RemoveLessonResource(long lessonResourceId)
        {
            try
            {
                // The id travels in the query, and null is passed as DeleteJson's second argument,
                // so no payload accompanies the delete.
                return await DeleteJson<BaseResponse>($"back/learningLesson/removeLessonResource?lessonResourceId={lessonResourceId}", null);
            }
            catch (WebException ex)
            {
                return ex.WebExceptionToBaseResponse<BaseResponse>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
