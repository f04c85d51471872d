/*
 * A measurement record that extends the inherited angle data with slope distance, axis
 * inclinations, accuracy estimates, instrument temperature and ranging time. Horizontal and
 * vertical distance are not stored. They are recomputed from SD and Var through AngCoordCaculater
 * on every read, so they always follow later changes to either.
 */
using QuariLor;

namespace TsControlor
{
    public class SDdata : AngleData, ISd
    {
        /// <summary>
        /// 距离
        /// </summary>
        public double SD { get; set; }
        /// <summary>
        /// 横轴倾斜
        /// </summary>
        public double CrossIncl { get; set; }
        /// <summary>
        /// 视准轴倾斜
        /// </summary>
        public double LenIncl { get; set; }
        /// <summary>
        /// 角精度估计值
        /// </summary>
        public double AngleAcc { get; set; }  
        /// <summary>
        /// 水平角精度估计值
        /// </summary>
        public double HarAcc { get; set; }
        /// <summary>
        /// 竖盘角精度估计值
        /// </summary>
        public double VarAcc { get; set; }
        /// <summary>
        /// 距离精度估计值
        /// </summary>
        public double SDAcc { get; set; }
        /// <summary>
        /// 水平距离精度估计值
        /// </summary>
        public double HDAcc { get; set; }
        /// <summary>
        /// 仪器温度
        /// </summary>
        public float Temperature { get; set; }
        public double HD
        {
            get
            {
                // Derived on each access; there is no setter.
                return AngCoordCaculater.GetHD(SD, Var);
            }
        }
        public double VD
        {
            get
            {
                return AngCoordCaculater.GetVD(SD, Var);
            }
        }
        /// <summary>
        /// 测距耗时(小时制)
        /// </summary>
        public double TimeSpent
        {
            get; set;
        }
        /// <summary>
        /// Writes five values separated by commas, formatted with the current culture, so a culture
        /// with a decimal comma makes the fields hard to split.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4}", this.Har, this.Var, this.SD,this.CrossIncl,this.LenIncl);
        }
    }

}
