/*
 * Holds one task's entry in a report-export selection list: the task, whether it is ticked, and
 * how many cycles to output, clamped to the range 1..MaxCyc. PropertyChanged is raised so a bound
 * view shows clamped or toggled values.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 为了导出上报报告而创建的选择类
    /// </summary>
    public class TaskExcelSelection : INotifyPropertyChanged
    {
        /// <summary>
        /// 输出表格最大期数
        /// </summary>
        private int outPutCyc;

        /// <summary>
        /// 输出表格最大期数
        /// </summary>
        public int OutPutCyc
        {
            get { return outPutCyc; }
            set
            {
                // Clamping reads MaxCyc, so set MaxCyc first. When MaxCyc is 0 the value becomes 0
                // with no notification. With MaxCyc 10, setting 15 stores 10 and notifies. An
                // in-range value is stored without notifying.
                if (MaxCyc == 0)
                {
                    outPutCyc = 0;
                }
                else if (value > MaxCyc)
                {
                    outPutCyc = MaxCyc;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OutPutCyc)));
                }
                else if (value < 1)
                {
                    outPutCyc = 1;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OutPutCyc)));
                }
                else
                    outPutCyc = value;
            }
        }

        /// <summary>
        /// 最大期数
        /// </summary>
        public int MaxCyc { get; set; }

        /// <summary>
        /// 上报任务
        /// </summary>
        public TMOSTask Task { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isChoosed = true;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChoosed
        {
            get { return isChoosed; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                this.isChoosed = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChoosed)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
