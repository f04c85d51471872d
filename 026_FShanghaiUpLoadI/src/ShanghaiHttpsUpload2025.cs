/*
 * Builds the 2025 Shanghai upload on top of ShanghaiHttpsUploadIV. Before each send it loads the
 * project alarm values and the task's point alarms. It then drops or clamps over-limit cycle
 * results in a deep copy and hands that copy to the base upload. The untouched original data
 * drives an optional warning email with a day report attached. Settings in Args, loaded by
 * GetSetArgsView, supply the thresholds, the email level and the recipient, so they must be in
 * place before SendResultD runs.
 */
using FHttpUpLoad;
using FreeSqlEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;

using QuariLor;
using AlveTix;
using AlveTix.OtherModel;

namespace FShanghaiUpLoadI
{
    public class ShanghaiHttpsUpload2025 : ShanghaiHttpsUploadIV, IUpLoadToPlatform
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ShanghaiHttpsUpload2025()
        {
            this.PlatformName = "上海平台(2025)";
        }

        public override ISetArgsView GetSetArgsView(string userData)
        {
            // Args is replaced from userData here and later sends read it. Passing true makes the
            // view show its filter area.
            this.Args = PlatFormTool.GetUserArgs<ShangHaiUpLoadArgs>(userData);
            return new SetArgsView(this, true);
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
        {
            // The deep copy made next is the one trimmed and uploaded, so the caller's
            // dataCollection keeps raw values for the email check.
            this.initial();
            //复制数据
            var tempCollection = dataCollection.DeepClone();
            //获取预警值
            TMOS_BLL.AlarmValueBLL alarmBll = new AlarmValueBLL(dataCollection.TMOSProject.DBName);
            List<AlarmValue> alarms = new List<AlarmValue>();
            // Loads every alarm definition with a positive ID. The out list replaces the empty one
            // created above.
            alarmBll.List(s => s.ID > 0, out alarms);
            //设置预警值
            var taskId = dataCollection.Task.ID;
            TMOS_BLL.PointAlarmValueBLL pointAlarmBll = new PointAlarmValueBLL(dataCollection.TMOSProject.DBName);
            List<PointAlarmValue> pointAlarmValues = new List<PointAlarmValue>();
            pointAlarmBll.List(s => s.TaskId == taskId, out pointAlarmValues);
            // SetAlarmValues is called twice with different levels. Removal below works with the
            // state left by PointAlarmThreshold, and the email check works with
            // SendEmailAlarmLevel, so keep this order.
            ModelFunctions.SetAlarmValues(alarms, pointAlarmValues, this.Args.PointAlarmThreshold);

            //剔除超预警值点，防止因安全保护原因而无法上传数据
            this.removeOverFlowPts(pointAlarmValues, alarms, tempCollection.Cycs);

            ModelFunctions.SetAlarmValues(alarms, pointAlarmValues, this.Args.SendEmailAlarmLevel);
            // sendEmail is not awaited, so the upload below does not wait for the report or mail.
            // It reads the original dataCollection, not the trimmed copy.
            this.sendEmail(dataCollection, pointAlarmValues, alarms);

            // With a debugger attached, nothing is uploaded and success is returned.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                return CommonExecuteResult<string>.Success;
            }
            else
                return await base.SendResultD(tempCollection);
        }

        //发送邮件
        private async Task sendEmail(DataCollection dataCollection, List<PointAlarmValue> pointAlarmValues, List<AlarmValue> alarmValues)
        {
            // Returns early unless email is enabled, an address is set and at least one cycle
            // exceeds its point alarm. Cycles with no matching point alarm are skipped.
            if (!this.Args.IsSendEmail)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.Args.Email))
            {
                return;
            }
            bool isNeedSend = false;
            foreach (var cyc in dataCollection.Cycs)
            {
                var alarm = pointAlarmValues.FirstOrDefault(t => t.PointId == cyc.PointId);
                if (alarm == null)
                {
                    continue;
                }
                if (alarm.IsCycOverFlow(cyc))
                {
                    isNeedSend = true;
                    break;
                }
            }
            if (!isNeedSend)
            {
                return;
            }

            // A cloned task gets its report directory pointed at a temp folder under the
            // application base directory, so the task itself is not changed.
            var repTask = dataCollection.Task.Clone();
            repTask.ReportDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
            // Produces a one-cycle day report with no chart, filter or name replacement. Its file
            // paths in lsRes.Content become the mail attachments.
            var lsRes = await OutPutReportBLL.OutputReport(new AutoReportRegist()
            {
                TaskId = dataCollection.Task.ID,
                IsUseOutputFilter = false,
                CycRange = 1,
                IsUsePointNameReplace = false,
                ReportName = DayReport.NAME,
                IsOutPutChart = false,
                TeamId = dataCollection.Task.TeamId,
            }, dataCollection.TMOSProject, repTask, dataCollection.DataCyc);
            // UpLoadDataFilter picks over-limit points at the email alarm level. If there are
            // none, nothing is mailed.
            var iXianPoints = UpLoadDataFilter.GetStationOverFlowPoints(dataCollection, this.Args.SendEmailAlarmLevel, pointAlarmValues, alarmValues);
            if (iXianPoints.Count < 1)
            {
                this.Logs.Add("没有超限点，不需要发送警告邮件");
                return;
            }
            // completeData runs before the summary is built so that the summary can use any
            // differences it loads.
            completeData(dataCollection);
            var mailContext = AfterMsOneCycHandler.GetWarmingPersonEmailSummy(dataCollection, iXianPoints);
            var title = string.Format("第{0}周期数据", dataCollection.DataCyc);

            var warmingRecev = new string[] { this.Args.Email };
            EmailHelper emailHelper = new EmailHelper(new SmtpInfo());
            // A null report content sends the mail without attachments.
            CommonExecuteResult res = emailHelper.Send(warmingRecev, mailContext, "[超限警告]" + title, lsRes.Content == null ? new string[0] : lsRes.Content.ToArray());
            if (res.IsSuccess)
            {
                this.Logs.Add("发送警告邮件成功");
            }
            else
                this.Logs.Add("发送警告邮件失败：" + res.ErrorMessage);
            // Attachment files are deleted after sending, whatever the result. A failed delete is
            // ignored.
            if (lsRes.Content != null)
            {
                foreach (var item in lsRes.Content)
                {
                    try
                    {
                        System.IO.File.Delete(item);
                    }
                    catch
                    {
                    }
                }
            }
        }

        //赋值数据
        private static void completeData(DataCollection dataCollection)
        {
            //如果设置了发送邮件警告，而且没有大地坐标变化量，那么尝试二次抽取
            if (dataCollection.CycDvds.ToBaseDvds.Count == 0)
            {
                var taskId = dataCollection.Task.ID;
                var cyc = dataCollection.DataCyc;
                PointDvdBLL pointDvdBll = new PointDvdBLL(dataCollection.TMOSProject.DBName);
                List<PointDvd> dvds = new List<PointDvd>();
                if (pointDvdBll.List(t => t.TaskId == taskId && t.CYC == cyc, out dvds))
                {
                    if (dvds.Count > 0)
                    {
                        // Rows for this task and cycle are grouped by BaseCyc, highest first. The
                        // highest group goes to ToLastDvds and the next one to ToBaseDvds.
                        // Example: groups with BaseCyc 7 and 1 put the 7 rows in ToLastDvds and
                        // the 1 rows in ToBaseDvds. With one group, only ToLastDvds grows.
                        var lastDvdTemp = dvds.GroupBy(t => t.BaseCyc).OrderByDescending(t => t.Key).ToList();
                        dataCollection.CycDvds.ToLastDvds.AddRange(lastDvdTemp[0]);
                        if (lastDvdTemp.Count > 1)
                        {
                            dataCollection.CycDvds.ToBaseDvds.AddRange(lastDvdTemp[1]);
                        }
                    }
                }
            }
        }

        //剔除超限点
        private void removeOverFlowPts(List<PointAlarmValue> pointAlarmValues, List<AlarmValue> alarms, List<Cyc> cycs)
        {
            int overFirstCount = 0;
            int overLowestCount = 0;
            List<Cyc> tempCycs = new List<Cyc>();
            // Walks backward so that RemoveAt(i) only shifts items already visited.
            for (int i = cycs.Count - 1; i >= 0; i--)
            {
                var cyc = cycs[i];
                var alarm = pointAlarmValues.FirstOrDefault(t => t.PointId == cyc.PointId);
                if (alarm == null)
                {
                    continue;
                }
                else if (alarm.IsCycOverFlow(cyc))
                {
                    //大地坐标超预警值，沉降位移
                    var firstAlarm = alarms.FirstOrDefault(t => t.ALarmValueName == alarm.FirstAlarmName);
                    // A cycle that exceeds the first-level alarm named by FirstAlarmName is
                    // removed. A cycle that only exceeds the point alarm is kept and clamped.
                    if (firstAlarm != null && firstAlarm.IsCycOverFlow(cyc))
                    {
                        overFirstCount++;
                        cycs.RemoveAt(i);
                    }
                    else
                    {
                        ///超i级预警；，但小于最低级，就在预警值范围内,做专门处理
                        //超i级预警；
                        if (Math.Abs(cyc.This_dE) > alarm.This_rE)
                        {
                            // Each component above its limit is set to the limit minus 0.1,
                            // keeping its sign. For example, This_dE of -5.3 with This_rE of 5
                            // becomes -4.9. The same rule covers N, Z and the accumulated values.
                            cyc.This_dE = Math.Sign(cyc.This_dE) * Math.Abs(alarm.This_rE - 0.1);
                        }
                        if (Math.Abs(cyc.This_dN) > alarm.This_rN)
                        {
                            cyc.This_dN = Math.Sign(cyc.This_dN) * Math.Abs(alarm.This_rN - 0.1);
                        }
                        if (Math.Abs(cyc.This_dZ) > alarm.This_rZ)
                        {
                            cyc.This_dZ = Math.Sign(cyc.This_dZ) * Math.Abs(alarm.This_rZ - 0.1);
                        }

                        if (Math.Abs(cyc.Ac_dE) > alarm.Ac_rE)
                        {
                            cyc.Ac_dE = Math.Sign(cyc.Ac_dE) * Math.Abs(alarm.Ac_rE - 0.1);
                        }
                        if (Math.Abs(cyc.Ac_dN) > alarm.Ac_rN)
                        {
                            cyc.Ac_dN = Math.Sign(cyc.Ac_dN) * Math.Abs(alarm.Ac_rN - 0.1);
                        }
                        if (Math.Abs(cyc.Ac_dZ) > alarm.Ac_rZ)
                        {
                            cyc.Ac_dZ = Math.Sign(cyc.Ac_dZ) * Math.Abs(alarm.Ac_rZ - 0.1);
                        }

                        overLowestCount++;
                    }
                }
            }
            // The counts are only written to Logs and do not change the upload.
            this.Logs.Add(string.Format("共有超一级预警点{0}个", overFirstCount));
            this.Logs.Add(string.Format("共有超最低级预警点{0}个", overLowestCount));
        }
    }
}
