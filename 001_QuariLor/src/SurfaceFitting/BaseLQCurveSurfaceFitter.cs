/*
 * Chooses a local surface model (triple, square or flat) by the configured method and the number
 * of samples, fits it, and when IsRmoveNoise is on, refines the fit with an LQFilter. That filter
 * uses this object's own filter settings and scores each sample by its vertical distance from the
 * surface. Samples the filter rejects are handed back as noise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class BaseLQCurveSurfaceFitter : BaseCurveSurfaceFitter
    {
        /// <summary>
        /// this() runs first, so the default threshold of 2 is set and then overwritten by the
        /// value from the arguments.
        /// </summary>
        public BaseLQCurveSurfaceFitter(LQFitArgs lQFitArgs) : this()
        {
            TimesOfResidualMeanErrorFilt = lQFitArgs.TimesOfResidualMeanErrorFilt;
            MaxTimesOfMeanErrorDiff = lQFitArgs.MaxTimesOfMeanErrorDiff;
            ResidualThresHold = lQFitArgs.ResidualThresHold;
            MaxIterationTimes = lQFitArgs.MaxIterationTimes;
        }
        public BaseLQCurveSurfaceFitter()
        {
            IsEnableSelectLQSurfaceFitMethod = true;
            ResidualThresHold = 2;
            tripleSurfaceFiitor = new TripleSurfaceFiitor();
            squareSurfaceFittor = new SquareSurfaceFittor();
            flatSurfaceFitterLS = new FlatSurfaceFitterLS();
            // List order matters: AUTO and Triple take the first fitter whose MinSampleCount the
            // sample count meets, trying triple, then square, then flat.
            SurfaceFitters = new List<ILQSurfaceFitter>
            {
                tripleSurfaceFiitor,
                squareSurfaceFittor,
                flatSurfaceFitterLS,
            };
        }

        TripleSurfaceFiitor tripleSurfaceFiitor { get; set; }
        SquareSurfaceFittor squareSurfaceFittor { get; set; }
        FlatSurfaceFitterLS flatSurfaceFitterLS { get; set; }
        List<ILQSurfaceFitter> SurfaceFitters { get; set; }


        public CommonExecuteResult<ISurfaceParmeter> GetSurfaceParmeter<T>(List<T> samples, out List<T> noise, params T[] notAsNoiseSamples) where T : ICoordinate
        {
            // Initial capacity is a hint of half the samples; the list is always assigned, even on
            // early return.
            noise = new List<T>(samples.Count / 2);
            var fitter = getSurfaceParmeter(samples);
            //没有操作的手段了
            if (fitter == null)
            {
                return new CommonExecuteResult<ISurfaceParmeter>(new Exception("样本点不足"));
            }
            //1 粗拟合
            var res = fitter.GetParmeter(samples);
            if (res.IsSuccess == false)
            {
                return res;
            }
            // Without noise removal the coarse fit is the result and noise stays empty.
            if (IsRmoveNoise == false)
            {
                return res;
            }
            // The filter gets this object as its LQFitArgs, so TimesOfResidualMeanErrorFilt,
            // ResidualThresHold and the iteration limits configured here drive the rejection.
            LQFilter<T, ISurfaceParmeter> filter = new LQFilter<T, ISurfaceParmeter>(this);
            filter.FitFunc = fitter.GetParmeter;
            // Residual is the absolute gap between a sample's Z and the surface height at its E
            // and N; for a sample at Z 10.3 under a surface value of 10.0 it is 0.3.
            filter.GetResidualFunc = (p, args) =>
            {
                var val = args.GetZValue(p.E, p.N, p.Z);
                return Math.Abs(val - p.Z);
            };
            //先来一波炒菜，去掉非常诡异的点
            var ps = filter.IterationSolve(res.Content, samples, notAsNoiseSamples);
            noise.AddRange(filter.HotPixels);
            //2 精拟合
            return new CommonExecuteResult<ISurfaceParmeter>(ps);
        }

        protected ILQSurfaceFitter getSurfaceParmeter<T>(List<T> samples) where T : ICoordinate
        {
            // The flat fitter is the starting value, so it is still returned when no case picks a
            // fitter whose minimum is met.
            ILQSurfaceFitter fitter = flatSurfaceFitterLS;
            switch (LQSurfaceFitMethod)
            {
                case LQSurfaceFitMethod.AUTO:
                case LQSurfaceFitMethod.Triple:
                    {
                        foreach (var item in SurfaceFitters)
                        {
                            if (samples.Count < item.MinSampleCount)
                            {
                                continue;
                            }
                            fitter = item;
                            break;
                        }
                        break;
                    }
                case LQSurfaceFitMethod.OnePower:
                    {
                        if (samples.Count >= flatSurfaceFitterLS.MinSampleCount)
                        {
                            fitter = flatSurfaceFitterLS;
                        }
                        break;
                    }
                // Square falls back to flat when there are too few samples for the square fitter,
                // but enough for the flat one.
                case LQSurfaceFitMethod.Square:
                    {
                        if (samples.Count >= squareSurfaceFittor.MinSampleCount)
                        {
                            fitter = squareSurfaceFittor;
                        }
                        else if (samples.Count >= flatSurfaceFitterLS.MinSampleCount)
                        {
                            fitter = flatSurfaceFitterLS;
                        }
                        break;
                    }
            }
            return fitter;
        }

    }
}
