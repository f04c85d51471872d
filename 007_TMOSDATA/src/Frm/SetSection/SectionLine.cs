/*
 * Measure path whose two ends are named by the strings Point1 and Point2.
 */
using QuariLor.TraverseNet.AdjustDataSimulator;

namespace TMOS_DATA.Frm.SetSection
{
    public class SectionLine : IMeasurePath
    {
        public SectionLine()
        {
        }

        public string Point1 { get; set; }
        public string Point2 { get; set; }
    }
}
