/*
 * Plain data holders for drawing entities. Arrows, layer texts and polylines each carry a Layer,
 * which fixes its ID and name at construction and keeps a changeable color that starts as white.
 * Arrow works out its end point from its start point and the stored deltas. PointText reuses the
 * inherited Text as its point name.
 */
using System.Collections.Generic;
using System.Drawing;
using AlveTix.CadClass;




namespace AlveTix.CadClass
{
    public class Arrow
    {

        public Layer Layer { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }


        /// <summary>
        /// The end lies 1.1 times the delta from the start: StartX 0 with dX 10 gives 0 + 10 + 1 =
        /// 11.
        /// </summary>
        public double EndX
        {
            get
            {
                return StartX + dX + dX / 10;
            }
        }

        /// <summary>
        /// Applies the same 1.1 scaling to dY as EndX applies to dX.
        /// </summary>
        public double EndY
        {
            get
            {
                return StartY + dY + dY / 10;
            }
        }

        public double dX { get; set; }
        public double dY { get; set; }
        public long ID { get; set; }
        public string Remark { get; set; }
    }

    public class Layer
    {
        readonly long layerID;
        readonly string layerName;
        System.Drawing.Color layerColor = System.Drawing.Color.White;
        public Layer(long layerID, string layerName)
        {
            this.layerName = layerName;
            this.layerID = layerID;

        }


        public long LayerID { get { return layerID; } }
        public string LayName { get { return layerName; } }
        public System.Drawing.Color LayerColor { get { return layerColor; } set { layerColor = value; } }
    }

    public class LayerText
    {
        /// <summary>
        /// 所属图层
        /// </summary>
        public Layer Layer { get; set; }

        public long ID { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public string Text { get; set; }
    }

    public class MyPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class outLine
    {
        /// <summary>
        /// Starts as an empty list, so Points is non-null until the setter replaces it; the setter
        /// stores the given list itself, so later changes to that list show through here.
        /// </summary>
        private List<MyPoint> points = new List<MyPoint>();

        public List<MyPoint> Points { get { return this.points; } set { this.points = value; } }

        public Layer Layer { get; set; }
        public long ID { get; set; }
    }


    public class PointText: LayerText
    {
        /// <summary>
        /// Reads and writes the inherited Text, so the two always hold the same value.
        /// </summary>
        public string  POINT_NAME
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }
        /// <summary>
        /// 此文本所对应的点ID
        /// </summary>
        public int PointId { get; set; }


    }
}
