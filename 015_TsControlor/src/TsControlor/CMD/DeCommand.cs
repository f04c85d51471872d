/*
 * Carries instrument height, target height, temperature, pressure and Ppm together; temperature
 * and pressure are whole numbers.
 */
namespace TsControlor.CMD
{
   public class DeCommand
    {
        public double InstrumentHigh { get; set; }//仪器高
        public double TargetHigh { get; set; }//目标高
        public int Temp { get; set; }//温度
        public int Preasure { get; set; }//气压
        public double Ppm { get; set; }
    }
}
