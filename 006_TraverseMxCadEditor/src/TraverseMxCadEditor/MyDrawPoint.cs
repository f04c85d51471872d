/*
 * Links a control point to its layer and to the drawing ids of its mark and label. Both ids start
 * at 0.
 */
using AlveTix.CadClass;

namespace TraverseMxCadEditor
{
    public class MyDrawPoint 
    {
        public MyDrawPoint(ICsPoint point)
        {
            this.Point = point;
        }

        #region interface

        public ICsPoint Point { get; set; }

        public long MxID { get; set; }

        public AlveTix.CadClass.Layer Layer { get; set; }

        public long MxTextID { get; set; }



        #endregion
    }
}
