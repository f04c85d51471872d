// Stand-in for Xceed DocX (Xceed.Document.NET.Paragraph/Table/Row/Cell), not served on NuGet:
// thin wrappers over DocumentFormat.OpenXml elements with only the members the Word reports call.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Paragraph
    {
        internal W.Paragraph Xml { get; }

        internal Paragraph(W.Paragraph xml)
        {
            Xml = xml;
        }

        /// <summary>The paragraph's text, all runs joined.</summary>
        public string Text => string.Concat(Xml.Descendants<W.Text>().Select(t => t.Text));

        /// <summary>Adds the text as a new run at the end of the paragraph.</summary>
        public Paragraph Append(string text)
        {
            Xml.AppendChild(new W.Run(new W.Text(text ?? "") { Space = SpaceProcessingModeValues.Preserve }));
            return this;
        }

        /// <summary>Sets the font size (points) of every run of the paragraph.</summary>
        public Paragraph FontSize(double fontSize)
        {
            string halfPoints = ((int)System.Math.Round(fontSize * 2)).ToString();
            foreach (var run in Xml.Elements<W.Run>())
            {
                var rPr = run.RunProperties ?? run.PrependChild(new W.RunProperties());
                rPr.FontSize = new W.FontSize { Val = halfPoints };
            }
            return this;
        }

        /// <summary>Replaces text in the paragraph; where it spans runs, the paragraph's text is put in its first run.</summary>
        public void ReplaceText(string searchValue, string newValue)
        {
            var texts = Xml.Descendants<W.Text>().ToList();
            foreach (var t in texts)
            {
                if (t.Text.Contains(searchValue))
                {
                    t.Text = t.Text.Replace(searchValue, newValue);
                    t.Space = SpaceProcessingModeValues.Preserve;
                    return;
                }
            }
            string all = Text;
            if (texts.Count == 0 || !all.Contains(searchValue))
                return;
            texts[0].Text = all.Replace(searchValue, newValue);
            texts[0].Space = SpaceProcessingModeValues.Preserve;
            foreach (var t in texts.Skip(1))
                t.Remove();
        }

        /// <summary>Inserts a bordered table of empty cells after this paragraph.</summary>
        public Table InsertTableAfterSelf(int rowCount, int columnCount)
        {
            var table = Table.Create(rowCount, columnCount);
            Xml.InsertAfterSelf(table.Xml);
            return table;
        }
    }

    public class Table
    {
        internal W.Table Xml { get; }

        internal Table(W.Table xml)
        {
            Xml = xml;
        }

        internal static Table Create(int rowCount, int columnCount)
        {
            var borders = new W.TableBorders(
                new W.TopBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 });
            var tbl = new W.Table(new W.TableProperties(
                new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct }, borders));
            var grid = new W.TableGrid();
            for (int c = 0; c < columnCount; c++)
                grid.AppendChild(new W.GridColumn());
            tbl.AppendChild(grid);
            for (int r = 0; r < rowCount; r++)
            {
                var row = new W.TableRow();
                for (int c = 0; c < columnCount; c++)
                    row.AppendChild(new W.TableCell(new W.TableCellProperties(), new W.Paragraph()));
                tbl.AppendChild(row);
            }
            return new Table(tbl);
        }

        /// <summary>The rows as they now stand.</summary>
        public List<Row> Rows => Xml.Elements<W.TableRow>().Select(r => new Row(r)).ToList();

        /// <summary>Every paragraph of every cell.</summary>
        public IList<Paragraph> Paragraphs => Xml.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();

        /// <summary>Merges the cells of column columnIndex from row startRow to row endRow (vertical merge).</summary>
        public void MergeCellsInColumn(int columnIndex, int startRow, int endRow)
        {
            var rows = Rows;
            for (int r = startRow; r <= endRow; r++)
            {
                var cell = rows[r].Cells[columnIndex].Xml;
                var tcPr = cell.TableCellProperties ?? cell.PrependChild(new W.TableCellProperties());
                tcPr.VerticalMerge = r == startRow
                    ? new W.VerticalMerge { Val = W.MergedCellValues.Restart }
                    : new W.VerticalMerge { Val = W.MergedCellValues.Continue };
            }
        }

        /// <summary>Inserts a copy of the given paragraph after the table and returns it.</summary>
        public Paragraph InsertParagraphAfterSelf(Paragraph p)
        {
            var copy = (W.Paragraph)p.Xml.CloneNode(true);
            Xml.InsertAfterSelf(copy);
            return new Paragraph(copy);
        }
    }

    public class Row
    {
        internal W.TableRow Xml { get; }

        internal Row(W.TableRow xml)
        {
            Xml = xml;
        }

        /// <summary>The cells as they now stand: merged cells count as one.</summary>
        public List<Cell> Cells => Xml.Elements<W.TableCell>().Select(c => new Cell(c)).ToList();

        /// <summary>Merges the cells startIndex..endIndex into the first; the others' text moves into it.</summary>
        public void MergeCells(int startIndex, int endIndex)
        {
            var cells = Cells;
            var first = cells[startIndex].Xml;
            int span = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var tcPr = cells[i].Xml.TableCellProperties;
                span += tcPr?.GridSpan?.Val?.Value ?? 1;
                if (i == startIndex)
                    continue;
                foreach (var p in cells[i].Xml.Elements<W.Paragraph>().ToList())
                {
                    if (p.Descendants<W.Text>().Any())
                        first.AppendChild(p.CloneNode(true));
                }
                cells[i].Xml.Remove();
            }
            var props = first.TableCellProperties ?? first.PrependChild(new W.TableCellProperties());
            props.GridSpan = new W.GridSpan { Val = span };
        }
    }

    public class Cell
    {
        internal W.TableCell Xml { get; }

        internal Cell(W.TableCell xml)
        {
            Xml = xml;
        }

        public List<Paragraph> Paragraphs => Xml.Elements<W.Paragraph>().Select(p => new Paragraph(p)).ToList();
    }
}
