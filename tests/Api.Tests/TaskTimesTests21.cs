using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.API;
using Xunit;

namespace Api.Tests
{
    /// <summary>A task added over the API (/Task/AddOrUpdate) is listed back (/Task/ListAll) with the times it was given.</summary>
    [Collection("measuring")]
    public class TaskTimesTests21
    {
        readonly Measuring m;
        public TaskTimesTests21(Measuring m) { this.m = m; }

        [Fact]
        public async Task A_task_added_with_two_times_lists_two()
        {
            var services = TMOSService.GetService();
            var add = await services.Single(s => s.URL == "/Task/AddOrUpdate").Action(
                BaseService.JavaScriptSerializer.Serialize(new { ProjectName = "ApiTest", Task = new { TaskName = "T21", Times = new[] { new { Hour = 8, Minute = 30 }, new { Hour = 20, Minute = 0 } } } }));
            Assert.True(add.IsSuccess, add.ErrorMsg);

            var list = await services.Single(s => s.URL == "/Task/ListAll").Action(BaseService.JavaScriptSerializer.Serialize(new { ProjectName = "ApiTest" }));
            Assert.True(list.IsSuccess, list.ErrorMsg);
            var task = ((IEnumerable<AddTaskService.TaskArgs>)list.Content).Single(t => t.TaskName == "T21");
            Assert.Equal(new[] { "8:30", "20:0" }, task.Times.Select(t => t.Hour + ":" + t.Minute));
        }
    }
}
