/*
 * Drives the web API client singletons against a LocalServer and checks the exact method, path,
 * query and JSON body of each request, plus how replies map onto result objects. Sign-in is the
 * involved flow: a POST to the sessions endpoint, a check for the student role, then a PUT with
 * that role id. The static LoginServer.Sessions supplies the user and organization ids that later
 * calls put into paths and bodies. Because that value carries over between tests, tests set or
 * clear it first. In every case shown, refusals and HTTP errors come back as a code and message on
 * the result rather than as thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WebApiServer;
using WebApiServer.Model;
using Xunit;

namespace LanleNex.Tests
{
    public class WebApiServerTests
    {
        /// <summary>
        /// The role id the client is expected to treat as the student role. Sign-in checks replies
        /// against it, and user searches and registrations send it.
        /// </summary>
        const string StudentRole = "1261283472678006785";

        /// <summary>
        /// Builds a sign-in reply for user 7 in organization 3, holding a single role with the
        /// given id.
        /// </summary>
        static string LoginAnswer(string roleId) =>
            "{\"code\":1,\"data\":{\"id\":7,\"organization\":{\"id\":3},\"role_list\":[{\"id\":" + roleId + "}]}}";

        [Fact]
        public async Task SignInPostsSessionsThenPutsTheStudentRole()
        {
            // Only the POST gets the sign-in reply; the following PUT gets a bare success code.
            using var server = new LocalServer(c => (200, c.Method == "POST" ? LoginAnswer(StudentRole) : "{\"code\":1}"));
            // Clearing the session first lets the assertion below show that Login itself stored
            // user 7.
            LoginServer.Sessions = null;

            var result = await LoginServer.Server.Login(new SessionsRequest { account = "amy", password = "pw" });

            Assert.Equal(1, result.code);
            Assert.Equal(7, LoginServer.Sessions.id);
            // Order matters: the session is created by POST, then the role is chosen by PUT on the
            // same path.
            Assert.Equal(new[] { "POST", "PUT" }, server.Calls.Select(c => c.Method));
            Assert.All(server.Calls, c => Assert.Equal("/account/api/v1/sessions", c.Path));
            Assert.Contains("\"account\":\"amy\"", server.Calls[0].Body);
            // The role id is sent as a JSON string in the PUT body.
            Assert.Contains("\"role_id\":\"" + StudentRole + "\"", server.Calls[1].Body);
        }

        [Fact]
        public async Task SignInRulesRefuseAnAccountWithoutTheStudentRoleOrWhenTheRoleIsNotSet()
        {
            LoginServer.Sessions = null;
            // Role 42 is not the student role, so the reply is refused with 403 after the POST
            // alone, and no session is kept.
            using (var server = new LocalServer(c => (200, LoginAnswer("42"))))
            {
                var result = await LoginServer.Server.Login(new SessionsRequest { account = "teacher" });
                Assert.Equal(403, result.code);
                Assert.Equal("StrNoRole", result.msg);
                Assert.Single(server.Calls);
                Assert.Null(LoginServer.Sessions);
            }
            // Here the role PUT answers with code 0, which the client turns into 500 and
            // StrSysServerError. The session stays unset.
            using (new LocalServer(c => (200, c.Method == "POST" ? LoginAnswer(StudentRole) : "{\"code\":0}")))
            {
                var result = await LoginServer.Server.Login(new SessionsRequest { account = "amy" });
                Assert.Equal(500, result.code);
                Assert.Equal("StrSysServerError", result.msg);
                Assert.Null(LoginServer.Sessions);
            }
            // An HTTP 500 on the role PUT also ends as code 500 with no session.
            using (new LocalServer(c => c.Method == "POST" ? (200, LoginAnswer(StudentRole)) : (500, "down")))
            {
                Assert.Equal(500, (await LoginServer.Server.Login(new SessionsRequest { account = "amy" })).code);
                Assert.Null(LoginServer.Sessions);
            }
        }

        [Fact]
        public async Task AnHttpErrorStatusArrivesAsCodeAndMessage()
        {
            // Every request gets 401, which should surface as code 401 with the status's standard
            // reason phrase as the message.
            using var server = new LocalServer(c => (401, "denied"));
            // ChangePassword takes the user id for its path from the session.
            LoginServer.Sessions = new LoginSessions { id = 7 };

            var login = await LoginServer.Server.ChangePassword("old", "new");
            var learn = await LearnServer.Server.SaveFeedback(new FeedbackRequest());

            Assert.Equal(401, login.code);
            Assert.Equal("Unauthorized", login.msg);
            Assert.Equal(401, learn.code);
            Assert.Equal("PUT", server.Calls[0].Method);
            Assert.Equal("/account/api/v1/user/7", server.Calls[0].Path);
        }

        [Fact]
        public async Task TheWeeksLessonsAreAskedForInUtcTime()
        {
            using var server = new LocalServer(c => (200, "{\"code\":1,\"data\":{\"total\":1,\"records\":[{\"id\":11}]}}"));
            LoginServer.Sessions = new LoginSessions { id = 7, organization = new Organization { id = 3 } };
            // A local 15:00 time is passed in. The request should start at that day's local
            // midnight converted to UTC, and end at local midnight seven days later converted to
            // UTC.
            var monday = new DateTime(2026, 12, 14, 15, 0, 0, DateTimeKind.Local);

            var result = await LessonServer.Server.StudentLessons(monday, monday.AddDays(6));

            Assert.Equal(1, result.data.total);
            var call = Assert.Single(server.Calls);
            Assert.Equal("/lesson/api/v1/lessons/app/student/7", call.Path);
            Assert.Contains("begin_time=" + monday.Date.ToUniversalTime().ToString(BaseServer.DateTimeFormat), call.Query);
            // The end argument is the start plus six days, and its date plus one day gives
            // start.Date plus seven, the midnight after the last day.
            Assert.Contains("end_time=" + monday.Date.AddDays(7).ToUniversalTime().ToString(BaseServer.DateTimeFormat), call.Query);
            Assert.Contains("organization_id=3", call.Query);
            // Only organization_id is sent; the query must not carry an institution_id.
            Assert.DoesNotContain("institution_id", call.Query);
        }

        [Fact]
        public async Task FeedbackUploadsItsPicturesAndSavesTheirPaths()
        {
            // Assigned null first so the answer function can read server.Url. The function only
            // runs on requests, which come after the assignment.
            LocalServer server = null;
            server = new LocalServer(c => c.Path switch
            {
                "/learn/api/v1/back/upload/getUploadAccess" => (200, "{\"code\":1,\"data\":{\"endpoint\":\"" + server.Url + "\",\"bucket\":\"fb\",\"prefix\":\"feedback/7/\",\"aclType\":\"private\"}}"),
                "/learn/api/v1/back/feedback/saveFeedBack" => (200, "{\"code\":1}"),
                _ => (200, "")
            });
            using (server)
            {
                // The temp name gets a .png ending, and that extension carries into the uploaded
                // key.
                var picture = Path.GetTempFileName() + ".png";
                File.WriteAllText(picture, "picture");

                var access = await LearnServer.Server.GetFeedbackAccess();
                var paths = await AliOSSServer.Server.UploadFiles(access, picture);
                var saved = await LearnServer.Server.SaveFeedback(new FeedbackRequest { content = "no sound", images = string.Join(",", paths) });

                // The key is the prefix, the picture's index and its extension: "feedback/7/" +
                // "0" + ".png".
                Assert.Equal(new[] { "feedback/7/0.png" }, paths);
                Assert.Equal(1, saved.code);
                Assert.Contains("type=feedback", server.Calls[0].Query);
                // The upload is a PUT to bucket and key, with the file's raw text as the body.
                Assert.Equal(("PUT", "/fb/feedback/7/0.png", "picture"), (server.Calls[1].Method, server.Calls[1].Path, server.Calls[1].Body));
                Assert.Contains("\"images\":\"feedback/7/0.png\"", server.Calls[2].Body);
            }
        }

        /// <summary>
        /// Formats each call as method, path with query, a space, then the body, so a call with no
        /// body ends in a trailing space.
        /// </summary>
        static string[] Seen(LocalServer server) => server.Calls.Select(c => $"{c.Method} {c.Path}{c.Query} {c.Body}").ToArray();

        [Fact]
        public async Task CodeSignInSearchesOnlyStudentsAndPostsTheCodeValueAsGiven()
        {
            // The search reply holds only role 42, so the search is refused with 403.
            using var server = new LocalServer(c => (200, c.Method == "GET" ? "{\"code\":1,\"data\":{\"organization_list\":[{\"role_list\":[{\"id\":42}]}]}}" : "{\"code\":1}"));

            var search = await LoginServer.Server.SearchUser(new Dictionary<string, string> { { "account", "5550123" } });
            var sent = await LoginServer.Server.SendCaptchas(new CaptchasRequest { type = true, value = "44-5550123", language = "EN", organization = "AiChinese" });

            Assert.Equal((403, "StrNoRole"), (search.code, search.msg));
            Assert.Equal(1, sent.code);
            // The search adds role_id_list with the student role to the query. The captcha body
            // keeps the value exactly as given, region prefix included.
            Assert.Equal(new[]
            {
                "GET /account/api/v1/user?account=5550123&role_id_list=" + StudentRole + " ",
                "POST /account/api/v1/captchas {\"language\":\"EN\",\"type\":true,\"value\":\"44-5550123\",\"organization\":\"AiChinese\"}"
            }, Seen(server));
        }

        [Fact]
        public async Task RegistrationAsksRegionsAccountAndCodeThenPostsTheNewStudent()
        {
            using var server = new LocalServer(c => (200, "{\"code\":1}"));

            await LoginServer.Server.GetRegions("EN");
            await LoginServer.Server.SearchUserByAccountNumberForRegister("amy@example.com");
            await LoginServer.Server.CheckCaptchas("123456", false, "amy@example.com");
            var created = await LoginServer.Server.NewStudent(new UsersRequest { account = "44-5550123", password = "Abc12345", organization_id = 1277810927843938305, region_id = 44 });

            Assert.Equal(1, created.code);
            // The bool is written into the query as "False". Registration adds the student role to
            // role_id_list in the new user's body.
            Assert.Equal(new[]
            {
                "GET /account/api/v1/regions?language=EN ",
                "GET /account/api/v1/user?account=amy@example.com ",
                "GET /account/api/v1/captchas?code=123456&type=False&value=amy@example.com ",
                "POST /account/api/v1/users {\"account\":\"44-5550123\",\"password\":\"Abc12345\",\"role_id_list\":[" + StudentRole + "],\"organization_id\":1277810927843938305,\"region_id\":44}"
            }, Seen(server));
        }

        [Fact]
        public async Task ProfileChangesPutTheNicknameAndThePasswordOnTheSignedInUser()
        {
            using var server = new LocalServer(c => (200, "{\"code\":1}"));
            LoginServer.Sessions = new LoginSessions { id = 7 };

            Assert.Equal(1, (await LoginServer.Server.ChangeNickName("Amy")).code);
            Assert.Equal(1, (await LoginServer.Server.ChangePassword("old1", "new2")).code);

            // Both changes are PUTs to the signed-in user's path, each sending only its own
            // fields.
            Assert.Equal(new[]
            {
                "PUT /account/api/v1/user/7 {\"nickname\":\"Amy\"}",
                "PUT /account/api/v1/user/7 {\"old_password\":\"old1\",\"new_password\":\"new2\"}"
            }, Seen(server));
        }

        [Fact]
        public async Task TheSmallClassReadsItsRoomAndRecordsHandsAnswersAndHeartbeats()
        {
            // Every call gets the same reply, so the room info and the heartbeat both read lesson
            // 11 and code 1.
            using var server = new LocalServer(c => (200, "{\"code\":1,\"data\":{\"lessonId\":11,\"handStatus\":1}}"));

            var room = await LearnServer.Server.GetCourseRoomInfo("11", "7");
            await LearnServer.Server.InsertRaiseHandRecord(new RaiseHandRecordInsterRequest { lessonId = "11", userId = 7, userName = "amy" });
            await LearnServer.Server.OfflineRaiseHandRecord("11", "7");
            await LearnServer.Server.InsertUserQuestionAnswer(new UserQuestionAnswerRequest { correctStatus = 1, lessonId = 11, optionIds = "3,4", optionText = "", questionId = 5, userId = 7 });
            // SaveHeartBeat returns its result directly instead of a task.
            var beat = LearnServer.Server.SaveHeartBeat(11, 7, "WIN");

            Assert.Equal((11, 1), (room.data.lessonId, room.data.handStatus));
            Assert.Equal(1, beat.code);
            var seen = Seen(server);
            Assert.Equal("GET /learn/api/v1/back/courseRoomInfo/select/11?userId=7 ", seen[0]);
            Assert.Equal("POST /learn/api/v1/back/raiseHandRecord/insert {\"lessonId\":\"11\",\"userId\":7,\"userName\":\"amy\"}", seen[1]);
            Assert.Equal("POST /learn/api/v1/back/raiseHandRecord/offline?lessonId=11&userId=7 ", seen[2]);
            // Only the start of this body is fixed, because it carries further fields after
            // userId.
            Assert.StartsWith("POST /learn/api/v1/back/uerQuestionAnswer/insert {\"correctStatus\":1,\"lessonId\":11,\"optionIds\":\"3,4\",\"optionText\":\"\",\"questionId\":5,\"type\":0,\"userId\":7,", seen[3]);
            Assert.Equal("POST /learn/api/v1/back/studentStudy/saveHeartBeat {\"lessonId\":11,\"studentId\":7,\"device\":\"WIN\"}", seen[4]);
        }

        [Fact]
        public async Task TheListAsksForItsLessonsPreviewsAndHomework()
        {
            // The preview save gets true as its data; every other path gets an object with id 9.
            using var server = new LocalServer(c => (200, "{\"code\":1,\"data\":" + (c.Path.EndsWith("saveStudentPreview") ? "true}" : "{\"id\":9}}")));
            // The session's name is sent as userName in the preview save.
            LoginServer.Sessions = new LoginSessions { id = 7, name = "Amy", organization = new Organization { id = 3 } };

            await LearnServer.Server.GetPreviewResourcesByLessonIdsV2("11", "12");
            Assert.True((await LearnServer.Server.SaveStudentPreview(11, 5)).data);
            await LearnServer.Server.GetStudentWork(new ClientWorkQuery { meetingIds = new List<string> { "11", "12" }, organizationId = 3, pageNum = 1, pageSize = 2, userId = 7 });
            Assert.Equal(9, (await LearnServer.Server.GetStudentWorkDetail(9, 7)).data.id);

            // The lesson ids are sent as numbers, with pageSize 2 for two ids and userId from the
            // session. Homework detail is a GET with workId and userId in the query.
            Assert.Equal(new[]
            {
                "POST /learn/api/v1/back/courseware/getPreviewResourcesByUserIdV2 {\"lessonIds\":[11,12],\"pageNum\":1,\"pageSize\":2,\"userId\":7}",
                "POST /learn/api/v1/back/studentStudy/saveStudentPreview {\"lessonId\":11,\"lessonResourceId\":5,\"userId\":7,\"userName\":\"Amy\"}",
                "POST /learn/api/v1/back/work/clientList2 {\"meetingIds\":[\"11\",\"12\"],\"organizationId\":3,\"pageNum\":1,\"pageSize\":2,\"userId\":7}",
                "GET /learn/api/v1/back/work/clientDetail?workId=9&userId=7 "
            }, Seen(server));
        }
    }
}
