/*
 * Attitude value held as three doubles (Pitch, Roll and Yaw) plus a separately stored Dip. It has
 * tab-separated text output and component-wise + and scalar /, so (a + b) / 2 gives the per-angle
 * mean.
 */
namespace QuariLor
{
    /// <summary>
    /// 姿态
    /// </summary>
    public partial struct Att
    {
        public double Pitch { get; set; }
        public double Roll { get; set; }
        public double Yaw { get; set; }
        /// <summary>
        /// 姿态角的倾角
        /// </summary>
        private double dip;
        /// <summary>
        /// 俯仰和横滚组成的矢量与地平面的角度
        /// </summary>
        public double Dip
        {
            get { return dip; }
            set { dip = value; }
        }


        /// <summary>
        /// Dip is not a parameter and starts at 0; + and / build their results through this
        /// constructor, so their Dip is always 0.
        /// </summary>
        public Att(double pitch, double roll, double yaw)
        {
            Pitch = pitch;
            Roll = roll;
            Yaw = yaw;
            dip = 0;
        }
        public override string ToString()
        {
            return $"{Pitch}\t{Roll}\t{Yaw}";
        }

        /// <summary>
        /// Produces the same text as ToString(isRad, round): when isRad is true each angle goes
        /// through MathTool.RadToDeg before Round.
        /// </summary>
        public string AttArray(bool isRad, int round) => $"{(isRad ? MathTool.RadToDeg(Pitch) : Pitch).Round(round)}\t{(isRad ? MathTool.RadToDeg(Roll) : Roll).Round(round)}\t{(isRad ? MathTool.RadToDeg(Yaw) : Yaw).Round(round)}";


        public string ToString(bool isRad)
        {
            return $"{(isRad ? MathTool.RadToDeg(Pitch) : Pitch)}\t{(isRad ? MathTool.RadToDeg(Roll) : Roll)}\t{(isRad ? MathTool.RadToDeg(Yaw) : Yaw)}";
        }
        public string ToString(bool isRad, int round)
        {
            return $"{(isRad ? MathTool.RadToDeg(Pitch) : Pitch).Round(round)}\t{(isRad ? MathTool.RadToDeg(Roll) : Roll).Round(round)}\t{(isRad ? MathTool.RadToDeg(Yaw) : Yaw).Round(round)}";
        }

        public static Att operator +(Att left, Att right) => new Att(left.Pitch + right.Pitch, left.Roll + right.Roll, left.Yaw + right.Yaw);

        /// <summary>
        /// Plain IEEE division per component, so right = 0 gives infinities or NaN instead of an
        /// exception.
        /// </summary>
        public static Att operator /(Att left, double right) => new Att(left.Pitch / right, left.Roll / right, left.Yaw / right);
    }

}
