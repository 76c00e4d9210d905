/*
 * Calls the account service for password and nickname changes, cached region lists, account
 * search, captchas, registration, and separate student and teacher logins. Login has two steps:
 * POST sessions authenticates, then a PUT to sessions selects a role for the user's organization.
 * Only if both succeed is the reply kept in the static Sessions, which other servers read. When
 * the student calls get no usable reply, they launch a network report program in the background.
 * Errors follow the shared mapping: an HTTP status becomes a reply, and anything else becomes
 * null.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WebApiServer.Model;

namespace WebApiServer
{
    public class LoginServer : BaseServer
    {
        private const long StudentRoleId = 1261283472678006785;
        /// <summary>
        /// Holds the same two ids as the TeacherRoleIds list, written as a comma-separated query
        /// value; the two must be changed together.
        /// </summary>
        private const string TeacherRoleIdsString = "1261283283720417282,1402059414580150273";

        public static LoginServer Server { get; } = new LoginServer();
        /// <summary>
        /// Set by Login and TeacherLogin when a login fully succeeds, and null until then.
        /// ChangePassword, ChangeNickName and LessonServer's lesson lists dereference it.
        /// </summary>
        public static LoginSessions Sessions { get; set; }

        public LoginServer() : base("https://api.classroom.example/account/api/v1/") { }

        //修改密码
        public async Task<BaseResponse> ChangePassword(string oldPassword, string newPassword)
        {
            try
            {
                // Needs a prior login; with Sessions null, the throw is caught and the method
                // returns null.
                var url = $"user/{ Sessions.id }";
                var request = new ChangePasswordRequest { old_password = oldPassword, new_password = newPassword };
                return await PutJson<BaseResponse>(url, request);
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

        //修改昵称
        public async Task<BaseResponse> ChangeNickName(string newNickName)
        {
            try
            {
                var url = $"user/{ Sessions.id }";
                var request = new ChangeNickNameRequest { nickname = newNickName };
                return await PutJson<BaseResponse>(url, request);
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

        //获取国家、区域
        static Response<List<LetterRegion>> LetterRegions;
        /// <summary>
        /// Single-entry cache holding the last good region list and the language it was fetched in.
        /// </summary>
        static string LetterRegionsLanguage;
        public async Task<Response<List<LetterRegion>>> GetRegions(string language)
        {
            try
            {
                // A cache hit needs the same language. Asking for "en", then "zh", then "en" makes
                // three requests, each replacing the cached entry on success.
                if (LetterRegions != null && LetterRegionsLanguage == language)
                {
                    return LetterRegions;
                }
                var parameters = new Dictionary<string, string>
                {
                    {"language", language }
                };
                var result = await GetJson<Response<List<LetterRegion>>>("regions", parameters);
                // Only a code-1 reply with at least one region is cached, so empty or failed
                // results are fetched again on the next call.
                if (result != null && result.code == 1 && result.data != null && result.data.Count > 0)
                {
                    LetterRegions = result;
                    LetterRegionsLanguage = language;
                }

                return result;
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<List<LetterRegion>>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #region 忘记密码
        //查询用户
        public async Task<Response<UserSessions>> SearchUserByAccountNumberForRegister(string accountNumber)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "account", accountNumber } };
                return await GetJson<Response<UserSessions>>("user", parameters);
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<UserSessions>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //获取用户信息
        public async Task<Response<UserSessions>> GetUserSessionsInfo(long userId)
        {
            try
            {
                return await GetJson<Response<UserSessions>>($"user/{ userId }");
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<UserSessions>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //验证码下发
        public async Task<BaseResponse> SendCaptchas(CaptchasRequest request)
        {
            try
            {
                return await PostJson<BaseResponse>("captchas", request);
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

        //效验验证码
        public async Task<BaseResponse> CheckCaptchas(string code, bool type, string value)
        {
            try
            {
                // type is sent as bool.ToString(), which gives "True" or "False".
                var parameters = new Dictionary<string, string>() {
                { "code", code },
                { "type", type.ToString() },
                { "value", value }
            };
                return await GetJson<BaseResponse>("captchas", parameters);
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

        #endregion

        #region 登录注册

        //查询用户
        public async Task<Response<UserSessions>> SearchUser(Dictionary<string, string> parameters)
        {
            try
            {
                // A null dictionary returns null without a request. Otherwise the caller's
                // dictionary is changed in place by adding role_id_list.
                if (parameters == null)
                {
                    return null;
                }

                // Limits the search to accounts with the student role.
                parameters["role_id_list"] = StudentRoleId.ToString();
                var result = await GetJson<Response<UserSessions>>("user", parameters);
                if (result != null && result.data != null && result.code == 1)
                {
                    // Even on code 1, the account must hold the student role in at least one
                    // organization. If it does not, for example an account with only teacher
                    // roles, the reply becomes code 403 with message key StrNoRole.
                    if (!result.data.organization_list.Exists(p => p.role_list.Exists(k => k.id == StudentRoleId)))
                    {
                        result = new Response<UserSessions> { code = 403, msg = "StrNoRole" };
                    }
                }
                else if (result != null && result.code == 500)
                {
                    // Code 500 from this endpoint is shown to the user as a missing account
                    // through the StrUserNotExist message key.
                    result.msg = "StrUserNotExist";
                }
                //请求失败 取traert
                else if (result == null)
                {
                    // Only a null reply starts the network report, not an error code; the account
                    // name is read from parameters["account"].
                    SendTracert(parameters["account"]);
                }
                return result;
            }
            catch (System.Net.WebException e)
            {
                // A transport failure also starts the report, before the HTTP status is mapped to
                // a reply.
                SendTracert(parameters["account"]);
                return WebServerHelp.WebExceptionToBaseResponse<Response<UserSessions>>(e);
            }
            catch (Exception e)
            {
                SendTracert(parameters["account"]);
                return null;
            }
        }

        //用户登录
        public async Task<Response<LoginSessions>> Login(SessionsRequest sessions)
        {
            try
            {
                // First step: authenticate with the credentials.
                var response = await PostJson<Response<LoginSessions>>("sessions", sessions);
                if (response != null && response.data != null && response.code == 1)
                {
                    // The student role must be in the session's role list; the PUT then selects
                    // that role for the session's organization.
                    if (response.data.role_list.Exists(p => p.id == StudentRoleId))
                    {
                        var request = new PutRoleRequest
                        {
                            user_id = response.data.id.ToString(),
                            organization_id = response.data.organization.id.ToString(),
                            role_id = StudentRoleId.ToString()
                        };
                        var putRoleResponse = await PutJson<BaseResponse>("sessions", request);
                        if (putRoleResponse == null || putRoleResponse.code != 1)
                        {
                            // A failed role switch replaces the authenticated data with code 500,
                            // so Sessions stays unchanged.
                            response = new Response<LoginSessions> { code = 500, msg = "StrSysServerError" };
                        }
                    }
                    else
                    {
                        response = new Response<LoginSessions> { code = 403, msg = "StrNoRole" };
                    }
                    // Checked after either branch may have replaced response, so only the original
                    // code-1 reply is stored.
                    if (response.code == 1)
                    {
                        Sessions = response.data;
                    }
                }
                else if (response == null)
                {
                    SendTracert(sessions.account);
                }
                return response;
            }
            catch (System.Net.WebException e)
            {
                SendTracert(sessions.account);
                return WebServerHelp.WebExceptionToBaseResponse<Response<LoginSessions>>(e);
            }
            catch (Exception e)
            {
                SendTracert(sessions.account);
                return null;
            }
        }

        //注册
        public async Task<BaseResponse> NewStudent(UsersRequest request)
        {
            try
            {
                // Overwrites any role ids the caller set, so the account is always registered with
                // only the student role.
                request.role_id_list = new long[] { StudentRoleId };
                return await PostJson<BaseResponse>("users", request);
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

        //请求失败发送命令
        private async void SendTracert(string username)
        {
            // Starts the program on a pool thread. Because this method is async void, callers
            // carry on at once and never see the outcome, and start failures are only logged.
            await Task.Run(() =>
            {
                var process = new System.Diagnostics.Process();
                try
                {
                    process.StartInfo.FileName = "NetworkReport.exe";
                    // The account name is passed as one quoted argument, even if it contains
                    // spaces or quotes.
                    process.StartInfo.Arguments = QuoteArgument(username);
                    process.Start();
                }
                catch (Exception e)
                {
                    LogUtility.Error("Tracert命令异常", e);
                }
                finally
                {
                    // Close releases the Process object's resources; it neither waits for nor
                    // stops the started program.
                    process.Close();
                }
            });
        }

        //命令行参数加引号
        private static string QuoteArgument(string value)
        {
            // A null value is returned as null, with no quotes added.
            if (value == null)
            {
                return null;
            }
            // Backslashes directly before a quote are doubled and the quote is escaped, so a\"b
            // becomes a\\\"b.
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote; C:\dir\
            // becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        #endregion

        #region 教师登录
        /// <summary>
        /// The teacher role ids as numbers, used to match roles in replies.
        /// </summary>
        static List<long> TeacherRoleIds = new List<long> { 1261283283720417282, 1402059414580150273 };
        //查询用户
        public async Task<Response<UserSessions>> SearchTeacher(Dictionary<string, string> parameters)
        {
            try
            {
                if (parameters == null)
                {
                    return null;
                }

                // Limits the search to accounts with either teacher role.
                parameters["role_id_list"] = TeacherRoleIdsString;
                var result = await GetJson<Response<UserSessions>>("user", parameters);
                if (result != null && result.data != null && result.code == 1)
                {
                    if (!result.data.organization_list.Exists(p => p.role_list.Exists(k => TeacherRoleIds.Contains(k.id))))
                    {
                        result = new Response<UserSessions> { code = 403, msg = "StrNoRole" };
                    }
                }
                // A code-1 or 403 result can never be 500, so this separate check gives the same
                // outcome as in SearchUser. Teacher lookups do not start the network report.
                if (result != null && result.code == 500)
                {

                    result.msg = "StrUserNotExist";
                }
                return result;
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<UserSessions>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //教师登录
        public async Task<Response<LoginSessions>> TeacherLogin(SessionsRequest sessions)
        {
            try
            {
                var response = await PostJson<Response<LoginSessions>>("sessions", sessions);
                if (response != null && response.data != null && response.code == 1)
                {
                    // Takes the first teacher role in the server's list order, so an account with
                    // both teacher roles logs in with whichever is listed first.
                    var role = response.data.role_list.FirstOrDefault(p => TeacherRoleIds.Contains(p.id));
                    if (role != null)
                    {
                        var request = new PutRoleRequest
                        {
                            user_id = response.data.id.ToString(),
                            organization_id = response.data.organization.id.ToString(),
                            role_id = role.id.ToString()
                        };
                        var putRoleResponse = await PutJson<BaseResponse>("sessions", request);
                        if (putRoleResponse == null || putRoleResponse.code != 1)
                        {
                            response = new Response<LoginSessions> { code = 500, msg = "StrSysServerError" };
                        }
                    }
                    else
                    {
                        response = new Response<LoginSessions> { code = 403, msg = "StrNoRole" };
                    }
                    if (response.code == 1)
                    {
                        Sessions = response.data;
                    }
                }
                return response;
            }
            catch (System.Net.WebException e)
            {
                return WebServerHelp.WebExceptionToBaseResponse<Response<LoginSessions>>(e);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion

        //保存Xycallnumber
        public async Task<BaseResponse> SaveXYCallNumber(long userId, string xycallnumber)
        {
            try
            {
                // POST with no body; the call number goes in the query string.
                var url = $"user/{ userId }/xyCallNum?call_num={ xycallnumber }";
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
