/*
 * Stores one raw observation (station and point, face, horizontal and vertical reading with its
 * DMS text, slope distance, accuracies, inclines, coordinates and difference values) and converts
 * it into an OriginalData with ToOriginalData. The conversion copies fields one to one. Where
 * stored values are missing, it fills in a time, text defaults and a TimeSpent sentinel.
 */
using System;
using QuariLor;
using TMOS_DAL.MODEL;
using TsControlor.CMD;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class OriginalDataBackUp
    {
        public string StationName { get; set; } = FormatHelper.GetWord("Empty");
        public int Ch { get; set; } = 0;
        public string PointName { get; set; } = FormatHelper.GetWord("Empty");
        public double Har { get; set; } = 0;
        public double Var { get; set; } = 0;
        public double SD { get; set; } = 0;
        /// <summary>
        /// When SearchTime is left at DateTime.MinValue, it is replaced by DateTime.Now during
        /// conversion, so the restored time is the conversion time.
        /// </summary>
        public DateTime SearchTime { get; set; } = DateTime.MinValue;
        public double HarAcc { get; set; } = 0;
        public double VarAcc { get; set; } = 0;
        public double SdAcc { get; set; } = 0;

        public long StationId { get; set; } = -1;
        public double TargetHeight { get; set; } = 0;

        /// <summary>
        /// HarDms and VarDms become POINT_HAR and POINT_VAR, with null turned into "0.0000", the
        /// same text as the default.
        /// </summary>
        public string HarDms { get; set; } = "0.0000";
        public string VarDms { get; set; } = "0.0000";
        public double CrossIncl { get; set; } = 0;
        //度盘倾斜引起的LengthOffset误差修正
        public double LenIncl { get; set; } = 0;
        //所属任务
        public long TaskId { get; set; } = -1;
        public long PointId { get; set; } = -1;
        public int Cyc { get; set; } = 0;
        public double DN { get; set; } = 0;
        public double DE { get; set; } = 0;
        public double DZ { get; set; } = 0;
        public double DSD { get; set; } = 0;
        public double DoubleC { get; set; } = 0;
        public double IndexError { get; set; } = 0;
        public double LRdSd { get; set; } = 0;
        public double MaxHarDiff { get; set; } = 0;
        public double MaxVarDiff { get; set; } = 0;
        public double MaxSdDiff { get; set; } = 0;
        /// <summary>
        /// A TimeSpent of zero or less is written out as -1: 0 or -3 gives -1, while 12.5 stays
        /// 12.5.
        /// </summary>
        public double TimeSpent { get; set; } = 0;
        /// <summary>
        /// Face is cast to TMC_FACE without any range check, so an int outside the enum is passed
        /// on as that raw value.
        /// </summary>
        public int Face { get; set; } = 0;
        public double N { get; set; } = 0;
        public double E { get; set; } = 0;
        public double Z { get; set; } = 0;
        /// <summary>
        /// EncrypCode defaults to the "Empty" word, but a null one converts to an empty string, so
        /// the two cases come out differently.
        /// </summary>
        public string EncrypCode { get; set; } = FormatHelper.GetWord("Empty");
        public bool IsExcluded { get; set; } = false;
        /// <summary>
        /// SuppleFromId and the other ids default to -1 and are copied unchanged.
        /// </summary>
        public long SuppleFromId { get; set; } = -1;

        public long Id { get; set; }

        public OriginalData ToOriginalData()
        {
            var baseOriginalData = new OriginalData
            {
                StationName = StationName,
                CH = Ch,
                POINT_NAME = PointName,
                Har = Har,
                Var = Var,
                SD = SD,
                SEARCH_TIME = SearchTime != DateTime.MinValue ? SearchTime : DateTime.Now,
                HarAcc = HarAcc,
                VarAcc = VarAcc,
                SdAcc = SdAcc,
                StationId = StationId,
                TargetHeight = TargetHeight,
                POINT_HAR = HarDms ?? "0.0000",
                POINT_VAR = VarDms ?? "0.0000",
                CrossIncl = CrossIncl,
                LenIncl = LenIncl,
                ID = Id,
                TaskId = TaskId,
                PointId = PointId,
                CYC = Cyc,
                dN = DN,
                dE = DE,
                dZ = DZ,
                N = N,
                E = E,
                Z = Z,
                IsExcluded = IsExcluded,
                SuppleFromId = SuppleFromId,
                EncrypCode = EncrypCode ?? string.Empty,
                dSD = DSD,
                DoubleC = DoubleC,
                LRdSd = LRdSd,
                MaxHarDiff = MaxHarDiff,
                MaxVarDiff = MaxVarDiff,
                MaxSdDiff = MaxSdDiff,
                TimeSpent = TimeSpent > 0 ? TimeSpent : -1,
                IndexError = IndexError,
                Face = (TMC_FACE)Face,
            };

            return baseOriginalData;
        }
    }
}
