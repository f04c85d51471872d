using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 平面报警等级
    /// </summary>
    [Table(Name = "fmos_PlaneAlarmLevel")]
    public class PlaneAlarmLevel : IDentity
    {
        /// <summary>
        /// One colour band per distance to the plane limit; the colour is the four channels below.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 距离警戒线的距离(单位MM)。
        /// </summary>
        public double DistanceToPlaneLimit { get; set; } = 0;

        /// <summary>
        /// 颜色表示
        /// </summary>
        [Column(IsIgnore = true)]
        public PlaneAlarmLevel ColorValue => this;
        /// <summary>
        /// Alpha值、
        /// </summary>
        public int Alpha { get; set; } = 0;

        /// <summary>
        /// 红
        /// </summary>
        public int Red { get; set; } = 0;

        /// <summary>
        /// 绿
        /// </summary>
        public int Green { get; set; } = 0;

        /// <summary>
        /// 蓝
        /// </summary>
        public int Blue { get; set; } = 0;

        public PlaneAlarmLevel()
        {
        }
    }
}
