using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.OtherModel;
using DocumentFormat.OpenXml.Packaging;
using OfficeOpenXml;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.OutputExcel;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.WordReport;
using TMOS_DAL.MODEL;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace BLL.Tests
{
    /// <summary>
    /// The report jobs on one project database the tests fill: one point P1 (station ST1) measured in cycles 1 and 2
    /// of task T1. Each Excel report family writes a workbook read back with EPPlus; the self-defined export, the
    /// automatic report after a cycle (handlers found by PlugInTool in the exe's folder) and the daily Word report
    /// from the shipped template; and the error paths (no cycle in the range, a missing template).
    /// </summary>
    public class ReportFamilyTests : IDisposable
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);
        readonly string db;
        readonly string dir = Path.Combine(Path.GetTempPath(), "blltest_reports");
        readonly TMOSProject project;
        readonly TMOSTask task = new TMOSTask { ID = 1, TaskName = "T1" };

        // SyncStructureTool syncs a db's table once per process, so every test gets a database of its own name
        static int count;

        /// <summary>What the program's start gives the reports.</summary>
        internal static void ProgramStart()
        {
            // the texts the program registers at its start (T-MOS-DATA's App touches TSCSTR.Initial): report names, sheet names
            var texts = TsControlor.TSCSTR.Initial + TMOSBLLCONSTR.Initial;
            // report handlers (and adjustors) are found in the exe's folder: the one output folder bin/ at the root of the tree
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "TMOS.sln"))) root = root.Parent;
            Config.PlugInDllDir = Path.Combine(root.FullName, "bin");
        }

        public ReportFamilyTests()
        {
            ProgramStart();
            db = ProjectDb.CreateProject("blltest_reports" + ++count, account);
            project = new TMOSProject { DBName = db, ProjectName = "PRJ" };
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            var cycs = new CycBLL(task.GetAdjustorName(), db, account);
            Assert.True(cycs.AddRange(new[]
            {
                new Cyc { TaskId = 1, CYC = 1, PointId = 7, POINT_NAME = "P1", StationName = "ST1", N = 100, E = 200, Z = 10, dAvgSD = 100, Time = new DateTime(2024, 1, 1, 8, 0, 0) },
                new Cyc { TaskId = 1, CYC = 2, PointId = 7, POINT_NAME = "P1", StationName = "ST1", N = 100.0015, E = 200, Z = 10, dAvgSD = 100,
                          This_dN = 1.5, Ac_dN = 3.25, This_dZ = -0.5, Time = new DateTime(2024, 1, 2, 8, 0, 0) },
            }), cycs.LastException?.ToString());
            Assert.True(new StudyPointBLL(db, account).Add(new StudyPoint { POINT_NAME = "P1", Mileage = "K1+200" }));
            Assert.True(new ChBLL(db, account).Add(new Ch { TaskId = 1, CYC = 2, StationName = "ST1", CH = 0, POINT_NAME = "P1",
                L_Har = "10.00000", R_Har = "190.00000", L_Var = "90.00000", R_Var = "270.00000", L_SD = 100, R_SD = 100,
                dAvgSD = 100, dAvgVar = 90, Time = new DateTime(2024, 1, 2, 8, 0, 0) }));
            Assert.True(new CycInfoBLL(db, account).Add(new CycInfo { TaskId = 1, CYC = 2, STATION_NAME = "ST1", STATION_HIGHT = 1.5 }));
        }

        public void Dispose()
        {
            ProjectDb.Drop(db, account);
            Directory.Delete(dir, true);
        }

        T Handler<T>(T h, int start, int end) where T : BaseReportHandler
        {
            h.SelectProject = project;
            h.SelectTask = task;
            h.SelectStartCyc = start;
            h.SelectEndCyc = end;
            h.FileDir = dir;
            h.UserData = "";
            return h;
        }

        [Fact]
        public async Task Observation_book_lists_the_station_round_on_its_own_sheet()
        {
            var res = await Handler(new ChReport(), 2, 2).OutPut();
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
            {
                var sheet = pkg.Workbook.Worksheets[1];
                Assert.Equal("ST1", sheet.Name);
                // rows 1-5 are the header; the round's face-left row, then its face-right row
                Assert.Equal("1", sheet.Cells[6, 1].Text);
                Assert.Equal("P1", sheet.Cells[6, 2].Text);
                Assert.Equal("10.00000", sheet.Cells[6, 4].Text);
                Assert.Equal("190.00000", sheet.Cells[7, 4].Text);
                Assert.Equal(100.0, Convert.ToDouble(sheet.Cells[6, 12].Value), 6);
            }
        }

        [Fact]
        public async Task Observation_book_saved_as_from_the_round_view_gives_each_station_its_own_sheet()
        {
            Assert.True(new ChBLL(db, account).Add(new Ch { TaskId = 1, CYC = 2, StationName = "ST2", CH = 0, POINT_NAME = "P2",
                L_Har = "20.00000", R_Har = "200.00000", L_Var = "90.00000", R_Var = "270.00000", L_SD = 50, R_SD = 50, Time = new DateTime(2024, 1, 2, 9, 0, 0) }));
            var saveAs = new TMOS_BLL.OperationBLL.ChSaveAsBLL(null) { CurrentProject = project, Task = task, SelectMinCyc = 2, SelectMaxCyc = 2, DirPath = dir };
            saveAs.SelectSaveAs = saveAs.AllSaveAs.OfType<ChExcel>().Single();
            var res = await saveAs.OutPutAsync("book");
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
            {
                // each station's table starts on a sheet of its own at the top: title, then the round's rows below the header
                Assert.Equal(2, pkg.Workbook.Worksheets.Count);
                foreach (var (sheet, st, p, har) in new[] { (1, "ST1", "P1", "10.00000"), (2, "ST2", "P2", "20.00000") })
                {
                    var ws = pkg.Workbook.Worksheets[sheet];
                    Assert.Equal(FormatHelper.GetWord("TheStationOutDoorObsReport", st), ws.Cells[1, 1].Text);
                    Assert.Equal(p, ws.Cells[6, 2].Text);
                    Assert.Equal(har, ws.Cells[6, 4].Text);
                }
            }
        }

        [Fact]
        public async Task Daily_report_from_the_export_window_writes_the_cycles_changes_and_fails_for_a_range_without_cycles()
        {
            // the window's job: the task's default report group chosen, the last cycle selected, the daily report picked
            var team = new Team { TEAM_NAME = "G1" };
            Assert.True(new TeamBLL(db, account).Add(team));
            Assert.True(new PointMemberBLL(db, account).Add(new PointMember { TeamId = team.ID, TEAM_NAME = "G1", PointId = 7, POINT_NAME = "P1" }));
            task.ReportTeam = "G1";
            var window = new OutPutReportBLL { SelectProj = project, Task = task };
            Assert.True(await window.Refresh());
            Assert.Equal(team.ID, window.SelectedTeam.ID);
            Assert.Equal(2, window.SelectMinCyc);
            window.SelectReportHandler = window.ReportHandlers.Single(h => h is DayReport);
            var res = (CommonExecuteResult<System.Collections.Generic.List<string>>)await window.OutPutReport(dir);
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
            {
                var sheet = pkg.Workbook.Worksheets[1];
                Assert.Equal(FormatHelper.GetFormatString("ThePeroidOfTask", "T1", 2), sheet.Cells[1, 1].Text);
                Assert.Equal("P1", sheet.Cells[5, 1].Text);
                Assert.Equal("K1+200", sheet.Cells[5, 2].Text);
                Assert.Equal(1.5, Convert.ToDouble(sheet.Cells[5, 3].Value));
                Assert.Equal(3.25, Convert.ToDouble(sheet.Cells[5, 6].Value));
            }

            window.SelectMinCyc = 5;
            window.SelectMaxCyc = 6;
            var none = (CommonExecuteResult<System.Collections.Generic.List<string>>)await window.OutPutReport(dir);
            Assert.False(none.IsSuccess);
            Assert.Empty(none.Content);
            // each cycle without data is named in the message
            Assert.Equal(FormatHelper.GetFormatString("NoAdjustDataAtThePeroidFormat", 5) + FormatHelper.GetFormatString("NoAdjustDataAtThePeroidFormat", 6), none.InnerException.Message);
            // without a point group the daily report stops before any cycle
            Assert.False((await Handler(new DayReport(), 2, 2).OutPut()).IsSuccess);
        }

        [Fact]
        public async Task Multi_point_report_writes_a_sheet_per_cycle_with_the_chosen_change()
        {
            var h = Handler(new MulPMulCyc { SelectPointTeam = 0 }, 1, 2);
            h.VarModel = TMOS_BLL.Model.VarModel.Ac;
            var res = await h.OutPut();
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
            {
                Assert.Equal(new[] { 1, 2 }.Select(c => FormatHelper.GetFormatString("ThePeriodFormat", c.ToString())), pkg.Workbook.Worksheets.Select(s => s.Name));
                var sheet = pkg.Workbook.Worksheets[2];
                Assert.Equal(FormatHelper.GetWord("ThePeroidOfTaskFormat", "T1", 2), sheet.Cells[1, 1].Text);
                Assert.Equal("2", sheet.Cells[3, 1].Text);
                Assert.Equal("P1", sheet.Cells[3, 2].Text);
                Assert.Equal(100.0015, Convert.ToDouble(sheet.Cells[3, 6].Value), 6);
                // the cumulative model writes Ac_dN, not This_dN
                Assert.Equal(3.25, Convert.ToDouble(sheet.Cells[3, 9].Value));
            }
        }

        [Fact]
        public void Self_defined_export_writes_the_chosen_columns_only()
        {
            var bll = new OutPutSelfDefaultExcelBLL<Ch>(new ChBLL(db, account), project, task);
            Assert.True(bll.Refresh());
            bll.OutputSettingBLL.Reset();
            bll.OutputSettingBLL.AddProp("POINT_NAME");
            bll.OutputSettingBLL.AddProp("L_Har");
            bll.SelectMinCyc = 1;
            bll.SelectMaxCyc = 2;
            bll.FileFullName = Path.Combine(dir, "self.xlsx");
            bll.Output();
            using (var pkg = new ExcelPackage(new FileInfo(bll.FileFullName)))
            {
                var sheet = pkg.Workbook.Worksheets[1];
                Assert.Equal(new[] { FormatHelper.GetWord("PointName"), FormatHelper.GetWord("L_Har"), "" }, new[] { sheet.Cells[2, 1].Text, sheet.Cells[2, 2].Text, sheet.Cells[2, 3].Text });
                Assert.Equal("P1", sheet.Cells[3, 1].Text);
                Assert.Equal("10.00000", sheet.Cells[3, 2].Text);
            }
        }

        [Fact]
        public async Task Automatic_report_after_a_cycle_finds_its_handler_in_the_exe_folder_and_writes_into_the_task_folder()
        {
            var names = PlugInTool.GetInstances<IExcelReportHandler>(Config.PlugInDllDir, Config.CoreDllPatterns).Select(h => h.GetType()).ToList();
            Assert.Contains(typeof(DayReport), names);
            Assert.Contains(typeof(MulPSglCyc), names);
            Assert.Contains(typeof(ChReport), names);

            task.ReportDir = Path.Combine(dir, "auto");
            Directory.CreateDirectory(task.ReportDir);
            var reg = new AutoReportRegist { TaskId = 1, ReportName = new MulPSglCyc().Name, CycRange = 1, UserData = "" };
            var res = await OutPutReportBLL.OutputReport(reg, project, task, 2);
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            var file = res.Content.Single();
            Assert.Equal(task.ReportDir, Path.GetDirectoryName(file));
            using (var pkg = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = pkg.Workbook.Worksheets[1];
                Assert.Equal(FormatHelper.GetWord("Periodic_Report"), sheet.Name);
                Assert.Equal("P1", sheet.Cells[5, 1].Text);
                Assert.Equal(1.5, Convert.ToDouble(sheet.Cells[5, 11].Value));
            }

            // a report over chosen points gets the points the task has raw data of
            var p2 = new StudyPoint { POINT_NAME = "P2" };
            Assert.True(new StudyPointBLL(db, account).Add(p2));
            Assert.True(new OriginalDataBLL(db, account).Add(new OriginalData { TaskId = 1, CYC = 2, PointId = p2.ID, POINT_NAME = "P2" }));
            Assert.True(new CycBLL(task.GetAdjustorName(), db, account).AddRange(new[] { new Cyc { TaskId = 1, CYC = 2, PointId = p2.ID, POINT_NAME = "P2", N = 50, Time = new DateTime(2024, 1, 2, 8, 0, 0) } }));
            var one = await OutPutReportBLL.OutputReport(new AutoReportRegist { TaskId = 1, ReportName = new SglPMulCycTest().Name, CycRange = 2, UserData = "" }, project, task, 2);
            Assert.True(one.IsSuccess);
            // the change of each cycle and the accumulated change, a workbook each, a sheet for P2
            Assert.Equal(2, one.Content.Count);
            using (var pkg = new ExcelPackage(new FileInfo(one.Content[0])))
                Assert.Equal("P2", pkg.Workbook.Worksheets.Single().Name);

            var unknown = await OutPutReportBLL.OutputReport(new AutoReportRegist { ReportName = "no such report" }, project, task, 2);
            Assert.False(unknown.IsSuccess);
        }

        [Fact]
        public async Task Word_report_fills_the_shipped_template_keeps_its_path_and_fails_without_one()
        {
            // the Word export window's logic: ServiceInfo.ini beside the program (here the test's folder)
            OutPutWordReportBLL.RootPath = dir;
            task.TeamId = 0;
            var window = new OutPutWordReportBLL { SelectProj = project, Task = task };
            Assert.True(await window.Refresh());
            window.TemplateFile = Path.Combine(dir, "missing.docx");
            var missing = window.OutPutReport(Path.Combine(dir, "missing_out.docx"));
            Assert.False(missing.IsSuccess);
            Assert.Equal(FormatHelper.GetWord("Template_file_does_not_exist"), missing.InnerException.Message);

            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "WordReport.docx");
            window.TemplateFile = template;
            var output = Path.Combine(dir, "report.docx");
            Assert.True(window.OutPutReport(output).IsSuccess);
            // each handler fills the copy at its marker <#Name#>: the daily table (14 columns), then the multi-point one (16);
            // the daily one holds P1's changes of cycle 2
            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                Assert.DoesNotContain("<#" + new DayWordReport().Name + "#>", body.InnerText);
                Assert.DoesNotContain("<#" + new MulPSglCycWordReport().Name + "#>", body.InnerText);
                var tables = body.Elements<W.Table>().ToList();
                Assert.Equal(new[] { 14, 16 }, tables.Select(t => t.Elements<W.TableRow>().Last().Elements<W.TableCell>().Count()));
                var day = tables[0];
                var row = day.Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                Assert.Equal(14, row.Count);
                Assert.Equal(new[] { "P1", "K1+200", "1.50", "0.00", "-0.50", "3.25" }, row.Take(6));
                // the multi-point table's change groups: this change, then the cumulative one
                var groups = tables[1].Elements<W.TableRow>().First().Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                Assert.Equal(new[] { FormatHelper.GetWord("This_change_amount"), FormatHelper.GetWord("CumulativeVariation") }, groups.Skip(4).Take(2));
            }
            // the template chosen is kept in ServiceInfo.ini and offered again next time
            Assert.Equal(template, new OutPutWordReportBLL().TemplateFile);
        }

    }

    /// <summary>
    /// The adjustment reports, on readings made from the points' true coordinates, so each lists the points there: the
    /// adjustment log workbook (AdjustLogExcel) of a cycle recalculated in the cycle view, and the traverse reports saved as
    /// from the cycle formats (AdjExcel, ApproAdjExcel, ElevationReport, their data through TraverseDataProvider).
    /// </summary>
    public class AdjustmentReportTests
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        /// <summary>Whether a row of the workbook names the point and holds each of the values (to the millimetre).</summary>
        static bool Listed(string file, string name, params double[] values)
        {
            using (var pkg = new ExcelPackage(new FileInfo(file)))
                return pkg.Workbook.Worksheets.Where(ws => ws.Dimension != null).Any(ws => Enumerable.Range(1, ws.Dimension.End.Row)
                    .Select(r => Enumerable.Range(1, ws.Dimension.End.Column).Select(c => ws.Cells[r, c]).ToList())
                    .Any(cells => cells.Any(c => c.Text == name) && values.All(v => cells.Any(c => c.Value is double d && Math.Abs(d - v) < 1e-3))));
        }

        /// <summary>The points as study points, and one round from each station to its targets made from the true coordinates.</summary>
        internal static (TMOSProject, TMOSTask) Measure(string db, DBSetting account, string adjustor, (string name, double n, double e, double z, bool cp)[] points,
            params (string station, string[] targets)[] rounds)
        {
            var task = new TMOSTask { TaskName = "T1", AdjustorName = adjustor };
            Assert.True(new TMOSTaskBLL(db, account).Add(task));
            var spbll = new StudyPointBLL(db, account);
            var sps = points.Select(t => new StudyPoint { POINT_NAME = t.name, N = t.n, E = t.e, Z = t.z, IsControlPoint = t.cp,
                IsStation = rounds.Any(r => r.station == t.name) }).ToList();
            sps.ForEach(sp => Assert.True(spbll.Add(sp)));
            foreach (var round in rounds)
            {
                var st = sps.Single(p => p.POINT_NAME == round.station);
                var chs = round.targets.Select(t => sps.Single(p => p.POINT_NAME == t)).Select(sp =>
                {
                    double dn = sp.N - st.N, de = sp.E - st.E, dz = sp.Z - st.Z, hd = Math.Sqrt(dn * dn + de * de);
                    double az = Math.Atan2(de, dn) * 180 / Math.PI;
                    if (az < 0) az += 360;
                    return new Ch { TaskId = task.ID, CYC = 1, CH = 1, PointId = sp.ID, StationId = st.ID, POINT_NAME = sp.POINT_NAME, StationName = st.POINT_NAME,
                        dAvgHar = az, Azimuth = az, dAvgVar = 90 - Math.Atan2(dz, hd) * 180 / Math.PI, dAvgSD = Math.Sqrt(hd * hd + dz * dz) };
                }).ToList();
                Assert.True(new ChBLL(db, account).AddRange(chs));
                Assert.True(new CycInfoBLL(db, account).Add(new TMOS_BLL.Model.StInfo { TaskId = task.ID, CYC = 1, PointId = st.ID, STATION_NAME = st.POINT_NAME, N = st.N, E = st.E, Z = st.Z }));
            }
            return (new TMOSProject { DBName = db, ProjectName = "PRJ" }, task);
        }

        static Task<CommonExecuteResult<System.Collections.Generic.List<string>>> SaveAs<T>(TMOSProject project, TMOSTask task, string dir)
        {
            var saveAs = new TMOS_BLL.OperationBLL.CycSaveAsBLL(null) { CurrentProject = project, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
            saveAs.SelectSaveAs = saveAs.AllSaveAs.OfType<T>().Cast<TMOS_BLL.OperationBLL.SaveAs.ISaveAs>().Single();
            return saveAs.OutPutAsync(typeof(T).Name);
        }

        [Fact]
        public async Task An_attached_traverse_gives_its_approximate_adjustment_and_elevation_reports()
        {
            var db = ProjectDb.CreateProject("blltest_traverse", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_traverse");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                // from the known station A (backsight B) through ST1 to the known station C (foresight D)
                var (project, task) = Measure(db, account, "TraverseAdjustor",
                    new[] { ("B", 900.0, 900.0, 99.5, true), ("A", 1000.0, 1000.0, 100.0, true), ("ST1", 1030.0, 1100.0, 100.3, false), ("C", 1000.0, 1200.0, 101.0, true), ("D", 900.0, 1300.0, 100.2, true) },
                    ("A", new[] { "B", "ST1" }), ("ST1", new[] { "A", "C" }), ("C", new[] { "ST1", "D" }));
                var appro = await SaveAs<ApproAdjExcel>(project, task, dir);
                Assert.True(appro.IsSuccess, appro.ErrorMessage);
                Assert.True(Listed(appro.Content.Single(), "ST1", 1030, 1100));
                var elevation = await SaveAs<ElevationReport>(project, task, dir);
                Assert.True(elevation.IsSuccess, elevation.ErrorMessage);
                Assert.True(Listed(elevation.Content.Single(), "ST1", 100.3));
            }
            finally
            {
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void A_recalculation_with_no_calculation_method_selected_is_refused()
        {
            ReportFamilyTests.ProgramStart();
            var view = new CYCViewBLL { SelectProj = new TMOSProject { DBName = "blltest_nomethod", ProjectName = "PRJ" }, Task = new TMOSTask { ID = 1, TaskName = "T1" } };
            view.SelectedCalMethod = null;

            var res = view.ReCalTheCYC(new System.Collections.Generic.List<int> { 1 });

            Assert.False(res.IsSuccess);
            Assert.Equal(FormatHelper.GetWord("An_algorithm_must_be_selected"), res.ErrorMessage);
        }

        /// <summary>A free station ST sighting the control points A, B, C and the new point P, measured in cycle 1.</summary>
        (TMOSProject, TMOSTask) MeasureFreeStation(string db) => Measure(db, account, "AutoSplitStAdjustor",
            new[] { ("ST", 1000.0, 1000.0, 100.0, false), ("A", 1100.0, 1000.0, 100.5, true), ("B", 1000.0, 1120.0, 99.5, true), ("C", 930.0, 950.0, 101.0, true), ("P", 1050.0, 1060.0, 101.2, false) },
            ("ST", new[] { "A", "B", "C", "P" }));

        /// <summary>Recalculates cycle 1 from the data browse with the log workbook on, and returns the workbook's path.</summary>
        static async Task<string> RecalculateCycleOneWithLog(TMOSProject project, TMOSTask task, string dir)
        {
            var view = new CYCViewBLL();
            await view.SetSelectProj(project);
            await view.SetTask(task);
            view.IsOutputLog = true;
            CYCViewBLL.ExcelLogPath = dir;
            string log = null;
            view.OnLogSave = path => log = path;
            var res = view.ReCalTheCYC(new System.Collections.Generic.List<int> { 1 });
            Assert.True(res.IsSuccess, res.ErrorMessage);
            return log;
        }

        [Fact]
        public async Task An_adjusted_cycle_gives_its_log_workbook_and_the_classic_adjustment_report()
        {
            var db = ProjectDb.CreateProject("blltest_adjlog", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_adjlog");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                var (project, task) = MeasureFreeStation(db);
                var log = await RecalculateCycleOneWithLog(project, task, dir);
                using (var pkg = new ExcelPackage(new FileInfo(log)))
                {
                    var sheet = pkg.Workbook.Worksheets[1];
                    Assert.Equal(FormatHelper.GetFormatString("ThePeriodFormat", 1), sheet.Name);
                    // the last table: adjusted coordinates, a title row and a header row above the points
                    var title = Enumerable.Range(1, sheet.Dimension.End.Row)
                        .Last(r => sheet.Cells[r, 1].Text == FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"));
                    var row = Enumerable.Range(title + 2, 5).Single(r => sheet.Cells[r, 1].Text == "P");
                    Assert.Equal(1050, Convert.ToDouble(sheet.Cells[row, 2].Value), 3);
                    Assert.Equal(1060, Convert.ToDouble(sheet.Cells[row, 3].Value), 3);
                    Assert.Equal(101.2, Convert.ToDouble(sheet.Cells[row, 4].Value), 3);
                }

                // the classic adjustment report saved as from the cycle formats: the free station and P where they were measured from
                var adj = await SaveAs<AdjExcel>(project, task, dir);
                Assert.True(adj.IsSuccess, adj.ErrorMessage);
                Assert.True(Listed(adj.Content.Single(), "P", 1050, 1060));
                Assert.True(Listed(adj.Content.Single(), "ST", 1000, 1000));
            }
            finally
            {
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public async Task The_log_of_a_separate_plane_and_height_adjustment_sums_up_the_height_adjustment_with_its_own_error()
        {
            var db = ProjectDb.CreateProject("blltest_adjlogz", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_adjlogz");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                var (project, task) = MeasureFreeStation(db);
                task.NezCombAdj = false;
                Assert.True(new TMOSTaskBLL(db, account).Update(task));
                // errors in the vertical angles alone: the height adjustment has a posterior error, the plane one next to none
                foreach (var (target, sec) in new[] { ("A", 3.0), ("B", -4.0), ("C", 2.0) })
                    Assert.True(new ChBLL(db, account).Update(c => c.dAvgVar, c => c.dAvgVar + sec / 3600, c => c.TaskId == task.ID && c.POINT_NAME == target));

                var log = await RecalculateCycleOneWithLog(project, task, dir);
                using (var pkg = new ExcelPackage(new FileInfo(log)))
                {
                    // the summaries' value rows (title, header, values): the height adjustment's first, then the plane one's
                    var sheet = pkg.Workbook.Worksheets[1];
                    var errors = Enumerable.Range(1, sheet.Dimension.End.Row).Where(r => sheet.Cells[r, 1].Text == FormatHelper.GetWord("Overview_Table"))
                        .Select(r => Convert.ToDouble(sheet.Cells[r + 2, 4].Value)).ToList();
                    Assert.Equal(2, errors.Count);
                    Assert.InRange(errors[0], 1, 10);
                    Assert.InRange(errors[1], 0, 0.1);
                }
            }
            finally
            {
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }
    }
}
