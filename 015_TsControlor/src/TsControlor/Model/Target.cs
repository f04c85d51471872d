namespace TsControlor.Model
{
    /// <summary>
    /// One sighting target, with its horizontal angle and zenith distance in degrees.
    /// </summary>
    public class Target
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 靶点
        /// </summary>
        public ITMOSMeasurePoint StudyPoint { get; set; }
        /// <summary>
        /// 点位名称
        /// </summary>
        public string PointName { get { return StudyPoint.POINT_NAME; }}
        /// <summary>
        /// 水平角，单位度
        /// </summary>
        public double Har { get; set; }
        /// <summary>
        /// 天顶距，单位度
        /// </summary>
        public double Var { get; set; }
        public bool IsSkipOnce { get; set; }
    }
}
