/*
 * Groups a Section with the axis lines and labels drawn for it. Choose marks it as selected by
 * giving each axis line a 2-on, 2-off dash; UnChoose removes the dash.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetSection
{
    public class MySectionAsix
    {
        public Section Section { get; set; }
        public List<Line> Axis { get; } = new List<Line>();
        public List<TextBlock> TextBlocks { get; } = new List<TextBlock>();

        public void Choose()
        {
            foreach (var l in Axis)
            {
                l.StrokeDashArray.Add(2);
                l.StrokeDashArray.Add(2);
            }
        }

        public void UnChoose()
        {
            foreach (var l in Axis)
            {
                // Clearing makes the lines solid again.
                l.StrokeDashArray.Clear();
            }
        }
    }
}
