/*
 * Acts as both fitter and surface parameter. GetParmeter only keeps a copy of the samples and
 * returns the instance itself, so all work happens per query. GetZValue gathers nearby samples,
 * turns their paired values into weights and returns the sum of each sample's z times its weight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    [Description("邻近范围加权平均法")]
    public class WeightedMeanFittor : BaseCurveSurfaceFitter, ICurveSurfaceFitter, ISurfaceParmeter
    {
        /// <summary>
        /// Fixed at 0.
        /// </summary>
        public int MinSampleCount { get; } = 0;
        public WeightedMeanFittor():base()
        {
            Description = "邻近加权平均法";
            IsNeedEffectiveRadius = true;
            IsEnableRmoveNoise = false;
            IsNeedSetNearSamplePointCount = true;
        }

        public CommonExecuteResult<ISurfaceParmeter> GetParmeter(IEnumerable<ICoordinate> samplePoints)
        {
            SamplePoints = new List<ICoordinate>(samplePoints);
            Initial();
            return new CommonExecuteResult<ISurfaceParmeter>(this);
        }

        public double GetZValue(double x, double y, double defaultZ = 0)
        {
            List<Tuple<ICoordinate,double>> nearestSamples;
            // Each tuple pairs a sample with a value that GetWeights turns into that sample's
            // weight; weights and samples share the same index order.
            GetNearestSamples(x, y, out nearestSamples);
            var weights = MathTool.GetWeights(nearestSamples.Select(t => t.Item2).ToArray());
            double tempResult = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                var z=nearestSamples[i].Item1.Z;
                var weigh=weights[i];
                tempResult += z * weigh;
            }
            return tempResult;
        }
        public void Initial()
        {
        }
    }
}
