/*
 * Holds one point's name, X and Y coordinates for packing.
 */
namespace FDorleRaUpLoad
{
   public class Dot
    {
        public string strDotName { get; set; }
        public float fDotX { get; set; }
        public float fDotY { get; set; }
        public byte iGuiZe = 1;
    }
}
