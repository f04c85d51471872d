/*
 * A per-cycle point record that extends Cyc and exposes its values through the adjustment and
 * variation interfaces it implements. Constructors seed it from an initial point, a CycInfo, an
 * adjustment result or approximate values. SetProperties first copies the fields shared by every
 * BaseAdjResult. It then copies the Cyc-specific fields when the source is a Cyc, and the day
 * counts when it is a CulCyc, returning the instance so calls can be chained. The explicit
 * interface members forward to the inherited members of the same names, so interface callers and
 * direct callers read and write the same values.
 */
namespace TMOS_BLL.Model
{
    using QuariLor;
    using QuariLor.TraverseNet.Adjust;
    using TMOS_BLL.Model.MathMethod;
    using TMOS_DAL.MODEL;

    public class CulCyc : Cyc,
                          IAdjData,
                          IHarAdjData,
                          IHDAdjData,
                          IVDAdjData,
                          IThisVariation,
                          IBaseVariationPoint,
                          IAcVariation,
                          IQusasiSteadyReferCoord
    {
        /// <summary>
        /// Both day gaps default to 1. In this class only SetProperties from another CulCyc changes
        /// them.
        /// </summary>
        public int DaysToLastCyc { get; set; } = 1;

        public int DaysToBaseCyc { get; set; } = 1;

        public CulCyc()
            : base()
        {
        }

        /// <summary>
        /// Takes coordinates, the point's ID as PointId, and its name. All other fields keep their
        /// defaults.
        /// </summary>
        public CulCyc(IAdjIniPoint st)
            : base()
        {
            this.N = st.N;
            this.E = st.E;
            this.Z = st.Z;
            this.PointId = st.ID;
            this.POINT_NAME = st.POINT_NAME;
        }

        /// <summary>
        /// The CycInfo's STATION_NAME becomes this record's POINT_NAME. Its cycle number and
        /// PointId are carried over.
        /// </summary>
        public CulCyc(TMOS_DAL.MODEL.CycInfo st)
        {
            this.N = st.N;
            this.E = st.E;
            this.Z = st.Z;
            this.PointId = st.PointId;
            this.CYC = st.CYC;
            this.POINT_NAME = st.STATION_NAME;
        }

        /// <summary>
        /// Works in three steps, each for a narrower source type. The Cyc step repeats some
        /// assignments from the first step (the ellipse values, StationName, IsStation,
        /// IsControlPoint) with values read from the same source object.
        /// </summary>
        public CulCyc SetProperties(BaseAdjResult p)
        {
            this.AccX = p.AccX;
            this.AccXy = p.AccXy;
            this.AccY = p.AccY;
            this.AccZ = p.AccZ;
            this.E = p.E;
            this.EllipseAzimuth = p.EllipseAzimuth;
            this.EllipseE = p.EllipseE;
            this.EllipseF = p.EllipseF;
            this.IsControlPoint = p.IsControlPoint;
            this.N = p.N;
            this.POINT_NAME = p.POINT_NAME;
            this.Xe = p.Xe;
            this.Xn = p.Xn;
            this.Xz = p.Xz;
            this.Z = p.Z;
            this.StationName = p.StationName;
            this.IsStation = p.IsStation;

            // 根据类型继续求参
            if (p is Cyc cycData)
            {
                this.Z_NoProjection = cycData.Z_NoProjection;

                this.CYC = cycData.CYC;

                this.AvgVar = cycData.AvgVar;

                // 平均方向
                this.AvgHar = cycData.AvgHar;

                this.dAvgHar = cycData.dAvgHar;

                this.dAvgVar = cycData.dAvgVar;

                this.dAvgSD = cycData.dAvgSD;

                // 平距
                this.AvgHD = cycData.AvgHD;

                this.AvgVD = cycData.AvgVD;

                this.AdjustAngle = cycData.AdjustAngle;

                this.Ac_dAvgHar = cycData.Ac_dAvgHar;

                this.Ac_dAvgSd = cycData.Ac_dAvgSd;

                this.Ac_dAvgVar = cycData.Ac_dAvgVar;

                this.Ac_dE = cycData.Ac_dE;

                this.Ac_dEspd = cycData.Ac_dEspd;

                this.Ac_dE_NoProjection = cycData.Ac_dE_NoProjection;

                this.Ac_dN = cycData.Ac_dN;

                this.Ac_dNE = cycData.Ac_dNE;

                this.Ac_dNspd = cycData.Ac_dNspd;

                this.Ac_dN_NoProjection = cycData.Ac_dN_NoProjection;

                this.Ac_dZ = cycData.Ac_dZ;

                this.Ac_dZspd = cycData.Ac_dZspd;

                this.Ac_dZ_NoProjection = cycData.Ac_dZ_NoProjection;

                // 概略方位角
                this.AzimuthApproximate = cycData.AzimuthApproximate;

                this.ChCount = cycData.ChCount;

                // 校正后的定向角字段
                this.CorrectAzimuth = cycData.CorrectAzimuth;

                this.CurvatureReftCorrection = cycData.CurvatureReftCorrection;

                this.dAvgZeroAng = cycData.dAvgZeroAng;

                this.dCorrectAzimuth = cycData.dCorrectAzimuth;

                this.dEToNoInteration = cycData.dEToNoInteration;

                this.dNToNoInteration = cycData.dNToNoInteration;

                this.dZToNoInteration = cycData.dZToNoInteration;

                // 椭圆方位角字段
                this.EllipseAzimuth = cycData.EllipseAzimuth;

                // 椭圆长轴字段
                this.EllipseE = cycData.EllipseE;

                // 椭圆短轴字段
                this.EllipseF = cycData.EllipseF;

                // 加密代码
                this.EncrypCode = cycData.EncrypCode;

                this.EPrioriAccuracy = cycData.EPrioriAccuracy;

                this.E_NoProjection = cycData.E_NoProjection;

                this.HarAcc = cycData.HarAcc;

                this.HarPar = cycData.HarPar;

                this.HarResidual = cycData.HarResidual;

                this.HDApproximate = cycData.HDApproximate;

                this.HDResidual = cycData.HDResidual;

                this.NPrioriAccuracy = cycData.NPrioriAccuracy;

                this.N_NoProjection = cycData.N_NoProjection;

                this.OrglAdjustAngle = cycData.OrglAdjustAngle;

                this.OrglAdjustAngle = cycData.OrglAdjustAngle;

                this.PointId = cycData.PointId;

                // 任务编号
                this.TaskId = cycData.TaskId;

                // 目标高
                this.TargetHeight = cycData.TargetHeight;

                // 测站编号
                this.StationId = cycData.StationId;

                // 测站名称
                this.StationName = cycData.StationName;

                this.IsStation = cycData.IsStation;

                this.IsStationPoint = cycData.IsStationPoint;

                this.IsControlPoint = cycData.IsControlPoint;

                this.IsThQsControlPoint = cycData.IsThQsControlPoint;

                this.IsVerControlPoint = cycData.IsVerControlPoint;

                // Overwrites the AvgHD and AvgVD copied earlier. Both are recomputed by
                // AngCoordCaculater from the source's dAvgSD and dAvgVar instead of being taken
                // from the source's stored averages.
                this.AvgHD = AngCoordCaculater.GetHD(cycData.dAvgSD, cycData.dAvgVar);

                this.AvgVD = AngCoordCaculater.GetVD(cycData.dAvgSD, cycData.dAvgVar);

                this.OrglHD = cycData.OrglHD;

                this.OrglVD = cycData.OrglVD;

                this.Time = cycData.Time;

                this.This_dN = cycData.This_dN;
                this.This_dE = cycData.This_dE;
                this.This_dZ = cycData.This_dZ;

                this.This_dN_NoProjection = cycData.This_dN_NoProjection;
                this.This_dE_NoProjection = cycData.This_dE_NoProjection;
                this.This_dZ_NoProjection = cycData.This_dZ_NoProjection;
            }

            // A CulCyc is also a Cyc, so a CulCyc source passes through both blocks, and this one
            // adds the day gaps.
            if (p is CulCyc CulCycData)
            {
                this.DaysToBaseCyc = CulCycData.DaysToBaseCyc;
                this.DaysToLastCyc = CulCycData.DaysToLastCyc;
            }

            return this;
        }

        /// <summary>
        /// Delegates entirely to SetProperties. Its returned reference is the instance under
        /// construction and is ignored.
        /// </summary>
        public CulCyc(BaseAdjResult p)
        {
            this.SetProperties(p);
        }

        /// <summary>
        /// Priori accuracies become the accuracy fields, with N mapped to AccX and E to AccY. AccXy
        /// is their product: for example, NPrioriAccuracy 0.002 and EPrioriAccuracy 0.003 give
        /// AccXy 0.000006.
        /// </summary>
        public CulCyc(BaseApproximateValue p)
        {
            this.AccX = p.NPrioriAccuracy;
            this.AccXy = p.EPrioriAccuracy * p.NPrioriAccuracy;
            this.AccY = p.EPrioriAccuracy;
            this.AccZ = p.ZPrioriAccuracy;
            this.E = p.E;
            this.IsControlPoint = p.IsControlPoint;
            this.N = p.N;
            this.POINT_NAME = p.POINT_NAME;
            this.Z = p.Z;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of every field. AvgHD and AvgVD are then assigned
        /// again through their setters only when OrglHD or OrglVD is non-zero. AdjustAngle is
        /// assigned again only when OrglAdjustAngle is positive.
        /// </summary>
        public virtual CulCyc Clone()
        {
            var newCyc = (CulCyc)this.MemberwiseClone();

            if (this.OrglHD != 0)
            {
                newCyc.AvgHD = this.AvgHD;
            }

            if (this.OrglVD != 0)
            {
                newCyc.AvgVD = this.AvgVD;
            }

            if (this.OrglAdjustAngle > 0)
            {
                newCyc.AdjustAngle = this.AdjustAngle;
            }

            return newCyc;
        }

        /// <summary>
        /// Serves interface callers with the class's own Clone, so they receive a CulCyc typed as
        /// IQusasiSteadyReferCoord.
        /// </summary>
        IQusasiSteadyReferCoord IQusasiSteadyReferCoord.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// The IThisVariation members below read and write the inherited This_* members of the same
        /// names and add no logic.
        /// </summary>
        double IThisVariation.This_dN
        {
            get => this.This_dN; set => this.This_dN = value;
        }

        double IThisVariation.This_dE
        {
            get => this.This_dE; set => this.This_dE = value;
        }

        double IThisVariation.This_dZ
        {
            get => this.This_dZ; set => this.This_dZ = value;
        }

        double IThisVariation.This_dNspd
        {
            get => this.This_dNspd; set => this.This_dNspd = value;
        }

        double IThisVariation.This_dEspd
        {
            get => this.This_dEspd; set => this.This_dEspd = value;
        }

        double IThisVariation.This_dZspd
        {
            get => this.This_dZspd; set => this.This_dZspd = value;
        }

        double IThisVariation.This_dNE
        {
            get => this.This_dNE; set => this.This_dNE = value;
        }

        double IThisVariation.This_dAvgHar
        {
            get => this.This_dAvgHar; set => this.This_dAvgHar = value;
        }

        double IThisVariation.This_dAvgVar
        {
            get => this.This_dAvgVar; set => this.This_dAvgVar = value;
        }

        double IThisVariation.This_dAvgSd
        {
            get => this.This_dAvgSd; set => this.This_dAvgSd = value;
        }

        /// <summary>
        /// IAcVariation members forward one-to-one to the inherited Ac_* members.
        /// </summary>
        double IAcVariation.Ac_dN { get => this.Ac_dN; set => this.Ac_dN = value; }
        double IAcVariation.Ac_dE { get => this.Ac_dE; set => this.Ac_dE = value; }
        double IAcVariation.Ac_dZ { get => this.Ac_dZ; set => this.Ac_dZ = value; }
        double IAcVariation.Ac_dNspd { get => this.Ac_dNspd; set => this.Ac_dNspd = value; }
        double IAcVariation.Ac_dEspd { get => this.Ac_dEspd; set => this.Ac_dEspd = value; }
        double IAcVariation.Ac_dZspd { get => this.Ac_dZspd; set => this.Ac_dZspd = value; }
        double IAcVariation.Ac_dNE { get => this.Ac_dNE; set => this.Ac_dNE = value; }
        double IAcVariation.Ac_dAvgHar { get => this.Ac_dAvgHar; set => this.Ac_dAvgHar = value; }
        double IAcVariation.Ac_dAvgVar { get => this.Ac_dAvgVar; set => this.Ac_dAvgVar = value; }
        double IAcVariation.Ac_dAvgSd { get => this.Ac_dAvgSd; set => this.Ac_dAvgSd = value; }

        /// <summary>
        /// IBaseVariationPoint's unprojected coordinates forward to the inherited *_NoProjection
        /// members.
        /// </summary>
        double IBaseVariationPoint.N_NoProjection {
            get => this.N_NoProjection; set => this.N_NoProjection = value;
        }

        double IBaseVariationPoint.E_NoProjection {
            get => this.E_NoProjection; set => this.E_NoProjection = value;
        }

        double IBaseVariationPoint.Z_NoProjection {
            get => this.Z_NoProjection; set => this.Z_NoProjection = value;
        }
    }
}
