/*
 * Holds the settings of one instrument on top of the inherited communication parameters: search
 * ranges for Har and Var, how power-on commands are repeated and spaced, the receive timeout, and
 * the power-module, bluetooth and cover switches. Its auto-properties raise no PropertyChanged
 * when set, so a bound view sees changes only after RisPropertyChanged is called.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using QuariLor;
using QuariLor.TempCaculator;
using System.ComponentModel;
using TsControlor.CMD;
using TsControlor.Interface;

namespace TsControlor.Model
{
    public class BaseInstrument : CommunicationParam, ITsPowerSetting, IPowerSetting, INotifyPropertyChanged
    {
        public virtual TMC_INCLINE_PRG SdMode { get; set; } = TMC_INCLINE_PRG.TMC_AUTO_INC;



        [Description("水平角搜索范围")]
        public double HarSRange { get; set; } = 10;
        [Description("垂直角搜索范围")]
        public double VarSRange { get; set; } = 10;

        [Description("每次发送开机指令条数")]
        public int PONTimesEach { get; set; } = 5;
        [Description("每条开机指令发送间隔，单位:ms")]
        public int PONInterval { get; set; } = 300;
        [Description("每次开机尝试次数")]
        public int PONTimes { get; set; } = 3;

        [Description("启用电源模块")]
        public bool PowerControl { get; set; } = false;

        [Description("数据接收超时，单位秒")]
        public int ReceiveTimeOut { get; set; } = 45;
        [Description("是否记住蓝牙地址")]
        public bool IsRememberBluetooth { get; set; } = false;
        public bool IsUseProtectCover { get; set; } = false;
        public BaseInstrument()
        {
        }

        public TsControl.Model.InstrumentType InstrumentType { get; set; }
        public virtual bool AutoConnect { get; set; }

        /// <summary>
        /// Derived from the seconds setting, so the default 45 gives 45000.
        /// </summary>
        public virtual int ReceiveTimeOutMs { get { return ReceiveTimeOut * 1000; } }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
        /// <summary>
        /// Uses reflection to raise PropertyChanged once for each public property of the runtime
        /// type, inherited ones included, so listeners reload every value after a bulk change.
        /// </summary>
        public void RisPropertyChanged()
        {
            var pt = GetType().GetProperties();
            foreach (var p in pt)
            {
                risPropertyChanged(p.Name);
            }
        }
        /// <summary>
        /// Hides the inherited IsSaveAs and passes straight to it; this version runs only when the
        /// call goes through a BaseInstrument-typed reference.
        /// </summary>
        public new bool IsSaveAs(BaseInstrument instrument)
        {
            return base.IsSaveAs(instrument);
        }
    }
}
