/*
 * Per-cycle result for one observed point: its N/E/Z coordinates plus two displacement groups, the
 * Ac_ and This_ values and their spd rates. Each shown value carries ProAttribute metadata for
 * display name, order and unit. The class extends an adjustment result type, and most inherited
 * adjustment intermediates are overridden only to mark them Column(IsIgnore), so they pass
 * straight through to the base and never reach the table. SetThisVerZero clears the This_ group,
 * and SetAcVer carries the Ac_ group over from another record.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using ProAttribute = QuariLor.ProAttribute;
using System;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 观测对象数据
    /// </summary>
    public class BaseCycData : BaseAdjResult, ICoordinatePoint, ICoordinate, INE, IDentity
    {
        /// <summary>
        /// Identity key that FreeSql assigns on insert.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// Overridden only to attach display metadata; the value is still stored in the base class.
        /// Index 1 places it right after CYC, which has Index 0.
        /// </summary>
        [ProAttribute(DisplayName = "PointName", IsMajorProperty = true, Index = 1)]
        public override string POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }

        /// <summary>
        /// Defaults to -1 until a point id is assigned.
        /// </summary>
        public long PointId { get; set; } = -1;

        [ProAttribute(DisplayName = "CYC", IsMajorProperty = true, Index =0)]
        public int CYC { get; set; } = 0;


        /// <summary>
        /// Coordinates are tagged Unit.M, while the displacement fields below are tagged Unit.MM
        /// and the rates Unit.MMpd; whoever fills them must keep to these units.
        /// </summary>
        [ProAttribute(DisplayName = "N", IsMajorProperty = true, Index = 2, Unit = Unit.M)]
        public override double N { get => base.N; set => base.N = value; }
        [ProAttribute(DisplayName = "E", IsMajorProperty = true, Index = 3, Unit = Unit.M)]
        public override double E { get => base.E; set => base.E = value; }
        [ProAttribute(DisplayName = "Z", IsMajorProperty = true, Index = 4, Unit = Unit.M)]
        public override double Z { get => base.Z; set => base.Z = value; }


        /// <summary>
        /// The Ac_ fields form the group that SetAcVer copies wholesale; the trailing comments give
        /// each field's external naming pattern.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_Ac_dN", IsMajorProperty = true, Index = 5, Unit = Unit.MM)]
        public double Ac_dN { get; set; } = 0d;//01#_SpointName_3_Ac_dN
        [ProAttribute(DisplayName = "Cyc_Ac_dE", IsMajorProperty = true, Index = 6, Unit = Unit.MM)]
        public double Ac_dE { get; set; } = 0d;//02#_SpointName_3_Ac_dE
        [ProAttribute(DisplayName = "Cyc_Ac_dZ", IsMajorProperty = true, Index = 7, Unit = Unit.MM)]
        public double Ac_dZ { get; set; } = 0d;//03#_SpointName_3_Ac_dZ
        /// <summary>
        /// Obsolete and kept out of the table. It is nullable, unlike the other displacement
        /// fields, and neither helper method reads or writes it.
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public double? Ac_ThreeD { get; set; } = 0d;
        /// <summary>
        /// Not copied by SetAcVer, so it has to be set separately when accumulated values are
        /// carried over from another record.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_Ac_dNE", IsMajorProperty = true, Index = 8, Unit = Unit.MM)]
        public double Ac_dNE { get; set; } = 0d;//08#_SpointName_3_Ac_dNE

        /// <summary>
        /// The This_ components take display Index 9 to 12; SetThisVerZero clears the three axis
        /// values.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_This_dN", IsMajorProperty = true, Index = 9, Unit = Unit.MM)]
        public double This_dN { get; set; } = 0d;//11_SpointName_3_This_dN
        [ProAttribute(DisplayName = "Cyc_This_dE", IsMajorProperty = true, Index = 10, Unit = Unit.MM)]
        public double This_dE { get; set; } = 0d;//12_SpointName_3_This_dE
        [ProAttribute(DisplayName = "Cyc_This_dZ", IsMajorProperty = true, Index = 11, Unit = Unit.MM)]
        public double This_dZ { get; set; } = 0d;//13_SpointName_3_This_dZ
        /// <summary>
        /// Obsolete and not stored; SetThisVerZero leaves it unchanged.
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public double? This_ThreeD { get; set; } = 0d;
        /// <summary>
        /// Not cleared by SetThisVerZero, so after a reset it keeps its previous value unless it is
        /// set explicitly.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_This_dNE", IsMajorProperty = true, Index = 12, Unit = Unit.MM)]
        public double This_dNE { get; set; } = 0d;//18_SpointName_3_This_dNE

        /// <summary>
        /// 微小变形值
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_Ac_dNspd", IsMajorProperty = true, Index = 13, Unit = Unit.MMpd)]
        public double Ac_dNspd { get; set; } = 0d;//15_SpointName_3_Ac_dN_spd
        /// <summary>
        /// The Ac_ rate fields are copied by SetAcVer together with the Ac_ axis values.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_Ac_dEspd", IsMajorProperty = true, Index = 14, Unit = Unit.MMpd)]
        public double Ac_dEspd { get; set; } = 0d;//16_SpointName_3_Ac_dE_spd
        [ProAttribute(DisplayName = "Cyc_Ac_dZspd", IsMajorProperty = true, Index = 15, Unit = Unit.MMpd)]
        public double Ac_dZspd { get; set; } = 0d;//17_SpointName_3_Ac_dZ_spd

        /// <summary>
        /// The This_ rate fields are zeroed by SetThisVerZero together with the This_ axis values.
        /// </summary>
        [ProAttribute(DisplayName = "Cyc_This_dNspd", IsMajorProperty = true, Index = 16, Unit = Unit.MMpd)]
        public double This_dNspd { get; set; } = 0d;//21_SpointName_3_This_dN_spd
        [ProAttribute(DisplayName = "Cyc_This_dEspd", IsMajorProperty = true, Index = 17, Unit = Unit.MMpd)]
        public double This_dEspd { get; set; } = 0d;//22_SpointName_3_This_dE_spd
        [ProAttribute(DisplayName = "Cyc_This_dZspd", IsMajorProperty = true, Index = 18, Unit = Unit.MMpd)]
        public double This_dZspd { get; set; } = 0d;//23_SpointName_3_This_dZ_spd 


        /// <summary>
        /// Index 99 puts the timestamp last in display order. It is stored as a datetime column and
        /// starts as the local time at which the object was constructed, until it is assigned or
        /// loaded.
        /// </summary>
        [ProAttribute(DisplayName = "Time", IsMajorProperty = true, Index =99)]
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; } =DateTime.Now;

        /// <summary>
        /// From here on, each override only forwards to the base and adds Column(IsIgnore). These
        /// adjustment intermediates therefore live in memory only: they are neither written to nor
        /// read from the table, and after a load they hold whatever the base initializes.
        /// </summary>
        [Column(IsIgnore = true)]
        public override int IndexOfX { get => base.IndexOfX; set => base.IndexOfX = value; }
        [Column(IsIgnore = true)]
        public override int IndexOfY { get => base.IndexOfY; set => base.IndexOfY = value; }
        [Column(IsIgnore = true)]
        public override int IndexOfZ { get => base.IndexOfZ; set => base.IndexOfZ = value; }
        [Column(IsIgnore = true)]
        public override double dNToNoInteration { get => base.dNToNoInteration; set => base.dNToNoInteration = value; }
        [Column(IsIgnore = true)]
        public override double dEToNoInteration { get => base.dEToNoInteration; set => base.dEToNoInteration = value; }
        [Column(IsIgnore = true)]
        public override double dZToNoInteration { get => base.dZToNoInteration; set => base.dZToNoInteration = value; }

        /// <summary>
        /// The a-priori accuracies are likewise left out of storage.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double NPrioriAccuracy { get => base.NPrioriAccuracy; set => base.NPrioriAccuracy = value; }
        [Column(IsIgnore = true)]
        public override double EPrioriAccuracy { get => base.EPrioriAccuracy; set => base.EPrioriAccuracy = value; }
        [Column(IsIgnore = true)]
        public override double ZPrioriAccuracy { get => base.ZPrioriAccuracy; set => base.ZPrioriAccuracy = value; }
        [Column(IsIgnore = true)]
        public override int ChCount { get => base.ChCount; set => base.ChCount = value; }
        [Column(IsIgnore = true)]
        public override double dCorrectAzimuth { get => base.dCorrectAzimuth; set => base.dCorrectAzimuth = value; }
        [Column(IsIgnore = true)]
        public override double AzimuthApproximate { get => base.AzimuthApproximate; set => base.AzimuthApproximate = value; }
        [Column(IsIgnore = true)]
        public override double HarResidual { get => base.HarResidual; set => base.HarResidual = value; }
        [Column(IsIgnore = true)]
        public override double HarPar { get => base.HarPar; set => base.HarPar = value; }
        [Column(IsIgnore = true)]
        public override double Vhar { get => base.Vhar; set => base.Vhar = value; }
        [Column(IsIgnore = true)]
        public override double HDApproximate { get => base.HDApproximate; set => base.HDApproximate = value; }
        [Column(IsIgnore = true)]
        public override double HDResidual { get => base.HDResidual; set => base.HDResidual = value; }
        [Column(IsIgnore = true)]
        public override double Vhd { get => base.Vhd; set => base.Vhd = value; }
        [Column(IsIgnore = true)]
        public override double VDApproximate { get => base.VDApproximate; set => base.VDApproximate = value; }
        [Column(IsIgnore = true)]
        public override double VDResidual { get => base.VDResidual; set => base.VDResidual = value; }
        [Column(IsIgnore = true)]
        public override double Vvd { get => base.Vvd; set => base.Vvd = value; }
        /// <summary>
        /// Unknown-parameter fields, also kept out of storage.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double Xn { get => base.Xn; set => base.Xn = value; }
        [Column(IsIgnore = true)]
        public override double Xe { get => base.Xe; set => base.Xe = value; }
        [Column(IsIgnore = true)]
        public override double Xz { get => base.Xz; set => base.Xz = value; }
        [Column(IsIgnore = true)]
        public override double TargetHeight { get => base.TargetHeight; set => base.TargetHeight = value; }
        [Column(IsIgnore = true)]
        public override double AvgHD { get => base.AvgHD; set => base.AvgHD = value; }
        [Column(IsIgnore = true)]
        public override double AvgVD { get => base.AvgVD; set => base.AvgVD = value; }
        [Column(IsIgnore = true)]
        public override double AdjustAngle { get => base.AdjustAngle; set => base.AdjustAngle = value; }
        [Column(IsIgnore = true)]
        public override double OrglHD { get => base.OrglHD; set => base.OrglHD = value; }
        [Column(IsIgnore = true)]
        public override double OrglVD { get => base.OrglVD; set => base.OrglVD = value; }
        [Column(IsIgnore = true)]
        public override double HarAcc { get => base.HarAcc; set => base.HarAcc = value; }
        [Column(IsIgnore = true)]
        public override double VarAcc { get => base.VarAcc; set => base.VarAcc = value; }
        [Column(IsIgnore = true)]
        public override double SdAcc { get => base.SdAcc; set => base.SdAcc = value; }

        [Column(IsIgnore = true)]
        public override double CurvatureReftCorrection { get => base.CurvatureReftCorrection; set => base.CurvatureReftCorrection = value; }

        /// <summary>
        /// The setter stays protected, as in the base; only the ignore attribute is added.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double OrglAdjustAngle { get => base.OrglAdjustAngle; protected set => base.OrglAdjustAngle = value; }

        /// <summary>
        /// Whether the point is a station is not persisted either, so it has to be reset after a
        /// load if the caller needs it.
        /// </summary>
        [Column(IsIgnore = true)]
        public override bool IsStation { get => base.IsStation; set => base.IsStation = value; }

        /// <summary>
        /// Accuracy results are not stored with the cycle data.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double AccX { get => base.AccX; set => base.AccX = value; }
        [Column(IsIgnore = true)]
        public override double AccY { get => base.AccY; set => base.AccY = value; }
        [Column(IsIgnore = true)]
        public override double AccZ { get => base.AccZ; set => base.AccZ = value; }
        [Column(IsIgnore = true)]
        public override double AccXy { get => base.AccXy; set => base.AccXy = value; }

        /// <summary>
        /// Error-ellipse values are kept out of storage as well.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double EllipseAzimuth { get => base.EllipseAzimuth; set => base.EllipseAzimuth = value; }
        [Column(IsIgnore = true)]
        public override double EllipseE { get => base.EllipseE; set => base.EllipseE = value; }
        [Column(IsIgnore = true)]
        public override double EllipseF { get => base.EllipseF; set => base.EllipseF = value; }



        /// <summary>
        /// Zeroes the three This_ axis values and their three rates. This_dNE and This_ThreeD are
        /// left untouched. The method is virtual, so subclasses can clear additional fields.
        /// </summary>
        public virtual void SetThisVerZero()
        {
            This_dN = 0d;
            This_dE = 0d;
            This_dZ = 0d;

            This_dNspd = 0d;
            This_dEspd = 0d;
            This_dZspd = 0d;
        }
        /// <summary>
        /// Copies the three Ac_ axis values and their three rates from lst. Ac_dNE and Ac_ThreeD
        /// are not copied, and passing null throws on the first read.
        /// </summary>
        public virtual void SetAcVer(BaseCycData lst)
        {
            this.Ac_dN = lst.Ac_dN;
            this.Ac_dE = lst.Ac_dE;
            this.Ac_dZ = lst.Ac_dZ;

            this.Ac_dNspd = lst.Ac_dNspd;
            this.Ac_dEspd = lst.Ac_dEspd;
            this.Ac_dZspd = lst.Ac_dZspd;
        }
    }
}
