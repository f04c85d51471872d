/*
 * Stores a surveyed point as plain values and rebuilds a StudyPoint from it with ToStudyPoint. The
 * stored values cover coordinates and their Dnn to Dez terms, station and backsight setup,
 * reflector, instrument name, point-role flags, and the original two-face reading with its quality
 * values. DirMethod is kept as an int, and the reflector is kept only by name and id.
 */
using System;
using QuariLor;
using QuariLor.TraverseNet;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL.Project
{
    public class StudyPointBackUp
    {
        public long Id { get; set; }
        public double N { get; set; } = 0;
        public double E { get; set; } = 0;
        public double Z { get; set; } = 0;
        public double StationHeight { get; set; } = 0;
        /// <summary>
        /// PointName has no default and is copied without a null check, unlike StationName and the
        /// other text fields.
        /// </summary>
        public string PointName { get; set; }
        public string InstrumentName { get; set; }
        public bool IsControlPoint { get; set; } = false;
        public bool IsPublicPoint { get; set; } = false;
        public bool IsImportant { get; set; } = false;
        public string BackSightName { get; set; } = FormatHelper.GetWord("Empty");
        public string StationName { get; set; } = FormatHelper.GetWord("Empty");
        /// <summary>
        /// BackSightAzimuth turns into BACKSIGNT_ANGLE text with four decimals in the current
        /// culture's format, e.g. 123.45678 becomes "123.4568". ResectionRecordId becomes text too,
        /// with -1 giving "-1".
        /// </summary>
        public double BackSightAzimuth { get; set; } = 0;
        public long BackSightId { get; set; } = -1;
        public string Remark { get; set; } = FormatHelper.GetWord("Empty");
        public int DirMethod { get; set; } = 0;
        public long ResectionRecordId { get; set; } = -1;
        public double TargetHeight { get; set; } = 0;
        public bool IsSpareControlPoint { get; set; } = false;
        public long ReflectorId { get; set; } = -1;
        public bool IsVerControlPoint { get; set; } = false;
        public bool IsStation { get; set; } = false;
        public bool IsInitialPoint { get; set; } = false;
        public bool IsDetailPoint { get; set; } = false;
        /// <summary>
        /// OrglSd defaults to -1, which converts to 0 like any other negative value, so an unset
        /// distance and a real zero look the same afterwards.
        /// </summary>
        public double OrglSd { get; set; } = -1;
        public long StationId { get; set; } = -1;
        public string OrglHarDms { get; set; } = "0.0000";
        public string OrglVarDms { get; set; } = "0.0000";
        public string ReflectorName { get; set; } = FormatHelper.GetWord("Empty");
        /// <summary>
        /// Time is copied to SEARCH_TIME as is; unlike the other backup records, nothing replaces
        /// the default here, so an unset time restores as the epoch value.
        /// </summary>
        public DateTime Time { get; set; } = new DateTime(1970, 1, 1);
        public double MaxHarDiff { get; set; } = 0;
        public double MaxVarDiff { get; set; } = 0;
        public double MaxSdDiff { get; set; } = 0;
        public double DoubleC { get; set; } = 0;
        public double IndexError { get; set; } = 0;
        public double TwoFaceSdDiff { get; set; } = 0;
        /// <summary>
        /// The six D terms go across one to one with no sign or scale change.
        /// </summary>
        public double Dnn { get; set; } = 0;
        public double Dee { get; set; } = 0;
        public double Dzz { get; set; } = 0;
        public double Dne { get; set; } = 0;
        public double Dnz { get; set; } = 0;
        public double Dez { get; set; } = 0;

        /// <summary>
        /// Builds the database StudyPoint from this record. Null strings become empty text, or the
        /// mini-prism name for the reflector, and a negative OrglSd becomes 0. InstrumentID is
        /// always -1, Mileage is always "K0+0", and the Reflector object and SetAzimuthSummy are
        /// always null. The backed-up IsDetailPoint value is never read here.
        /// </summary>
        public StudyPoint ToStudyPoint()
        {
            // Besides the rules in the summary, OnlyAngleUseful and IsChoosed always start false,
            // and OrglHarDms and OrglVarDms fall back to "0.0000" when null. DirMethod is cast
            // from int without a range check.
            var studyPoint = new StudyPoint
            {
                ID = Id,
                POINT_NAME = PointName,
                N = N,
                E = E,
                Z = Z,
                IsControlPoint = IsControlPoint,
                IsVerControlPoint = IsVerControlPoint,
                IsStation = IsStation,
                IsInitialPoint = IsInitialPoint,
                TargetHeight = TargetHeight,
                STATION_HIGHT = StationHeight,
                Dnn = Dnn,
                Dee = Dee,
                Dzz = Dzz,
                Dne = Dne,
                Dnz = Dnz,
                Dez = Dez,
                orglSd = OrglSd >= 0 ? OrglSd : 0,
                orglHar = OrglHarDms ?? "0.0000",
                orglVar = OrglVarDms ?? "0.0000",
                StationName = StationName ?? string.Empty,
                StationId = StationId,
                BACKSIGNT_NAME = BackSightName ?? string.Empty,
                BackSightId = BackSightId,
                BACKSIGNT_ANGLE = BackSightAzimuth.ToString("F4"),
                ResectionRecordId = ResectionRecordId.ToString(),
                ReflectorName = ReflectorName ?? ReflectorDefine.L_MINI_PRISM.NAME,
                ReflectorId = ReflectorId,
                Instrument_Name = InstrumentName ?? string.Empty,
                InstrumentID = -1,
                IsPublicPoint = IsPublicPoint,
                IsSpareControlPoint = IsSpareControlPoint,
                IsImportant = IsImportant, //冗余
                OnlyAngleUseful = false,
                DoubleC = DoubleC,
                IndexError = IndexError,
                TwoFaceSdDiff = TwoFaceSdDiff,
                MaxHarDiff = MaxHarDiff,
                MaxVarDiff = MaxVarDiff,
                MaxSdDiff = MaxSdDiff,
                REMARK = Remark ?? string.Empty,
                DirMethod = (DirMethod)DirMethod,
                SEARCH_TIME = Time,
                Mileage = "K0+0",
                SetAzimuthSummy = null,
                Reflector = null,
                IsChoosed = false,
            };
            return studyPoint;
        }
    }
}
