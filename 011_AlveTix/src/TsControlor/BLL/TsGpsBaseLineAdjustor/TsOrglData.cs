/*
 * Holds one raw observation: point name, Har, Var and SD readings, target height and station name,
 * plus N, E and Z so it can serve as an ICoordinate.
 */
using QuariLor;

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
    public  class TsOrglData:ICoordinate,INE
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
}
