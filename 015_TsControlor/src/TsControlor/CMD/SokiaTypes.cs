namespace TsControlor.CMD
{
    // Settings of the Sokkia/Topcon ASCII protocol. CMD_SokiaNet sends them as their integer
    // values in the "/B" and "*/PA" commands and casts the fields of the replies back; the
    // value ranges are the ones its reply patterns accept.

    public enum MeasureDistanceUnit
    {
        Meter = 0,
        Feet = 1,
    }

    public enum TempAndAirUnit
    {
        C_hPa = 0,
        C_mmHg = 1,
        C_inHg = 2,
        F_hPa = 3,
        F_inHg = 4,
    }

    /// <summary>Earth curvature and refraction correction.</summary>
    public enum CRcorrect
    {
        NONE = 0,
        K014 = 1,
        K020 = 2,
    }

    public enum AngleMesUnit
    {
        degree = 0,
        gon = 1,
        mil = 2,
    }

    public enum AngleResol
    {
        high = 0,
        low = 1,
    }

    /// <summary>Vertical angle shown as zenith distance or as elevation.</summary>
    public enum VangleDis
    {
        Zenith = 0,
        Horizontal = 1,
        Horizontal90 = 2,
    }

    public enum VcircelIndex
    {
        Auto = 0,
        Manual = 1,
    }

    /// <summary>Tilt compensation: off, on both axes, or vertical only.</summary>
    public enum TiltAngCmp
    {
        No = 0,
        Yes = 1,
        OnlyV = 2,
    }

    public enum HcircleIndex
    {
        Auto = 0,
        Manual = 1,
    }

    public enum CoorFormat
    {
        NEZ = 0,
        ENZ = 1,
    }

    /// <summary>Whether the instrument searches for the prism after turning.</summary>
    public enum Search_Method
    {
        Default = 0,
        Search = 1,
        Non_search = 2,
    }

    public enum AutoTrackingSetting
    {
        AutoPointing = 0,
        AutoTracking = 1,
    }

    /// <summary>How the telescope turns while aiming; CMD_SokiaNet.FineAdjust maps each to its code.</summary>
    public enum TurningMode
    {
        AutoPointing,
        ClockWiseTurning,
        CounterClockWiseTurning,
        ShortestTurning,
        ContinueTurning,
    }

    public enum BatteryType
    {
        Internal = 0,
        External = 1,
    }

    public enum BatteryStatus
    {
        Normal = 0,
        Low = 1,
        Empty = 2,
    }

    /// <summary>
    /// Outcome of setting the prism constant on a Sokkia iX, checked by reading it back; the values
    /// are the ExecuteResult the sender reports for each.
    /// </summary>
    public enum YkCMDStatus
    {
        Execute_Success = ExecuteResult.OK,
        PrismConst_NotMatch = ExecuteResult.SetReflectorFail,
    }

    /// <summary>Distance measuring mode: precise or fast, single or repeated.</summary>
    public enum MeasureSdMode
    {
        Prec,
        Fast,
        RepidPrec,
        RepidFast,
    }
}
