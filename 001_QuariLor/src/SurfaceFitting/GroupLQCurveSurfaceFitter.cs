/*
 * Fits one local surface per group of samples and answers a height query from the group whose
 * bounding rectangle contains the position. Initial must run before GetZValue: it turns FitGroups
 * into a map from a rectangle to the fitted surface, treating the whole of SamplePoints as one
 * group when no groups are given.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 该方法是将数据分组，对每组数据进行拟合，是一个分块处理的方法
    /// </summary>
    public class GroupLQCurveSurfaceFitter : BaseLQCurveSurfaceFitter, ICurveSurfaceFitter, ISurfaceParmeter
    {
        public GroupLQCurveSurfaceFitter()
        {
            Description = "分组拟合";
            this.LQSurfaceFitMethod = LQSurfaceFitMethod.AUTO;
            IsEnableRmoveNoise = true;

        }

        Dictionary<FittingRange, ISurfaceParmeter> rangeParmeter = new Dictionary<FittingRange, ISurfaceParmeter>();


        /// <summary>
        /// The first stored rectangle that contains the position answers, with 0 rather than
        /// defaultZ as its own default; a position outside every rectangle gets defaultZ.
        /// </summary>
        public double GetZValue(double x, double y, double defaultZ = 0.0)
        {
            foreach (var item in rangeParmeter)
            {
                var r = item.Key;
                if (x >= r.MinX && x <= r.MaxX && y >= r.MinY && y <= r.MaxY)
                {
                    return item.Value.GetZValue(x, y, 0);
                }
            }
            return defaultZ;
        }

        public void Initial()
        {

            // With no groups, FitGroups is set to a single group that refers to SamplePoints, and
            // it stays set for later calls.
            if (this.FitGroups == null || this.FitGroups.Count == 0)
            {
                this.FitGroups = new List<List<ICoordinate>>();
                this.FitGroups.Add(SamplePoints);
            }
            rangeParmeter.Clear();
            foreach (var item in this.FitGroups)
            {
                // Groups whose fit fails get no rectangle, so their area falls through to
                // defaultZ; the noise list is not kept.
                var res = GetSurfaceParmeter(item, out var noise);
                if (res.IsSuccess)
                {
                    // Rectangle uses E as X and N as Y, matching the x and y of GetZValue.
                    rangeParmeter.Add(new FittingRange
                    {
                        MinX = item.Min(t => t.E),
                        MaxX = item.Max(t => t.E),
                        MinY = item.Min(t => t.N),
                        MaxY = item.Max(t => t.N)

                    }, res.Content);
                }
            }
        }
    }

    public class FittingRange
    {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
    }
}
