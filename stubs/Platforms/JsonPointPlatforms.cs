// Stand-in HTTP platforms that take one JSON post per measured point (009's EvnoLinPlatform and
// GalsaBexPlatform). Each checks what its platform checks (device imei, point ids, token) on the
// recorded request and answers in the form the plug-in reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platforms
{
    /// <summary>
    /// Automatic monitoring platform (EvnoLinPlatform): a JSON post {method:"upload_data_toresult",
    /// imei, queueid, needret, parameter:"pointid=..,MeasureTime=..,x=..,y=..,z=..,.."} per point,
    /// answered with a JSON array [{method, imei, data}]; data holds "错误" when the device imei or the
    /// point id is not registered on the platform. Stored keeps the accepted parameters.
    /// </summary>
    public class EvnoLinDataPlatform : HttpPlatform
    {
        public string Imei { get; set; }
        public List<string> PointIds { get; } = new List<string>();
        /// <summary>
        /// Accepted uploads: the parameter's key=value pairs.
        /// </summary>
        public List<Dictionary<string, string>> Stored { get; } = new List<Dictionary<string, string>>();

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            var up = Json.Deserialize<Dictionary<string, object>>(r.BodyText);
            var method = up.TryGetValue("method", out var m) ? m as string : null;
            var imei = up.TryGetValue("imei", out var i) ? i as string : null;
            var pars = ((up.TryGetValue("parameter", out var p) ? p as string : null) ?? "").Split(',')
                .Select(t => t.Split(new[] { '=' }, 2)).Where(t => t.Length == 2).ToDictionary(t => t[0], t => t[1]);
            string data;
            if (method != "upload_data_toresult") data = "方法错误：" + method;
            else if (imei != Imei) data = "设备imei错误：" + imei;
            else if (!pars.TryGetValue("pointid", out var pid) || !PointIds.Contains(pid)) data = "测点编号错误：" + pid;
            else
            {
                lock (Stored) Stored.Add(pars);
                data = "上传成功：" + pid;
            }
            return (200, Json.Serialize(new[] { new { method, imei, data } }));
        }
    }

    /// <summary>
    /// Irrigation-area IoT platform (GalsaBexPlatform): /sync/deviceData/upload takes one JSON
    /// point (mpid, times, coordinates, changes) with the API token in a "token" header; a wrong
    /// token is answered 401, a post without mpid 400, else 200 {code:200,msg:"success"}.
    /// </summary>
    public class GalsaBexIotPlatform : HttpPlatform
    {
        public string Token { get; set; }
        public string UploadUrl => Root + "/sync/deviceData/upload";

        protected override (int, string) Answer(HttpRequestRecord r)
        {
            if (r.Path != "/sync/deviceData/upload") return (404, Json.Serialize(new { code = 404, msg = "no such api" }));
            if (r.Headers["token"] != Token) return (401, Json.Serialize(new { code = 401, msg = "token invalid" }));
            var point = Json.Deserialize<Dictionary<string, object>>(r.BodyText);
            if (!point.TryGetValue("mpid", out var mpid) || string.IsNullOrEmpty(mpid as string)) return (400, Json.Serialize(new { code = 400, msg = "mpid missing" }));
            return (200, Json.Serialize(new { code = 200, msg = "success" }));
        }
    }
}
