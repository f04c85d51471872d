using System;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Platforms;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// Issue 23 item 10: the DongGuang upload sends the monitor name set in its user data.
    /// </summary>
    public class DongGuangMetadataTests
    {
        [Fact]
        public async Task The_configured_monitor_name_reaches_the_platform()
        {
            using (var platform = new DongGuangPlatform())
            {
                var args = "{\"Ip\":\"127.0.0.1\",\"Port\":" + platform.Port + ",\"Metadata\":{\"monitorName\":\"拱顶沉降\",\"projectName\":\"X\"}}";
                var res = await Cycle.Send(new PlatformInfo { PlatformName = "东莞轨道监测平台", UserData = Convert.ToBase64String(Encoding.UTF8.GetBytes(args)) });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                dynamic json = new JavaScriptSerializer().DeserializeObject(platform.LastJson);
                Assert.Equal("拱顶沉降", json["metadata"]["monitorName"]);
            }
        }
    }
}
