/*
 * Holds a station setup record for one cycle (station and backsight coordinates and names,
 * instrument, task and resection ids, weather and incline values, earth radius and refraction
 * coefficient) and turns it into a CycInfo through ToCycInfo. Enum-valued settings are kept as
 * ints and cast back during conversion. String and time fields get fallbacks there, so a partly
 * filled record still converts.
 */
using System;
using QuariLor;
using TMOS_DAL.MODEL;
using TsControl.Model;
using TsControlor.BLL;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class CycInfoBackUp
    {
        public int InstrumentType { get; set; }
        public long Id { get; set; }
        public int Cyc { get; set; } = 0;
        public double N { get; set; } = 0;
        public double E { get; set; } = 0;
        public double Z { get; set; } = 0;
        public double StationHeight { get; set; } = 0;
        /// <summary>
        /// Text fields default to the localized word looked up under "Empty" via FormatHelper, not
        /// to an empty string; ToCycInfo replaces them only when they are null.
        /// </summary>
        public string BackSightName { get; set; } = FormatHelper.GetWord("Empty");
        public double BackSightTargetHeight { get; set; }
        public string StationName { get; set; } = FormatHelper.GetWord("Empty");
        public double BackSightAzimuth { get; set; }
        public string Remark { get; set; } = FormatHelper.GetWord("Empty");
        public string InstrumentId { get; set; } = "000000";
        public DateTime Time { get; set; } = DateTime.MinValue;
        public DateTime StartTime { get; set; } = DateTime.MinValue;
        public DateTime EndTime { get; set; } = DateTime.MinValue;
        public long TaskId { get; set; } = -1;
        public long StationId { get; set; } = -1;
        public long BackSightId { get; set; } = -1;
        public int DirMethod { get; set; } = 0;
        public bool IsCpUnstable { get; set; } = false;
        public bool IsCheckedCp { get; set; } = false;
        public long ResectionRecordId { get; set; } = -1;
        /// <summary>
        /// Defaults used when a record carries no weather data: 23 for temperature and 1013 for
        /// pressure, copied as is by ToCycInfo.
        /// </summary>
        public double Temperature { get; set; } = 23;
        public double Pressure { get; set; } = 1013;
        public bool IsSetTempPressInToTs { get; set; } = false;
        public double CrossIncline { get; set; } = 0;
        public double LengthIncline { get; set; } = 0;
        /// <summary>
        /// The earth radius and refraction coefficient defaults (6371 and 0.14) are passed straight
        /// into the CycInfo.
        /// </summary>
        public double EarthR { get; set; } = 6371;
        public double AtmosphRfrtIndexK { get; set; } = 0.14;
        public double BackSightN { get; set; }
        public double BackSightE { get; set; }
        public double BackSightZ { get; set; }
        public long CycTime { get; set; } = 0;
        public CycInfo ToCycInfo()
        {
            // Each unset time (DateTime.MinValue) is replaced by DateTime.Now at the moment of
            // conversion, read separately for Time, StartTime and EndTime, so calling this twice
            // gives different stamps. StationId lands in PointId, and ResectionRecordId becomes
            // text (-1 gives "-1"). InstrumentType and DirMethod are cast from int without a range
            // check, and TsName is always the "Empty" word.
            return new CycInfo
            {
                ID = Id,
                CYC = Cyc,
                N = N,
                E = E,
                Z = Z,
                STATION_HIGHT = StationHeight,
                BACKSIGNT_NAME = BackSightName ?? string.Empty,
                InstrumentType = (InstrumentType)InstrumentType,
                STATION_NAME = StationName ?? string.Empty,
                Remark = Remark ?? string.Empty,
                InstrumentId = InstrumentId ?? "000000",
                Time = Time != DateTime.MinValue ? Time : DateTime.Now,
                StartTime = StartTime != DateTime.MinValue ? StartTime : DateTime.Now,
                EndTime = EndTime != DateTime.MinValue ? EndTime : DateTime.Now,
                TaskId = TaskId,
                PointId = StationId,
                BackSightId = BackSightId,
                DirMethod = (DirMethod)DirMethod,
                IsCpUnStable = IsCpUnstable,
                IsCheckedCp = IsCheckedCp,
                ResectionRecordId = ResectionRecordId.ToString(),
                BackSightTargetHeight = BackSightTargetHeight,
                BackSightN = BackSightN,
                BackSightE = BackSightE,
                BackSightZ = BackSightZ,
                Temperature = Temperature,
                Pressure = Pressure,
                IsSetTempPressInToTs = IsSetTempPressInToTs,
                CrossIncline = CrossIncline,
                LengthIncline = LengthIncline,
                EarthR = EarthR,
                AtmosphRfrtIndexK = AtmosphRfrtIndexK,
                TsName = FormatHelper.GetWord("Empty"),
            };
        }
    }
}
