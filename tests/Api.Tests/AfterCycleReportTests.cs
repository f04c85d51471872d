/*
 * Checks that a report name registered for a task but unknown to every report handler makes the
 * after-cycle handler broadcast a failure message naming that report, and no success message.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    public partial class AfterCycleTests
    {
        [Fact]
        public async Task A_report_that_fails_is_announced_as_a_failure()
        {
            // a report registered for the task that no report handler knows
            var task = new TMOSTask { TaskName = "BadReport", AdjustorName = "AutoSplitStAdjustor", IsAutoReport = true, ReportDir = Path.GetTempPath() };
            Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
            Assert.True(new AutoReportRegistBLL(Measuring.Db).Add(new AutoReportRegist { TaskId = task.ID, ReportName = "NoSuchReport" }));
            Measure(task, StudyPoints(), 1, 0);

            var said = new List<string>();
            var handler = new AfterMsOneCycHandler(task, m.Proj);
            // Messages are added under a lock so broadcasts from several threads cannot corrupt
            // the list.
            handler.MsgBroadCastEvent += (msg, s) => { lock (said) said.Add(msg); };
            await handler.HandleWholeNewCycDatasAsync(1, new TMOSSetting(), CancellationToken.None);

            Assert.Contains("导出NoSuchReport报表失败，原因：没有找到【NoSuchReport】格式的报表", said);
            // No broadcast may contain the success phrase at all, so a failed export is never also
            // announced as done.
            Assert.DoesNotContain(said, t => t.Contains("报表成功"));
        }
    }
}
