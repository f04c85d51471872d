/*
 * Links a measured path to its drawing id and layer, and to the drawn points at its ends and arrow
 * tip. The parameterless constructor leaves Path null.
 */
using AlveTix.CadClass;

namespace TraverseMxCadEditor
{
    public class MyDrawLine
    {
        public MyDrawLine()
        {
        }

        public MyDrawLine(QuariLor.TraverseNet.AdjustDataSimulator.IMeasurePath path)
        {
            Path = path;
        }

        public Layer Layer { get; set; }
        public long MxID { get; set; }
        public QuariLor.TraverseNet.AdjustDataSimulator.IMeasurePath Path { get; set; }


        public MyDrawPoint Point1Coord { get; set; }


        public MyDrawPoint Point2Coord { get; set; }


        public MyDrawPoint ArrowTip { get; set; }

    }
}
