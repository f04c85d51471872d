/*
 * Window that stacks several named DrawCanve canvases vertically and sends drawing calls to them
 * by name. A canvas is created on first use and its recorded text list is created at the same
 * moment. Initialisation runs at most once per canvas, and any text string is drawn at most once
 * per canvas.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public partial class Frm_MulCanve
    {
        Dictionary<string, DrawCanve> canves = new Dictionary<string, DrawCanve>();
        Dictionary<string, List<string>> canvesText = new Dictionary<string, List<string>>();
        List<DrawCanve> haveInitialCanves = new List<DrawCanve>();
        public Frm_MulCanve()
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public void InitalCanve(List<QuariLor.XY> xys, string canveName)
        {
            var canve = GetCanve(canveName);
            // A canvas that is already initialised ignores later calls, even when they pass
            // different points.
            if (!haveInitialCanves.Contains(canve))
            {
                canve.Initial(xys);
                haveInitialCanves.Add(canve);
            }
        }
        public void AddCanves(IEnumerable<string> canveNames)
        {
            foreach (var name in canveNames)
            {
                GetCanve(name);
            }
        }
        public DrawCanve GetCanve(string canveName)
        {
            if (!canves.ContainsKey(canveName))
            {
                canves.Add(canveName, new DrawCanve());
                // The text list is created only here, so DrawText needs this method (or AddCanves)
                // to have run for that name first.
                canvesText.Add(canveName, new List<string>(20));
                stackPanel.Children.Add(canves[canveName]);
            }

            return canves[canveName];
        }
        public void DrawLine(double x1, double y1, double x2, double y2, Brush color, string canveName)
        {
            GetCanve(canveName).DrawLine(x1, y1, x2, y2, color);
        }
        public void DrawText(double x, double y, string text, Color color, string canveName)
        {
            // Duplicates are matched by text alone. The same string at a new position is skipped.
            if (!canvesText[canveName].Contains(text))
            {
                GetCanve(canveName).DrawText(x, y, text, new SolidColorBrush(color));
                canvesText[canveName].Add(text);
             
            }


        }
    }
}
