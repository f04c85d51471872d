/*
 * Extends the adjustment data record with simulator values: the undisturbed angles and distances,
 * the error added to each, and a flag for manual coordinate shifts. Setting dAvgSD recomputes
 * AvgHD and AvgVD from the new slant distance and the current dAvgVar, then raises change
 * notifications for both. dAvgVar therefore has to hold the right vertical angle before dAvgSD is
 * assigned.
 */
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;

namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    public class BaseSimulatorData : BaseAdjData, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with none the call does nothing.
        /// </summary>
        private void risPropertyChanged(string Prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            }
        }

        public override IAdjData CloneAdjData()
        {
            return base.CloneAdjData();
        }
        /// <summary>
        /// 这个对象是个Data，所以未扰动的数据就不属性变更了，也不要通过属性变更来激活扰动
        /// </summary>
        public double NoErrorHar { get; set; }

        /// <summary>
        /// 这个对象是个Data，所以未扰动的数据就不属性变更了，也不要通过属性变更来激活扰动
        /// </summary>
        public double NoErrorVar { get; set; }

        /// <summary>
        /// 这个对象是个Data，所以未扰动的数据就不属性变更了，也不要通过属性变更来激活扰动
        /// </summary>
        public double NoErrorSd { get; set; }

        /// <summary>
        /// 这个对象是个Data，所以未扰动的数据就不属性变更了，也不要通过属性变更来激活扰动
        /// </summary>
        public double NoErrorHd { get; set; }

        /// <summary>
        /// 这个对象是个Data，所以未扰动的数据就不属性变更了，也不要通过属性变更来激活扰动
        /// </summary>
        public double NoErrorVd { get; set; }

        public double HarError { get; set; }

        public double VarError { get; set; }

        public double SdError { get; set; }

        /// <summary>
        /// 准确的斜距值
        /// </summary>
        public override double dAvgSD
        {
            get => base.dAvgSD;
            set
            {
                base.dAvgSD = value;
                // Uses dAvgVar as it stands now; if the vertical angle changes later, AvgHD and
                // AvgVD keep the old values until dAvgSD is set again.
                this.AvgHD = AngCoordCaculater.GetHD(value, this.dAvgVar);
                this.AvgVD = AngCoordCaculater.GetVD(value, this.dAvgVar);
                // Only AvgHD and AvgVD are announced; the dAvgSD change itself raises no
                // notification.
                this.risPropertyChanged("AvgHD");
                this.risPropertyChanged("AvgVD");
            }
        }

        [Description("是否人工添加坐标挪动")]
        public bool IsAddCoordinteError { get; set; }

    }
}
