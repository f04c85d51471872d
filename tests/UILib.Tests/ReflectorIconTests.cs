using TsControlor.CMD;
using TsControlor.Model;
using VELVIVIK.Page;
using Xunit;

namespace UILib.Tests
{
    /// <summary>
    /// TSUI's reflector icon rule: one icon-font glyph per reflector type, reflector sheets told
    /// apart by their ID.
    /// </summary>
    public class ReflectorIconTests
    {
        static object Glyph(object value)
        {
            return new BaseReflectorToIconCoverter().Convert(value, typeof(string), null, null);
        }

        static ReflectorDefine Reflector(ReflectorType type, long id)
        {
            return new ReflectorDefine { RefressType = type, ID = id };
        }

        [Fact]
        public void EachReflectorTypeHasItsGlyph()
        {
            Assert.Equal("\ue674", Glyph(Reflector(ReflectorType.PRISM, 12)));
            Assert.Equal("\ue6a6", Glyph(Reflector(ReflectorType.REFLECTORLESS, 12)));
            Assert.Equal("\ue676", Glyph(Reflector(ReflectorType.MAGNETIC_BASE, 12)));
            // Types the rule does not list get no glyph.
            Assert.Equal("", Glyph(Reflector(ReflectorType._360PRISM, 12)));
        }

        [Fact]
        public void ReflectorSheetsAreToldApartByID()
        {
            Assert.Equal("\ue63b", Glyph(Reflector(ReflectorType.TAPE, ReflectorDefine.L_MINI_PRISM.ID)));
            Assert.Equal("\ue6a8", Glyph(Reflector(ReflectorType.TAPE, ReflectorDefine.LEICA_REFLECTOR_TAPE.ID)));
            // A sheet the user defined shares the no-target glyph.
            Assert.Equal("\ue6a6", Glyph(Reflector(ReflectorType.TAPE, 12)));
        }

        [Fact]
        public void AnythingButAReflectorGetsTheDefaultGlyph()
        {
            Assert.Equal("\ue9b5", Glyph(null));
            Assert.Equal("\ue9b5", Glyph("prism"));
        }
    }
}
