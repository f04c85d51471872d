/*
 * Builds a .docx holding only a marker paragraph with OpenXml, opens it with Xceed DocX to insert
 * a table after the marker and fill it through DayWordReport.SetHeader and FillData, then reads
 * the saved file back with OpenXml to check the header row and the formatted numbers. Each library
 * opens the file in its own using block, so one has closed it before the next opens it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using TMOS_BLL.WordReport;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace BLL.Tests
{
    /// <summary>
    /// The daily Word report's table: DayWordReport.SetHeader merges the three header rows and FillData writes
    /// one row per point, after the template's marker paragraph, into a .docx read back with OpenXml.
    /// </summary>
    public class WordReportTests
    {
        [Fact]
        public void Daily_report_table_holds_the_points_changes_after_the_marker()
        {
            var file = Path.Combine(Path.GetTempPath(), "blltest_day_word.docx");
            using (var doc = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                // The marker sits whole in one run of one paragraph, so Contains and ReplaceText
                // below find it.
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(
                    new W.Paragraph(new W.Run(new W.Text("<#Daily#>")))));
            }
            var dt = new DataTable();
            // Point name plus twelve value columns, which with the mileage column makes the
            // fourteen table columns.
            foreach (var c in new[] { "POINT_NAME", "This_dN", "This_dE", "This_dZ", "Ac_dN", "Ac_dE", "Ac_dZ",
                                      "This_dNspd", "This_dEspd", "This_dZspd", "Ac_dNspd", "Ac_dEspd", "Ac_dZspd" })
                dt.Columns.Add(c);
            // Columns added by name alone are string columns, so the numbers reach FillData as
            // text; it must write them with two decimals, 1.234 as 1.23 and -2 as -2.00.
            dt.Rows.Add("P1", 1.234, -2, 0.5, 3, 4, 5, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6);
            // Mileage per point name; the read-back expects K1+200 in the second cell of P1's row.
            var sp = new DataTable();
            sp.Columns.Add("POINT_NAME");
            sp.Columns.Add("Mileage");
            sp.Rows.Add("P1", "K1+200");

            using (var doc = Xceed.Words.NET.DocX.Load(file))
            {
                var p = doc.Paragraphs.First(t => t.Text.Contains("<#Daily#>"));
                p.ReplaceText("<#Daily#>", "");
                // One data row plus three header rows gives the four rows checked below, by 14
                // columns.
                var table = p.InsertTableAfterSelf(dt.Rows.Count + 3, 14);
                DayWordReport.SetHeader(table, new DateTime(2024, 1, 1, 8, 0, 0), new DateTime(2024, 1, 2, 8, 0, 0));
                // The 3 is the first data row index, right under the three header rows, where the
                // read-back finds P1.
                DayWordReport.FillData(table, dt, sp, 3);
                doc.Save();
            }

            using (var doc = WordprocessingDocument.Open(file, false))
            {
                var tbl = doc.MainDocumentPart.Document.Body.Elements<W.Table>().Single();
                var rows = tbl.Elements<W.TableRow>().ToList();
                Assert.Equal(4, rows.Count);
                // row 0: name and mileage (merged down), then four groups of three columns
                Assert.Equal(6, rows[0].Elements<W.TableCell>().Count());
                // The sixth cell shows the second time given to SetHeader, as year/month/day
                // hour:minute.
                Assert.Equal("2024/01/02 08:00", rows[0].Elements<W.TableCell>().ElementAt(5).InnerText);
                var data = rows[3].Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                Assert.Equal(new[] { "P1", "K1+200", "1.23", "-2.00", "0.50", "3.00" }, data.Take(6));
                // The fourteenth cell holds Ac_dZspd, 0.6 written as 0.60, so all twelve values
                // land in column order.
                Assert.Equal("0.60", data[13]);
            }
            // Reached only when every assertion passed.
            File.Delete(file);
        }
    }
}
