/*
 * Holds search settings; the constructor sets Search_Method to Search and AutoTrackingSetting to
 * AutoPointing, while HSearchRan and VSearchRan start at 0.
 */
namespace TsControlor.CMD
{
    public class motor
    {
        public motor()
        {
            Search_Method = Search_Method.Search;
            AutoTrackingSetting = AutoTrackingSetting.AutoPointing;
        }
        public Search_Method Search_Method { get; set; }
        public AutoTrackingSetting AutoTrackingSetting { get; set; }
        public double HSearchRan { get; set; }
        public double VSearchRan { get; set; }




    }
}
