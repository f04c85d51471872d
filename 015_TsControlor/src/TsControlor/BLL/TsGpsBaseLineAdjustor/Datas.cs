/*
 * Holds the plain data passed through the total-station and GPS baseline adjustment. These are raw
 * station observations with coordinates, GPS baseline components between two named points,
 * approximate rectangular coordinates flagged as control or not, and a pair of observations
 * forming a distance baseline with its station precision. Only StationPrecision raises change
 * notifications.
 */
using QuariLor;
using QuariLor.TraverseNet;
using System.ComponentModel;

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
    public class TsOrglData : ICoordinate, INE
    {
        public string POINT_NAME { get; set; }
        public double Har { get; set; }
        public double Var { get; set; }
        public double SD { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }

        public double TargetHeight { get; set; }
        public string StationName { get; set; }
    }

    public class GpsBaseLineData
    {
        /// <summary>
        /// 基线起点
        /// </summary>
        public string Point1 { get; set; }
        /// <summary>
        /// 基线终点
        /// </summary>
        public string Point2 { get; set; }
        public double dX { get; set; }
        public double dY { get; set; }
        public double dZ { get; set; }
    }
    public class RetangularCoordApproximate
    {
        public string POINT_NAME { get; set; }
        public bool IsControlPoint { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public int Index { get; set; }
    }
    public class SDBaseLineData
    {
        public TsOrglData Point1 { get; set; }
        public TsOrglData Point2 { get; set; }
        public StationPrecision StationPrecision { get; set; }
        /// <summary>
        /// Reads through StationPrecision, so that property must be set first or a
        /// NullReferenceException follows.
        /// </summary>
        public string StationName => StationPrecision.StationName;

    }
    /// <summary>
    /// 测站精度数据
    /// </summary>
    public class StationPrecision : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
        public void RisPropertyChanged()
        {
            // Raises a notification for each public property name, so bound views refresh after
            // StationName or Precision were assigned, since those setters raise nothing.
            var ps= GetType().GetProperties();
            foreach (var p in ps)
            {
                risPropertyChanged(p.Name);
            }
        }
        public string StationName { get; set; }
        public InstrumentPrecision Precision { get; set; }
    }
}
