/*
 * Carries one cycle's per-point result as a plain property bag: identity (point, station, task),
 * averaged directions and distance, projected and NoProjection N/E/Z coordinates, accuracies, and
 * paired Thisd/Acd and Spd values. It has no conversion method and computes nothing, so every
 * value stays as assigned, and GetSourceCyc only hands back CycNum.
 */
using System;
using TsControlor.BLL;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class CycBackUp
    {
        public long Id { get; set; }
        /// <summary>
        /// CycNum, PointId, StationId and TaskId default to -1, so a record whose fields were never
        /// set can be told apart from one holding a real cycle 0 or id 0.
        /// </summary>
        public int CycNum { get; set; } = -1;
        public long PointId { get; set; } = -1;
        public string PointName { get; set; }
        public bool IsKnowEdge { get; set; }
        public double DAvgSD { get; set; } = 0;
        public string CorrectAzimuthDms { get; set; } = "";
        public string StationName { get; set; } = "";
        public double DAvgHar { get; set; } = 0;
        public double DAvgZeroAng { get; set; } = 0;
        public string AvgVarDms { get; set; } = "0.0000";
        public string AvgHarDms { get; set; } = "0.0000";
        public double DAvgVar { get; set; } = 0;
        public double AccXy { get; set; } = 0;
        public double AccZ { get; set; } = 0;
        public double N { get; set; } = 0;
        public double E { get; set; } = 0;
        public double Z { get; set; } = 0;
        public bool IsControlPoint { get; set; } = false;
        public long StationId { get; set; } = -1;
        public bool IsStation { get; set; } = false;
        public double NNoProjection { get; set; } = 0;
        public double ENoProjection { get; set; } = 0;
        public double ZNoProjection { get; set; } = 0;

        /// <summary>
        /// Returns CycNum unchanged, so it yields -1 on a record whose CycNum was never set.
        /// </summary>
        public int GetSourceCyc() => CycNum;

        public int CalMethod { get; set; } = 0;
        public bool IsVerControlPoint { get; set; } = false;

        /// <summary>
        /// The Thisd and Acd groups, the Spd values and the NoProjection coordinates are separate
        /// stored fields; nothing here derives one from another, so each must be filled on its own.
        /// </summary>
        public double ThisdAvgHar { get; set; } = 0;
        public double ThisdAvgVar { get; set; } = 0;
        public double ThisdAvgSd { get; set; } = 0;
        public double AcdAvgHar { get; set; } = 0;
        public double AcdAvgVar { get; set; } = 0;
        public double AcdAvgSd { get; set; } = 0;
        public double AcdN { get; set; } = 0;
        public double AcdE { get; set; } = 0;
        public double AcdZ { get; set; } = 0;
        public double AcdNE { get; set; } = 0;
        public double ThisdN { get; set; } = 0;
        public double ThisdE { get; set; } = 0;
        public double ThisdZ { get; set; } = 0;
        public double ThisdNE { get; set; } = 0;
        public double AcdNSpd { get; set; } = 0;
        public double AcdESpd { get; set; } = 0;
        public double AcdZSpd { get; set; } = 0;
        public double ThisdNSpd { get; set; } = 0;
        public double ThisdESpd { get; set; } = 0;
        public double ThisdZSpd { get; set; } = 0;
        public double AcdNNoProjection { get; set; } = 0;
        public double AcdENoProjection { get; set; } = 0;
        public double AcdZNoProjection { get; set; } = 0;
        public double ThisdNNoProjection { get; set; } = 0;
        public double ThisdENoProjection { get; set; } = 0;
        public double ThisdZNoProjection { get; set; } = 0;
        public long TaskId { get; set; } = -1;
        public DateTime Time { get; set; } = DateTime.MinValue;
        public bool IsHistoryData { get; set; } = false;
        public double SpdN { get; set; }
        public double SpdE { get; set; }
        public double SpdZ { get; set; }
    }
}
