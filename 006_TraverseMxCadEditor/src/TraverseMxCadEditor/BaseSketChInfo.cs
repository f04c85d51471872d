/*
 * Groups a sketch's points, measured paths and guide lines, the lines stored as point pairs. The
 * lists have no setters, so only their contents change.
 */
using AlveTix.CadClass;
using QuariLor;
using QuariLor.TraverseNet.AdjustDataSimulator;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TraverseMxCadEditor
{
    public class BaseSketChInfo
    {
        public List<ICsPoint> CsPoints { get; } = new List<ICsPoint>();
        public List<IMeasurePath> MeasurePaths { get; } = new List<IMeasurePath>();

        public List<KeyValuePair<ICsPoint, ICsPoint>> GuideLines { get; } = new List<KeyValuePair<ICsPoint, ICsPoint>>();
    }
}
