// Stand-in for Xceed DocX (Xceed.Words.NET.DocX), not served on NuGet: loads a .docx, lets the
// Word reports insert tables and line charts after a paragraph, and saves it back, all through
// DocumentFormat.OpenXml. Only the members the reports call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xceed.Document.NET;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Words.NET
{
    public class DocX : IDisposable
    {
        private readonly string fileName;
        private MemoryStream stream;
        private WordprocessingDocument package;
        private int chartCount;

        private DocX(string fileName)
        {
            this.fileName = fileName;
            Open(File.ReadAllBytes(fileName));
        }

        private void Open(byte[] bytes)
        {
            stream = new MemoryStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            package = WordprocessingDocument.Open(stream, true);
        }

        private W.Body Body => package.MainDocumentPart.Document.Body;

        /// <summary>Opens a document file; Save writes it back to the same file.</summary>
        public static DocX Load(string filename)
        {
            return new DocX(filename);
        }

        /// <summary>Every paragraph of the body, those in tables included, in document order.</summary>
        public IList<Paragraph> Paragraphs => Body.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();

        /// <summary>A new chart, not yet in the document (see InsertChartAfterParagraph).</summary>
        public T AddChart<T>() where T : Chart, new()
        {
            return new T();
        }

        /// <summary>Puts the chart in a new paragraph after the given one; width and height in points.</summary>
        public void InsertChartAfterParagraph(Chart chart, Paragraph paragraph, float width, float height)
        {
            var main = package.MainDocumentPart;
            var part = main.AddNewPart<ChartPart>();
            using (var s = part.GetStream(FileMode.Create))
            using (var w = new StreamWriter(s))
                w.Write(chart.ToXml());
            string relId = main.GetIdOfPart(part);
            chartCount++;
            long cx = (long)(width * 12700), cy = (long)(height * 12700);
            string run =
                "<w:r xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">" +
                "<w:drawing><wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\">" +
                $"<wp:extent cx=\"{cx}\" cy=\"{cy}\"/>" +
                $"<wp:docPr id=\"{1000 + chartCount}\" name=\"Chart {chartCount}\"/>" +
                "<a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\">" +
                "<a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/chart\">" +
                "<c:chart xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" " +
                $"xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" r:id=\"{relId}\"/>" +
                "</a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";
            var p = new W.Paragraph(new W.Run(run));
            paragraph.Xml.InsertAfterSelf(p);
        }

        /// <summary>Writes the document back to the file it was loaded from. A password is not supported:
        /// the reports pass none ("").</summary>
        public void Save(string password = "")
        {
            package.MainDocumentPart.Document.Save();
            package.Dispose();
            byte[] bytes = stream.ToArray();
            File.WriteAllBytes(fileName, bytes);
            Open(bytes);
        }

        public void Dispose()
        {
            package?.Dispose();
            package = null;
            stream?.Dispose();
        }
    }
}
