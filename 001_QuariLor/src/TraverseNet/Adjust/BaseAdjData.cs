/*
 * Holds one station-to-target observation through a traverse adjustment: the averaged angles and
 * distances, their approximate values, residuals and corrections, the adjusted N/E/Z coordinates
 * with their accuracies and error ellipse, and per-observation measurement accuracies. The AvgHD
 * and AvgVD setters record the first nonzero value they receive in OrglHD and OrglVD. The
 * AdjustAngle setter records its first value in OrglAdjustAngle. Later corrections can therefore
 * overwrite the working values while the unadjusted ones stay readable.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class BaseAdjData : IAdjData, ICoordinate, IErrorEllipse
    {
        /// <summary>
        /// Averaged distance from which the simulator derives AvgHD and AvgVD together with
        /// dAvgVar; the simulator stores it in meters.
        /// </summary>
        public virtual double dAvgSD { get; set; } = 0;
        [Description("测回数")]
        public virtual int ChCount { get; set; } = 1;
        /// <summary>方位角，方位角改正后的值</summary>
        [Description("方位角，方位角改正后的值")]
        public virtual double dCorrectAzimuth { get; set; } = 0;


        #region 测量字段
        /// <summary>测站名称 A</summary>
        public virtual string StationName { get; set; } = string.Empty;
        public virtual double dAvgHar { get; set; } = 0;
        /// <summary>方位角近似值</summary>
        [Description("方位角近似值")]
        public virtual double AzimuthApproximate { get; set; } = 0;
        /// <summary>观测值与近似值的差</summary>
        [Description("水平角残差")]
        public virtual double HarResidual { get; set; } = 0;
        /// <summary>角度参数</summary>
        [Description("角度参数")]
        public virtual double HarPar { get; set; } = 0;
        /// <summary>水平角度改正数，单位秒</summary>
        [Description("水平角度改正数，单位秒")]
        public virtual double Vhar { get; set; } = 0;
        /// <summary>
        ///  归零角均值
        /// </summary>
        [Description(" 归零角均值")]
        public virtual double dAvgZeroAng { get; set; } = 0;


        /// <summary>水平距离近似值</summary>
        [Description("水平距离近似值")]
        public virtual double HDApproximate { get; set; } = 0;
        /// <summary>观测值与近似值的差</summary>
        [Description("水平距离残差")]
        public virtual double HDResidual { get; set; } = 0;

        /// <summary>距离改正数</summary>
        [Description("水平距离改正数")]
        public virtual double Vhd { get; set; } = 0;

        #endregion

        /// <summary>
        /// 平均垂直角度
        /// </summary>
        public virtual double dAvgVar { get; set; } = 0;
        /// <summary>垂直距离近似值</summary>
        [Description("垂直距离近似值")]
        public virtual double VDApproximate { get; set; } = 0;
        /// <summary>观测值与近似值的差</summary>
        [Description("垂直距离残差")]
        public virtual double VDResidual { get; set; } = 0;
        /// <summary>距离改正数</summary>
        [Description("垂直距离改正数")]
        public virtual double Vvd { get; set; } = 0;
        /// <summary>N方向近似坐标改正数</summary>
        [Description("N方向近似坐标改正数")]
        public virtual double Xn { get; set; } = 0;
        /// <summary>E方向方向近似坐标改正数</summary>
        [Description("E方向近似坐标改正数")]
        public virtual double Xe { get; set; } = 0;
        /// <summary>H方向近似坐标改正数</summary>
        [Description("Z方向近似坐标改正数")]
        public virtual double Xz { get; set; } = 0;

        /// <summary> N方向精度 </summary>
        [Description("N方向精度")]
        public virtual double AccX { get; set; } = 0;
        /// <summary>E 方向精度</summary>
        [Description("E方向精度")]
        public virtual double AccY { get; set; } = 0;
        /// <summary>xy精度</summary>
        [Description("水平精度")]
        public virtual double AccXy { get; set; } = 0;

        /// <summary>高程精度</summary>
        [Description("Z方向精度")]
        public virtual double AccZ { get; set; } = 0;

        /// <summary>
        /// N坐标
        /// </summary>
        public virtual double N { get; set; } = 0;

        /// <summary>
        /// E坐标
        /// </summary>
        public virtual double E { get; set; } = 0;
        public virtual double Z { get; set; } = 0;
        /// <summary>误差椭圆E轴(长轴)</summary>
        [Description("误差椭圆E轴(长轴)")]
        public virtual double EllipseE { get; set; } = 0;
        /// <summary>误差椭圆F轴(短轴)</summary>
        [Description("误差椭圆F轴(短轴)")]
        public virtual double EllipseF { get; set; } = 0;
        /// <summary>E轴(长轴)方位角</summary>
        [Description("E轴(长轴)方位角")]
        public virtual double EllipseAzimuth { get; set; } = 0;

        public virtual string POINT_NAME { get; set; } = string.Empty;


        public virtual bool IsControlPoint { get; set; } = false;

        public virtual double TargetHeight { get; set; } = 0;





        /// <summary>
        /// Working distances and angle, written only through the AvgHD, AvgVD and AdjustAngle
        /// setters so the originals get captured.
        /// </summary>
        double avgHD = 0;
        double avgVD = 0;
        /// <summary>
        /// -1 means "not captured yet"; the protected setter leaves only this class and derived
        /// classes able to change it.
        /// </summary>
        [Description("用于平差的角度，未进行任何改正的值")]
        public virtual double OrglAdjustAngle { get; protected set; } = -1;
        double adjustAngle = 0;
        /// <summary>
        /// Filled by the AvgHD setter while it is still 0, so 0 doubles as "unset"; assigning
        /// OrglHD before AvgHD fixes the original to that value instead.
        /// </summary>
        [Description("未经过平差改正的HD")]
        public virtual double OrglHD { get; set; } = 0;
        [Description("未经过平差改正的VD")]
        public virtual double OrglVD { get; set; } = 0;
        [Description("sd测量精度")]
        public virtual double SdAcc { get; set; } = 1;
        [Description("har测量精度")]
        public virtual double HarAcc { get; set; } = 1;
        [Description("var测量精度")]
        public virtual double VarAcc { get; set; } = 1;

        [Description("球气差改正，单位m")]
        public virtual double CurvatureReftCorrection { get; set; } = 0;


        /// <summary>
        /// Copies the observation and correction fields from another IAdjData. On a fresh object
        /// AvgHD, AvgVD and AdjustAngle go through their setters, so OrglHD, OrglVD and
        /// OrglAdjustAngle become the model's current working values, not the model's own
        /// originals. Accuracies, coordinate corrections, the error ellipse, flags, TargetHeight
        /// and the priori accuracies are not copied and keep their defaults; for example, SdAcc,
        /// HarAcc and VarAcc stay 1.
        /// </summary>
        public BaseAdjData(IAdjData model)
        {

            this.AdjustAngle = model.AdjustAngle;
            this.AvgHD = model.AvgHD;
            this.AvgVD = model.AvgVD;
            this.AzimuthApproximate = model.AzimuthApproximate;
            this.ChCount = model.ChCount;
            this.dAvgHar = model.dAvgHar;
            this.dAvgSD = model.dAvgSD;
            this.dAvgVar = model.dAvgVar;
            this.dAvgZeroAng = model.dAvgZeroAng;
            this.HarPar = model.HarPar;
            this.HarResidual = model.HarResidual;
            this.HDApproximate = model.HDApproximate;
            this.HDResidual = model.HDResidual;
            this.POINT_NAME = model.POINT_NAME;
            this.StationName = model.StationName;
            this.VDApproximate = model.VDApproximate;
            this.VDResidual = model.VDResidual;
            this.Vhar = model.Vhar;
            this.Vhd = model.Vhd;
            this.Vvd = model.Vvd;
            // Coordinates are copied only when the model also implements ICoordinate; otherwise N,
            // E and Z stay 0.
            if (model is ICoordinate coordinate)
            {
                this.N = coordinate.N;
                this.E = coordinate.E;
                this.Z = coordinate.Z;
            }


        }
        public BaseAdjData()
        {

        }

        public virtual double AvgHD
        {
            get => avgHD;
            set
            {
                avgHD = value;
                // Example: a new object gets AvgHD = 125.432, so OrglHD becomes 125.432; a later
                // AvgHD = 125.435 leaves OrglHD at 125.432. If the first value assigned is 0,
                // OrglHD stays 0 and the next nonzero value becomes the original.
                if (this.OrglHD == 0)
                {
                    OrglHD = value;
                }
            }
        }
        public virtual double AvgVD
        {
            get => avgVD;
            set
            {
                // Same capture rule as AvgHD, with 0 meaning OrglVD is not yet set.
                avgVD = value;
                if (this.OrglVD == 0)
                {
                    OrglVD = value;
                }
            }
        }
        [Description("用于平差的角度，归零角均值，或直接均值")]
        public virtual double AdjustAngle
        {
            get => adjustAngle;
            set
            {
                adjustAngle = value;
                // Captured only while OrglAdjustAngle still holds its initial -1, so an angle of 0
                // is recorded as an original, unlike a distance of 0.
                if (OrglAdjustAngle == -1)
                {
                    OrglAdjustAngle = value;
                }
            }
        }

        [Description("坐标推算先验精度")]
        public virtual double NPrioriAccuracy { get; set; }

        [Description("坐标推算先验精度")]
        public virtual double EPrioriAccuracy { get; set; }

        [Description("坐标推算先验精度")]
        public virtual double ZPrioriAccuracy { get; set; }
        public virtual bool IsKnowEdge { get; set; }

        /// <summary>
        /// 目标点对象名，即目标点名
        /// </summary>
        public virtual string PtObjName => POINT_NAME;

        /// <summary>
        /// 后视方向
        /// </summary>
        public virtual bool IsBase { get; set; }

        /// <summary>
        /// GPS后视方向
        /// </summary>
        public virtual bool GPSBase { get; set; }

        /// <summary>
        /// Shallow copy that also copies OrglHD, OrglVD and OrglAdjustAngle, so the clone keeps the
        /// source's originals instead of recapturing them as the copy constructor does. The fields
        /// declared here are strings, numbers and bools, so the clone and source share nothing that
        /// can change in place.
        /// </summary>
        public virtual IAdjData CloneAdjData()
        {
            return (IAdjData)this.MemberwiseClone();
        }

    }
}
