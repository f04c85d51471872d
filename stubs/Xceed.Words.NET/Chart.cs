// Stand-in for Xceed DocX charts (Xceed.Document.NET.Chart/LineChart/Series/ChartLegendPosition),
// not served on NuGet: holds the series the reports bind and writes them as a DrawingML line
// chart (literal categories and values) for DocX.InsertChartAfterParagraph.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace Xceed.Document.NET
{
    public enum ChartLegendPosition
    {
        Top,
        Bottom,
        Left,
        Right,
        TopRight
    }

    public class Series
    {
        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The bound points stay in these lists until Chart.ToXml writes them out. Xceed's own
        /// Series writes bound data straight into its chart XML.
        /// </summary>
        internal List<string> Categories { get; } = new List<string>();
        internal List<double> Values { get; } = new List<double>();

        /// <summary>Takes the categories and values from the named properties of each item of the list.</summary>
        public void Bind(ICollection list, string categoryPropertyName, string valuePropertyName)
        {
            Categories.Clear();
            Values.Clear();
            foreach (var item in list)
            {
                var type = item.GetType();
                Categories.Add(Convert.ToString(type.GetProperty(categoryPropertyName).GetValue(item, null), CultureInfo.InvariantCulture));
                Values.Add(Convert.ToDouble(type.GetProperty(valuePropertyName).GetValue(item, null), CultureInfo.InvariantCulture));
            }
        }
    }

    public abstract class Chart
    {
        private readonly List<Series> series = new List<Series>();
        private ChartLegendPosition? legendPosition;
        private bool legendOverlay;

        public IList<Series> Series => series.AsReadOnly();

        public void AddSeries(Series s)
        {
            series.Add(s);
        }

        public void AddLegend(ChartLegendPosition position, bool overlay)
        {
            legendPosition = position;
            legendOverlay = overlay;
        }

        /// <summary>The c:xxxChart element name, e.g. "lineChart".</summary>
        protected abstract string ChartElement { get; }

        internal string ToXml()
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sb.Append("<c:chartSpace xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" ");
            sb.Append("xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" ");
            sb.Append("xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
            sb.Append("<c:chart><c:autoTitleDeleted val=\"1\"/><c:plotArea><c:layout/>");
            sb.Append("<c:").Append(ChartElement).Append("><c:grouping val=\"standard\"/><c:varyColors val=\"0\"/>");
            for (int i = 0; i < series.Count; i++)
            {
                var s = series[i];
                sb.Append("<c:ser><c:idx val=\"").Append(i).Append("\"/><c:order val=\"").Append(i).Append("\"/>");
                sb.Append("<c:tx><c:v>").Append(SecurityElement.Escape(s.Name ?? "")).Append("</c:v></c:tx>");
                sb.Append("<c:cat><c:strLit><c:ptCount val=\"").Append(s.Categories.Count).Append("\"/>");
                for (int j = 0; j < s.Categories.Count; j++)
                    sb.Append("<c:pt idx=\"").Append(j).Append("\"><c:v>").Append(SecurityElement.Escape(s.Categories[j] ?? "")).Append("</c:v></c:pt>");
                sb.Append("</c:strLit></c:cat>");
                sb.Append("<c:val><c:numLit><c:ptCount val=\"").Append(s.Values.Count).Append("\"/>");
                for (int j = 0; j < s.Values.Count; j++)
                    sb.Append("<c:pt idx=\"").Append(j).Append("\"><c:v>").Append(s.Values[j].ToString("R", CultureInfo.InvariantCulture)).Append("</c:v></c:pt>");
                sb.Append("</c:numLit></c:val><c:smooth val=\"0\"/></c:ser>");
            }
            sb.Append("<c:marker val=\"1\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:").Append(ChartElement).Append(">");
            sb.Append("<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/>");
            sb.Append("<c:axPos val=\"b\"/><c:crossAx val=\"2\"/></c:catAx>");
            sb.Append("<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/>");
            sb.Append("<c:axPos val=\"l\"/><c:majorGridlines/><c:crossAx val=\"1\"/></c:valAx>");
            sb.Append("</c:plotArea>");
            if (legendPosition != null)
            {
                sb.Append("<c:legend><c:legendPos val=\"").Append(LegendPos(legendPosition.Value)).Append("\"/>");
                sb.Append("<c:overlay val=\"").Append(legendOverlay ? "1" : "0").Append("\"/></c:legend>");
            }
            sb.Append("<c:plotVisOnly val=\"1\"/></c:chart></c:chartSpace>");
            return sb.ToString();
        }

        private static string LegendPos(ChartLegendPosition p)
        {
            switch (p)
            {
                case ChartLegendPosition.Top: return "t";
                case ChartLegendPosition.Left: return "l";
                case ChartLegendPosition.Right: return "r";
                case ChartLegendPosition.TopRight: return "tr";
                default: return "b";
            }
        }
    }

    public class LineChart : Chart
    {
        protected override string ChartElement => "lineChart";
    }
}
