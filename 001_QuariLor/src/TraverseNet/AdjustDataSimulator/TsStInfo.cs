/*
 * Describes a station for simulation and adjustment: its coordinates and instrument height,
 * accuracy and error-ellipse values, and orientation and parameter fields. One constructor copies
 * only N, E and Z from any ICoordinate. Another also takes the name, instrument height and control
 * flag from a BaseCsPoint. Setters raise no notifications; RisPropertyChanged announces every
 * public property at once.
 */
using System.Reflection;
using MathNet.Numerics.LinearAlgebra;
using System.ComponentModel;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustAdjutor;

namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    /// <summary>
    /// 模拟设备测站点信息
    /// </summary>
    public class TsStInfo : IStInfo, IBaseStData, ICoordinate, INE, IErrorEllipse, INotifyPropertyChanged
    {
        public TsStInfo()
        {
        }

        public TsStInfo(ICoordinate st)
        {
            this.N = st.N;
            this.E = st.E;
            this.Z = st.Z;
        }

        /// <summary>
        /// Fields not listed here, such as the accuracies and the orientation values, stay at their
        /// defaults.
        /// </summary>
        public TsStInfo(BaseCsPoint st)
        {
            this.N = st.N;
            this.E = st.E;
            this.Z = st.Z;
            this.STATION_NAME = st.POINT_NAME;
            this.STATION_HIGHT = st.STATION_HIGHT;
            this.IsControlPoint = st.IsControlPoint;
        }
        public double AccE { get; set; }

        public double AccN { get; set; }

        public double AccNE { get; set; }

        public double AccZ { get; set; }

        public bool IsControlPoint { get; set; }

        public string STATION_NAME { get; set; }//测站点名

        /// <summary>
        /// 坐标自由度索引
        /// </summary>
        public long PointId { get; set; }


        /// <summary>
        /// 垂直方向上的零位差
        /// </summary>
        public double VZo { get; set; }//垂直角零方向值


        /// <summary>
        /// 参考方向在X方向上的分量
        /// </summary>
        public double Xe { get; set; }//参考方向在X方向上的分量

        /// <summary>
        /// 参考方向在Y方向上的分量
        /// </summary>
        public double Xn { get; set; }//参考方向在Y方向上的分量

        public double Xz { get; set; }//参考方向在Z方向上的分量

        public double HarPar { get; set; }

        /// <summary>
        /// 北坐标
        /// </summary>
        public double N { get; set; }
        /// <summary>
        /// 东坐标
        /// </summary>
        public double E { get; set; }
        /// <summary>
        /// 高程
        /// </summary>
        public double Z { get; set; }
        /// <summary>
        /// 仪器高
        /// </summary>
        public double STATION_HIGHT { get; set; }

        public double EllipseAzimuth { get; set; }
        public double EllipseE { get; set; }
        public double EllipseF { get; set; }
        /// <summary>
        /// A reference-type matrix, so Clone copies the reference and both copies share one Dxyz.
        /// </summary>
        public virtual Matrix<double> Dxyz { get; set; }
        public void RisPropertyChanged()
        {
            // GetType() returns the runtime type, so public properties added by a derived class
            // are announced too.
            var props = GetType().GetProperties();
            foreach (var item in props)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(item.Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void risPropertyChanged(string Prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            }
        }

        /// <summary>
        /// 浅克隆
        /// </summary>
        /// <returns></returns>
        public TsStInfo Clone()
        {
            // Numbers and strings are copied by value; only Dxyz is shared with the original.
            return (TsStInfo)this.MemberwiseClone();
        }
    }
}
