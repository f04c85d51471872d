/*
 * Turns an ExecuteResult code into readable text through extension methods. ToResonString gives a
 * possible cause for a small set of codes. ToErrorString gives a description for a larger set.
 * ToFullExplainString joins whichever of the two are non-empty with the numeric code, using
 * FormatHelper templates and words. ToException wraps that joined text in a plain Exception, and a
 * code listed in neither switch still gets a message built from the "UnknowReason" template and
 * its integer value.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;

namespace TsControlor.CMD
{
    public static class ExecuteResultToString
    {
        /// <summary>
        /// The message is the full explanation, so a thrown exception carries the description, the
        /// cause and the code in one string. The exception type says nothing about which code
        /// failed.
        /// </summary>
        public static Exception ToException(this ExecuteResult ExecuteResult)
        {
            return new Exception(ToFullExplainString(ExecuteResult));
        }
        /// <summary>
        /// 获取完整的解释字符串
        /// </summary>
        /// <param name="ExecuteResult"></param>
        /// <returns></returns>
        public static String ToFullExplainString(this ExecuteResult ExecuteResult)
        {
            // The cause is looked up first. The four branches below cover each combination of an
            // empty or a present cause and description.
            String ReasonStr = ToResonString(ExecuteResult);

            if (String.IsNullOrEmpty(ReasonStr))
            {
                // ToErrorString is called here without a language, so the SimplifiedChinese
                // mapping is always used.
                String ExceptionStr = ToErrorString(ExecuteResult);
                if (String.IsNullOrEmpty(ExceptionStr))
                {
                    // Neither text exists, for example for a code missing from both switches, so
                    // only its integer value is reported, through the "UnknowReason" template.
                    return FormatHelper.GetFormatString("UnknowReason", (int)ExecuteResult);
                }
                else
                {
                    // Only a description exists: the text is the description, a space, then the
                    // code through the "ErrorCode" template.
                    return ExceptionStr + " " + FormatHelper.GetFormatString("ErrorCode", (int)ExecuteResult);
                }
            }
            else
            {
                String ExceptionStr = ToErrorString(ExecuteResult);
                if (String.IsNullOrEmpty(ExceptionStr))
                {
                    // Only a cause exists: the text is the cause through "TheReasonMayBe", a
                    // full-width full stop, then the code.
                    return FormatHelper.GetFormatString("TheReasonMayBe", ReasonStr) +@"。" + FormatHelper.GetFormatString("ErrorCode", (int)ExecuteResult);
                }
                else
                {
                    // Both exist. For NAK the cause is the "NAK" word and the description is the
                    // "NAKReson" word, giving description, cause and code, each separated by a
                    // full-width full stop.
                    return ExceptionStr + @"。"+ FormatHelper.GetFormatString("TheReasonMayBe", ReasonStr) + @"。"+ FormatHelper.GetFormatString("ErrorCode", (int)ExecuteResult);
                }
            } 
        }
        /// <summary>
        /// 错误原因
        /// </summary>
        /// <param name="ExecuteResult"></param>
        /// <returns></returns>
        public static String ToResonString(this ExecuteResult ExecuteResult)
        {
            // Only the codes listed below have a cause, and every other code, OK included, falls
            // through to the empty return. Most entries look up a localized word by key through
            // FormatHelper.GetWord. AllavoServiceConnectError instead returns a fixed literal.
            switch (ExecuteResult)
            {
                #region Leica修改
                case ExecuteResult.AllavoServiceConnectError: return "瑞德服务许可码错误";
                case ExecuteResult.Leica_Unknown_RPC: return FormatHelper.GetWord("UnknowCommand");
                case ExecuteResult.SetReflectorFail: return FormatHelper.GetWord("IncorrectTotalStationType");
                case ExecuteResult.Leica_Measurement_Without_Full_Correction: return FormatHelper.GetWord("Measurement_without_full_correction");
                case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed: return FormatHelper.GetWord("AccuracyCannotBeGuaranteed");
                case ExecuteResult.Leica_Distance_Measure_Error: return FormatHelper.GetWord("DistanceMeasureError");
                case ExecuteResult.Leica_Fatal_Error: return FormatHelper.GetWord("FatalError");
                case ExecuteResult.Leica_Error_In_Target_Acquisition: return FormatHelper.GetWord("Error_in_target_acquisition");
                case ExecuteResult.Inadequate_environment_conditions: return FormatHelper.GetWord("Inadequate_environment_conditions");
                case ExecuteResult.Leica_Can_not_decode_request_in_server: return FormatHelper.GetWord("Can_not_decode_request_in_server");

                case ExecuteResult.Leica_GeoCOM_Robotic_license_key_not_available: return FormatHelper.GetWord("GeoCOM_Robotic_license_key_not_available");
                case ExecuteResult.Dip_Angle_Gauge: return FormatHelper.GetWord("TiltAngleOutOfRange");
                case ExecuteResult.No_Target_Found: return FormatHelper.GetWord("No_target_found_Reson");

                case ExecuteResult.Leica_System_busy: return FormatHelper.GetWord("TsIsBusy");
                // A code can use a different key here than in ToErrorString. CommunicationTimeout
                // gets the communication-or-search word as its cause but the measurement-timeout
                // word as its description.
                case ExecuteResult.CommunicationTimeout: return FormatHelper.GetWord("CommunicationOrSearchTimeout");
                case ExecuteResult.Leica_No_Signal_On_EDM: return FormatHelper.GetWord("No_signal_on_EDM");

                case ExecuteResult.NAK: return FormatHelper.GetWord("NAK");
                case ExecuteResult.Leica_Sidecover_open: return FormatHelper.GetWord("SidecoverOpen");
                case ExecuteResult.Leica_ANG_INCL_ERROR: return FormatHelper.GetWord("InclinationsNotValid");

                case ExecuteResult.Registration_Expired: return FormatHelper.GetWord("Registration_Expired");
                    #endregion
            }
            // An empty string, not null, marks a code with no known cause, which is what the
            // String.IsNullOrEmpty checks in ToFullExplainString test for.
            return String.Empty;
        }
        /// <summary>
        /// 错误描述
        /// </summary>
        /// <param name="ExecuteResult"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public static String ToErrorString(this ExecuteResult ExecuteResult, Language language = Language.SimplifiedChinese)
        {
            // Only SimplifiedChinese has a mapping. Any other language returns an empty string, which makes
            // ToFullExplainString fall back to the cause or to the unknown template.
            switch (language)
            {
                case Language.SimplifiedChinese:
                    {
                        // This map covers more codes than the cause map, including OK, FailSet and
                        // the battery and temperature codes. So ToFullExplainString on one of
                        // these gives the description followed by the code.
                        switch (ExecuteResult)
                        {
                            #region Leica修改
                            case ExecuteResult.NAK: return FormatHelper.GetWord("NAKReson");
                            case ExecuteResult.ExecutionTimeOut: return FormatHelper.GetWord("ExecutionTimeOut");

                            case ExecuteResult.Leica_Sidecover_open: return FormatHelper.GetWord("SidecoverOpen");
                            case ExecuteResult.SetReflectorFail: return FormatHelper.GetWord("SetReflectorFail");
                            case ExecuteResult.CommunicationTimeout: return FormatHelper.GetWord("MeasureTimeout");
                            // This uses the same key as the cause map, so the full explanation for
                            // No_Target_Found shows the same word as both description and cause.
                            case ExecuteResult.No_Target_Found: return FormatHelper.GetWord("No_target_found_Reson");
                            case ExecuteResult.Inadequate_environment_conditions: return FormatHelper.GetWord("Inadequate_environment_conditions");
                            case ExecuteResult.Leica_Invalid_parameters: return FormatHelper.GetWord("Invalid_parameters");
                            case ExecuteResult.Leica_Angle_measurement_error: return FormatHelper.GetWord("Angle_measurement_error");
                            case ExecuteResult.Leica_Function_aborted: return FormatHelper.GetWord("Function_aborted");
                            case ExecuteResult.Leica_Fatal_Error: return FormatHelper.GetWord("FatalError");
                            case ExecuteResult.Leica_ATR_Calibration_Failed: return FormatHelper.GetWord("ATR_calibration_failed");
                            case ExecuteResult.Leica_Error_In_Target_Acquisition: return FormatHelper.GetWord("Error_in_target_acquisition_Reson");
                            case ExecuteResult.Leica_Deviation_measurement_error: return FormatHelper.GetWord("Deviation_measurement_error");
                            case ExecuteResult.Leica_Position_Not_Exactly_Reached: return FormatHelper.GetWord("Position_not_exactly_reached");
                            case ExecuteResult.Leica_Motorization_error: return FormatHelper.GetWord("Motorization_error");
                            case ExecuteResult.Leica_Multiple_targets_detected: return FormatHelper.GetWord("Multiple_targets_detected");
                            case ExecuteResult.Leica_Position_Not_Reached: return FormatHelper.GetWord("Position_not_reached");
                            case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed: return FormatHelper.GetWord("Accuracy_cannot_be_guaranteed");
                            case ExecuteResult.Leica_Angle_accuracy_cannot_be_guaranteed: return FormatHelper.GetWord("Angle_accuracy_cannot_be_guaranteed");
                            case ExecuteResult.Leica_No_valid_angle_measurement: return FormatHelper.GetWord("No_valid_angle_measurement");
                            case ExecuteResult.Leica_No_distance_data_available: return FormatHelper.GetWord("No_distance_data_available");
                            case ExecuteResult.Leica_Only_angle_measurement_valid: return FormatHelper.GetWord("Only_angle_measurement_valid");
                            case ExecuteResult.Leica_TMC_BUSY: return FormatHelper.GetWord("TMC_BUSY");
                            case ExecuteResult.Leica_Distance_Measure_Error: return FormatHelper.GetWord("Distance_measure_Error");
                            case ExecuteResult.Leica_Wrong_setting_of_PPM: return FormatHelper.GetWord("Wrong_setting_of_PPM");
                            case ExecuteResult.Leica_Measurement_Without_Full_Correction: return FormatHelper.GetWord("Measurement_without_full_correction");
                            case ExecuteResult.Leica_No_Signal_On_EDM: return FormatHelper.GetWord("No_signal_on_EDM");
                            case ExecuteResult.Leica_System_power_off_through_customer: return FormatHelper.GetWord("System_power_off_through_customer");
                            case ExecuteResult.Leica_ATR_Not_Available: return FormatHelper.GetWord("ATR_not_available");
                            case ExecuteResult.Leica_GeoCOM_Robotic_license_key_not_available: return FormatHelper.GetWord("GeoCOM_Robotic_license_key_not_available");

                            case ExecuteResult.Leica_IVRESULT: return FormatHelper.GetWord("EDM_type_is_set_no_reflector");
                            case ExecuteResult.Leica_No_movement_in_progress: return FormatHelper.GetWord("No_movement_in_progress");
                            case ExecuteResult.Leica_Unknown_RPC: return FormatHelper.GetWord("Unknown_RPC");

                            case ExecuteResult.Dip_Angle_Gauge: return FormatHelper.GetWord("Dip_Angle_Gauge");

                            // OK maps to the success word. A successful result therefore also
                            // produces text, such as "Success" followed by the code 0 in the full
                            // explanation.
                            case ExecuteResult.OK: return FormatHelper.GetWord("Success");
                            case ExecuteResult.FailSet: return FormatHelper.GetWord("FailSet");
                            case ExecuteResult.Leica_Can_not_decode_request_in_server: return FormatHelper.GetWord("Can_not_decode_request_in_server");
                            case ExecuteResult.TempRangeOut: return FormatHelper.GetWord("TempRangeOut");
                            case ExecuteResult.BatteryLow: return FormatHelper.GetWord("BatteryLow");
                            case ExecuteResult.CmdNotSupported: return FormatHelper.GetWord("The_current_instrument_model_does_not_support_this_operation");
                            case ExecuteResult.Registration_Expired: return FormatHelper.GetWord("Registration_Expired");
                            case ExecuteResult.SouthNS10Error: return FormatHelper.GetWord("SouthNS10Error");
                            // A code not listed gets an empty description. ToFullExplainString
                            // then falls back to the cause alone, or to the unknown template.
                            default: return String.Empty;
                                #endregion

                        }
                    }
            }
            // The inner switch returns on every path, its default included, so only a language
            // other than SimplifiedChinese ever reaches this return.
            return String.Empty;
        }

    }
}
