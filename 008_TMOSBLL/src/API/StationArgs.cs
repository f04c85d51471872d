/*
 * Carries a total-station setup (coordinates, instrument height, instrument name) in request
 * payloads, optionally filled from a stored StudyPoint.
 */
namespace TMOS_BLL.API
{
    using TMOS_DAL.MODEL;

    public class StationArgs
    {
        public StationArgs()
        {

        }

        public StationArgs(StudyPoint st)
        {
            this.N = st.N;
            this.E = st.E;
            this.Z = st.Z;
            // StationHeight later feeds the vertical-angle calculation used for aiming.
            this.StationHeight = st.STATION_HIGHT;
            this.TsName = st.Instrument_Name;
            this.Name = st.POINT_NAME;
        }

        public string Name { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }
        public double StationHeight { get; set; }
        public string TsName { get; set; }
    }
}
