namespace TsControlor.CMD
{
    /// <summary>
    /// Result of one instrument command. The Leica members carry the GeoCOM return codes (RC) the
    /// parsers cast from the "%R1P,0,0:RC,..." replies; the other members are results this library
    /// and the non-Leica senders produce themselves, numbered above the GeoCOM range.
    /// </summary>
    public enum ExecuteResult
    {
        // GRC_OK and the names the senders use for it
        OK = 0,
        Sucess = OK,
        SUCCESSFUL = OK,
        GRC_OK = OK,
        NoErr = OK,
        DONE = OK,
        IsRight = OK,
        CorrectForAll = OK,

        UnknownError = 1,                               // GRC_UNDEFINED
        Leica_Invalid_parameters = 2,                   // GRC_IVPARAM
        Leica_IVRESULT = 3,                             // GRC_IVRESULT
        Leica_Fatal_Error = 4,                          // GRC_FATAL
        CmdNotSupported = 5,                            // GRC_NOT_IMPL
        ExecutionTimeOut = 6,                           // GRC_TIME_OUT
        Leica_Function_aborted = 8,                     // GRC_ABORT
        Leica_System_power_off_through_customer = 12,   // GRC_SHUT_DOWN
        Leica_System_busy = 13,                         // GRC_SYSBUSY
        BatteryLow = 16,                                // GRC_LOW_POWER
        TempRangeOut = 21,                              // GRC_OUT_OF_TEMP
        Dip_Angle_Gauge = 22,                           // GRC_INSTRUMENT_TILT
        TILTEROVERRANGE = Dip_Angle_Gauge,
        Leica_GeoCOM_Robotic_license_key_not_available = 27, // GRC_NA

        Leica_Angle_measurement_error = 257,            // GRC_ANG_ERROR
        Leica_ANG_INCL_ERROR = 258,                     // GRC_ANG_INCL_ERROR

        Leica_Distance_Measure_Error = 769,             // GRC_EDM_SYSTEM_ERR

        Leica_Measurement_Without_Full_Correction = 1283, // GRC_TMC_NO_FULL_CORRECTION
        Leica_Accuracy_Cannot_Be_Guaranteed = 1284,     // GRC_TMC_ACCURACY_GUARANTEE
        HPB = Leica_Accuracy_Cannot_Be_Guaranteed,
        Leica_Only_angle_measurement_valid = 1285,      // GRC_TMC_ANGLE_OK
        Leica_Angle_accuracy_cannot_be_guaranteed = 1289, // GRC_TMC_ANGLE_NO_ACC_GUARANTY
        Leica_No_valid_angle_measurement = 1290,        // GRC_TMC_ANGLE_ERROR
        Leica_Wrong_setting_of_PPM = 1291,              // GRC_TMC_DIST_PPM
        Leica_No_distance_data_available = 1292,        // GRC_TMC_DIST_ERROR
        DATAISENABLE = Leica_No_distance_data_available,
        Leica_TMC_BUSY = 1293,                          // GRC_TMC_BUSY
        Leica_No_Signal_On_EDM = 1294,                  // GRC_TMC_SIGNAL_ERROR

        Leica_No_movement_in_progress = 1798,           // GRC_MOT_NOT_BUSY

        CommunicationTimeout = 3077,                    // GRC_COM_TIMEDOUT
        DATATRANSFERTIMEOUT = CommunicationTimeout,
        Leica_Can_not_decode_request_in_server = 3080,  // GRC_COM_CANT_DECODE_REQ
        Leica_Unknown_RPC = 3081,                       // GRC_COM_PROC_UNAVAIL

        Leica_Position_Not_Reached = 8704,              // GRC_AUT_TIMEOUT
        Leica_Motorization_error = 8707,                // GRC_AUT_MOTOR_ERROR
        Leica_Deviation_measurement_error = 8709,       // GRC_AUT_DEV_ERROR
        No_Target_Found = 8710,                         // GRC_AUT_NO_TARGET
        Leica_Multiple_targets_detected = 8711,         // GRC_AUT_MULTIPLE_TARGETS
        Inadequate_environment_conditions = 8712,       // GRC_AUT_BAD_ENVIRONMENT
        Leica_Error_In_Target_Acquisition = 8713,       // GRC_AUT_DETECTOR_ERROR
        Leica_ATR_Not_Available = 8714,                 // GRC_AUT_NOT_ENABLED
        Leica_ATR_Calibration_Failed = 8715,            // GRC_AUT_CALACC
        Leica_Position_Not_Exactly_Reached = 8716,      // GRC_AUT_ACCURACY
        Leica_Sidecover_open = 8723,                    // GRC_AUT_SIDECOVER_ERR

        // results of this library and of the non-GeoCOM senders
        Unknown = 100000,
        NAK = 100001,
        SetReflectorFail = 100002,
        FailSet = 100003,
        SouthNS10Error = 100004,
        AllavoServiceConnectError = 100005,
        Registration_Expired = 100006,
        NotPrismFoundOnPreScan = 100007,
        Sokia_PreScanFinish = 100008,
        AutoStudy_Point_Out_Of_Pack = 100009,
        AutoStudy_Complete = 100010,
        BlackInfAheadTelescope = 100011,
        RETREAT = 100012,
        /// <summary>Warning: in the normal observation mode a horizontal or vertical angle is over its limit.</summary>
        角通常观测模式下的水平角或垂直角绝对值超限 = 100013,
    }
}
