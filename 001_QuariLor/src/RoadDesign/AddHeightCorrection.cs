/*
 * Describes a height-addition correction over a chainage range. The value ramps up linearly over
 * an effective length from the start, holds at the full increment, and ramps back down over the
 * same length before the end. The indexer exposes the four values as slots 0–3: effective length,
 * increment, start chainage and end chainage. That lets the array constructor, the table reader
 * and the file writer treat a correction as a flat row of numbers. getHCorrection computes the
 * correction at one chainage and does not read its bias argument.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 加高修正项目，不是设计元素
    /// </summary>
    public class AddHeightCorrection : BaseVerCorrection
    {
       /// <summary>
       /// Slot count of the indexer; also the row width asked for when reading [AddHeights] and
       /// written back by GetFileString.
       /// </summary>
       public const int PropertiesCount = 4;

        public AddHeightCorrection()
        {

        }

        /// <summary>
        /// Copies array[i] into slot i; entries past index 3 match no setter case and are dropped,
        /// and a shorter array leaves the remaining slots at 0.
        /// </summary>
        public AddHeightCorrection(double[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                this[i] = array[i];
            }
        }
        /// <summary>
        /// 加高渐变增量
        /// </summary>
        public double SumdH { get; set; }


        /// <summary>
        /// 有效长度
        /// </summary>
        public double EffectiveLenght { get; set; }


        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return this.EffectiveLenght;
                    case 1:
                        return this.SumdH;
                    case 2:
                        return this.StartMileage;
                    case 3:
                        return this.EndMileage;
                    default:
                        return default(double);
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        this.EffectiveLenght = value;
                        break;
                    case 1:
                        this.SumdH = value;
                        break;
                    case 2:
                        this.StartMileage = value;
                        break;
                    case 3:
                        this.EndMileage = value;
                        break;
                }
            }
        }


        protected override double? getHCorrection(double mileage, double bias)
		{
			var dh=this;
			var m = mileage;

			double dm = m - dh[2];
			double   endStarDif = (dh[3] - dh[2]);
			double len = dh[0];
			// Slope of both ramps. Example: start 100, end 200, length 20 and increment 0.4 give k
			// = 0.02; chainage 110 (dm 10) yields 0.2, chainage 150 yields the full 0.4, and
			// chainage 190 (dm 90 ≥ 80) yields 0.02 × 10 = 0.2.
			double k = dh[1] / len;
			double  sum = 0.0;
			if (dm <= len)
			{
				sum = k * dm;
			}
			else if (dm >= endStarDif - len)
			{
				sum = k * (endStarDif - dm);
			}
			else
			{
				sum = dh[1];
			}
			return sum;
		}
	}
}
