/*
 * Shared settings and sample storage for the surface fitters, layered on the filter settings of
 * LQFitArgs. Subclasses set the protected IsNeed and IsEnable flags in their constructors to
 * declare which options apply to them, while callers fill SamplePoints or FitGroups and the radius
 * and count values. GetNearestSamples picks the neighbours of a query position from SamplePoints,
 * using E as x and N as y. LQSFDescriptionAttribute adds a Name to a plain description attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 局部曲面拟合器描述值
    /// </summary>
    public class LQSFDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// 拟合器的名称
        /// </summary>
        public string Name { get; set; }

        public LQSFDescriptionAttribute(string description) : base(description)
        {

        }
    }
    /// <summary>
    /// Only IsNeed and IsEnable flags are restricted to subclasses; the values they refer to stay
    /// publicly settable.
    /// </summary>
    public class BaseCurveSurfaceFitter : LQFitArgs
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; protected set; }


        /// <summary>
        /// 设置影响单元半径
        /// </summary>
        public double UnitEffectiveRadius { get; set; } = 8;


        /// <summary>
        /// 有效距离
        /// </summary>
        public double EffectiveRadius { get; set; } = 8;


        /// <summary>
        /// 是否需要设置影响单元的有效距离
        /// </summary>
        public bool IsNeedUnitEffectiveRadius { get; protected set; } = false;

        /// <summary>
        /// 是否需要设置控制点影响的有效距离
        /// </summary>
        public bool IsNeedEffectiveRadius { get; protected set; } = false;


        /// <summary>
        /// 是否启用设置拟合曲面的方法
        /// </summary>
        public bool IsEnableSelectLQSurfaceFitMethod { get; protected set; } = false;

        /// <summary>
        /// 局部曲面拟合器选择的方法
        /// </summary>
        public LQSurfaceFitMethod LQSurfaceFitMethod { get; set; }


        /// <summary>
        /// 是否需要分组(认为样本点已经分组)
        /// </summary>
        public bool IsEnableUseFittingGroup { get; protected set; } = false;


        /// <summary>
        /// 样本点已经分组
        /// </summary>
        public List<List<ICoordinate>> FitGroups { get; set; }



        /// <summary>
        /// 样本点
        /// </summary>
        public List<ICoordinate> SamplePoints { get; set; }

        /// <summary>
        /// 获取最近的样本点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="distances"></param>
        /// <returns></returns>
        public List<ICoordinate> GetNearestSamples(double x, double y, out List<Tuple<ICoordinate, double>> distances)
        {
            // Capacities are only hints; the result can hold more points than
            // NearSamplePointCount.
            List<ICoordinate> coords = new List<ICoordinate>(NearSamplePointCount * 2);
            distances = new List<Tuple<ICoordinate, double>>(NearSamplePointCount * 2);
            // First pass: every sample within EffectiveRadius in plan (E, N) is taken, with no
            // upper limit on how many.
            foreach (var item in SamplePoints)
            {
                double e = item.E - x;
                double n = item.N - y;
                var d = Math.Sqrt(e * e + n * n);
                if (d <= EffectiveRadius)
                {
                    coords.Add(item);
                    //构造距离
                    distances.Add(new Tuple<ICoordinate, double>(item, d));
                }
            }

            // Second pass tops up with the nearest remaining samples until NearSamplePointCount is
            // reached. With radius 8 and count 9, four points inside the radius are followed by
            // the five nearest others; twenty inside the radius are all returned and nothing is
            // added. A list with fewer samples than the count returns every sample.
            foreach (var item in SamplePoints.OrderBy(t => GetT(t)))
            {
                if (coords.Count >= NearSamplePointCount)
                {
                    break;
                }
                // Contains keeps a sample already taken in the first pass from being added twice,
                // which keeps coords and distances aligned entry by entry.
                if (coords.Contains(item) == false)
                {
                    coords.Add(item);
                    //重新计算距离
                    var e1 = item.E - x;
                    var n1 = item.N - y;
                    var d1 = Math.Sqrt(e1 * e1 + n1 * n1);
                    distances.Add(new Tuple<ICoordinate, double>(item, d1));
                }
            }

            // Plan distance from the query position, used as the sort key above.
            double GetT(ICoordinate t)
            {
                double e = t.E - x;
                double n = t.N - y;
                return Math.Sqrt(e * e + n * n);
            }

            return coords;
        }


        /// <summary>
        /// 是否需要去除噪点
        /// </summary>
        public bool IsRmoveNoise { get; set; } = false;


        /// <summary>
        /// Set by subclasses that support noise removal; IsRmoveNoise is the switch that
        /// GetSurfaceParmeter actually checks.
        /// </summary>
        public bool IsEnableRmoveNoise { get; set; } = false;

        /// <summary>
        /// 是否需要设置影响点数
        /// </summary>
        public bool IsNeedSetNearSamplePointCount { get; protected set; } = false;

        /// <summary>
        /// 采样点的影响点数
        /// </summary>
        public int NearSamplePointCount { get; set; } = 9;




    }
}
