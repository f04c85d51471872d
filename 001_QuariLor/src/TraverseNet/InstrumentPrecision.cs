/*
 * Holds the instrument accuracy settings for horizontal angle, vertical angle, and fixed and
 * proportional distance error, each defaulting to 1. Clone makes a member-wise copy.
 */
namespace QuariLor.TraverseNet
{
    public class InstrumentPrecision
    {
        public double InstruHarAcc { get; set; } = 1;

        public double InstruVarAcc { get; set; } = 1;

        public double InstruFixSdError { get; set; } = 1;

        public double InstruProSdError { get; set; } = 1;

        public InstrumentPrecision Clone()
        {
            return (InstrumentPrecision)this.MemberwiseClone();
        }

        public InstrumentPrecision()
        {
        }
        public static InstrumentPrecision Default = new InstrumentPrecision { InstruHarAcc = 1, InstruFixSdError = 1, InstruProSdError = 1 };
    }
}
