/*
 * Abstract base for horizontal alignment elements that stores a start point and a start azimuth
 * and exposes its data through a virtual, read-only indexer keyed by slot number. In this base,
 * slots 1–3 give start X, Y and azimuth, slots 8–9 give start and end chainage, and every other
 * slot reads 0, so subclasses that override the indexer define the remaining slots. ToString and
 * IsDataVailable both walk slots 0–9 through that indexer, so what is printed and validated
 * follows the override. Subclasses turn a chainage into a point through GetHorPoint.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// JD交点模型
    /// </summary>
    public abstract class BaseHorLine : BaseLineElement
    {
        #region attributes
        /// <summary>
        /// 开始路线坐标点X坐标
        /// </summary>
        public double StartPointX { get; set; }

        /// <summary>
        /// 开始路线坐标点Y坐标
        /// </summary>
        public double StartPointY { get; set; }

        /// <summary>
        /// 开始点切线值
        /// </summary>
        public double StartAzimuth { get; set; }


        /// <summary>
        /// Gets the <see cref="System.Double"/> with the specified key.
        /// </summary>
        /// <value>
        /// The <see cref="System.Double"/>.
        /// </value>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public virtual double this[int key]
        {
            get
            {
                switch (key)
                {
                    case 1:
                        return this.StartPointX;
                    case 2:
                        return this.StartPointY;
                    case 3:
                        return this.StartAzimuth;
                    case 8:
                        return this.StartMileage;
                    case 9:
                        return this.EndMileage;
                    default:
                        return default(double);
                }
            }
        }

        #endregion
        #region method

        public abstract RoadXYPoint GetHorPoint(double mileage);

        public override string ToString()
        {
            
            // Ten slots with six decimals each, joined by two spaces; slots the indexer does not
            // define print as 0.000000.
            return string.Join("  ",
                this[0].ToString("F6"),
                this[1].ToString("F6"),
                this[2].ToString("F6"),
                this[3].ToString("F6"),
                this[4].ToString("F6"),
                this[5].ToString("F6"),
                this[6].ToString("F6"),
                this[7].ToString("F6"),
                this[8].ToString("F6"),
                this[9].ToString("F6"));
        }


        public bool IsDataVailable()
        {
            // Only NaN fails the check and infinities pass; ReadFromString uses this to reject
            // lines built from [LineElements] rows.
            for (int i = 0; i < 10 ; i++)
            {
                if (Double.IsNaN(this[i]))
                {
                    return false;
                }
            }
            return true;
        }


        #endregion
    }
}
