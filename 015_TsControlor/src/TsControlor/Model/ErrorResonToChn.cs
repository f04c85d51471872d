/*
 * Extension method turning an ErrorReason into display text through FormatHelper.GetWord.
 */
using QuariLor;

namespace TsControlor.Model
{
    public static class ErrorResonToChn
    {
        public static string ToStringChn(this ErrorReason Reson)
        {
            switch (Reson)
            {
                // Each key is the member name except for Warning, which uses InstrumentWarning;
                // any value not listed gives an empty string.
                case ErrorReason.NotTargetFound:return FormatHelper.GetWord("NotTargetFound");
                case ErrorReason.ReadingDiffOverFlow: return FormatHelper.GetWord("ReadingDiffOverFlow");
                case ErrorReason.InstrumentError: return FormatHelper.GetWord("InstrumentError");
                case ErrorReason.Warning: return FormatHelper.GetWord("InstrumentWarning");
                case ErrorReason.SdOverFlow: return FormatHelper.GetWord("SdOverFlow");
                case ErrorReason.GetSdTimeOut: return FormatHelper.GetWord("GetSdTimeOut");
                case ErrorReason.HardWareError: return FormatHelper.GetWord("HardWareError");
                default: return "";
            }
        }
    }
}
