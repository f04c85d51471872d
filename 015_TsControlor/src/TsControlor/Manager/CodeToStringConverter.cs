/*
 * Extension methods that turn the two error code enums into localized text by looking up
 * FormatHelper word keys. Values without a case return an empty string, so callers can append to
 * the result directly, as SdError.GetErrorMsg does.
 */
using QuariLor;
namespace TsControlor.Manager
{
    public static class CodeToStringConverter
    {
        public static string ToExplianString(this SdErrorCode sdResult)
        {
            // Each case maps one code to one word key; the text comes from FormatHelper at call
            // time.
            switch (sdResult)
            {
                case SdErrorCode.ComnAbnormal:
                    return FormatHelper.GetWord("CommunicationIsNormal");
                case SdErrorCode.TimeOut:
                    return FormatHelper.GetWord("OperationTimeOut");
                case SdErrorCode.ReadDiffOverFlow:
                    return FormatHelper.GetWord("ReadingDiffOverFlow");
                case SdErrorCode.TargetNotFound:
                    return FormatHelper.GetWord("NotTargetFound");
                case SdErrorCode.UnHandleAngleError:
                    return FormatHelper.GetWord("GetAngleAbormal");
                case SdErrorCode.UnHandleTurningError:
                    return FormatHelper.GetWord("MakePositionAbormal");
                case SdErrorCode.UnHandleGetSdError:
                    return FormatHelper.GetWord("GetDistanceAbormal");
                case SdErrorCode.UnHandleSetReflectorError:
                    return FormatHelper.GetWord("SetReflectorAbormal");
                // An empty string rather than null, so concatenation never yields the text "null"
                // or fails.
                default:
                    return string.Empty;
            }
        }

        
        /// <summary>
        /// Unlike the SdErrorCode overload, no case here reads the reading-difference or
        /// get-distance codes. Anything unmatched gives an empty string.
        /// </summary>
        public static string ToExplianString(this SetAngleErrorCode sdResult)
        {
            switch (sdResult)
            {
                case SetAngleErrorCode.ComnAbnormal:
                    return FormatHelper.GetWord("CommunicationIsNormal");
                case SetAngleErrorCode.TimeOut:
                    return FormatHelper.GetWord("OperationTimeOut");

                case SetAngleErrorCode.TargetNotFound:
                    return FormatHelper.GetWord("NotTargetFound");
                case SetAngleErrorCode.UnHandleAngleError:
                    return FormatHelper.GetWord("GetAngleAbormal");
                case SetAngleErrorCode.UnHandleTurningError:
                    return FormatHelper.GetWord("MakePositionAbormal");

                case SetAngleErrorCode.UnHandleSetReflectorError:
                    return FormatHelper.GetWord("SetReflectorAbormal");
                default:
                    return string.Empty;
            }
        }


    }
}
