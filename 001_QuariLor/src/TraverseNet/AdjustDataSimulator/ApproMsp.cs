/*
 * Holds one target point as seen from a named station. The constructor copies the point name,
 * target height, N/E/Z coordinates and control-point flag from a BaseCsPoint. The Expected* angle
 * and distance fields and IsAddCoordinteError are not set there, so they stay 0 or false until
 * other code assigns them.
 */
namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    public class ApproMsp : IMeasurePoint, ICoordinate, INE
    {
        public ApproMsp(BaseCsPoint csp, string stationName)
        {
            this.StationName = stationName;
            this.POINT_NAME = csp.POINT_NAME;
            this.TargetHeight = csp.TargetHeight;
            this.N = csp.N;
            this.E = csp.E;
            this.Z = csp.Z;
            this.IsControlPoint = csp.IsControlPoint;
        }
        /// <summary>
        /// 另外有些扰动之后是加减法函数实现的扰动，所以不会增加误差，这个属性用来标记那种情况
        /// </summary>
        public bool IsAddCoordinteError { get; set; }

        public bool IsControlPoint { get; set; }

        public string StationName { get; set; }

        public string POINT_NAME { get; set; }

        public double TargetHeight { get; set; }

        /// <summary>
        /// Not filled by the constructor; reads 0 until assigned, as do the four Expected angles
        /// below.
        /// </summary>
        public double ExpectedSd { get; set; }

        public double ExpectedLHar { get; set; }

        public double ExpectedLVar { get; set; }

        public double ExpectedRHar { get; set; }

        public double ExpectedRVar { get; set; }

        public double N { get; set; }

        public double E { get; set; }

        public double Z { get; set; }
    }
}
