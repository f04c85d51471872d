/*
 * Station point that stores plane N, E and height Z plus a station height, filled from an
 * ICoordinate or an XYZ and read back as an XYZ. XYZ X maps to E and Y to N in both directions, so
 * GetXYZ after the XYZ constructor gives back the same point.
 */
using QuariLor.RoadDesign;

namespace QuariLor
{
    /// <summary>
    /// 使用绝对坐标XYZ 构建的测站点
    /// </summary>
    public class BaseStData : IBaseStData
    {
        public BaseStData()
        {

        }
        public BaseStData(ICoordinate coordinate)
        {
            this.N = coordinate.N;
            this.E = coordinate.E;
            this.Z = coordinate.Z;
        }
        public BaseStData(XYZ xyz)
        {
            this.E = xyz.X;
            this.N = xyz.Y;
            this.Z = xyz.Z;
        }
        public void SetCoord(XYZ xyz)
        {
            this.E = xyz.X;
            this.N = xyz.Y;
            this.Z = xyz.Z;
        }
        #region ICoordinate 成员

        public double N { get; set; }

        public double E { get; set; }

        public double Z { get; set; }
        #endregion

        #region IStationCoord 成员
        /// <summary>
        /// Only stored here; no code in this class reads it.
        /// </summary>
        public double STATION_HIGHT
        {
            get;
            set;

        }
        public XYZ GetXYZ()
        {
            return new XYZ(E, N, Z);
        }
        #endregion
    }
}
