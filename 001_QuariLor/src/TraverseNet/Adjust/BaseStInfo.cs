/*
 * A plain record of station values: name, N/E/Z coordinates, station height, per-axis Acc and X
 * values, AccNE, HarPar, VZo and error-ellipse parameters. It has no logic and simply implements
 * IStInfo.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public class BaseStInfo : IStInfo
    {

        public string STATION_NAME { get; set; }

        public double AccN { get; set; }

        public double AccE { get; set; }

        public double AccZ { get; set; }

        public double AccNE { get; set; }

        public double Xn { get; set; }

        public double Xe { get; set; }

        public double Xz { get; set; }

        public double HarPar { get; set; }

        public double VZo { get; set; }

        public bool IsControlPoint { get;set; }

        public double N { get;set; }

        public double E { get;set; }

        public double Z { get;set; }

        public double STATION_HIGHT { get; set; }

        public double EllipseE { get; set; }

        public double EllipseF { get; set; }

        public double EllipseAzimuth { get; set; }
    }
}
