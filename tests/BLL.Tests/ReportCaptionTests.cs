using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using DocumentFormat.OpenXml.Packaging;
using OfficeOpenXml;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.WordReport;
using TMOS_DAL.MODEL;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace BLL.Tests
{
    /// <summary>
    /// Issue 23 item 8: the captions of the multi-point reports, on a project with P1 measured in cycles 1 and 2 of T1:
    /// the multi-point multi-cycle workbook's sheet title and the multi-point Word report's cumulative-change group.
    /// </summary>
    public class ReportCaptionTests : IDisposable
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);
        readonly string db;
        readonly string dir = Path.Combine(Path.GetTempPath(), "blltest_i23b_captions");
        readonly TMOSProject project;
        readonly TMOSTask task = new TMOSTask { ID = 1, TaskName = "T1" };

        public ReportCaptionTests()
        {
            ReportFamilyTests.ProgramStart();
            db = ProjectDb.CreateProject("blltest_i23b_captions", account);
            project = new TMOSProject { DBName = db, ProjectName = "PRJ" };
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            Assert.True(new CycBLL(task.GetAdjustorName(), db, account).AddRange(new[]
            {
                new Cyc { TaskId = 1, CYC = 1, PointId = 7, POINT_NAME = "P1", StationName = "ST1", N = 100, E = 200, Z = 10, Time = new DateTime(2024, 1, 1, 8, 0, 0) },
                new Cyc { TaskId = 1, CYC = 2, PointId = 7, POINT_NAME = "P1", StationName = "ST1", N = 100.0015, E = 200, Z = 10, This_dN = 1.5, Ac_dN = 1.5, Time = new DateTime(2024, 1, 2, 8, 0, 0) },
            }));
        }

        public void Dispose()
        {
            ProjectDb.Drop(db, account);
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Multi_point_reports_caption_the_cycle_title_and_the_cumulative_group()
        {
            var excel = new MulPMulCyc { SelectPointTeam = 0, SelectProject = project, SelectTask = task, SelectStartCyc = 1, SelectEndCyc = 1, FileDir = dir, UserData = "" };
            var res = await excel.OutPut();
            Assert.True(res.IsSuccess, res.InnerException?.ToString());
            using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
                Assert.Equal(FormatHelper.GetWord("ThePeroidOfTaskFormat", "T1", 1), pkg.Workbook.Worksheets[1].Cells[1, 1].Text);

            var word = new MulPSglCycWordReport { SelectPointTeam = 0, SelectProject = project, SelectTask = task, SelectStartCyc = 2, SelectEndCyc = 2, UserData = "",
                TemplateFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "WordReport.docx") };
            var output = Path.Combine(dir, "mulp.docx");
            Assert.True(word.InsertToWord(output).IsSuccess);
            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var groups = doc.MainDocumentPart.Document.Body.Elements<W.Table>().Single().Elements<W.TableRow>().First().Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                Assert.Equal(FormatHelper.GetWord("This_change_amount"), groups[4]);
                Assert.Equal(FormatHelper.GetWord("CumulativeVariation"), groups[5]);
            }
        }
    }
}
