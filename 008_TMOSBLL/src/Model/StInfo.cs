/*
 * Station record that extends CycInfo with adjustment results: accuracies, corrections,
 * error-ellipse parameters and a covariance matrix. One constructor copies from a CycInfo
 * (coordinates, name, height, instrument type). Another copies from any IStInfo, including its
 * adjustment fields. Clone makes a shallow copy.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;
using System.Reflection;
using TMOS_DAL.MODEL;
using QuataLor;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// 测站数据，在原始测站数据基础上添加平差计算的属性
    /// </summary>
    public class StInfo : CycInfo, IStInfo
    {
        public double AccN { get; set; }

        public double AccE { get; set; }

        public double AccZ { get; set; }

        public double Xn { get; set; }

        public double Xe { get; set; }

        public double AccNE { get; set; }

        public double Xz { get; set; }

        public double HarPar { get; set; }

        public double VZo { get; set; }

        public double EllipseE { get; set; }

        public double EllipseF { get; set; }

        public double EllipseAzimuth { get;  set; }

        public MathNet.Numerics.LinearAlgebra.Matrix<double> Dxyz { get;  set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These explicit implementations forward to the base members, so the interfaces read and
        /// write the CycInfo values.
        /// </summary>
        string IStInfo.STATION_NAME { get => base.STATION_NAME; set => base.STATION_NAME = value; }
        double IBaseStData.STATION_HIGHT { get => base.STATION_HIGHT; set => base.STATION_HIGHT = value; }

        public StInfo()
        {
        }

        /// <summary>
        /// Chains to the IStInfo constructor, then copies PointId and InstrumentType, which that
        /// constructor leaves out.
        /// </summary>
        public StInfo(StInfo stInfo) : this((IStInfo)stInfo)
        {
            this.PointId = stInfo.PointId;
            this.InstrumentType = stInfo.InstrumentType;
        }

        public StInfo(CycInfo stInfo)
        {
            N = stInfo.N;
            E = stInfo.E;
            Z = stInfo.Z;
            STATION_NAME = stInfo.STATION_NAME;
            STATION_HIGHT = stInfo.STATION_HIGHT;
            InstrumentType = stInfo.InstrumentType;
        }

        /// <summary>
        /// Relies on as casts to INE, ICoordinate, IBaseStData and IErrorEllipse. An IStInfo that
        /// lacks one of them causes a NullReferenceException. Dxyz, PointId and InstrumentType are
        /// not copied.
        /// </summary>
        public StInfo(IStInfo stInfo)
        {
            AccE = stInfo.AccE;
            AccN = stInfo.AccN;
            AccZ = stInfo.AccZ;
            AccNE = stInfo.AccNE;
            
            N = (stInfo as INE).N;
            E = (stInfo as INE).E;
            Z = (stInfo as ICoordinate).Z;
            Xn = stInfo.Xn;
            Xe = stInfo.Xe;
            Xz = stInfo.Xz;

            STATION_NAME = stInfo.STATION_NAME;
            STATION_HIGHT = (stInfo as IBaseStData).STATION_HIGHT;
            EllipseE = (stInfo as IErrorEllipse).EllipseE;
            EllipseF = (stInfo as IErrorEllipse).EllipseF;
            EllipseAzimuth = (stInfo as IErrorEllipse).EllipseAzimuth;

            VZo = stInfo.VZo;
            HarPar = stInfo.HarPar;
        }

        public void RisPropertyChanged()
        {
            // base.GetType() returns the runtime type, so every public property, including
            // inherited ones, raises PropertyChanged with this object as sender.
            var prop = base.GetType().GetProperties();
            foreach (var pro in prop)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro.Name));
            }
        }

        public StInfo Clone()
        {
            // MemberwiseClone is shallow. The copy shares the Dxyz matrix and keeps the same
            // PropertyChanged subscribers.
            return MemberwiseClone() as StInfo;
        }
    }
}
