/*
 * Finds a surface height at a query position by fitting a fresh local surface, each call, to the
 * samples around it. The neighbours come from GetNearestSamples, and the fit from
 * GetSurfaceParmeter with noise removal as configured. The constructors switch on the effective
 * radius, the near-point count and noise removal, and pick AUTO model selection.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class EffectRadiusLQCurveSurfaceFitter : BaseLQCurveSurfaceFitter, ICurveSurfaceFitter, ISurfaceParmeter
    {

        /// <summary>
        /// this() runs first, so the flags and AUTO method are set before the four filter settings
        /// are copied.
        /// </summary>
        public EffectRadiusLQCurveSurfaceFitter(LQFitArgs lQFitArgs) : this()
        {
            TimesOfResidualMeanErrorFilt = lQFitArgs.TimesOfResidualMeanErrorFilt;
            MaxTimesOfMeanErrorDiff = lQFitArgs.MaxTimesOfMeanErrorDiff;
            ResidualThresHold = lQFitArgs.ResidualThresHold;
            MaxIterationTimes = lQFitArgs.MaxIterationTimes;
        }
        public EffectRadiusLQCurveSurfaceFitter()
        {
            Description = "最邻近范围拟合";
            this.LQSurfaceFitMethod = LQSurfaceFitMethod.AUTO;
            IsNeedEffectiveRadius = true;
            IsEnableRmoveNoise = true;
            IsNeedSetNearSamplePointCount = true;
        }
        public double GetZValue(double x, double y, double defaultZ = 0.0)
        {
            var samples = GetNearestSamples(x, y, out var dis);
            // An empty neighbour set, as from empty SamplePoints, makes Average throw.
            double avgN = samples.Average(t => t.N);
            double avgE = samples.Average(t => t.E);
            double avgZ = samples.Average(t => t.Z);
            // Samples are shifted so their mean sits at the origin; coordinates far from the
            // origin, such as an E near 500000, become small offsets for the fit.
            List<ICoordinate> coords = new List<ICoordinate>();
            foreach (ICoordinate sample in samples)
            {
                Coordinate w = new Coordinate();
                w.N = sample.N - avgN;
                w.E = sample.E - avgE;
                w.Z = sample.Z - avgZ;
                coords.Add(w);
            }
            var r = GetSurfaceParmeter<ICoordinate>(coords, out var outliers);
            if (r.IsSuccess == false)
            {
                // A failed fit returns defaultZ unchanged.
                return defaultZ;
            }
            // The query is shifted the same way, and defaultZ − avgZ is passed so that adding avgZ
            // back returns defaultZ if the surface falls back to its default.
            return r.Content.GetZValue(x - avgE, y - avgN, defaultZ - avgZ) + avgZ;
        }

        /// <summary>
        /// Nothing to precompute, since every query refits from SamplePoints.
        /// </summary>
        public void Initial()
        {

        }
    }
}
