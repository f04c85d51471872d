/*
 * Abstract base for plane fitters. It adds two settable options, a hot-pixel count and an
 * iteration count that defaults to 1. Subclasses must fit a plane to coordinates and return the
 * plane parameters inside a result that records success or failure.
 */
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
namespace QuariLor.SurfaceFitting
{ 
    public abstract class BaseFlatSurfaceFitter : BaseSurfaceFitter
    {
        private int hotPixelCount = 0;
        /// <summary>
        /// 热点数量
        /// </summary>
        public int HotPixelCount
        {
            get { return hotPixelCount; }
            set { hotPixelCount = value; }
        }
        private int iterationsTimes = 1;

        /// <summary>
        /// 迭代次数
        /// </summary>
        public int IterationsTimes
        {
            get { return iterationsTimes; }
            set { iterationsTimes = value; }
        }

        /// <summary>
        /// 获得一个平面
        /// </summary>
        public abstract CommonExecuteResult<FlatSurfaceParmeties> GetFlatSurfaceParmeter<T>(IEnumerable<T> inCoordinates) where T : ICoordinate;
    }
}
