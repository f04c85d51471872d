/*
 * Ties an object to its place, text and layer in the drawing. MxID and MxTextID start at -1 rather
 * than the default 0.
 */
using AlveTix.CadClass;

namespace TraverseMxCadEditor
{
    public class MxPushpin
    {
        public Layer Layer { get; set; }

        public long MxID { get; set; } = -1;

        public long MxTextID { get; set; } = -1;

        public double X { get; set; }
        public double Y { get; set; }
        public string Text { get; set; }
    }

    public class MxPushpin<T> : MxPushpin
    {

        public T BindingObj { get; set; }

        public MxPushpin(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
