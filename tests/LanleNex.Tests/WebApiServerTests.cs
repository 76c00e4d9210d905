using System;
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
        const string StudentRole = "1261283472678006785";

        static string LoginAnswer(string roleId) =>
            "{\"code\":1,\"data\":{\"id\":7,\"organization\":{\"id\":3},\"role_list\":[{\"id\":" + roleId + "}]}}";

        [Fact]
        public async Task SignInPostsSessionsThenPutsTheStudentRole()
        {
            using var server = new LocalServer(c => (200, c.Method == "POST" ? LoginAnswer(StudentRole) : "{\"code\":1}"));
            LoginServer.Sessions = null;

            var result = await LoginServer.Server.Login(new SessionsRequest { account = "amy", password = "pw" });

            Assert.Equal(1, result.code);
            Assert.Equal(7, LoginServer.Sessions.id);
            Assert.Equal(new[] { "POST", "PUT" }, server.Calls.Select(c => c.Method));
            Assert.All(server.Calls, c => Assert.Equal("/account/api/v1/sessions", c.Path));
            Assert.Contains("\"account\":\"amy\"", server.Calls[0].Body);
            Assert.Contains("\"role_id\":\"" + StudentRole + "\"", server.Calls[1].Body);
        }

        [Fact]
        public async Task SignInRulesRefuseAnAccountWithoutTheStudentRoleOrWhenTheRoleIsNotSet()
        {
            using (var server = new LocalServer(c => (200, LoginAnswer("42"))))
            {
                var result = await LoginServer.Server.Login(new SessionsRequest { account = "teacher" });
                Assert.Equal(403, result.code);
                Assert.Equal("StrNoRole", result.msg);
                Assert.Single(server.Calls);
            }
            using (new LocalServer(c => (200, c.Method == "POST" ? LoginAnswer(StudentRole) : "{\"code\":0}")))
            {
                var result = await LoginServer.Server.Login(new SessionsRequest { account = "amy" });
                Assert.Equal(500, result.code);
                Assert.Equal("StrSysServerError", result.msg);
            }
        }

        [Fact]
        public async Task AnHttpErrorStatusArrivesAsCodeAndMessage()
        {
            using var server = new LocalServer(c => (401, "denied"));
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
            var monday = new DateTime(2026, 12, 14, 15, 0, 0, DateTimeKind.Local);

            var result = await LessonServer.Server.StudentLessons(monday, monday.AddDays(6));

            Assert.Equal(1, result.data.total);
            var call = Assert.Single(server.Calls);
            Assert.Equal("/lesson/api/v1/lessons/app/student/7", call.Path);
            Assert.Contains("begin_time=" + monday.Date.ToUniversalTime().ToString(BaseServer.DateTimeFormat), call.Query);
            Assert.Contains("end_time=" + monday.Date.AddDays(7).ToUniversalTime().ToString(BaseServer.DateTimeFormat), call.Query);
            Assert.Contains("organization_id=3", call.Query);
            Assert.DoesNotContain("institution_id", call.Query);
        }

        [Fact]
        public async Task FeedbackUploadsItsPicturesAndSavesTheirPaths()
        {
            LocalServer server = null;
            server = new LocalServer(c => c.Path switch
            {
                "/learn/api/v1/back/upload/getUploadAccess" => (200, "{\"code\":1,\"data\":{\"endpoint\":\"" + server.Url + "\",\"bucket\":\"fb\",\"prefix\":\"feedback/7/\",\"aclType\":\"private\"}}"),
                "/learn/api/v1/back/feedback/saveFeedBack" => (200, "{\"code\":1}"),
                _ => (200, "")
            });
            using (server)
            {
                var picture = Path.GetTempFileName() + ".png";
                File.WriteAllText(picture, "picture");

                var access = await LearnServer.Server.GetFeedbackAccess();
                var paths = await AliOSSServer.Server.UploadFiles(access, picture);
                var saved = await LearnServer.Server.SaveFeedback(new FeedbackRequest { content = "no sound", images = string.Join(",", paths) });

                Assert.Equal(new[] { "feedback/7/0.png" }, paths);
                Assert.Equal(1, saved.code);
                Assert.Contains("type=feedback", server.Calls[0].Query);
                Assert.Equal(("PUT", "/fb/feedback/7/0.png", "picture"), (server.Calls[1].Method, server.Calls[1].Path, server.Calls[1].Body));
                Assert.Contains("\"images\":\"feedback/7/0.png\"", server.Calls[2].Body);
            }
        }
    }
}
