/*
 * Abstract base for one piece of a tunnel cross-section outline, fixed by a start point and an end
 * point given as lateral offset y and height offset h, all defaulting to 0. A 1-based indexer maps
 * slots 1–4 to StartY, StartH, EndY and EndH, so a row of numbers can be copied in and out by
 * position. Any other slot reads 0 and ignores writes. Subclasses decide whether a (y, h) point
 * lies in the section and compute its difference to the outline.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 隧道断面线
    /// </summary>
    public abstract class BaseTunnelSectionComponent
    {
        /// <summary>
        /// 起点y偏距
        /// </summary>
        public double StartY { get; set; } = 0;

        /// <summary>
        /// 起点高程Z偏距
        /// </summary>
        public double StartH { get; set; } = 0;

        /// <summary>
        /// 终点y偏距
        /// </summary>
        public double EndY { get; set; } = 0;

        /// <summary>
        /// 终点高程Z偏距
        /// </summary>
        public double EndH { get; set; } = 0;


        /// <summary>
        /// Virtual so subclasses can add slots past 4 while keeping 1–4; slot 0 is unused here.
        /// </summary>
        public virtual double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 1:
                        return this.StartY;
                    case 2:
                        return this.StartH;
                    case 3:
                        return this.EndY;
                    case 4:
                        return this.EndH;
                    default:
                        return default(double);
                }
            }
            set
            {
                switch (index)
                {
                    case 1:
                        this.StartY = value;
                        break;
                    case 2:
                        this.StartH = value;
                        break;
                    case 3:
                        this.EndY = value;
                        break;
                    case 4:
                        this.EndH = value;
                        break;
                }
            }
        }



        public abstract bool IsCoordInSection(double y, double h);



        public abstract TunnelSectionDiff GetTurnSectionDiff(double y, double h);



    }
}
