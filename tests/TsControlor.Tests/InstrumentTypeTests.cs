/*
 * Checks that precision and brand are read from each InstrumentType value through
 * GetInstrumentPrecision and GetInstrumentBrand, with horizontal accuracies of 0.5 and 1 for the
 * two types tested.
 */
using TsControl.Model;
using Xunit;

namespace TsControlor.Tests
{
    public class InstrumentTypeTests
    {
        [Fact]
        public void Precision_ComesFromTheInstrumentsDescription()
        {
            Assert.Equal(0.5, InstrumentType.LeicaMS60.GetInstrumentPrecision().InstruHarAcc);
            Assert.Equal(1, InstrumentType.LeicaTS15.GetInstrumentPrecision().InstruHarAcc);
            Assert.Equal("LEICA", InstrumentType.TM50.GetInstrumentBrand());
        }
    }
}
