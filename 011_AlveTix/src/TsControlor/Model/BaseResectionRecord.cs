/*
 * Holds one sighting used in a resection: the measured angles and distances, the known target
 * coordinates used in the calculation, and the id of the calculation it belongs to. Numbers
 * default to 0 and strings to empty, so a new record carries no null text.
 */
using QuariLor;

namespace TsControlor.Model
{
    public class BaseResectionRecord
    {
        /// <summary>
        /// 点号
        /// </summary>
        [Pro(DisplayName = "点名")]
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 水平角度
        /// </summary>
        [Pro(DisplayName = "测量Har(°)")]
        public double Har { get; set; } = 0;
        /// <summary>
        /// 垂直角度
        /// </summary>
        [Pro(DisplayName = "测量Var(°)")]
        public double Var { get; set; } = 0;
        /// <summary>
        /// 斜距
        /// </summary>
        [Pro(DisplayName = "斜距")]
        public double SD { get; set; } = 0;
        /// <summary>
        /// 平距
        /// </summary>
        [Pro(DisplayName = "平距")]
        public double HD { get; set; } = 0;

        [Pro(DisplayName = "平距")]
        public double VD { get; set; } = 0;
        /// <summary>
        /// 后方交会计算时实际使用的已知点坐标N
        /// </summary>
        [Pro(DisplayName = "后方交会时使用的N")]
        public double N { get; set; } = 0;
        /// <summary>
        /// 后方交会计算时实际使用的已知点坐标E
        /// </summary>
        [Pro(DisplayName = "后方交会时使用的E")]
        public double E { get; set; } = 0;
        /// <summary>
        /// 后方交会计算时实际使用的已知点坐标Z
        /// </summary>
        [Pro(DisplayName = "后方交会时使用的Z")]
        public double Z { get; set; } = 0;

        /// <summary>
        /// These three have no Pro attribute and no initializer; they start at 0 and get no display
        /// name.
        /// </summary>
        public double InversedN { get; set; }
        public double InversedE { get; set; }
        public double InversedZ { get; set; }

        /// <summary>
        /// 目标高
        /// </summary>
        [Pro(DisplayName = "目标高")]
        public double TargetHeight { get; set; } = 0;

        /// <summary>
        /// 此记录所属的后方交会计算记录Id
        /// </summary>
        public string ResectionRecordId { get; set; } = string.Empty;
    }
}
