/*
 * Holds the filters of a data search: a task id, a cycle range starting at -1 for both bounds, and
 * optional point and station ids whose setters turn on the matching By flag.
 */
namespace TMOS_BLL
{
    public class SearchCondition
    {
        public SearchCondition()
        {
        }

        public bool ByPointId { get; private set; }

        public bool ByStationId { get; private set; }

        private long pointId;

        private long stationId;

        public int SelectMinCyc { get; set; } = -1;
        public int SelectMaxCyc { get; set; } = -1;

        /// <summary>
        /// 边点Id
        /// </summary>
        public long PointId
        {
            get
            {
                return pointId;
            }
            set
            {
                pointId = value;
                // Any value but -1 sets ByPointId, and nothing here clears it, so assigning -1
                // afterwards leaves the flag true.
                if (value != -1)
                    this.ByPointId = true;
            }
        }

        /// <summary>
        /// 所属测站Id
        /// </summary>
        public long StationId
        {
            get
            {
                return stationId;
            }
            set
            {
                stationId = value;
                // Same rule as PointId: once a value other than -1 is set, ByStationId stays true.
                if (value != -1)
                    this.ByStationId = true;
            }
        }

        /// <summary>
        /// 任务Id
        /// </summary>
        public long TaskID
        {
            get;set;
        }
    }
}
