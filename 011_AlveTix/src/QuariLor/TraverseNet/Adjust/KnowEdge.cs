namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// Edge with a known horizontal length, used to compare the measured HD with the known HD.
    /// </summary>
    public class KnowEdge
    {
        /// <summary>
        /// 点1
        /// </summary>
        public string Pt1 { get; set; }
        /// <summary>
        /// 点2
        /// </summary>
        public string Pt2 { get; set; }
        /// <summary>
        /// 实测的HD
        /// </summary>
        public double MeasureHD { get; set; }
        /// <summary>
        /// 已知边长的HD
        /// </summary>
        public double KnownHD { get; set; }
    }
}
