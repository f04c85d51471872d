/*
 * Holds a point's approximate X, Y, Z coordinates with its name, index and a control-point flag.
 */
using System;

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
   public  class RetangularCoordApproximate
    {
        public string POINT_NAME { get; set; }
        /// <summary>
        /// 是否为控制点
        /// </summary>
        public bool IsControlPoint { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public int Index { get; set; }

    }
}
