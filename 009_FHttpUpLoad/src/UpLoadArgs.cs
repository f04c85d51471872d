/*
 * Plain settings holder for an upload target: service address, application id and secret, device
 * id, project name and measurement network number, each with a preset default.
 */
namespace FHttpUpLoad
{
    /// <summary>
    /// 各类型上传都按5700的格式，但是基本信息确是不一样，故需要配置信息
    /// </summary>
    public class UpLoadArgs
    {
        public string Url { get; set; } = "http://203.0.113.20:9100" ;
        public string AppID { get; set; } = "test";
        public string AppSecret { get; set; } = "YOUR_APP_SECRET";
        public string DeviceID { get; set; } = "12345";

        public string ProjectName { get; set; } = "项目名";
        public string MeasureNetworkNum { get; set; } = "0";

    }
}
