/*
 * Describes one named, formatted, grouped value read from a DataRow through a delegate, with a
 * chart-output flag that can only change while charting is enabled.
 */
using System;
using System.Data;

namespace TMOS_BLL.DataBrowseBLL
{
    public class Property
    {

        public string Name { get; set; }
        public string Format { get; set; }
        public string Group { get; set; }

        /// <summary>
        /// 是否允许输出图表
        /// </summary>
        public bool IsEnableOutputChart { get; set; } = true;

        private bool isOutputChart { get; set; } = false;

        /// <summary>
        /// 是否输出图表
        /// </summary>
        public bool IsOutputChart { get => isOutputChart;
            set 
            { 
                // Writes made while IsEnableOutputChart is false are silently dropped and the
                // earlier value stays, so enable charting before setting this flag.
                if (this.IsEnableOutputChart)
                {
                    isOutputChart = value;
                }
            }
        }

        public Func<DataRow, object> GetValue { get; set; }
    }
}
