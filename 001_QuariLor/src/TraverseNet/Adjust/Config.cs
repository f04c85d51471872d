/*
 * Holds per-station settings: an instrument precision bound to a station name, and a
 * station–target pair that names an observation. Each class offers Clone to give separate copies.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 一个测站的仪器等级，对应一组精度指标
    /// 点名可以唯一标识仪器测站
    /// </summary>
    public class StInstrPrecision
    {
        public string StationName { get; set; }
        public InstrumentPrecision Precision { get; set; }

        /// <summary>
        /// The copy gets the result of Precision.Clone() instead of the same reference. A null
        /// Precision throws here.
        /// </summary>
        public StInstrPrecision Clone() { StInstrPrecision t = (StInstrPrecision)this.MemberwiseClone(); t.Precision = Precision.Clone(); return t; }
    }

    public class ExcludeData
    {
        public ExcludeData() { }
        public ExcludeData(string stName, string pName)
        {
            StationName = stName;
            TargetName = pName;
        }
        public string StationName { get; set; }
        public string TargetName { get; set; }
        /// <summary>
        /// Both members are strings, so a memberwise copy gives an independent record.
        /// </summary>
        public ExcludeData Clone() { return (ExcludeData)this.MemberwiseClone(); }
    }


}
