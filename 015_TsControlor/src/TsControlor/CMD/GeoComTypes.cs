/*
 * Parameter enums exchanged with the instrument as integers. Many members are aliases that share a
 * value, such as Normal, Left and FACE_1, so they compare equal and Enum.ToString may print any of
 * the names for that value. An integer reply that matches no member still casts without error, and
 * Enum.IsDefined is then false.
 */
namespace TsControlor.CMD
{
    // GeoCOM parameter types: CMD_Leica sends them as their integer values and casts the
    // instrument's replies back, so the values are the GeoCOM ones.

    public enum ON_OFF_TYPE
    {
        OFF = 0,
        ON = 1,
        ON_OFF_OFF = OFF,
        ON_OFF_ON = ON,
    }

    public enum BAP_PRISMTYPE
    {
        Leica_Circular_Prism = 0,   // BAP_PRISM_ROUND
        Leica_Mini_Prism = 1,       // BAP_PRISM_MINI
        Leica_Reflector_Tape = 2,   // BAP_PRISM_TAPE
        Leica_360_Prism = 3,        // BAP_PRISM_360
        /// <summary>
        /// THREESIXTY has the same value as Leica_360_Prism, so a switch naming both would contain
        /// a duplicate case and would not compile.
        /// </summary>
        THREESIXTY = Leica_360_Prism,
        /// <summary>
        /// The numbering is not contiguous. Values absent from the list are not members; casting
        /// one gives an unnamed enum value.
        /// </summary>
        Leica_Mini_360_Prism = 7,   // BAP_PRISM_360_MINI
        User_Defined_Prism = 9,     // BAP_PRISM_USER
        /// <summary>No prism: the reflectorless path never sends a prism type.</summary>
        Reflectorless = 100,
    }

    public enum BAP_REFLTYPE
    {
        BAP_REFL_UNDEF = 0,
        BAP_REFL_PRISM = 1,
        BAP_REFL_TAPE = 2,
    }

    public enum BAP_TARGET_TYPE
    {
        BAP_REFL_USE = 0,
        BAP_REFL_LESS = 1,
    }

    public enum BAP_MEASURE_PRG
    {
        BAP_NO_MEAS = 0,
        BAP_NO_DIST = 1,
        BAP_DEF_DIST = 2,
        BAP_CLEAR_DIST = 5,
        BAP_STOP_TRK = 6,
    }

    public enum BAP_USER_MEASPRG
    {
        BAP_SINGLE_REF_STANDARD = 0,
        BAP_SINGLE_REF_FAST = 1,
        BAP_SINGLE_REF_VISIBLE = 2,
        BAP_SINGLE_RLESS_VISIBLE = 3,
        BAP_CONT_REF_STANDARD = 4,
        BAP_CONT_REF_FAST = 5,
        BAP_CONT_RLESS_VISIBLE = 6,
        BAP_AVG_REF_STANDARD = 7,
        BAP_AVG_REF_VISIBLE = 8,
        BAP_AVG_RLESS_VISIBLE = 9,
    }

    public enum TMC_INCLINE_PRG
    {
        TMC_MEA_INC = 0,
        TMC_AUTO_INC = 1,
        TMC_PLANE_INC = 2,
    }

    public enum TMC_MEASURE_PRG
    {
        TMC_STOP = 0,
        TMC_DEF_DIST = 1,
        TMC_TRACK = 2,      // TMC_TRK_DIST
        TMC_CLEAR = 3,
        TMC_SIGNAL = 4,
        TMC_DO_MEASURE = 6,
        TMC_RTRK_DIST = 8,
    }

    public enum TMC_FACE
    {
        /// <summary>
        /// Only two values exist here. All nine names map to 0 or 1, so a switch may use just one
        /// name per value.
        /// </summary>
        TMC_FACE_1 = 0,
        TMC_FACE_2 = 1,
        FACE_1 = TMC_FACE_1,
        FACE_2 = TMC_FACE_2,
        TMC_FACE_LEFT = TMC_FACE_1,
        FACE_LEFT = TMC_FACE_1,
        Left = TMC_FACE_1,
        Normal = TMC_FACE_1,
        Reverse = TMC_FACE_2,
    }

    public enum EDM_MODE
    {
        EDM_MODE_NOT_USED = 0,
        EDM_SINGLE_TAPE = 1,
        EDM_SINGLE_STANDARD = 2,
        EDM_SINGLE_FAST = 3,
        EDM_SINGLE_LRANGE = 4,
        EDM_SINGLE_SRANGE = 5,
        EDM_CONT_STANDARD = 6,
        EDM_CONT_DYNAMIC = 7,
        EDM_CONT_REFLESS = 8,
        EDM_CONT_FAST = 9,
    }

    public enum EDM_EGLINTENSITY_TYPE
    {
        EDM_EGLINTEN_OFF = 0,
        EDM_EGLINTEN_LOW = 1,
        EDM_EGLINTEN_MID = 2,
        EDM_EGLINTEN_HIGH = 3,
    }

    public enum AUT_ADJMODE
    {
        AUT_NORM_MODE = 0,
        AUT_POINT_MODE = 1,
        AUT_DEFINE_MODE = 2,
    }

    public enum AUT_POSMODE
    {
        AUT_NORMAL = 0,
        AUT_PRECISE = 1,
    }

    public enum AUT_ATRMODE
    {
        AUT_POSITION = 0,
        AUT_TARGET = 1,
    }

    public enum MOT_MODE
    {
        MOT_POSIT = 0,
        MOT_OCONST = 1,
        MOT_MANUPOS = 2,
        MOT_LOCK = 3,
        MOT_BREAK = 4,
        MOT_TERM = 7,
    }

    public enum MOT_STOPMODE
    {
        MOT_NORMAL = 0,
        MOT_SHUTDOWN = 1,
    }

    public enum MOT_LOCK_STATUS
    {
        MOT_LOCKED_OUT = 0,
        MOT_LOCKED_IN = 1,
        MOT_PREDICTION = 2,
    }

    /// <summary>
    /// What the instrument measures to: a prism, a reflector tape, no reflector, or a 360° prism.
    /// </summary>
    public enum ReflectorType
    {
        /// <summary>
        /// Description attributes are attached only to the primary names; the aliases further down
        /// have none of their own.
        /// </summary>
        [System.ComponentModel.Description("Prism")]
        PRISM = 0,
        [System.ComponentModel.Description("Tape")]
        TAPE = 1,
        [System.ComponentModel.Description("ReflectorLess")]
        REFLECTORLESS = 2,
        [System.ComponentModel.Description("Prism360")]
        _360PRISM = 3,
        // TSUI's reflector icons and reflector-type picker also name these two
        [System.ComponentModel.Description("MagneticBase")]
        MAGNETIC_BASE = 4,
        [System.ComponentModel.Description("Auto")]
        AUTO = 5,
        /// <summary>
        /// Prism and Tape alias the values 0 and 1, while Refless and Reflectless both alias
        /// REFLECTORLESS, which is 2.
        /// </summary>
        Prism = PRISM,
        Tape = TAPE,
        Refless = REFLECTORLESS,
        Reflectless = REFLECTORLESS,
    }
}
