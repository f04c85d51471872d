using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.API;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>A resection asked for over the API (/Station/Resection) on a connected instrument.</summary>
    public class ResectionTests : Site
    {
        [Fact(Timeout = 120000)]
        public async Task After_a_resection_the_instrument_is_free_again()
        {
            await OpenProjectAsync("mtest_resection38");
            await ConnectAsync("TS1");

            await TMOSService.GetService().Single(s => s.URL == "/Station/Resection").Action(
                "{\"ProjectName\":\"" + Project.ProjectName + "\",\"TsName\":\"TS1\",\"BsPoints\":["
                + "{\"PointName\":\"B1\",\"N\":1030,\"E\":2030,\"Z\":53.5,\"Har\":45,\"Var\":86.2,\"Sd\":42.47},"
                + "{\"PointName\":\"B2\",\"N\":970,\"E\":2030,\"Z\":50,\"Har\":135,\"Var\":90,\"Sd\":42.43}]}");

            // the instrument can be taken for the next operation
            var ts = await Main.ConnectionBLL.GetTs(Project, "TS1");
            Assert.True(ts.IsSuccess, ts.ErrorMessage);
        }
    }
}
