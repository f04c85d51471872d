/*
 * Pairs two total-station readings with a station's precision. StationName reads through
 * StationPrecision, so that must be set first.
 */
namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
   public class SDBaseLineData
    {
        public TsOrglData Point1 { get; set; }
        public TsOrglData Point2 { get; set; }
        public StationPrecision StationPrecision { get; set; }
        public string StationName
        {
            get
            {
                return StationPrecision.StationName;
            }
        }
    }
}
