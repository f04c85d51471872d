/*
 * Builds a small monitoring setup in the test project's database and runs the after-cycle handler
 * on it cycle by cycle. Points are added once, and each cycle's two-face readings are derived from
 * the points' coordinates. The full-run test feeds a baseline cycle and a cycle with P shifted 30
 * mm north, then checks the stored adjustment, the workbook and the mail taken by a loopback SMTP
 * server. A second test sets a control-point limit above what is measured and checks that the
 * cycle's raw data is removed and a deletion recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.Tests;
using OfficeOpenXml;
using TMOS_BLL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// The after-cycle handler as a task starter builds it (AfterMsOneCycHandler for the task and
    /// project), on a task of the test's project that reports and mails: one station, three
    /// control points and a new point P measured in both faces; in cycle 2 P has moved 30 mm north,
    /// past its 10 mm alarm value.
    /// </summary>
    [Collection("measuring")]
    public partial class AfterCycleTests
    {
        readonly Measuring m;
        public AfterCycleTests(Measuring m) { this.m = m; }

        /// <summary>
        /// Station first: Measure takes element 0 as the station and every other point as a target.
        /// Coordinates are in metres, so P sits 50 m north and 60 m east of ST.
        /// </summary>
        static readonly (string name, double n, double e, double z, bool cp)[] Points =
        {
            ("ST", 1000, 1000, 100, true),
            ("A", 1100, 1000, 100.5, true),
            ("B", 1000, 1120, 99.5, true),
            ("C", 930, 950, 101, true),
            ("P", 1050, 1060, 101.2, false),
        };

        /// <summary>
        /// Cached for the life of the process, so every test in the class shares one set of point
        /// rows and IDs instead of adding duplicates.
        /// </summary>
        static List<StudyPoint> sps;

        /// <summary>The points, added once to the test's project.</summary>
        static List<StudyPoint> StudyPoints()
        {
            if (sps != null) return sps;
            sps = new List<StudyPoint>();
            foreach (var t in Points)
            {
                var sp = new StudyPoint { POINT_NAME = t.name, N = t.n, E = t.e, Z = t.z, IsControlPoint = t.cp, IsStation = t.name == "ST" };
                Assert.True(new StudyPointBLL(Measuring.Db).Add(sp));
                sps.Add(sp);
            }
            return sps;
        }

        /// <summary>One cycle's raw readings from ST, face left and face right, and its station record.</summary>
        static void Measure(TMOSTask task, List<StudyPoint> sps, int cyc, double pShiftN)
        {
            var st = sps[0];
            var rows = new List<OriginalData>();
            var time = DateTime.Now.AddMinutes(cyc * 10);
            foreach (var sp in sps.Skip(1))
            {
                // P alone gets the northward shift, in metres: 0.030 moves it 30 mm. Offsets are
                // taken from the station, e.g. A gives dn 100, de 0, dz 0.5.
                double dn = sp.N + (sp.POINT_NAME == "P" ? pShiftN : 0) - st.N, de = sp.E - st.E, dz = sp.Z - st.Z;
                double hd = Math.Sqrt(dn * dn + de * de);
                double az = Math.Atan2(de, dn) * 180 / Math.PI;
                // Atan2 returns −180..180, so a negative azimuth is wrapped into 0..360. C, at dn
                // −70 and de −50, comes out near −144.5° and becomes about 215.5°.
                if (az < 0) az += 360;
                // The zenith angle is 90° minus the elevation, and sd is the slope distance. For
                // A, dz 0.5 over hd 100 gives about 89.71° and 100.00125 m.
                double zen = 90 - Math.Atan2(dz, hd) * 180 / Math.PI, sd = Math.Sqrt(hd * hd + dz * dz);
                // The second reading is the same target in the opposite face: azimuth plus 180
                // modulo 360, and zenith 360 minus the first. A therefore gives 180° and about
                // 270.29°.
                foreach (var (har, v) in new[] { (az, zen), ((az + 180) % 360, 360 - zen) })
                {
                    // Each reading is 10 s after the previous one, and each cycle starts cyc × 10
                    // minutes ahead. Cycle 1's eight readings span 80 s and never overlap cycle
                    // 2's.
                    time = time.AddSeconds(10);
                    rows.Add(new OriginalData
                    {
                        TaskId = task.ID, CYC = cyc, CH = 1, StationId = st.ID, StationName = "ST", PointId = sp.ID, POINT_NAME = sp.POINT_NAME,
                        Har = har, Var = v, SD = sd, SEARCH_TIME = time
                    });
                }
            }
            Assert.True(new OriginalDataBLL(Measuring.Db).AddRange(rows));
            Assert.True(new CycInfoBLL(Measuring.Db).Add(new StInfo { TaskId = task.ID, CYC = cyc, PointId = st.ID, STATION_NAME = "ST", N = st.N, E = st.E, Z = st.Z }));
        }

        /// <summary>An RFC 2047 encoded word (utf-8, Q or B) as text.</summary>
        static string Decode(string word)
        {
            // Group 1 is the encoding letter and group 2 the encoded text. With no match both
            // groups are empty and the Q branch yields an empty string.
            var m = Regex.Match(word, @"=\?utf-8\?([QB])\?(.*?)\?=", RegexOptions.IgnoreCase);
            if (m.Groups[1].Value.ToUpper() == "B") return Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value));
            var bytes = new List<byte>();
            var q = m.Groups[2].Value;
            for (int i = 0; i < q.Length; i++)
            {
                // In Q encoding, '=' plus two hex digits is one byte and '_' is a space; e.g.
                // 'a_b=41' decodes to 'a bA'. The bytes are then read as UTF-8, so multi-byte
                // characters come back whole.
                if (q[i] == '=') { bytes.Add(Convert.ToByte(q.Substring(i + 1, 2), 16)); i += 2; }
                else bytes.Add((byte)(q[i] == '_' ? ' ' : q[i]));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        [Fact]
        public async Task A_cycle_is_adjusted_reported_and_an_alarm_mailed_past_the_limit()
        {
            var reportDir = Path.Combine(Path.GetTempPath(), "apitest_reports");
            // The folder is emptied first because the test expects exactly one workbook in it.
            if (Directory.Exists(reportDir)) Directory.Delete(reportDir, true);
            Directory.CreateDirectory(reportDir);
            var db = Measuring.Db;
            var task = new TMOSTask { TaskName = "Cycles", AdjustorName = "AutoSplitStAdjustor", IsAutoReport = true, ReportDir = reportDir, IsAutoSendExcelEmail = true };
            Assert.True(new TMOSTaskBLL(db).Add(task));
            var sps = StudyPoints();
            var p = sps.Single(t => t.POINT_NAME == "P");
            // the report, the mail and P's alarm value, as the task's setting windows store them
            Assert.True(new AutoReportRegistBLL(db).Add(new AutoReportRegist { TaskId = task.ID, ReportName = new MulPSglCyc().Name }));
            // Every limit component is set to 10, and P is given that alarm value at all three
            // levels. Its 30 mm change in cycle 2 therefore exceeds it whichever level is checked.
            Assert.True(new AlarmValueBLL(db).Add(new AlarmValue { ALarmValueName = "10mm", This_rN = 10, This_rE = 10, This_rZ = 10, Ac_rN = 10, Ac_rE = 10, Ac_rZ = 10 }));
            Assert.True(new PointAlarmValueBLL(db).Add(new PointAlarmValue { TaskId = task.ID, PointId = p.ID, POINT_NAME = "P", FirstAlarmName = "10mm", SecondAlarmName = "10mm", ThirdAlarmName = "10mm" }));
            // The mail setting checks cycle data and allows at most 10 % of points over their
            // limit before a warning is sent.
            Assert.True(new TaskEmailSettingBLL(db).Add(new TaskEmailSetting { TaskId = task.ID, WarningPersonEmails = "duty@mail.example", IsCheckCycData = true, MaxOverFlowPercentage = 10 }));
            using (var mail = new LoopbackSmtpServer("alarm@mail.example", "pw"))
            {
                // SmtpInfo is static, so it applies to every handler created below. It is reset in
                // finally to keep it from reaching other tests.
                AfterMsOneCycHandler.SmtpInfo = new SmtpInfo { SmtpHost = "127.0.0.1", SmtpPort = mail.Port, SmtpUsername = "alarm@mail.example", SmtpUserPassword = "pw" };
                var oldTrust = ServicePointManager.ServerCertificateValidationCallback;
                // The callback is process-wide. It accepts only the loopback server's own
                // certificate, matched by hash, and the previous callback is restored afterwards.
                ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => cert != null && cert.GetCertHashString() == mail.Certificate.GetCertHashString();
                try
                {
                    var said = new List<string>();
                    foreach (var (cyc, shift) in new[] { (1, 0.0), (2, 0.030) })
                    {
                        Measure(task, sps, cyc, shift);
                        var handler = new AfterMsOneCycHandler(task, m.Proj);
                        handler.MsgBroadCastEvent += (msg, s) => { lock (said) said.Add(msg); };
                        var res = await handler.HandleWholeNewCycDatasAsync(cyc, new TMOSSetting(), CancellationToken.None);
                        Assert.True(res.IsSuccess, res.ErrorMessage + "\n" + string.Join("\n", said));
                    }

                    // adjusted: P's cycle-2 coordinates and change are stored
                    Assert.True(new CycBLL(task.GetAdjustorName(), db).List(t => t.TaskId == task.ID && t.CYC == 2, out var cycs));
                    var pCyc = cycs.Single(t => t.POINT_NAME == "P");
                    Assert.Equal(1050.030, pCyc.N, 3);
                    // This_dN is in millimetres: the 0.030 m shift is compared, to 0 decimals,
                    // against 30.
                    Assert.Equal(30, pCyc.This_dN, 0);

                    // reported: the cycle-2 workbook in the task's report folder, P's row with its 30 mm change
                    var book = Assert.Single(Directory.GetFiles(reportDir, "*.xlsx"));
                    Assert.Contains("第2周期", Path.GetFileName(book));
                    using (var pkg = new ExcelPackage(new FileInfo(book)))
                    {
                        var ws = pkg.Workbook.Worksheets.First();
                        // P's row is found by the text in column 1 rather than a fixed row. Single
                        // fails if P is missing or listed twice.
                        int row = Enumerable.Range(1, ws.Dimension.End.Row).Single(r => ws.Cells[r, 1].Text.Trim() == "P");
                        // Column 8 holds N to four decimals and column 11 the change to two,
                        // matching the 1050.030 m and 30 mm checked above.
                        Assert.Equal("1050.0300", ws.Cells[row, 8].Text);
                        Assert.Equal("30.00", ws.Cells[row, 11].Text);
                    }

                    // the alarm: cycle 2 puts 1 of 4 points past its limit (25 % > 10 %): a warning mail
                    Assert.True(await Task.WhenAny(mail.Received.Task, Task.Delay(10000)) == mail.Received.Task, "no alarm mail\n" + string.Join("\n", said));
                    var sent = await mail.Received.Task;
                    Assert.Equal(new[] { "duty@mail.example" }, sent.To);
                    // The subject is taken as the first non-space token after the header name, an
                    // encoded word that Decode turns into text.
                    Assert.Equal("[超限警告]第2周期数据", Decode(Regex.Match(sent.Data, @"Subject: (\S+)").Groups[1].Value));
                    var html = Regex.Match(sent.Data, @"text/html; charset=utf-8\r?\ncontent-transfer-encoding: base64\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                    Assert.Contains("超限点：P", Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(html, @"\s", ""))));
                    // Exactly one header line carries a filename, and its decoded value must
                    // contain the expected workbook name.
                    Assert.Contains("第2周期多点报表.xlsx", sent.Data.Split('\n').Where(l => l.Contains("filename=")).Select(l => Decode(Regex.Match(l, "filename=\"(.*?)\"").Groups[1].Value)).Single());
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = oldTrust;
                    AfterMsOneCycHandler.SmtpInfo = new SmtpInfo();
                }
            }
        }

        [Fact]
        public async Task A_cycle_with_too_few_control_points_is_deleted_and_recorded()
        {
            // A, B and C are the measured control points: a limit of 4 drops the cycle
            var task = new TMOSTask { TaskName = "FewCp", AdjustorName = "AutoSplitStAdjustor", DelCpCountNoEnoughtCyc = true, CpCountLimit = 4 };
            Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
            Measure(task, StudyPoints(), 1, 0);

            var res = await new AfterMsOneCycHandler(task, m.Proj).HandleWholeNewCycDatasAsync(1, new TMOSSetting(), CancellationToken.None);

            // The handler reports failure with the localized message for too few control points.
            // The message is looked up by key, so the check does not depend on the language.
            Assert.False(res.IsSuccess);
            Assert.Equal(QuariLor.FormatHelper.GetWord("ControlPointCountNoEnought"), res.ErrorMessage);
            // Exists writes into its out flag; false means no raw row of this task remains.
            Assert.True(new OriginalDataBLL(Measuring.Db).Exists(t => t.TaskId == task.ID, out bool any));
            Assert.False(any);
            Assert.True(new CycDeleteRecordBLL(Measuring.Db).List(t => t.TaskId == task.ID, out var records));
            Assert.Equal(1, Assert.Single(records).CYC);
        }
    }
}
