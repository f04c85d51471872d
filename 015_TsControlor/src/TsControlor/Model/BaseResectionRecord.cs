/*
 * A plain record for one resection observation: a point name, the measured horizontal and zenith
 * angles, slope and horizontal distances, height difference, the N/E/Z coordinates used for the
 * resection, target height, three further Inversed coordinates and a record id. It holds data only
 * and computes nothing.
 */
using QuariLor;

namespace TsControlor.Model
{
    public class BaseResectionRecord
    {
        /// <summary>
        /// Unlike the N/E/Z properties below, these three have no ProAttribute and no initializer,
        /// so they start at 0 by the language default.
        /// </summary>
        public double InversedN { get; set; }
        public double InversedE { get; set; }
        public double InversedZ { get; set; }
        /// <summary>
        /// 点名
        /// </summary>
        [ProAttribute(DisplayName = "点名")]
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 测角
        /// </summary>
        [ProAttribute(DisplayName = "测量Har(°)")]
        public double Har { get; set; } = 0;
        /// <summary>
        /// 测天顶角
        /// </summary>
        [ProAttribute(DisplayName = "测量Var(°)")]
        public double Var { get; set; } = 0;
        /// <summary>
        /// 斜距
        /// </summary>
        [ProAttribute(DisplayName = "斜距")]
        public double SD { get; set; } = 0;
        /// <summary>
        /// 平距
        /// </summary>
        [ProAttribute(DisplayName = "平距")]
        public double HD { get; set; } = 0;
        /// <summary>
        /// 高差
        /// </summary>
        [ProAttribute(DisplayName = "平距")]
        public double VD { get; set; } = 0;
        /// <summary>
        /// 北坐标
        /// </summary>
        [ProAttribute(DisplayName = "后方交会时使用的N")]
        public double N { get; set; } = 0;
        /// <summary>
        /// 东坐标 
        /// </summary>
        [ProAttribute(DisplayName = "后方交会时使用的E")]
        public double E { get; set; } = 0;
        /// <summary>
        /// 高程
        /// </summary>
        [ProAttribute(DisplayName = "后方交会时使用的Z")]
        public double Z { get; set; } = 0;
        /// <summary>
        /// 目标高
        /// </summary>
        [ProAttribute(DisplayName = "目标高")]
        public double TargetHeight { get; set; } = 0;
        /// <summary>
        /// Starts as an empty string rather than null, and nothing in this record assigns it.
        /// </summary>
        public string ResectionRecordId { get; set; } = string.Empty;
    }
}
