/*
 * Each instance stands for one known point sighted during a resection, held as an adjustment
 * record. It inherits its adjustment fields from BaseAdjResult and copies the point's name and
 * N/E/Z into them. It also carries the reflector, a selection flag, approximate sighting angles
 * and small N/E/Z shifts computed back in millimetres. Setting a shift raises PropertyChanged, so
 * a bound view refreshes. Averaged angle and distance values raise nothing themselves; they are
 * announced together by RisHarVarSdChanged.
 */
using TsControlor.Model;
using QuariLor;
using System.ComponentModel;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;

namespace TsControlor.BLL.Resection
{
    public class ResectionTarget : BaseAdjResult, IAdjData,IHarAdjData,IHDAdjData,IVDAdjData, INotifyPropertyChanged
    {
        public const string HOUJIAO_STATION = "后交测站";
        public event PropertyChangedEventHandler PropertyChanged;
        bool isChoosed = true;

        public string AvgHar { get; set; } = "0.0000";
        public string AvgVar { get; set; } = "0.0000";
        //反射器
        ReflectorDefine reflector = ReflectorDefine.L_MINI_PRISM;

        #region 构造函数
        /// <summary>
        /// Builds a target from a known point. Name, coordinates and target height are copied, the
        /// station is named HOUJIAO_STATION, and Target keeps the point itself. ChCount starts at 1
        /// and the target counts as a control point.
        /// </summary>
        public ResectionTarget(BaseCsPoint point, ReflectorDefine reflector)
        {
            this.Target = point;
            this.Reflector = reflector;

            this.POINT_NAME = point.POINT_NAME;
            this.N = point.N;
            this.E = point.E;
            this.Z = point.Z;
            this.IsControlPoint = true;
            this.StationName = HOUJIAO_STATION;

            this.TargetHeight = point.TargetHeight;
            this.ChCount = 1;
        }

        /// <summary>
        /// Builds a target from bare coordinates only, so POINT_NAME, StationName, Target and
        /// TargetHeight keep their defaults.
        /// </summary>
        public ResectionTarget(ICoordinate point, ReflectorDefine reflector)
        {
            this.N = point.N;
            this.E = point.E;
            this.Z = point.Z;
            this.IsControlPoint = true;
            this.Reflector = reflector;
            this.ChCount = 1;
        }
        #endregion

        #region 通用属性
        /// <summary>
        /// 是否选中本目标
        /// </summary>
        public bool IsChoosed
        {
            get
            {
                return isChoosed;
            }

            set
            {
                isChoosed = value;
            }
        }
        /// <summary>
        /// 近似目标理论水平角
        /// </summary>
        public double ApproHarPosition { get; set; }
        /// <summary>
        /// 近似目标理论竖直角
        /// </summary>
        public double ApproVarPosition { get; set; }
        /// <summary>
        /// 反算的小范围平移N的距离，单位mm
        /// </summary>
        double inversedN = 0;
        [ProAttribute(DisplayName = "反算dN(mm)")]
        public double InversedN
        {
            get
            {
                return inversedN;
            }

            set
            {
                inversedN = value;
                risPropertyChanged("InversedN");
            }
        }
        /// <summary>
        /// 反算的小范围平移E的距离，单位mm
        /// </summary>
        double inversedE = 0;
        [ProAttribute(DisplayName = "反算dE(mm)")]
        public double InversedE
        {
            get
            {
                return inversedE;
            }

            set
            {
                inversedE = value;
                risPropertyChanged("InversedE");
            }
        }
        /// <summary>
        /// 反算的小范围平移Z的距离，单位mm
        /// </summary>
        double inversedZ = 0;
        [ProAttribute(DisplayName = "反算dZ(mm)")]
        public double InversedZ
        {
            get { return inversedZ; }

            set
            {
                inversedZ = value;
                risPropertyChanged("InversedZ");
            }
        }
        /// <summary>
        /// 1e-6,单位弧度
        /// </summary>
        public double dVdToSp { get; set; }


        /// <summary>
        /// Raises change notices for the averaged angle, distance and dVdToSp names at once. AvgHar
        /// and AvgVar are plain auto-properties, so a view bound to them only refreshes when this
        /// is called after they are written.
        /// </summary>
        public void RisHarVarSdChanged()
        {
            risPropertyChanged("AvgHar");
            risPropertyChanged("AvgVar");
            risPropertyChanged("dAvgSD");
            risPropertyChanged("AvgHD");
            risPropertyChanged("dVdToSp");
        }

        /// <summary>
        /// Returns the stored original adjustment values to their reset state: the angle becomes -1
        /// and both distances become 0.
        /// </summary>
        public void ReSetOrglValue()
        {
            base.OrglAdjustAngle = -1;
            base.OrglHD = 0;
            base.OrglVD = 0;
        }
        #endregion

        #region 后方交会数据
        /// <summary>
        /// Stores the same angle as both the original and the current adjustment angle. When
        /// isZeroAngle is true, it is also written to dAvgZeroAng.
        /// </summary>
        public void ReSetAdjustAngle(double adjustAngle, bool isZeroAngle)
        {
            if (isZeroAngle)
                base.dAvgZeroAng = adjustAngle;

            base.OrglAdjustAngle = adjustAngle;
            base.AdjustAngle = adjustAngle;
        }
        /// <summary>
        /// 反射器
        /// </summary>
        public ReflectorDefine Reflector
        {
            get { return reflector; }
            set { reflector = value; }
        }
        /// <summary>
        /// 已知点作为目标点
        /// </summary>
        public BaseCsPoint Target { get; set; }
        #endregion

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes this object and the given
        /// property name.
        /// </summary>
        protected void risPropertyChanged(string Msg)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(Msg));
        }
    }
}
