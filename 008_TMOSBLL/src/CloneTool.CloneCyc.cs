using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
    {
        public static I Clone<I>(this Cyc model) where I : Cyc, new()
        {
            I newModel = new I();
            newModel.AvgHar = model.AvgHar;
            newModel.CorrectAzimuth = model.CorrectAzimuth;
            newModel.AvgVar = model.AvgVar;
            newModel.dCorrectAzimuth = model.dCorrectAzimuth;
            newModel.dAvgSD = model.dAvgSD;
            newModel.dAvgHar = model.dAvgHar;
            newModel.dAvgVar = model.dAvgVar;
            newModel.dAvgZeroAng = model.dAvgZeroAng;
            newModel.IsControlPoint = model.IsControlPoint;
            newModel.IsAcQsControlPoint = model.IsAcQsControlPoint;
            newModel.IsThQsControlPoint = model.IsThQsControlPoint;
            newModel.IsStationPoint = model.IsStationPoint;
            newModel.This_dAvgHar = model.This_dAvgHar;
            newModel.This_dAvgVar = model.This_dAvgVar;
            newModel.This_dAvgSd = model.This_dAvgSd;
            newModel.Ac_dAvgHar = model.Ac_dAvgHar;
            newModel.Ac_dAvgVar = model.Ac_dAvgVar;
            newModel.Ac_dAvgSd = model.Ac_dAvgSd;
            newModel.AccXy = model.AccXy;
            newModel.AccZ = model.AccZ;
            newModel.SpdN = model.SpdN;
            newModel.SpdE = model.SpdE;
            newModel.SpdZ = model.SpdZ;
            // TaskId and StationId are carried over unchanged, so the clone stays tied to the same
            // task and station as the source.
            newModel.TaskId = model.TaskId;
            newModel.N_NoProjection = model.N_NoProjection;
            newModel.E_NoProjection = model.E_NoProjection;
            newModel.Z_NoProjection = model.Z_NoProjection;
            newModel.Ac_dN_NoProjection = model.Ac_dN_NoProjection;
            newModel.Ac_dE_NoProjection = model.Ac_dE_NoProjection;
            newModel.Ac_dZ_NoProjection = model.Ac_dZ_NoProjection;
            newModel.This_dN_NoProjection = model.This_dN_NoProjection;
            newModel.This_dE_NoProjection = model.This_dE_NoProjection;
            newModel.This_dZ_NoProjection = model.This_dZ_NoProjection;
            // When a property holds a reference type, the clone and the source end up sharing that
            // one instance, since each line copies only the reference.
            newModel.StationId = model.StationId;
            newModel.IsHistoryData = model.IsHistoryData;
            newModel.IsKnowEdge = model.IsKnowEdge;
            newModel.EncrypCode = model.EncrypCode;
            newModel.SourceCyc = model.SourceCyc;
            // ID is copied as is rather than regenerated. Code that stores or looks up records by
            // ID will treat the clone and its source as the same record unless it sets a new
            // value.
            newModel.ID = model.ID;
            newModel.PointId = model.PointId;
            newModel.CYC = model.CYC;
            newModel.POINT_NAME = model.POINT_NAME;
            newModel.N = model.N;
            newModel.E = model.E;
            newModel.Z = model.Z;
            newModel.Ac_dN = model.Ac_dN;
            newModel.Ac_dE = model.Ac_dE;
            newModel.Ac_dZ = model.Ac_dZ;
            newModel.Ac_dNE = model.Ac_dNE;
            newModel.This_dN = model.This_dN;
            newModel.This_dE = model.This_dE;
            newModel.This_dZ = model.This_dZ;
            newModel.This_dNE = model.This_dNE;
            newModel.Ac_dNspd = model.Ac_dNspd;
            newModel.Ac_dEspd = model.Ac_dEspd;
            newModel.Ac_dZspd = model.Ac_dZspd;
            newModel.This_dNspd = model.This_dNspd;
            newModel.This_dEspd = model.This_dEspd;
            newModel.This_dZspd = model.This_dZspd;
            newModel.Time = model.Time;
            newModel.IndexOfX = model.IndexOfX;
            newModel.IndexOfY = model.IndexOfY;
            newModel.IndexOfZ = model.IndexOfZ;
            newModel.dNToNoInteration = model.dNToNoInteration;
            newModel.dEToNoInteration = model.dEToNoInteration;
            newModel.dZToNoInteration = model.dZToNoInteration;
            newModel.NPrioriAccuracy = model.NPrioriAccuracy;
            newModel.EPrioriAccuracy = model.EPrioriAccuracy;
            newModel.ZPrioriAccuracy = model.ZPrioriAccuracy;
            newModel.ChCount = model.ChCount;
            newModel.AzimuthApproximate = model.AzimuthApproximate;
            newModel.HarResidual = model.HarResidual;
            newModel.HarPar = model.HarPar;
            newModel.Vhar = model.Vhar;
            newModel.HDApproximate = model.HDApproximate;
            newModel.HDResidual = model.HDResidual;
            newModel.Vhd = model.Vhd;
            newModel.VDApproximate = model.VDApproximate;
            newModel.VDResidual = model.VDResidual;
            newModel.Vvd = model.Vvd;
            newModel.Xn = model.Xn;
            newModel.Xe = model.Xe;
            newModel.Xz = model.Xz;
            newModel.TargetHeight = model.TargetHeight;
            newModel.AvgHD = model.AvgHD;
            newModel.AvgVD = model.AvgVD;
            newModel.AdjustAngle = model.AdjustAngle;
            newModel.OrglHD = model.OrglHD;
            newModel.OrglVD = model.OrglVD;
            newModel.HarAcc = model.HarAcc;
            newModel.VarAcc = model.VarAcc;
            newModel.SdAcc = model.SdAcc;
            // From here to the end the copies follow the same pattern. When a new property is
            // added to Cyc, a line must be added here as well, or clones will silently lose that
            // value.
            newModel.CurvatureReftCorrection = model.CurvatureReftCorrection;
            newModel.IsStation = model.IsStation;
            newModel.AccX = model.AccX;
            newModel.AccY = model.AccY;
            newModel.EllipseAzimuth = model.EllipseAzimuth;
            newModel.EllipseE = model.EllipseE;
            newModel.EllipseF = model.EllipseF;
            newModel.IsVerControlPoint = model.IsVerControlPoint;
            newModel.StationName = model.StationName;
            // The clone's static type is I, so callers can use the derived members without
            // casting.
            return newModel;
        }
    }
}
