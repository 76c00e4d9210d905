// Stand-in for the class platform's backend (not served here): a plain server that keeps its state in memory, not a rebuild.
// On 127.0.0.1 it answers over HTTP (port = last argument, default 5080) the REST calls of WebApiServerModel's LoginServer, LessonServer,
// LearnServer and NetworkServer (each base URL's path kept, as QUAVODEX_SERVER does), the conference-cloud calls VellaLix's RestAPI
// makes on the SDK's login path, an OSS-like store (PUT/GET/HEAD /<bucket>/<key>, misses read from files/) and the update
// manifest (QuavoDex.xml). lessons.json beside it gives a week of lessons relative to the current week. Signalling.cs relays
// the signalling socket on TCP 3569. Captchas, sign-ins, uploads and feedback are printed on the console.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApiServer.Model;

namespace ClassroomServer
{
    class Account { public long id; public string account, password, nickname, call_num; public Region region; }

    class Entry { public int day; public string start; public int minutes; public Lesson lesson; public List<PreviewResource> preview; public Work homework; }

    static class Program
    {
        static readonly string Dir = AppContext.BaseDirectory;
        static readonly DateTime Started = DateTime.Now;
        static string Self;
        static readonly Organization Org = new Organization { id = 1277810927843938305, code = "RC18", name = "QuavoDex", status = true };
        static readonly Role Student = new Role { id = 1261283472678006785, code = "student", name = "Student", product_id = 1278500879817490433, status = true };
        static readonly List<Region> Regions = new List<Region> { R(1, "China", "中国", "CN", "86"), R(2, "Singapore", "新加坡", "SG", "65"), R(3, "United Kingdom", "英国", "GB", "44"), R(4, "United States", "美国", "US", "1") };
        static readonly List<Account> Accounts = new List<Account> { new Account { id = 10001, account = "86-13800000000", password = "Student1", nickname = "Student", region = Regions[0] } };
        static readonly Dictionary<string, string> Captchas = new Dictionary<string, string>();
        static readonly Dictionary<long, CourseRoomInfo> Rooms = new Dictionary<long, CourseRoomInfo>();
        static readonly Dictionary<long, List<RecordCup>> Cups = new Dictionary<long, List<RecordCup>>();
        static readonly Dictionary<string, DateTime> HeartBeats = new Dictionary<string, DateTime>();
        static readonly HashSet<string> Previewed = new HashSet<string>();
        static readonly List<FeedbackRequest> Feedbacks = new List<FeedbackRequest>();
        static readonly Dictionary<string, (byte[] data, string type)> Store = new Dictionary<string, (byte[], string)>();
        static readonly Dictionary<string, long> SdkUsers = new Dictionary<string, long>();
        static List<Entry> Entries;

        static Region R(long id, string name, string zh, string iso2, string code) => new Region { id = id, name = name, name_zh = zh, iso2 = iso2, region_code = iso2, area_code = code };

        static async Task Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[^1], out var p) ? p : 5080;
            Self = "http://127.0.0.1:" + port;
            var here = RegionInfo.CurrentRegion; // the client preselects the machine's region, so the stand-in lists it too
            if (!Regions.Exists(r => r.iso2 == here.TwoLetterISORegionName)) Regions.Add(R(Regions.Count + 1, here.EnglishName, here.NativeName, here.TwoLetterISORegionName, ""));
            Entries = JsonConvert.DeserializeObject<List<Entry>>(File.ReadAllText(Path.Combine(Dir, "lessons.json")).Replace("{server}", Self));
            var listener = new HttpListener();
            listener.Prefixes.Add(Self + "/");
            listener.Start();
            _ = Signalling.Run(3569);
            Console.WriteLine($"ClassroomServer (stand-in class platform): HTTP {Self}, signalling 127.0.0.1:3569. Client: QUAVODEX_SERVER={Self}");
            Console.WriteLine("Account: 13800000000 (region China, +86) / Student1, or register a new one.");
            while (true)
            {
                var ctx = await listener.GetContextAsync();
                if (ctx.Request.IsWebSocketRequest) { _ = HoldWebSocket(ctx); continue; }
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery}: {e.Message}");
                    try { Reply(ctx, 500, "{}"); } catch (Exception) { }
                }
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            var rq = ctx.Request;
            string m = rq.HttpMethod, path = rq.Url.AbsolutePath;
            var ms = new MemoryStream();
            rq.InputStream.CopyTo(ms);
            var body = ms.ToArray();
            var text = Encoding.UTF8.GetString(body);
            object result;
            if (path.StartsWith("/account/api/v1/")) result = AccountCall(m, path[16..], rq.QueryString, text);
            else if (path.StartsWith("/lesson/api/v1/")) result = LessonCall(m, path[15..], rq.QueryString);
            else if (path.StartsWith("/learn/api/v1/back/")) result = LearnCall(m, path[19..], rq.QueryString, text);
            else if (path == "/api/loginInfo/save" || path.StartsWith("/message/")) { Console.WriteLine($"{path}: {text}"); result = Ok(); }
            else if (path.EndsWith("/soft/activation")) { Reply(ctx, 403, "{\"errorCode\":403}"); return; } // a licence activation is always refused
            else if (path.StartsWith("/api/rest/") || path.StartsWith("/admin/")) result = SdkCall(path, rq.QueryString);
            else if (path == "/apps/release/win/QuavoDex.xml") { Reply(ctx, 200, File.ReadAllBytes(Path.Combine(Dir, "QuavoDex.xml")), "application/xml"); return; }
            else { Oss(ctx, m, Uri.UnescapeDataString(path.TrimStart('/')), body, rq.ContentType); return; }
            Reply(ctx, 200, result as string ?? JsonConvert.SerializeObject(result));
        }

        static void Reply(HttpListenerContext ctx, int status, string json) => Reply(ctx, status, Encoding.UTF8.GetBytes(json));

        static void Reply(HttpListenerContext ctx, int status, byte[] data, string type = "application/json;charset=UTF-8", long length = -1)
        {
            var r = ctx.Response;
            r.StatusCode = status;
            r.ContentType = type;
            r.ContentLength64 = length >= 0 ? length : data.Length;
            if (length < 0) r.OutputStream.Write(data);
            r.Close();
        }

        static Response<object> Ok(object data = null) => new Response<object> { code = 1, msg = "success", data = data };
        static BaseResponse Fail(int code, string msg) => new BaseResponse { code = code, msg = msg };
        static PageData<T> Page<T>(List<T> list) => new PageData<T> { current = 1, pages = 1, size = list.Count, total = list.Count, records = list };

        #region account: /account/api/v1/
        static Account Find(string account) => Accounts.FirstOrDefault(a => account != null && (a.account == account || a.account.EndsWith("-" + account)));

        static T Fill<T>(T s, Account a) where T : SessionsBase
        {
            s.id = a.id;
            s.username = a.account;
            s.name = s.nickname = a.nickname;
            s.status = true;
            if (a.account.Contains('@')) s.email = a.account; else s.mobile = a.account;
            return s;
        }

        static UserSessions User(Account a) => Fill(new UserSessions { region = a.region, organization_list = new List<OrganizationWithRoleGroup> { new OrganizationWithRoleGroup { id = Org.id, code = Org.code, name = Org.name, status = true, role_list = new List<Role> { Student } } } }, a);

        static LoginSessions Sessions(Account a) => Fill(new LoginSessions { call_num = a.call_num, organization = Org, role_list = new List<Role> { Student }, group_list = new List<Group>() }, a);

        static object AccountCall(string m, string path, NameValueCollection q, string body)
        {
            var seg = path.Split('/');
            var acc = seg.Length > 1 && long.TryParse(seg[1], out var id) ? Accounts.FirstOrDefault(a => a.id == id) : null;
            switch (m + " " + seg[0])
            {
                case "GET regions":
                    return Ok(Regions.GroupBy(r => r.name[..1]).Select(g => new LetterRegion { letter = g.Key, region_list = g.ToList() }).ToList());
                case "GET user":
                    acc ??= Find(q["account"]);
                    return acc == null ? Fail(500, "StrUserNotExist") : Ok(User(acc));
                case "PUT user":
                    var change = JObject.Parse(body);
                    if (change["new_password"] != null)
                    {
                        if (acc.password != (string)change["old_password"]) return Fail(400, "Wrong old password");
                        acc.password = (string)change["new_password"];
                    }
                    acc.nickname = (string)change["nickname"] ?? acc.nickname;
                    return Ok();
                case "POST user":
                    acc.call_num = q["call_num"];
                    return Ok();
                case "POST captchas":
                    var captcha = JsonConvert.DeserializeObject<CaptchasRequest>(body);
                    Captchas[captcha.value] = Random.Shared.Next(1000000).ToString("D6");
                    Console.WriteLine($"captcha for {captcha.value}: {Captchas[captcha.value]}");
                    return Ok();
                case "GET captchas":
                    return Captchas.TryGetValue(q["value"] ?? "", out var code) && code == q["code"] ? Ok() : Fail(400, "StrCaptchasError");
                case "POST users":
                    var user = JsonConvert.DeserializeObject<UsersRequest>(body);
                    if (Find(user.account) != null) return Fail(500, "StrUserAlreadyExists");
                    Accounts.Add(new Account { id = 10001 + Accounts.Count, account = user.account, password = user.password, nickname = user.account.Contains('@') ? user.account.Split('@')[0] : user.account.Split('-')[^1], region = Regions.FirstOrDefault(r => r.id == user.region_id) ?? Regions[0] });
                    Console.WriteLine($"registered {user.account}");
                    return Ok();
                case "POST sessions":
                    var login = JsonConvert.DeserializeObject<SessionsRequest>(body);
                    acc = Find(login.account);
                    if (acc == null) return Fail(500, "StrUserNotExist");
                    if (string.IsNullOrEmpty(login.captcha) ? acc.password != login.password : !(Captchas.TryGetValue(acc.account, out var sent) && sent == login.captcha))
                        return Fail(401, string.IsNullOrEmpty(login.captcha) ? "StrPasswordConfirmFailed" : "StrCaptchasError");
                    Captchas.Remove(acc.account);
                    Console.WriteLine($"signed in: {acc.account}");
                    return Ok(Sessions(acc));
            }
            return Ok();
        }
        #endregion

        #region lessons: /lesson/api/v1/
        static List<Lesson> Week()
        {
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            foreach (var e in Entries)
            {
                var begin = e.start == "now" ? Started.Date.AddHours(Started.Hour).AddMinutes(Started.Minute - 5) : monday.AddDays(e.day) + TimeSpan.Parse(e.start);
                e.lesson.begin_time = begin;
                e.lesson.end_time = begin.AddMinutes(e.minutes);
                e.lesson.status = DateTime.Now < begin ? "not_start_class" : DateTime.Now < e.lesson.end_time ? "in_class" : "end_class";
                e.lesson.organization_id = Org.id;
                e.lesson.organization_name = Org.name;
            }
            return Entries.Select(e => e.lesson).ToList();
        }

        static object LessonCall(string m, string path, NameValueCollection q)
        {
            var week = Week();
            if (path.StartsWith("lessons/app/student/"))
            {
                DateTime Utc(string key) => DateTime.SpecifyKind(DateTime.ParseExact(q[key], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTimeKind.Utc);
                return Ok(Page(week.Where(l => l.begin_time.Value.ToUniversalTime() >= Utc("begin_time") && l.begin_time.Value.ToUniversalTime() < Utc("end_time")).OrderBy(l => l.begin_time).ToList()));
            }
            if (m == "GET" && path.StartsWith("lessons/")) return Ok(week.FirstOrDefault(l => l.id == path[8..]));
            if (m == "GET" && path.StartsWith("conferenceControls/"))
            {
                var lesson = week.FirstOrDefault(l => l.id == path[19..]);
                return Ok(new ConferenceControlStatus { meeting_room_number = lesson?.meeting_room_number, meeting_name = lesson?.name });
            }
            Console.WriteLine($"lesson: {m} {path}");
            return Ok();
        }
        #endregion

        #region learn: /learn/api/v1/back/
        static CourseRoomInfo Room(long id) => Rooms.TryGetValue(id, out var r) ? r : Rooms[id] = new CourseRoomInfo { id = id, lessonId = id, handStatus = 1, raiseHandRecordList = new List<Record>() };

        static List<RecordCup> CupsOf(long id) => Cups.TryGetValue(id, out var c) ? c : Cups[id] = new List<RecordCup>();

        static List<PreviewResources> Previews(IEnumerable<string> ids, long userId) => Entries.Where(e => e.preview != null && ids.Contains(e.lesson.id)).Select(e =>
        {
            var lessonId = long.Parse(e.lesson.id);
            for (int i = 0; i < e.preview.Count; i++)
            {
                var r = e.preview[i];
                r.lessonId = lessonId;
                r.lessonResourceId = lessonId * 100 + i + 1;
                r.previewed = Previewed.Contains($"{userId}/{r.lessonResourceId}") ? 1 : 0;
            }
            return new PreviewResources { lessonId = lessonId, lessonName = e.lesson.name, lessonResourceId = e.preview[0].lessonResourceId, startTime = e.lesson.begin_time.Value.AddDays(-7), endTime = e.lesson.end_time, previewed = e.preview.All(r => r.previewed == 1) ? 1 : 0, previewList = e.preview };
        }).ToList();

        static List<Work> Works(List<string> ids, long userId) => Entries.Where(e => e.homework != null && (ids == null || ids.Contains(e.lesson.id))).Select(e =>
        {
            var w = e.homework;
            w.id = w.lessonId = long.Parse(e.lesson.id);
            w.userId = userId;
            w.publishStatus = 1;
            w.questionCount = w.qmsQuestionList?.Count ?? 0;
            w.endTime = e.lesson.end_time.Value.AddDays(7);
            w.workLessonRelation = new WorkLessonRelation { id = w.id, workId = w.id, meetingId = e.lesson.id, lessonName = e.lesson.name, workName = w.title };
            return w;
        }).ToList();

        static object LearnCall(string m, string path, NameValueCollection q, string body)
        {
            var j = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            long L(string key) => long.TryParse((string)j[key] ?? q[key], out var v) ? v : 0;
            var week = Week();
            switch (path)
            {
                case "file/getMd5":
                    var key = q["ossPath"] ?? "";
                    return Ok(Store.TryGetValue(key.Contains("://") ? new Uri(key).AbsolutePath.TrimStart('/') : key.TrimStart('/'), out var o) ? Convert.ToBase64String(MD5.HashData(o.data)) : null);
                case "upload/getUploadAccess":
                    var type = q["type"];
                    return Ok(new OSSAccess { endpoint = Self, bucket = type, prefix = $"{DateTime.Now:yyyyMMddHHmmss}_", accessKeyId = "stand-in", accessKeySecret = "stand-in", stsToken = "stand-in", aclType = "public-read", domainName = $"{Self}/{type}" });
                case "getCupRecord/selectList":
                    return Ok(CupsOf(L("lessonId")));
                case "getCupRecord/insert":
                    var cups = CupsOf(L("lessonId"));
                    var cup = cups.FirstOrDefault(c => c.userId == L("userId"));
                    if (cup == null) cups.Add(cup = new RecordCup { id = cups.Count + 1, lessonId = L("lessonId"), userId = L("userId"), userName = (string)j["userName"] });
                    cup.cupCount++;
                    return Ok();
                case "raiseHandRecord/insert":
                    var hands = Room(L("lessonId")).raiseHandRecordList;
                    hands.Add(new Record { id = hands.Count + 1, lessonId = L("lessonId"), userId = L("userId"), userName = (string)j["userName"], createTime = DateTime.Now });
                    Console.WriteLine($"hand up: {j["userName"]} in lesson {j["lessonId"]}");
                    return Ok();
                case "raiseHandRecord/offline":
                    foreach (var r in Room(L("lessonId")).raiseHandRecordList.Where(r => r.userId == L("userId"))) r.offline = 1;
                    return Ok();
                case "courseRoomInfo/updateStatus":
                    var room = Room(L("lessonId"));
                    room.status = (int?)j["status"] ?? room.status;
                    room.handStatus = (int?)j["canhandup"] ?? room.handStatus;
                    return Ok();
                case "studentStudy/saveHeartBeat":
                    HeartBeats[$"{L("lessonId")}/{L("studentId")}"] = DateTime.Now;
                    return Ok();
                case "learningLesson/saveLessonObserver":
                    var observed = week.FirstOrDefault(l => l.id == L("lessonId").ToString());
                    if (observed != null) (observed.spectator_student_id_list ??= new List<long>()).Add(L("studentId"));
                    return Ok();
                case "courseware/getPreviewResourcesByLessonIds":
                    return Ok(Previews(q.GetValues("lessonIds") ?? new string[0], 0));
                case "courseware/getPreviewResourcesByUserIdV2":
                    return Ok(Page(Previews(j["lessonIds"].Select(x => (string)x).ToList(), L("userId"))));
                case "studentStudy/saveStudentPreview":
                    Previewed.Add($"{L("userId")}/{L("lessonResourceId")}");
                    return Ok(true);
                case "work/clientList2":
                    var query = j.ToObject<ClientWorkQuery>();
                    return Ok(Page(Works(query.meetingIds ?? new List<string>(), query.userId)));
                case "work/clientDetail":
                    return Ok(Works(null, L("userId")).FirstOrDefault(w => w.id == L("workId")));
                case "feedback/saveFeedBack":
                    Feedbacks.Add(j.ToObject<FeedbackRequest>());
                    Console.WriteLine($"feedback: {j["content"]} images: {j["images"]}");
                    return Ok();
            }
            if (path.StartsWith("courseRoomInfo/select/")) return Ok(Room(long.Parse(path[22..])));
            Console.WriteLine($"learn: {m} {path} {body}");
            return Ok();
        }
        #endregion

        #region OSS-like store and the conference cloud of the video SDK
        static void Oss(HttpListenerContext ctx, string m, string key, byte[] body, string type)
        {
            if (m == "PUT")
            {
                // Any PUT is stored under its path without looking at the Authorization header,
                // unlike Aliyun OSS, which rejects a request whose signature does not match. The
                // reply also carries neither ETag nor x-oss-hash-crc64ecma, while OSS returns both
                // for an upload.
                Store[key] = (body, type);
                Console.WriteLine($"stored {key} ({body.Length} bytes)");
                Reply(ctx, 200, new byte[0], type ?? "application/octet-stream");
                return;
            }
            var file = Path.Combine(Dir, "files", key);
            var data = Store.TryGetValue(key, out var o) ? o.data : !key.Contains("..") && File.Exists(file) ? File.ReadAllBytes(file) : null;
            // A missing key, or any method other than GET or HEAD, gets an empty text/plain 404.
            // Aliyun OSS instead answers a missing object with an XML error body whose code is
            // NoSuchKey, and it also supports methods such as DELETE.
            if (data == null || (m != "GET" && m != "HEAD")) { Reply(ctx, 404, new byte[0], "text/plain"); return; }
            ctx.Response.AddHeader("Content-MD5", Convert.ToBase64String(MD5.HashData(data)));
            // Any Range header is ignored and the whole object is sent with 200, unlike OSS, which
            // answers a valid range request with 206 and only the requested bytes.
            Reply(ctx, 200, data, o.type ?? (key.EndsWith(".html") ? "text/html;charset=UTF-8" : "application/octet-stream"), m == "HEAD" ? data.Length : -1);
        }

        static object Token(long id) => new { access_token = "at" + id, token_type = "bearer", refresh_token = "rt" + id, expires_in = 7200, signSecret = "stand-in" };

        static string SdkCall(string path, NameValueCollection q)
        {
            object result = "{}";
            if (path.EndsWith("/sdk/autoRegisterAndLogin"))
            {
                string ext = q["externalUserId"] ?? "", name = q["displayName"], number;
                if (!SdkUsers.TryGetValue(ext, out var id)) SdkUsers[ext] = id = 50001 + SdkUsers.Count;
                number = "9" + id.ToString("D6");
                Console.WriteLine($"video SDK login: {name} ({ext}) as {number}");
                result = new
                {
                    id, securityKey = "sk" + id, nemoNumber = number, indentity = ext, token = Token(id),
                    userProfile = new { id, displayName = name, userId = ext, callNum = number },
                    userDevice = new { id, type = 1, nemoNumber = number, userProfileID = id, displayName = name },
                };
            }
            else if (path.Contains("ServerConfig")) result = new { accessServer = "ws" + Self[4..], stunserver = "" };
            else if (path.EndsWith("/nemos") || path.EndsWith("/cloudMeetingRooms")) result = "[]";
            else if (path.EndsWith("/refresh_token")) result = new { code = 200, data = Token(0) };
            else if (path.EndsWith("/sysinfo")) result = new { data = new { serverTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
            return result as string ?? JsonConvert.SerializeObject(result);
        }

        // The conference cloud's push channel (accessServer + /websocket/message): held open, nothing is pushed.
        static async Task HoldWebSocket(HttpListenerContext ctx)
        {
            try
            {
                var ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
                var buffer = new byte[4096];
                while ((await ws.ReceiveAsync(buffer, CancellationToken.None)).MessageType != WebSocketMessageType.Close) { }
                await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception) { }
        }
        #endregion
    }
}
