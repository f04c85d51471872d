/*
 * Builds a surface where each sample adds a cone to a base height. A sample's reach is |Z| ·
 * UnitEffectiveRadius, and its contribution falls linearly from Z at its position to zero at that
 * reach. GetParmeter stores the samples, runs Initial to compute every reach, and returns this
 * object as the surface. GetZValue then sums the cones that cover the query onto defaultZ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 有效半径叠加法
    /// </summary>
    [System.ComponentModel.Description("影响范围叠加法")]
    public class EffectRadiusSumFittor : BaseCurveSurfaceFitter, ICurveSurfaceFitter, ISurfaceParmeter
    {
        List<ICoordinate> coordinates;


        /// <summary>
        /// Zero means any number of samples is accepted.
        /// </summary>
        public int MinSampleCount { get; } = 0;
        public EffectRadiusSumFittor() : base()
        {
            Description = "影响范围叠加法";
            IsNeedUnitEffectiveRadius = true;
        }

        /// <summary>
        /// 点影响值
        /// </summary>
        List<Tuple<ICoordinate, double>> pointEffections { get; set; }


        public CommonExecuteResult<ISurfaceParmeter> GetParmeter(IEnumerable<ICoordinate> samplePoints)
        {
            SamplePoints = new List<ICoordinate>(samplePoints);
            Initial();
            return new CommonExecuteResult<ISurfaceParmeter>(this);
        }

        /// <summary>
        /// pointEffections must be filled by GetParmeter or Initial first; overlapping cones add
        /// up.
        /// </summary>
        public double GetZValue(double x, double y, double defaultZ = 0.0)
        {
            //初始值
            var d = defaultZ;

            foreach (var pe in pointEffections)
            {
                double dx = x - pe.Item1.E;
                double dy = y - pe.Item1.N;
                double distance = Math.Sqrt(dx * dx + dy * dy);

                var effectiveRadius = pe.Item2;
                // Also skips samples with Z of 0: their reach is 0, so the division below never
                // sees a zero radius.
                if (distance >= effectiveRadius)
                {
                    continue;
                }
                var z = pe.Item1.Z;
                // Example: Z = 2 and UnitEffectiveRadius = 8 give reach 16 and slope 0.125; at
                // distance 4 the sample adds 2 − 0.5 = 1.5. A negative Z gives a negative cone
                // rising to 0.
                var k = z / effectiveRadius;

                d += z - k * distance;
            }

            return d;
        }

        public void Initial()
        {
            coordinates = new List<ICoordinate>(SamplePoints);
            // The list is created once and cleared on later calls, so repeated Initial calls do
            // not pile up entries.
            if (pointEffections == null)
            {
                pointEffections = new List<Tuple<ICoordinate, double>>(coordinates.Count);
            }
            pointEffections.Clear();
            foreach (var coord in coordinates)
            {
                pointEffections.Add(new Tuple<ICoordinate, double>(coord, Math.Abs(coord.Z) * UnitEffectiveRadius));
            }
        }
    }
}
