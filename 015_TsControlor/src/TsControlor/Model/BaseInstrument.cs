/*
 * Holds the settings of one instrument connection on top of CommunicationParam: instrument type,
 * measurement mode, angle search ranges, power-on retry settings and the reply timeout. Its
 * auto-properties raise no change events when set; RisPropertyChanged is the call that announces
 * them.
 */
using AlveTix.GalrerenComunication;
using System.ComponentModel;
using TsControlor.CMD;
using TsControl.Model;
namespace TsControlor.Model
{
    public class BaseInstrument : CommunicationParam, ITsPowerSetting, IPowerSetting, INotifyPropertyChanged
    {
        /// <summary>
        /// 仪器类型
        /// </summary>
        public InstrumentType InstrumentType { get; set; } = InstrumentType.TS10;
        /// <summary>
        /// 测量模式
        /// </summary>
        public virtual TMC_INCLINE_PRG SdMode { get; set; } = TMC_INCLINE_PRG.TMC_AUTO_INC;

        [Description("水平角搜索范围")]
        public double HarSRange { get; set; } = 10;

        [Description("垂直角搜索范围")]
        public double VarSRange { get; set; } = 10;

        public virtual bool AutoConnect { get; set; }
        #region 电源信息
        /// <summary>
        /// 单次指令发送条数
        /// </summary>
        [Description("每次发送开机指令条数")]
        public int PONTimesEach { get; set; } = 5;
        /// <summary>
        /// 指令之间间隔（ms）
        /// </summary>
        [Description("每条开机指令发送间隔，单位:ms")]
        public int PONInterval { get; set; } = 300;
        /// <summary>
        /// 尝试开机总次数
        /// </summary>
        [Description("每次开机尝试次数")]
        public int PONTimes { get; set; } = 3;

        [Description("启用电源模块")]
        public bool PowerControl { get; set; } = false;

        [Description("数据接收超时，单位秒")]
        public int ReceiveTimeOut { get; set; } = 45;
        /// <summary>
        /// 等待仪器回复指令的时间，ms
        /// </summary>
        public virtual int ReceiveTimeOutMs
        {
            // Derived from ReceiveTimeOut in seconds, so the default 45 gives 45000 ms.
            get { return ReceiveTimeOut * 1000; }
        }

        [Description("是否记住蓝牙地址")]
        public bool IsRememberBluetooth { get; set; } = false;

        public bool IsUseProtectCover { get; set; } = false;
        #endregion
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(pro));
        }
        /// <summary>
        /// Raises PropertyChanged once for every public property of the runtime type, subclass
        /// properties included, so bound views reread all values.
        /// </summary>
        public void RisPropertyChanged()
        {
            var typeInfo = this.GetType();
            var pros = typeInfo.GetProperties();
            foreach(var pro in pros)
            {
                risPropertyChanged(pro.Name);
            }
        }

        /// <summary>
        /// Passes the instrument unchanged to the CommunicationParam comparison.
        /// </summary>
        public bool IsSaveAs(BaseInstrument instrument)
        {
            return base.IsSaveAs(instrument);
        }
    }  
}
