// Stand-in HTTP upload platforms, one class per platform the plug-ins send to. Each checks what
// its platform checks (credentials, token, sign) on the recorded request and answers in the form
// the plug-in reads. Refuse answers the platform's failure.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Platforms
{
    static class Hash
    {
        public static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "").ToLower();
        public static string Sha256(string s) { using (var h = SHA256.Create()) return Hex(h.ComputeHash(Encoding.UTF8.GetBytes(s))); }
        public static string Sha1(string s) { using (var h = SHA1.Create()) return Hex(h.ComputeHash(Encoding.UTF8.GetBytes(s))); }
        public static string Md5(string s) { using (var h = MD5.Create()) return Hex(h.ComputeHash(Encoding.UTF8.GetBytes(s))); }
        public static string HmacSha256(string message, string key) { using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(key))) return Hex(h.ComputeHash(Encoding.UTF8.GetBytes(message))); }
    }

    /// <summary>
    /// File upload platform (HttpUpLoadBLL, PrideViaPlatForm, UpLoadToSouthPlatform, the manual
    /// PlugIn): takes a multipart file post and answers the status code as text, 0 = stored,
    /// -1 = wrong user name or password (when UserName is set), -4 = no file in the post.
    /// </summary>
    public class FileUploadPlatform : HttpPlatform
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (Refuse) return (200, "-5");
            if (UserName != null)
            {
                var name = r.Query["name"] ?? r.Form["name"];
                var pass = r.Query["pass"] ?? r.Form["pass"];
                if (name != UserName || pass != PassWord) return (200, "-1");
            }
            if (r.Files.Count == 0) return (200, "-4");
            return (200, "0");
        }
    }

    /// <summary>
    /// Deep-excavation platform (ShenJiKengHttpUpLoadBLL): /Token/GetToken checks AppID, AppSecret
    /// and the sha256 sign of the sorted pairs, answering a token; /RxdDeepExcavation/ReceiveTilt
    /// checks the token in Authorization and the sign. Replies {ErrCode, ErrMsg, ResData}.
    /// </summary>
    public class ShenJiKengPlatform : HttpPlatform
    {
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string Token { get; } = Guid.NewGuid().ToString("N");

        static bool signOk(HttpRequestRecord r)
        {
            var pairs = r.BodyText.Split('&').Select(t => { var i = t.IndexOf('='); return new KeyValuePair<string, string>(t.Substring(0, i), System.Web.HttpUtility.UrlDecode(t.Substring(i + 1))); }).ToList();
            var sign = pairs.FirstOrDefault(t => t.Key == "sign").Value;
            var signed = pairs.Where(t => t.Key != "sign").OrderBy(t => t.Key);
            return sign == Hash.Sha256(string.Join("&", signed.Select(t => t.Key + "=" + t.Value)));
        }

        static string reply(string code, string msg, string data = "") => Json.Serialize(new { ErrCode = code, ErrMsg = msg, ResData = data });

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (Refuse) return (200, reply("1", "refused"));
            if (r.Path.EndsWith("/Token/GetToken"))
            {
                if (r.Form["AppID"] != AppID || r.Form["AppSecret"] != AppSecret) return (200, reply("2", "wrong AppID or AppSecret"));
                if (!signOk(r)) return (200, reply("3", "wrong sign"));
                return (200, reply("0", "", Token));
            }
            if (r.Path.EndsWith("/RxdDeepExcavation/ReceiveTilt"))
            {
                if (r.Headers["Authorization"] != Token) return (200, reply("4", "wrong token"));
                if (!signOk(r)) return (200, reply("3", "wrong sign"));
                return (200, reply("0", ""));
            }
            return (404, reply("404", "no such api"));
        }
    }

    /// <summary>
    /// Platforms answering a JSON post with {"success":true} (UpLoadToSouthIotPlatForm: online and
    /// properties/report; EldaTorPlatform: the point array). Failure: {"success":false}.
    /// </summary>
    public class JsonSuccessPlatform : HttpPlatform
    {
        protected override (int, string) Answer(HttpRequestRecord r)
        {
            return (200, Json.Serialize(new { success = !Refuse }));
        }
    }

    /// <summary>
    /// AllaVo platform (UpLoadToAllaVoPlatform, AppConfig.AllavoPlatFormHost): login_with_projects
    /// checks user name and password and lists Projects with a token; upload_cycle checks the
    /// Bearer token and the project code and answers {"status":"completed"}.
    /// </summary>
    public class AllaVoPlatform : HttpPlatform
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public List<string> ProjectCodes { get; } = new List<string>();
        public string Token { get; } = Guid.NewGuid().ToString("N");
        /// <summary>
        /// host:port, the form AppConfig.AllavoPlatFormHost takes
        /// </summary>
        public string Host => "127.0.0.1:" + Port;

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (r.Path.EndsWith("/api/config_editor/login_with_projects"))
            {
                var login = Json.Deserialize<Dictionary<string, object>>(r.BodyText);
                if (Refuse || (string)login["username"] != UserName || (string)login["password"] != PassWord)
                    return (401, "");
                return (200, Json.Serialize(new { Success = true, Message = "", Data = new { Token, Projects = ProjectCodes.Select((c, i) => new { Id = i + 1, ProjectCode = c }) } }));
            }
            if (r.Path.StartsWith("/api/projects/") && r.Path.EndsWith("/cycles/upload_cycle"))
            {
                if (r.Headers["Authorization"] != "Bearer " + Token) return (200, Json.Serialize(new { status = "unauthorized" }));
                var code = r.Path.Split('/')[3];
                if (Refuse || !ProjectCodes.Contains(code)) return (200, Json.Serialize(new { status = "failed" }));
                return (200, Json.Serialize(new { status = "completed" }));
            }
            return (404, "");
        }
    }

    /// <summary>
    /// Smos platform (SmosUpLoad): auth recomputes the password sign HMAC-SHA256(time, md5(sha1(pass)))
    /// and answers a token; module/insert checks the token header. Replies {"status":"0"}.
    /// </summary>
    public class SmosPlatform : HttpPlatform
    {
        public string Account { get; set; }
        public string PassWord { get; set; }
        public string Token { get; } = Guid.NewGuid().ToString("N");
        public string AuthUrl => Root + "/api/v2/manage/user/auth";
        public string InsertUrl => Root + "/api/v2/data/module/insert";

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (r.Path.EndsWith("/api/v2/manage/user/auth"))
            {
                var expected = Hash.HmacSha256(r.Query["time"] ?? "", Hash.Md5(Hash.Sha1(PassWord ?? "")));
                if (Refuse || r.Query["account"] != Account || r.Query["password"] != expected)
                    return (200, Json.Serialize(new { status = "1", info = "account or password wrong" }));
                return (200, Json.Serialize(new { status = "0", info = "", data = new { token = Token } }));
            }
            if (r.Path.EndsWith("/api/v2/data/module/insert"))
            {
                if (Refuse || r.Headers["token"] != Token) return (200, Json.Serialize(new { status = "2", info = "token wrong" }));
                return (200, Json.Serialize(new { status = "0", info = "" }));
            }
            return (404, "");
        }
    }

    /// <summary>
    /// Shanghai platform (ShanghaiHttpsUploadIII/IV/2024/2025, SettingBLL): a form post with action,
    /// appId, time, sign and data; the sign md5(appKey + data + appId + time) is checked.
    /// shakeHand_S answers a token, the upload*_S actions check it. Replies {head:{result,reason},body}.
    /// </summary>
    public class ShanghaiPlatform : HttpPlatform
    {
        public string AppId { get; set; }
        public string AppKey { get; set; }
        public string Token { get; } = Guid.NewGuid().ToString("N");

        static string reply(int result, string reason, object body = null) => Json.Serialize(new { head = new { result, reason }, body = body ?? new { } });

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            var f = r.Form;
            if (Refuse) return (200, reply(9, "refused"));
            if (f["appId"] != AppId) return (200, reply(2, "unknown appId"));
            if (f["sign"] != Hash.Md5(AppKey + f["data"] + f["appId"] + f["time"])) return (200, reply(3, "wrong sign"));
            var action = f["action"] ?? "";
            if (action == "shakeHand_S") return (200, reply(0, "", new { token = Token }));
            if (action.EndsWith("_S") && f["token"] != Token) return (200, reply(4, "wrong token"));
            return (200, reply(0, ""));
        }
    }

    /// <summary>
    /// DalvoFen platform (SendBLL/HttpHelper): Login checks user and password ({success, error}); GetList and
    /// ProjectSubject/List list projects and monitoring items (aaData); UploadFile stores the
    /// posted file and answers its stored name; AddTemp imports a stored file.
    /// </summary>
    public class DalvoFenPlatform : HttpPlatform
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        /// <summary>
        /// Projects as (PKID, GongChengMC) and each project's monitoring items as (PKID, Name).
        /// </summary>
        public List<(string PKID, string GongChengMC)> Projects { get; } = new List<(string, string)>();
        public Dictionary<string, List<(string PKID, string Name)>> Items { get; } = new Dictionary<string, List<(string, string)>>();
        /// <summary>
        /// Stored files: stored name and content.
        /// </summary>
        public Dictionary<string, byte[]> Stored { get; } = new Dictionary<string, byte[]>();
        /// <summary>
        /// Imports done by AddTemp: project, item and stored name.
        /// </summary>
        public List<(string ProjectID, string SubjectID, string File)> Imported { get; } = new List<(string, string, string)>();

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            switch (r.Path)
            {
                case "/Machine/Account/Login":
                    // A failed login says why in its error text (SendBLL shows it).
                    if (Refuse) return (200, Json.Serialize(new { success = false, error = "平台暂停登录" }));
                    if (r.Query["UserName"] != UserName || r.Query["Password"] != PassWord) return (200, Json.Serialize(new { success = false, error = "用户名或密码错误" }));
                    return (200, Json.Serialize(new { success = true }));
                case "/Machine/Project/GetList":
                    return (200, Json.Serialize(new { aaData = Projects.Select(p => new { p.PKID, p.GongChengMC }) }));
                case "/Machine/ProjectSubject/List":
                    Items.TryGetValue(r.Query["ProjectID"] ?? "", out var items);
                    return (200, Json.Serialize(new { aaData = (items ?? new List<(string, string)>()).Select(p => new { p.PKID, p.Name }) }));
                case "/Machine/Upload/UploadFile":
                    if (Refuse || r.Files.Count == 0) return (200, Json.Serialize(new { Success = false, ErrMsg = "no file" }));
                    var name = "TestPointData/" + Guid.NewGuid().ToString("N") + "_" + r.Files[0].FileName;
                    lock (Stored) Stored[name] = r.Files[0].Content;
                    // The stored name is answered as a JSON string.
                    return (200, Json.Serialize(name));
                case "/Machine/MonitorInfo/AddTemp":
                    var file = r.Query["testPointDataSourceFile"];
                    bool ok;
                    lock (Stored) ok = !Refuse && file != null && Stored.ContainsKey(file);
                    if (ok) lock (Imported) Imported.Add((r.Query["ProjectID"], r.Query["SubjectID"], file));
                    return (200, Json.Serialize(new { success = ok }));
            }
            return (404, "");
        }
    }

    /// <summary>
    /// AlteNia platform api (AlteNiaPlanform, ApiRoot): getToken checks user name and password and
    /// answers {code:200,token}; point/listAll lists the project's points; data/addAll takes the
    /// values. Both check the token in Authorization.
    /// </summary>
    public class AlteNiaApiPlatform : HttpPlatform
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string Token { get; } = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Points per project id: (id, pointCode).
        /// </summary>
        public Dictionary<string, List<(string id, string pointCode)>> Points { get; } = new Dictionary<string, List<(string, string)>>();
        public string ApiRoot => Root + "/prod-api";

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (r.Path.EndsWith("/getToken"))
            {
                if (Refuse || r.Form["username"] != UserName || r.Form["password"] != PassWord) return (200, Json.Serialize(new { code = 401, msg = "login failed" }));
                return (200, Json.Serialize(new { code = 200, msg = "", token = Token }));
            }
            if (r.Headers["Authorization"] != Token) return (200, Json.Serialize(new { code = 401, msg = "token wrong" }));
            if (r.Path.EndsWith("/api/point/listAll"))
            {
                Points.TryGetValue(r.Query["projectId"] ?? "", out var pts);
                return (200, Json.Serialize((pts ?? new List<(string, string)>()).Select(p => new { p.id, p.pointCode })));
            }
            if (r.Path.EndsWith("/api/data/addAll"))
            {
                return (200, Json.Serialize(new { code = Refuse ? 500 : 200, msg = "" }));
            }
            return (404, "");
        }
    }
}
