/*
 * A named point with X and Y coordinates, read slot by slot by PackTopDotData.
 */
namespace FDorleRaUpLoad
{
    public class TopDot
    {
        public string strDotName { get; set; }
        public float fDotX { get; set; }
        public float fDotY { get; set; }
        public byte iGuiZe = 1;
    }
}
