/*
 * Adds task T21 with two times through the "/Task/AddOrUpdate" service and reads it back through
 * "/Task/ListAll". Both services take a JSON string naming the project.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.API;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>A task added over the API (/Task/AddOrUpdate) is listed back (/Task/ListAll) with the times it was given.</summary>
    public class TaskTimesTests : Site
    {
        [Fact(Timeout = 120000)]
        public async Task A_task_added_with_two_times_lists_two()
        {
            await OpenProjectAsync("mtest_times");
            var services = TMOSService.GetService();
            // Single finds the service by its URL and throws if the URL is missing or registered
            // twice. The body gives times of 8:30 and 20:00.
            var add = await services.Single(s => s.URL == "/Task/AddOrUpdate").Action(
                "{\"ProjectName\":\"" + Project.ProjectName + "\",\"Task\":{\"TaskName\":\"T21\",\"Times\":[{\"Hour\":8,\"Minute\":30},{\"Hour\":20,\"Minute\":0}]}}");
            Assert.True(add.IsSuccess, add.ErrorMsg);

            var list = await services.Single(s => s.URL == "/Task/ListAll").Action("{\"ProjectName\":\"" + Project.ProjectName + "\"}");
            Assert.True(list.IsSuccess, list.ErrorMsg);
            // The listed content is cast to TaskArgs, and exactly one task named T21 must be in
            // it.
            var task = ((IEnumerable<AddTaskService.TaskArgs>)list.Content).Single(t => t.TaskName == "T21");
            // Hour and Minute are joined as plain numbers, so 20:00 appears as "20:0". The times
            // must also come back in the order they were given.
            Assert.Equal(new[] { "8:30", "20:0" }, task.Times.Select(t => t.Hour + ":" + t.Minute));
        }
    }
}
